// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm, sent for real over HTTP.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWWForm
    {
        class Field
        {
            public string name, value, fileName, mimeType;
            public byte[] data;
        }

        readonly List<Field> fields = new List<Field>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new Field { name = fieldName, value = value });
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            fields.Add(new Field { name = fieldName, data = contents, fileName = fileName ?? "file.dat", mimeType = mimeType ?? "application/octet-stream" });
        }

        // Url-encoded, or multipart/form-data once it holds binary data (as Unity sends it).
        internal HttpContent Content()
        {
            if (!fields.Exists(f => f.data != null))
                return new FormUrlEncodedContent(fields.ConvertAll(f => new KeyValuePair<string, string>(f.name, f.value)));
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (Field f in fields)
            {
                if (f.data == null)
                {
                    content.Add(new StringContent(f.value ?? ""), f.name);
                    continue;
                }
                ByteArrayContent file = new ByteArrayContent(f.data);
                file.Headers.ContentType = MediaTypeHeaderValue.Parse(f.mimeType);
                content.Add(file, f.name, f.fileName);
            }
            return content;
        }
    }

    // The request runs in the background from the constructor; a coroutine yielding it resumes once
    // isDone. error is null on success, else the failure or the HTTP status ("404 Not Found").
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false });

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        string responseText = "";
        string responseError;

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            HttpContent content = form.Content();
            Task.Run(() => Send(content));
        }

        async Task Send(HttpContent content)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                {
                    responseText = await response.Content.ReadAsStringAsync(cancel.Token);
                    if (!response.IsSuccessStatusCode)
                        responseError = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                responseError = e.Message;
            }
            done = true;
        }

        public string url { get; private set; }

        public bool isDone { get { return done; } }

        public string text { get { return responseText; } }

        public string error { get { return responseError; } }

        public override bool keepWaiting { get { return !done; } }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
