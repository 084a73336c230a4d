// Stand-in for Unity (UnityEngine.WWW): real HTTP through HttpClient, completed at once. Every
// request goes to the address in the GAME_SERVER_URL environment variable, path and query kept, so
// no run calls the hosts that the code names; without it a request fails without being sent.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        public const string ServerSetting = "GAME_SERVER_URL";
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly byte[] bytes = new byte[0];
        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            string target = Environment.GetEnvironmentVariable(ServerSetting);
            Engine.Log((postData == null ? "GET " : "POST ") + url);
            bool binary = false;
            try
            {
                if (string.IsNullOrEmpty(target)) throw new InvalidOperationException(ServerSetting + " is not set");
                Uri to = new Uri(new Uri(target), new Uri(url).PathAndQuery);
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? System.Net.Http.HttpMethod.Get : System.Net.Http.HttpMethod.Post, to);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                using (HttpResponseMessage response = client.Send(request))
                using (MemoryStream body = new MemoryStream())
                {
                    response.Content.ReadAsStream().CopyTo(body);
                    bytes = body.ToArray();
                    string type = response.Content.Headers.ContentType?.MediaType ?? "text/plain";
                    binary = !type.StartsWith("text/") && !type.EndsWith("json");
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                error = e.Message;
            }
            text = Encoding.UTF8.GetString(bytes);
            isDone = true;
            string answer = error ?? (binary ? bytes.Length + " bytes" : text);
            Engine.Log("  answer: " + (answer.Length > 160 ? answer.Substring(0, 160) + "..." : answer));
        }

        /// <summary>A PNG answer as a texture sized from its header; anything else gives null.</summary>
        public Texture2D texture
        {
            get
            {
                // A non-PNG answer gives null here, unlike Unity's WWW, which gives a small
                // question-mark texture. A PNG here is only sized from its header, where Unity
                // loads the pixels.
                if (bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G') return null;
                return new Texture2D(BigEndian(16), BigEndian(20));
            }
        }

        int BigEndian(int at) { return bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3]; }

        /// <summary>
        /// Dispose does nothing here, unlike Unity's WWW, which stops a running download and frees
        /// its resources.
        /// </summary>
        public void Dispose() { }
    }
}
