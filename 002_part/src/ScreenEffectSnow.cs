/*
 * Draws falling flakes over a 960 by 640 area that scrolls against the game camera. Start builds
 * one child per flake under a new root object, each with a random size, start point and sway
 * phase; larger flakes fall faster and sway wider. LateUpdate hides the root while the game camera
 * is inactive. Otherwise it moves each flake and wraps its position, so flakes that leave one edge
 * come back at the opposite one.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenEffectSnow : MonoBehaviour {
  public const int effectCount = 128;
  static List<EffectItem> effectList;
  Camera gameCamera;
  public GameObject effectPrefab;
  GameObject rootObject;
  public class EffectItem {
    public GameObject itemObject;
    public float animeRate;
    public float scale;
    public float speed;
    public float shift;
    public Vector3 position;
  }

  void Start () {
    rootObject = new GameObject();
    rootObject.transform.parent = base.transform;
    rootObject.transform.localPosition = Vector3.zero;
    rootObject.transform.localScale = Vector3.one;

    effectList = new List<EffectItem>();
    this.transform.localPosition = new Vector3(0, 0, 999.0f);
    //パーティクル生成
    for(int i = 0; i < effectCount; i++) {
      EffectItem item = new EffectItem();

      float scale = Random.Range(0.5f, 1f);
      item.itemObject = Instantiate(effectPrefab) as GameObject;
      item.itemObject.transform.parent = rootObject.transform;
      // A scale of 0.5 to 1 gives sprites 8 to 16 units across; the z scale is 0.
      item.itemObject.transform.localScale = new Vector3(16.0f * scale, 16.0f * scale, 0);

      int posx = Random.Range(0, 960);
      int posy = Random.Range(0, 640);
      item.position = new Vector3(posx, posy, 0);
      item.animeRate = Random.Range(0, 1.0f);
      // Speed and sway width both follow the scale: a flake at scale 0.75 falls 1.5 units per
      // frame and sways 12 units either side.
      item.speed = 2.0f * scale;
      item.shift = 16.0f * scale;

      effectList.Add(item);
    }

    //初めの頃はアクティブなカメラはワールドマップしてないはず
    gameCamera = UICamera.FindCameraForLayer((int)Talrora.ClientDefine.Layer.CameraGame).cachedCamera;
  }

  void Destroy() {
    foreach(EffectItem item in effectList.ToArray()) {
      Object.Destroy(item.itemObject);
    }
  }

  void LateUpdate () {
    if (gameCamera == null)
      return;
    if (gameCamera.active) {
      if (rootObject.active == false) {
        rootObject.SetActiveRecursively(true);
      }
    } else {
      if (rootObject.active == true) {
        rootObject.SetActiveRecursively(false);
      }
      return;
    }
    foreach(EffectItem item in effectList.ToArray()) {
      // A step of 0.005 per frame gives one full sway cycle every 200 frames.
      item.animeRate += 0.005f;
      if (item.animeRate > 1.0f) {
        item.animeRate -= 1.0f;
      }
      item.position.y -= item.speed;
      if (item.position.y < 0) {
        item.position.y += 640;
      }
      float xpos = item.position.x - gameCamera.transform.localPosition.x +
                   item.shift * Mathf.Sin(360 * item.animeRate * 0.017453292f);
      // Each axis wraps once, which is enough because the camera offset and the sway stay within
      // one area width of the range.
      if (xpos < 0.0f) {
        xpos += 960.0f;
      }
      else if (xpos > 960.0f) {
        xpos -= 960.0f;
      }
      float ypos = item.position.y - gameCamera.transform.localPosition.y;
      if (ypos < 0) {
        ypos += 640;
      }
      else if (ypos > 640) {
        ypos -= 640;
      }
      // Subtracting half the area centres it on the root: xpos 0..960 maps to -480..480 and ypos
      // 0..640 maps to -320..320.
      item.itemObject.transform.localPosition = new Vector3(xpos - 480.0f, ypos - 320.0f, 0.0f);
    }
  }
}
