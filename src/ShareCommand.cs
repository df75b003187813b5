/*
 * Handles share notifications arriving through Excute. ShareAPP shares a fixed app image with
 * links that carry the current case id. ShareReport and ShareCase first capture a screenshot in a
 * coroutine, with the QR code overlaid, and then share that file. Each share sets task_name and
 * routes the SDK result to ShareResultHandler, which shows a notice in WarningView. The
 * constructor looks up the ShareSDK component and the QR code, so GameManager and a QRCodeImage
 * child of the UI root must exist first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using cn.sharesdk.unity3d;

public class ShareCommand : ICommand
{
  private ShareSDK shareSDK = null;
  private string appUrl = string.Empty;
  private string task_name;
  
  ShareContent content = new ShareContent();
  public string aimUrl = "http://a.app.qq.com/o/simple.jsp?pkgname=cn.renvanex.Treatment3D";

  public string ShareInfo = "欢迎使用杏林学堂。";
  public string shareURL = String.Empty;

  private Transform QRCode;

  public ShareCommand () {
    if (null == shareSDK) {
      // Fetches the ShareSDK component and caches the QR code transform that SavePhoto toggles.
      shareSDK = GameObject.Find("GameManager").GetComponent<ShareSDK>();
      GetQRCode();
    }
  }

  // 接收游戏的截图并分享
  public void ShareReceive(string caseid) {
    // A null or empty case id cancels the share; otherwise the id is written into the current
    // case, which must already exist.
    if (string.IsNullOrEmpty(caseid)) {
      return;
    }

    GlobalInformation.cur_Case.Id = caseid;
    GlobalInformation.isFirstLoadMain = false;

    // hh is the 12-hour clock hour, so a capture at 14:05:09 contributes 020509 to the name.
    string photoname = "report" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".png";

    Facade.Instance.StartCoroutine(SavePhoto(photoname));
  }

  /// <summary>
  /// 对app分享
  /// </summary>
  public void ShareAPP()
  {
    task_name = "appShare";
    shareSDK.shareHandler = ShareResultHandler;

    content = new ShareContent();
    content.SetShareType(ContentType.Image);
    content.SetText(ShareInfo);
    content.SetTitle("杏林学堂 互动式病例学习平台");
    // Links get a case_id query parameter only when a current case is set.
    if (null != GlobalInformation.cur_Case) {
      content.SetTitleUrl(aimUrl + "&case_id=" + GlobalInformation.cur_Case.Id);
      content.SetSiteUrl(aimUrl + "&case_id=" + GlobalInformation.cur_Case.Id);
      content.SetUrl(aimUrl + "&case_id=" + GlobalInformation.cur_Case.Id);
    } else {
      content.SetTitleUrl(aimUrl);
      content.SetSiteUrl(aimUrl);
      content.SetUrl(aimUrl);
    }
    content.SetSite("杏林学堂 互动式病例学习平台");
    content.SetImageUrl("http://p19.qhimg.com/bdm/128_128_/t01fc501deac99e2c21.png");

    shareSDK.ShowPlatformList(null, content, 100, 100);
  }

  private IEnumerator SavePhoto(string name) {

    // The QR code is shown before the capture so it appears in the screenshot, and it is hidden
    // again once the file exists.
    ShowQRCode(true);
    string path = Application.persistentDataPath + "/" + name;
    Application.CaptureScreenshot(name);
    // The screenshot file is written after the call returns, so it is polled every 0.05 seconds
    // before being used as the image path.
    while (!GlobalMethods.FileExists(path)) {
      yield return new WaitForSeconds(0.05f);
    }
    ShowQRCode(false);

    task_name = "reportShare";
    shareSDK.shareHandler = ShareResultHandler;
    // Share message to platform
    content = new ShareContent();

    content.SetShareType(ContentType.Image);
    content.SetTitle("杏林学堂 互动式病例学习平台");
    // From here on the current case must be non-null, because its id is appended to every link.
    content.SetTitleUrl(aimUrl + "&case_id="+ GlobalInformation.cur_Case.Id);
    content.SetSiteUrl(aimUrl + "&case_id=" + GlobalInformation.cur_Case.Id);

    content.SetSite("杏林学堂");
    content.SetText(ShareInfo);

    content.SetSite("杏林学堂");
    content.SetSiteUrl(aimUrl + "&case_id=" + GlobalInformation.cur_Case.Id);
    content.SetTitleUrl(aimUrl + "&case_id=" + GlobalInformation.cur_Case.Id);
    content.SetImagePath(path);

    //对QQ空间、QQ定制分享内容
    ShareContent qqShareParams = new ShareContent();
    qqShareParams.SetShareType(ContentType.Image);
    qqShareParams.SetText(ShareInfo);
    qqShareParams.SetTitle("杏林学堂 互动式病例学习平台");
    qqShareParams.SetSite("杏林学堂");
    qqShareParams.SetSiteUrl(aimUrl + "&case_id=" + GlobalInformation.cur_Case.Id);
    qqShareParams.SetTitleUrl(aimUrl + "&case_id=" + GlobalInformation.cur_Case.Id);
    qqShareParams.SetImagePath(path);

    //QQ空间
    content.SetShareContentCustomize(PlatformType.QZone, qqShareParams);
    //QQ
    content.SetShareContentCustomize(PlatformType.QQ, qqShareParams);
    //显示分享列表
    shareSDK.ShowPlatformList(null, content, 100, 100);
  }


  /// <summary>
  /// 对病历报告截图，分享出去
  /// </summary>
  private void ShareReport(){
    string photoname = "report" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".png";

    Facade.Instance.StartCoroutine(SavePhoto(photoname));
  }


  void ShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
  {
    // Any state other than Success, Fail or Cancel shows no notice.
    if (state == ResponseState.Success)
    {
      WindowInfo windowInfo = new WindowInfo("分享 成功!", null, null);
      Facade.Instance.ExcuteToView(new INotifier("WarningView", "ShowWarningView", windowInfo));
    }
    else if (state == ResponseState.Fail)
    {
      WindowInfo windowInfo = new WindowInfo("分享 失败!", null, null);
      Facade.Instance.ExcuteToView(new INotifier("WarningView", "ShowWarningView", windowInfo));
    }
    else if (state == ResponseState.Cancel)
    {
      WindowInfo windowInfo = new WindowInfo("分享 取消!", null, null);
      Facade.Instance.ExcuteToView(new INotifier("WarningView", "ShowWarningView", windowInfo));
    }
 
  }


  private IEnumerator ShareIE()
  {
    Dictionary<string,string> _header = new Dictionary<string, string>();
    _header.Add("Authorization",AppConst.UserId);

    WWWForm form = new WWWForm();
    form.AddField("task_name", task_name);

    // Posts task_name as a form field to shareURL, with the user id as the Authorization header.
    WWW _www = new WWW(shareURL, form.data, _header);

    yield return _www;

    try
    {
      // A missing header, an unreadable body or any other exception falls through to the catch,
      // which shows the exception message instead.
      string responseCode = _www.responseHeaders["SERVER-RESPONSE-CODE"].ToString();
      if (responseCode == "200")
      {
        WindowInfo windowInfo = new WindowInfo("分享成功", null, null);
        Facade.Instance.ExcuteToView(new INotifier("WarningView", "ShowWarningView", windowInfo));
      }
      else
      {
        string errorMsg = Boomlagoon.JSON.JSONObject.Parse(_www.text).GetString("message");
        WindowInfo windowInfo = new WindowInfo(errorMsg, null, null);
        Facade.Instance.ExcuteToView(new INotifier("WarningView", "ShowWarningView", windowInfo));
      }
    }
    catch (Exception ex)
    {
      WindowInfo windowInfo = new WindowInfo(ex.Message, null, null);
      Facade.Instance.ExcuteToView(new INotifier("WarningView", "ShowWarningView", windowInfo));
    }
  }
    
    /// <summary>
    /// QQ二维码
    /// </summary>
    Transform GetQRCode(){
        if (null == QRCode) {
            QRCode = GameManager.UIRoot.Find("QRCodeImage");
        }
        return QRCode;
    }
    
    void ShowQRCode(bool _show){
        if(_show){
            // The last sibling draws on top of its sibling UI elements, and the first sibling puts
            // the QR code back underneath; the Image is enabled or disabled to match.
            QRCode.SetAsLastSibling();
        }else{
            QRCode.SetAsFirstSibling();
        }
        QRCode.GetComponent<UnityEngine.UI.Image>().enabled = _show;
    }

	public void Excute (INotifier _inotifier)
	{
		// ShareCase passes the notifier body as text to serve as the case id, and unknown names
		// are ignored.
		switch (_inotifier.Name) {
		case "ShareReport":
			ShareReport();
			break;
        case "ShareCase":
            ShareReceive(_inotifier.Body.ToString());
            break;
        case "ShareAPP":
            ShareAPP();
            break;
		}
	}
}
