/*
 * Plays a completion sequence for every building in the static objList, strictly one after
 * another. For each object it pans the game camera there, plays the open effect, completes the
 * building and awards its XP, sends the end-of-construction request, then opens a window that
 * types a localized message, holds it for a second and closes it. Input is turned off in Awake and
 * only turned back on after the last object, when the main menu is restored and this object
 * destroys itself. objList has to be assigned before Start runs.
 */
using System;
using System.Collections;
using UnityEngine;
using Talrora.Net;

public class BuildingScene : MonoBehaviour {
    public GameObject windowPrefab = null;

    GameObject windowObject = null;
    UICamera camGame;

    /// <summary>
    /// Static and shared; the list to play is set by whoever creates this scene object.
    /// </summary>
    public static MapObject[] objList;

    void Awake() {
        UICamera.allowInput = false;
    }

    void Start() {
        this.camGame = UICamera.FindCameraForLayer((int)Talrora.ClientDefine.Layer.CameraGame);
        StartCoroutine(Play());
    }

    IEnumerator Play() {

        // Each yield on StartCoroutine waits for that step to finish, so the objects play strictly
        // in order.
        for( int index = 0; index < objList.Length; index++ ) {
            yield return StartCoroutine(MoveCamera(objList[index].transform.localPosition));
            Effect.instance.Play(Effect.Type.Open, objList[index].transform.localPosition);
            objList[index].BuildCompletion();
            objList[index].AddBuildXP();
            SoundPlayer.PlaySE( SoundPlayer.SE.COMPLETION );

            // コンストラクト終了req
            Talrora.Net.ReqEndSetObject req = (Talrora.Net.ReqEndSetObject)Talrora.Net.TalroraNetCommand.REQ_END_SET_OBJECT.ToRequest();
            req.item_template_id = (uint)objList[index].id;
            req.item_index_x_y = objList[index].itemIndex;
            req.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime(); /*時間*/
            req.Connect( null, 1000 );

            yield return StartCoroutine(WindowOpen());
            // SHOP_001 is formatted with the item's localized name, keyed by its id as 8 hex
            // digits.
            string msg = string.Format(Localization.instance.Get("SHOP_001"), Localization.instance.Get("ITEM_NAME_" + objList[index].id.ToString("X8")));
            yield return StartCoroutine(Message(msg));
            yield return new WaitForSeconds(1f);
            yield return StartCoroutine(WindowClose());
        }

        MainMenuController.ReturnMainMenu();
        UICamera.allowInput = true;
        Destroy(this.gameObject);
    }

    IEnumerator MoveCamera(Vector3 pos) {

        // The target is clamped first, so the camera stops at the clip limit instead of the raw
        // object position.
        Vector3 camPos = CameraController.CameraClipingClamp(pos);

        for (;;) {
            // Moves a tenth of the remaining distance each frame; starting 100 units away, it
            // steps 10, then 9, and so on, stopping once a step falls below 0.01 (remaining under
            // 0.1), after about 66 frames.
            Vector3 delta = (camPos - this.camGame.cachedCamera.transform.localPosition)*0.1f;
            // Keeping z at zero leaves the camera's depth unchanged.
            delta.z = 0;
            this.camGame.cachedCamera.transform.localPosition += delta;
            if (delta.magnitude < 0.01f) break;
            yield return null;
        }
    }

    IEnumerator WindowOpen() {
        this.windowObject = Instantiate(this.windowPrefab) as GameObject;
        this.windowObject.transform.parent = this.transform;
        this.windowObject.transform.localPosition = new Vector3(0f, 0f, 100f);

        UISysFontLabel sysLabel = this.windowObject.transform.Find("anm/Moko4/Label_SmWindow").GetComponent<UISysFontLabel>();
        // The label is cleared before the intro animation so the typewriter text in Message starts
        // from empty.
        sysLabel.Text = string.Empty;

        Animation anm = this.windowObject.transform.Find("anm").GetComponent<Animation>();
        anm.Play("SmWindow_Balloon_In");

        // Polls each frame so Play only continues once the intro clip has ended.
        while (anm.IsPlaying("SmWindow_Balloon_In")) {
            yield return null;
        }
    }

    IEnumerator WindowClose() {
        Animation anm = this.windowObject.transform.Find("anm").GetComponent<Animation>();
        anm.Play("SmWindow_Balloon_Out");

        while (anm.IsPlaying("SmWindow_Balloon_Out")) {
            yield return null;
        }

        // windowObject is reused by the next WindowOpen, so it must be destroyed only after the
        // out clip ends.
        Destroy(this.windowObject);
    }

    IEnumerator Message(string key) {
        // Uses the same label that WindowOpen cleared, so this must run between WindowOpen and
        // WindowClose.
        TypewriterEffectSys eff = this.windowObject.transform.Find("anm/Moko4/Label_SmWindow").GetComponent<TypewriterEffectSys>();
        eff.SetText(key);

        while (eff.isPlaying) {
            yield return null;
        }
    }
}
