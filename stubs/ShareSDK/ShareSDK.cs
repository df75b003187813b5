// Stand-in for the ShareSDK social sharing plug-in (cn.sharesdk.unity3d): logs the content it would share and answers the handler with success.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { Unknown = 0, QZone = 6, QQ = 24 }
    public enum ResponseState { Begin = 0, Success = 1, Fail = 2, Cancel = 3 }
    public enum ContentType { Auto = 0, Text = 1, Image = 2, Webpage = 4 }

    /// <summary>What to share; keeps every value its setters get (keys: text, title, titleUrl, siteUrl, url, site, imageUrl, imagePath, type).</summary>
    public class ShareContent
    {
        public readonly Hashtable Params = new Hashtable();
        public readonly Dictionary<PlatformType, ShareContent> Customized = new Dictionary<PlatformType, ShareContent>();

        public void SetText(string v) { Params["text"] = v; }
        public void SetTitle(string v) { Params["title"] = v; }
        public void SetTitleUrl(string v) { Params["titleUrl"] = v; }
        public void SetSiteUrl(string v) { Params["siteUrl"] = v; }
        public void SetUrl(string v) { Params["url"] = v; }
        public void SetSite(string v) { Params["site"] = v; }
        public void SetImageUrl(string v) { Params["imageUrl"] = v; }
        public void SetImagePath(string v) { Params["imagePath"] = v; }
        public void SetShareType(ContentType v) { Params["type"] = v; }
        public void SetShareContentCustomize(PlatformType platform, ShareContent content) { Customized[platform] = content; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (string k in new[] { "type", "title", "text", "titleUrl", "siteUrl", "url", "site", "imageUrl", "imagePath" })
                if (Params.ContainsKey(k)) sb.Append(k).Append('=').Append(Params[k]).Append("; ");
            foreach (var c in Customized) sb.Append('[').Append(c.Key).Append(": ").Append(c.Value).Append("] ");
            return sb.ToString().TrimEnd();
        }
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        public EventHandler shareHandler;
        /// <summary>The content of the last ShowPlatformList call.</summary>
        public ShareContent LastContent { get; private set; }
        int m_ReqID;

        /// <summary>Logs the content (a null platform list means every platform), then reports success to shareHandler.</summary>
        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            int reqID = ++m_ReqID;
            LastContent = content;
            string names = platforms == null ? "all" : string.Join(",", System.Array.ConvertAll(platforms, p => p.ToString()));
            Debug.Log("ShareSDK share #" + reqID + " platforms=" + names + " at (" + x + "," + y + "): " + content);
            PlatformType chosen = platforms != null && platforms.Length > 0 ? platforms[0] : PlatformType.Unknown;
            if (shareHandler != null) shareHandler(reqID, ResponseState.Success, chosen, new Hashtable(content.Params));
            return reqID;
        }
    }
}
