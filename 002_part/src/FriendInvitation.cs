/*
 * Builds the invitation screen. It chooses a normal or special panel from the cached invite info,
 * wires the panel's buttons to this component by method name, and shows the invite code. Each
 * share handler formats a localised message, using the no-ID text key for normal invitations, and
 * passes it to a Twitter, Facebook, game-center or mail wrapper. Twitter and Facebook ask for
 * confirmation first and show a success popup when done. Back fades out to the friend list scene.
 */
using System;
using Talrora.Net.Cache;
using UnityEngine;
using Talrora;
using Talrora.Net;

public class FriendInvitation : MonoBehaviour {
    public GameObject prefabFriendList_Invitation;
    public GameObject prefabFriendList_Invitation2;
    public Texture2D twitterIcon;

    enum INVITATION_TYPE
    {
        NORMAL,
        SPECIAL
    }

    /// <summary>
    /// Starts as NORMAL, its zero value, and stays NORMAL when no invite info is cached.
    /// </summary>
    INVITATION_TYPE invitationType;
    String invitationMessage;
    String invitationImageFilePath;
    string invitationMailSubject;
    string invitationId;
    roc_invite_info inviteInfo;

    // Use this for initialization
    void Start()
    {

        // Each share handler replaces the message and subject set here before use; the image path
        // is kept and used by the mail handler.
        this.invitationMessage = "Sample invitation" + DateTime.Now.ToString(); 
        this.invitationImageFilePath = getImageFilePath("icon01_tw.png");
        this.invitationMailSubject = "Sample invitation(subject)";

        GameObject parent = this.transform.FindChild("FriendInvitation").gameObject;
        GameObject inv = null;

        inviteInfo = TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_invite_info) as roc_invite_info;

        if (inviteInfo != null)
        {
            // An invite_flag of 1 selects the special panel; any other value keeps the normal one.
            invitationType = inviteInfo.invite_flag == 1 ? INVITATION_TYPE.SPECIAL : INVITATION_TYPE.NORMAL;
        }

        switch (invitationType)
        {
            // Normal invitations use an empty id, so every formatted message receives an empty
            // string in its format slot.
            case INVITATION_TYPE.NORMAL: inv = Instantiate(this.prefabFriendList_Invitation) as GameObject; invitationId = string.Empty; break;
            case INVITATION_TYPE.SPECIAL: inv = Instantiate(this.prefabFriendList_Invitation2) as GameObject; invitationId = inviteInfo.invite_code; break;
        }

        // The buttons below send their clicks back to this object, calling the methods named in
        // functionName.
        inv.transform.parent = parent.transform;

        inv.transform.FindChild("Button_back").gameObject.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
        inv.transform.FindChild("Button_back").gameObject.GetComponentInChildren<UIButtonMessage>().functionName = "OnClickBack";

        inv.transform.FindChild("Button_twitter").gameObject.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
        inv.transform.FindChild("Button_twitter").gameObject.GetComponentInChildren<UIButtonMessage>().functionName = "OnClickTwitter";

        inv.transform.FindChild("Button_FaceBook").gameObject.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
        inv.transform.FindChild("Button_FaceBook").gameObject.GetComponentInChildren<UIButtonMessage>().functionName = "OnClickFacebook";

        // The game-center button is hidden, so OnClickGameCenter is not wired from this panel.
        inv.transform.FindChild("Button_GameCenter").gameObject.SetActiveRecursively(false);

        inv.transform.FindChild("Button_Mail").gameObject.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
        inv.transform.FindChild("Button_Mail").gameObject.GetComponentInChildren<UIButtonMessage>().functionName = "OnClickMail";


        // The id label and copy button are each looked up with a null check, so a panel without
        // them still finishes setup.
        Transform tmp = inv.transform.FindChild("Pnl_S/Label_invitationID2");
        if (null != tmp)
        {
            tmp.gameObject.GetComponentInChildren<UISysFontLabel>().Text = invitationId;
        }

        tmp = inv.transform.FindChild("Button_IDcopy");
        if (null != tmp)
        {
            tmp.gameObject.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
            tmp.gameObject.GetComponentInChildren<UIButtonMessage>().functionName = "CopyInvitationId";
        }

        // Input is re-enabled only after the fade-in completes.
        Fade.SharedInstance.In(
            0.5f,
            () =>
            {
                UICamera.allowInput = true;
            }
        );
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static string getImageFilePath(string fileName)
    {
        // The prefix is empty, so the name comes back unchanged; for example, icon01_tw.png stays
        // icon01_tw.png.
        string rtn = string.Empty;

        return rtn + fileName;
    }

    public void OnClickBack()
    {
        Fade.SharedInstance.Out(
            0.5f,
            () =>
            {
                TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_FriendList", null);
            }
        );
    }

    public void OnClickTwitter()
    {
        PopUpWindowFactory.CreateYesNo(string.Format(Localization.instance.Get("FRIENDLIST_018")),
            sendTwitterInvitation,
            () => { },
            false);
    }

    //-- twitter.
    void sendTwitterInvitation()
    {
        // Special invitations use INVITE_TW with the code filled in; normal ones use
        // INVITE_NO_ID_TW with an empty id.
        this.invitationMessage = string.Format(Localization.instance.Get(this.invitationType == INVITATION_TYPE.NORMAL ? "INVITE_NO_ID_TW" : "INVITE_TW"), this.invitationId);

        // A copy of the icon is encoded to PNG bytes and destroyed in the callback, whether or not
        // the request failed.
        Texture2D tex = Instantiate(this.twitterIcon) as Texture2D;
        Byte[] texBytes = tex.EncodeToPNG();

        TALRORATwitter.Create(
            TALRORATwitter.RequestType.InvitationWithRawImage,
            invitationMessage,
            texBytes,
            delegate(TALRORATwitter twitter)
            {
                Destroy(tex);

                // On error no popup appears and input is left as it was.
                if (twitter.isError())
                {
                    return;
                }
                PopUpWindowFactory.CreateOk(
                    string.Format(Localization.instance.Get("FRIENDLIST_016")),
                    () => { UICamera.allowInput = true; },
                    false);
            }
        );
    }

    public void OnClickFacebook()
    {
        PopUpWindowFactory.CreateYesNo(string.Format(Localization.instance.Get("FRIENDLIST_017")),
            sendFacebookInvitation,
            () => { },
            false);
    }
    
    //--fb.
    void sendFacebookInvitation()
    {
        string versionApiServer = TalroraApp.SharedInstance.VersionManager.GetApiServer();
        // Without an API server address there is no thumbnail URL, so the invitation is dropped
        // without any message.
        if (string.IsNullOrEmpty(versionApiServer))
        {
            return;
        }
        // The thumbnail is fetched from the API server's icon path, and the link comes from the
        // SNS_URL localised string.
        string thumbnailUrl = versionApiServer + "/data/img/icon/icon01_fb.png";
        string linkUrl = Localization.instance.Get("SNS_URL");
        string invitationMessage = string.Format(Localization.instance.Get("INVITE_NAME"));

        String caption = string.Format(Localization.instance.Get("INVITE_FB_CAPTION"));
        string invitationFBMessage = string.Format(Localization.instance.Get(this.invitationType == INVITATION_TYPE.NORMAL ? "INVITE_NO_ID_FB_DESCRIPTION" : "INVITE_FB_DESCRIPTION"), this.invitationId);

        TALRORAFacebook.CreateRequestInvitationWithThumbnail(
            TALRORAFacebook.RequestType.InvitationWithThumbnail,
            thumbnailUrl,
            linkUrl,
            invitationMessage,
            caption,
            invitationFBMessage,
            delegate(TALRORAFacebook facebook)
            {
                if (facebook.isError())
                {
                    return;
                }
                PopUpWindowFactory.CreateOk(
                    string.Format(Localization.instance.Get("FRIENDLIST_015")),
                    () => { UICamera.allowInput = true; },
                    false);
            }
        );
    }

    public void OnClickGameCenter()
    {
        this.invitationMessage = string.Format(Localization.instance.Get(this.invitationType == INVITATION_TYPE.NORMAL ? "INVITE_NO_ID_SNS" : "INVITE_SNS"), this.invitationId);
        TALRORAGameCenter.Create(
            TALRORAGameCenter.RequestType.Invitation,
            invitationMessage,
            null
        );
    }

    public void OnClickMail()
    {
        this.invitationMessage = string.Format(Localization.instance.Get(this.invitationType == INVITATION_TYPE.NORMAL ? "INVITE_NO_ID_MAIL" : "INVITE_MAIL"), this.invitationId);
        // The subject is the INVITE_NAME string, and the attachment is the image path set in
        // Start.
        this.invitationMailSubject = string.Format(Localization.instance.Get("INVITE_NAME"));

        TALRORAMailClient.Create(
            TALRORAMailClient.RequestType.Invitation,
            invitationMessage,
            invitationMailSubject,
            invitationImageFilePath,
            null
        );
    }

    void CopyInvitationId()
    {
        // The clipboard receives the INVITE_ID_002 text immediately followed by the id, with no
        // separator.
        PasteBoardPlugin.Set(Localization.instance.Get("INVITE_ID_002") + invitationId);
        PopUpWindowFactory.CreateOkLocalize("FRIENDLIST_021", null, false);
    }
}
