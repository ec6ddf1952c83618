// Stands in for UnityEngine.Networking's UnityWebRequest: real HTTP through HttpClient.
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    /// <summary>Awaitable; the continuation comes back through the SynchronizationContext current at the await.</summary>
    public sealed class UnityWebRequestAsyncOperation
    {
        internal Task task;
        public TaskAwaiter GetAwaiter() => task.GetAwaiter();
    }

    public sealed class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();
        readonly HttpRequestMessage request;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isHttpError { get; private set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }

        UnityWebRequest(HttpRequestMessage request) { this.request = request; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(new HttpRequestMessage(HttpMethod.Get, uri));

        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            // The body is always multipart/form-data here, even with only AddField parts, whereas
            // Unity's WWWForm sends application/x-www-form-urlencoded when no binary data was
            // added.
            var body = new MultipartFormDataContent();
            foreach (var part in form.parts) part(body);
            return new UnityWebRequest(new HttpRequestMessage(HttpMethod.Post, uri) { Content = body });
        }

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Send() };

        async Task Send()
        {
            try
            {
                using var response = await client.SendAsync(request).ConfigureAwait(false);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    isHttpError = true;
                    error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                // This is the .NET exception's message, not Unity's own wording for network
                // failures.
                error = e.Message;
            }
        }
    }
}
