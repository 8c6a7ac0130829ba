using System;
using System.Text;
using UnityEngine;
using Talrora;
using Talrora.Net;

public class Announcement : MonoBehaviour
{
    WebViewObject webViewObject;

    bool bEnd;

    void Awake()
    {
        bEnd = false;
        // The web view is put on a new root GameObject rather than on this one, so destroying the
        // announcement object does not remove it.
        GameObject obj = new GameObject("WebViewObject");
        webViewObject = (WebViewObject)obj.AddComponent<WebViewObject>();
    }

    public void InitWithUrl(string url)
    {
        webViewObject.Init
            (
                Localization.instance.Get("CONNECTION_ERROR_000"),
                string.Empty,
                (msg) => {
                    // The close message destroys only the WebViewObject component; the GameObject
                    // made in Awake stays in the scene.
                    switch (msg)
                    {
                    case "WebViewClose":
                        Destroy(webViewObject);
                        break;
                    default:
                        if(msg.Contains("http://")){
                            //ゲーム側のカメラタッチを禁止する
                            UICamera.allowInput = false;
                            FullScreenWebView obj = new GameObject("FullScreenWebView").AddComponent<FullScreenWebView>();
                            webViewObject.enabled = false;
                            obj.Init(msg , webViewObject);
                        }
                        break;
                    }
                }
            );

        UICamera cam = UICamera.FindCameraForLayer(0);
        if(cam != null){
            UnityEngine.Camera uicam = cam.cachedCamera;
            if(uicam != null){
                Vector3 posTopLeft = uicam.WorldToScreenPoint(new Vector3(200, -320 ,0)); // 左上
                Vector3 posButtomRight = uicam.WorldToScreenPoint(new Vector3(480, 320 ,0)); // 右下
                // Two UI-space points are projected to screen pixels. The first point's x and y
                // become the first two margins; the other two are screen width and height minus
                // the second point's x and y. On a 960x640 screen with projections (100, 50) and
                // (700, 600), the margins are 100, 50, 260 and 40.
                webViewObject.SetMargins((int)(posTopLeft.x), (int)(posTopLeft.y), (int)(Screen.width-posButtomRight.x), (int)(Screen.height-posButtomRight.y));
            }
        }

        // A ? and two parameters are appended directly to url: the language enum as its integer
        // and the device string in CompressString's hex form, giving
        // url?language_id=1&gid_uuid=<hex>.
        string launguage = "language_id=";
        launguage += (int)NCLanguageHelper.GetCurrentLanguage();

        string gid_uuid = "gid_uuid=";
        gid_uuid += FullScreenWebView.CompressString(FullScreenWebView.GetGidUuidString());
        webViewObject.LoadURL(url+"?"+launguage+"&"+gid_uuid);
        
        webViewObject.SetVisibility(true);
        webViewObject.SetVisibilityButton(false);

        // On macOS and iOS only, a script run on page load defines window.Unity.call. It passes a
        // message out by briefly adding an iframe whose source is unity: plus the message, then
        // removing it.
        switch (Application.platform) {
        case RuntimePlatform.OSXEditor:
        case RuntimePlatform.OSXPlayer:
        case RuntimePlatform.IPhonePlayer:

            webViewObject.EvaluateJS(
                @"window.addEventListener('load', function() {" +
                "    window.Unity = {" +
                "        call:function(msg) {" +
                "            var iframe = document.createElement('IFRAME');" +
                "            iframe.setAttribute('src', 'unity:' + msg);" +
                "            document.documentElement.appendChild(iframe);" +
                "            iframe.parentNode.removeChild(iframe);" +
                "            iframe = null;" +
                "        }" +
                "    }" +
                "}, false);");                   
            break;
        }
    }
    
}

class FullScreenWebView : MonoBehaviour
{
    WebViewObject webViewObject;

    void Awake()
    {
        // The web view sits on this component's own GameObject, so destroying that object on close
        // removes both.
        webViewObject = gameObject.AddComponent<WebViewObject>();
        webViewObject.name = this.name + " WebViewObject";
    }

    public void Init(string url,WebViewObject parentWebView)
    {
        webViewObject.Init(
                Localization.instance.Get("CONNECTION_ERROR_000"),
                "",
                (msg) =>
                {
                    switch (msg)
                    {
                        // Closing also undoes what Announcement did before creating this view: the
                        // parent view is enabled again and UI camera input is restored.
                        case "WebViewClose":
                            Destroy(webViewObject);
                            Destroy(this.gameObject);
                            //ゲーム側のカメラタッチを許可する
                            parentWebView.enabled = true;
                            UICamera.allowInput = true;
                            break;
                        default:
                            // The mailto: test runs first, so a mail link whose text also contains
                            // http goes to the mail composer. Any other message containing http,
                            // https included, opens the external browser; the rest are dropped.
                            if(msg.Contains("mailto:")){
                                MailClientExecute(msg);
                            }else if(msg.Contains("http")){
                                Application.OpenURL(msg);
                            }
                            break;
                    }
                }
        );

        webViewObject.LoadURL(url);
        webViewObject.SetVisibility(true);

        switch (Application.platform) {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.IPhonePlayer:
                
                webViewObject.EvaluateJS(
                                         @"window.addEventListener('load', function() {" +
                                         "    window.Unity = {" +
                                         "        call:function(msg) {" +
                                         "            var iframe = document.createElement('IFRAME');" +
                                         "            iframe.setAttribute('src', 'unity:' + msg);" +
                                         "            document.documentElement.appendChild(iframe);" +
                                         "            iframe.parentNode.removeChild(iframe);" +
                                         "            iframe = null;" +
                                         "        }" +
                                         "    }" +
                                         "}, false);");                   
                break;
        }
    }
    
    private void MailClientExecute(string str)
    {
        // Only the first two pieces around ? are read, so text after a second ? is lost. For
        // mailto:x?subject=Hi%20there&body=Text, the address is x, the title is Hi there and the
        // body is Text.
        string[] param_0 = str.Split(new char[]{'?'});
        
        string address = string.Empty;
        string title = string.Empty;
        StringBuilder sb = new StringBuilder();
        
        address = param_0[0].Replace("mailto:",string.Empty);
        
        if(param_0.Length==1)
        {
        }
        else
        {
            string[] param_1 = param_0[1].Split(new char[]{'&'});
            
            foreach(string param_2 in param_1)
            {
                // Each & piece is tested for subject before body, and the text after subject= or
                // body= is URL-unescaped. Several body pieces are joined with no separator, while
                // a later subject replaces an earlier one.
                if(param_2.Contains("subject"))
                {
                    System.Text.RegularExpressions.Regex regStr = new System.Text.RegularExpressions.Regex("subject=(?<m>.*)");
                    System.Text.RegularExpressions.Match match = regStr.Match(param_2);
                    
                    if(match.Success)
                    {
                        title = UnityEngine.WWW.UnEscapeURL(match.Groups["m"].Value);
                    }
                }
                else if(param_2.Contains("body"))
                {
                    System.Text.RegularExpressions.Regex regStr = new System.Text.RegularExpressions.Regex("body=(?<m>.*)");
                    System.Text.RegularExpressions.Match match = regStr.Match(param_2);
                    
                    if(match.Success)
                    {
                        sb.Append(UnityEngine.WWW.UnEscapeURL(match.Groups["m"].Value));
                    }
                }
                    
            }
        }
        // The footer is always added, even with no ? in the message, so the body is never empty.
        sb.Append("\n");
        sb.Append(Localization.instance.Get("TITLE_003") + "\n");
        sb.Append("=================\n");
        sb.Append(FullScreenWebView.CompressString(FullScreenWebView.GetGidUuidString()+"-" + ClientVersion.CurrentVersion) + "\n"); 
        sb.Append(SystemInfo.operatingSystem + "\n");
        sb.Append("=================\n");
        
        MailClient.showPopUpMailDialog(address,sb.ToString(),title, string.Empty);
    }
    
	/**
	 *  デバイス固有情報を取得
	 *  MACアドレスもあるけどルート化しないと端末ネットワーク情報取れなかったためやめた。
	 **/
	public static string GetGidUuidString(){
		string mac_address = string.Empty;
		string deviceId = SystemInfo.deviceUniqueIdentifier;
		// A null or empty identifier is turned into an empty string before it is joined to
		// mac_address with a hyphen.
		if (string.IsNullOrEmpty(deviceId))
			deviceId = string.Empty;
		
		return deviceId + "-" + mac_address;
    }

	// 暗号化処理
	public static string CompressString(string str){
    	// Empty input returns an empty string before compression. Otherwise each UTF-8 byte is
    	// XORed with one fixed constant and the result is zlib-compressed. Every compressed byte
    	// becomes two uppercase hex digits, so 0x0F gives 0F and the output is twice the
    	// compressed length.
    	byte[] source = System.Text.Encoding.UTF8.GetBytes(str);
		if (source.Length <= 0)
			return string.Empty;
		
        for (int i = 0, length = source.Length; i < length; i++)
        	source[i] = (byte)(source[i] ^ 0x9A);
		
		source = Ionic.Zlib.ZlibStream.CompressBuffer(source);
		
		var sb = new System.Text.StringBuilder();
        for( int i=0, length = source.Length; i < length; i++)
            sb.Append( source[i] .ToString ( "X2" ) );
		
		return sb.ToString();
    }
}
