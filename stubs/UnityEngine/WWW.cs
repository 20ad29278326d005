// Stand-in for the Unity engine: WWW and WWWForm, real HTTP through one shared HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private volatile bool done;
        private string err;
        private byte[] body = new byte[0];

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage msg;
            try
            {
                msg = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            }
            catch (Exception e)
            {
                err = e.Message;
                done = true;
                return;
            }
            string contentType = "application/x-www-form-urlencoded";
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                    else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            if (postData != null)
            {
                msg.Content = new ByteArrayContent(postData);
                msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            Task.Run(() => Send(msg));
        }

        private async Task Send(HttpRequestMessage msg)
        {
            try
            {
                using (HttpResponseMessage res = await client.SendAsync(msg))
                {
                    body = await res.Content.ReadAsByteArrayAsync();
                    if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                err = "Cannot connect to destination host (" + e.Message + ")";
            }
            finally
            {
                msg.Dispose();
                done = true;
            }
        }

        public string url { get; private set; }

        public override bool keepWaiting { get { return !done; } }

        public string error { get { return done ? err : null; } }

        public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }

        // A new texture from the downloaded PNG (an 8x8 blank one if the bytes are not an image).
        public Texture2D texture
        {
            get
            {
                // If the bytes are not an image, this stays a blank 8x8 texture, where Unity gives
                // a small question-mark image.
                Texture2D tex = new Texture2D(8, 8);
                if (done) tex.LoadImage(body);
                return tex;
            }
        }

        public Texture2D textureNonReadable { get { return texture; } }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (done) tex.LoadImage(body);
        }

        /// <summary>
        /// Does nothing, so a pending request keeps running, while Unity's Dispose aborts a
        /// download that is still in progress.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class WWWForm
    {
        private readonly StringBuilder fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (fields.Length > 0) fields.Append('&');
            fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }
    }
}
