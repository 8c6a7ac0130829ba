/*
 * Shows a native mail-compose popup from a temporary GameObject and blocks UI input while it is
 * open. Create builds the object and Init stores the request; Unity then calls Start, which turns
 * input off and runs the Req coroutine. Req polls until the dialog finishes and records whether it
 * completed. It then invokes the optional callback with this client and marks End, so Update turns
 * input back on and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class TALRORAMailClient : MonoBehaviour
{
    /// <summary>
    /// Set when the dialog finished without completing; callers read it through isError, usually
    /// from the completion callback.
    /// </summary>
    bool bError = false;
    public enum RequestType
    {
        Invitation,
    };

    public enum ConnectingStatus
    {
        None,
        Start,
        Wait,
        End
    };

    public delegate void DidConnectionCompletedDelegate(TALRORAMailClient mailClient);

    /// <summary>
    /// Starts as None; Update acts only once Req has set End.
    /// </summary>
    ConnectingStatus nConnectingStatus;
    RequestType nRequestType;
    DidConnectionCompletedDelegate didConnectionCompletedDelegate;

	string mailMessage;
	string mailSubject;
	string mailImageFilePath;

    public static void Create(TALRORAMailClient.RequestType _nRequestType, string _mailMessage , string _mailSubject, string _mailImageFilePath, TALRORAMailClient.DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null)
    {
        GameObject obj = new GameObject("TALRORAMailClient");
        TALRORAMailClient mailClient = obj.AddComponent<TALRORAMailClient>();

		mailClient.Init(_nRequestType , _mailMessage , _mailSubject , _mailImageFilePath, _didConnectionCompletedDelegate);
    }

	public void Init(TALRORAMailClient.RequestType _nRequestType, string _mailMessage, string _mailSubject, string _mailImageFilePath , TALRORAMailClient.DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null)
    {
		nRequestType = _nRequestType;
		didConnectionCompletedDelegate = _didConnectionCompletedDelegate;
		
		mailMessage = _mailMessage;
		mailSubject = _mailSubject;
		mailImageFilePath = _mailImageFilePath;
    }

    void Start()
    {
		UICamera.allowInput = false;
        StartCoroutine(Req(nRequestType));
    }

    void Update()
    {
        if (nConnectingStatus == ConnectingStatus.End)
        {
			UICamera.allowInput = true;
			// This runs only after the callback has returned, so the client is still alive while
			// the callback reads it.
			DestroyObject(this.gameObject);

        }
    }

    IEnumerator Req(RequestType _nRequestType)
    {
        switch (_nRequestType)
        {
            case RequestType.Invitation:
                nConnectingStatus = ConnectingStatus.Start;
                yield return StartCoroutine(Req_SendMail());
                // The callback runs before End is set, so isError already holds its final value
                // when it is called.
                if (didConnectionCompletedDelegate != null)
                {
                    didConnectionCompletedDelegate(this);
                }
                nConnectingStatus = ConnectingStatus.End;

                break;
            default:
                break;
        }

    }

    IEnumerator Req_SendMail()
    {
		bError = false;
		
        // The dialog is opened with an empty recipient.
        string email = "";
        MailClient.showPopUpMailDialog(email, mailMessage, mailSubject, mailImageFilePath);

		bool bMailDialogFinished;
		// The check comes before the yield, so even a dialog that has already finished costs one
		// frame before the result is read.
		do{
			bMailDialogFinished = MailClient.isMailDialogFinished();
			yield return null;
		}while(!bMailDialogFinished);
		
		bool bMailDialogCompleted = MailClient.isMailDialogCompleted();
		if( !bMailDialogCompleted ) {
			bError = true;	
		}
    }
	
	public bool isError(){
		return bError;	
	}

}
