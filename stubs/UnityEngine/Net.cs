// Stand-in for the Unity engine (UnityEngine.dll): WWW and WWWForm over real HTTP, and the XR
// module with no headset present.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0)
            {
                body.Append('&');
            }
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? string.Empty));
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
    }

    /// <summary>An HTTP request made on a worker thread; a coroutine that yields it waits until isDone.</summary>
    public class WWW : IDisposable
    {
        private volatile bool done;
        private string m_Text = string.Empty;
        private string m_Error;

        public readonly string url;

        public WWW(string url) : this(url, (byte[])null) { }

        public WWW(string url, WWWForm form) : this(url, form.data) { }

        private WWW(string url, byte[] postData)
        {
            this.url = url;
            new Thread(() => Fetch(postData)) { IsBackground = true }.Start();
        }

        private void Fetch(byte[] postData)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Proxy = null;
                if (postData != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    using (Stream s = request.GetRequestStream())
                    {
                        s.Write(postData, 0, postData.Length);
                    }
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    m_Text = reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            done = true;
        }

        public bool isDone { get { return done; } }
        public string text { get { return done ? m_Text : string.Empty; } }
        public string error { get { return done ? m_Error : null; } }

        public void Dispose() { }
    }
}

namespace UnityEngine.XR
{
    public enum XRNode { LeftEye, RightEye, CenterEye, Head, LeftHand, RightHand }

    public static class XRSettings
    {
        public static bool enabled;
    }

    public static class XRDevice
    {
        public static bool isPresent { get { return false; } }
    }

    public static class InputTracking
    {
        public static Quaternion GetLocalRotation(XRNode node) { return Quaternion.identity; }
    }
}
