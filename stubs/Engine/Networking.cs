// Stand-in for Unity's web classes (UnityEngine.Networking: UnityWebRequest, the download
// handlers, UnityWebRequestTexture, UnityWebRequestMultimedia; UnityEngine: WWW, WWWForm). Unity
// itself is not rebuilt. Requests are real HTTP made with one HttpClient; the frame loop waits for
// them in real time, and the body reaches the download handler on the frame loop once the whole
// response is in.
//
// Network setting: when the environment variable GAME_SERVER_URL is set (for example
// http://127.0.0.1:5000), every http(s) request goes to that address instead, keeping the original
// path and query: "https://kid.example/api/login?x=1" is sent to "$GAME_SERVER_URL/api/login?x=1".
// When it is not set, requests go to their address as written. file:// addresses read local files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            // Unity sends header values as they are given; non-ASCII text goes as UTF-8.
            RequestHeaderEncodingSelector = (name, request) => Encoding.UTF8,
        })
        { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        byte[] body;
        string contentType;
        UnityWebRequestAsyncOperation operation;
        /// <summary>The HTTP reason phrase of an error status, for WWW.error.</summary>
        internal string reason;
        CancellationTokenSource abort;
        bool disposed;

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds; 0 means no time limit.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest() : this(null, kHttpVerbGET) { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer());
        }

        /// <summary>Sends the form as Unity does: urlencoded when it holds no binary data,
        /// multipart otherwise.</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer());
            if (formData != null)
            {
                request.body = formData.data;
                request.contentType = formData.ContentType;
            }
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null)
                throw new ArgumentException("Cannot set a Request header with a null");
            if (operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify request headers");
            // No header name is refused here, unlike Unity, which throws when a script sets a
            // header that Unity itself controls, such as Host or Content-Length.
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new InvalidOperationException("Cannot send a UnityWebRequest that has been disposed");
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent. You cannot send it again");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            abort = new CancellationTokenSource();
            if (timeout > 0) abort.CancelAfter(TimeSpan.FromSeconds(timeout));
            Loop.AddPending(Task.Run(() => Run(abort.Token)));
            return operation;
        }

        [Obsolete("UnityWebRequest.Send() has been renamed to SendWebRequest().")]
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public void Abort()
        {
            try { abort?.Cancel(); } catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (!isDone) Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
        }

        /// <summary>The address the request really goes to, after the network setting.</summary>
        internal static Uri Target(string address)
        {
            var uri = new Uri(address, UriKind.Absolute);
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (!string.IsNullOrEmpty(server) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return new Uri(server.TrimEnd('/') + uri.PathAndQuery);
            return uri;
        }

        /// <summary>Runs on a worker thread; the outcome is handed to the frame loop.</summary>
        async Task Run(CancellationToken token)
        {
            long code = 0;
            string failure = null;
            bool httpError = false;
            byte[] data = null;
            try
            {
                Uri target = null;
                try { target = Target(url); }
                catch (Exception) { failure = "Malformed URL"; }
                if (target == null) { }
                else if (target.IsFile)
                {
                    if (File.Exists(target.LocalPath)) { data = await File.ReadAllBytesAsync(target.LocalPath, token); }
                    else failure = "Cannot connect to destination host";
                }
                else
                {
                    using (var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), target))
                    {
                        if (body != null)
                        {
                            message.Content = new ByteArrayContent(body);
                            if (contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                        }
                        foreach (var h in headers)
                        {
                            if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                            {
                                if (message.Content == null) message.Content = new ByteArrayContent(new byte[0]);
                                message.Content.Headers.Remove(h.Key);
                                message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                        }
                        using (HttpResponseMessage response = await client.SendAsync(message, token))
                        {
                            code = (long)response.StatusCode;
                            data = await response.Content.ReadAsByteArrayAsync(token);
                            if (code >= 400)
                            {
                                httpError = true;
                                reason = response.ReasonPhrase;
                                failure = "HTTP/" + response.Version.ToString(2) + " " + code + " " + reason;
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation counts as a timeout unless the request was disposed. So calling
                // Abort on its own reports "Request timeout" here, unlike Unity, which reports
                // "Request aborted" after an Abort.
                if (failure == null) failure = disposed ? "Request aborted" : "Request timeout";
                data = null;
            }
            catch (HttpRequestException ex)
            {
                failure = ex.InnerException is System.Net.Sockets.SocketException se && se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
                data = null;
            }
            catch (Exception)
            {
                failure = "Unknown Error";
                data = null;
            }
            Loop.Post(() => Complete(code, failure, httpError, data));
        }

        /// <summary>On the frame loop: the body goes to the download handler, then the
        /// operation is done.</summary>
        void Complete(long code, string failure, bool httpError, byte[] data)
        {
            responseCode = code;
            error = failure;
            isHttpError = httpError;
            isNetworkError = failure != null && !httpError;
            if (data != null && downloadHandler != null && !disposed)
            {
                bool kept;
                // As in Unity, an exception thrown by a script handler is logged and the request
                // still completes.
                try { kept = downloadHandler.Deliver(data); }
                catch (Exception ex) { Debug.LogException(ex); kept = true; }
                if (!kept)
                {
                    error = "Request aborted";
                    isNetworkError = true;
                    isHttpError = false;
                }
            }
            isDone = true;
            abort?.Dispose();
            abort = null;
            operation.Finish();
        }
    }

    /// <summary>Receives the response body. The body arrives once the response is complete.</summary>
    public class DownloadHandler : IDisposable
    {
        public bool isDone { get; private set; }
        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }

        protected virtual byte[] GetData() { return null; }
        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            // The text is always decoded as UTF-8, unlike Unity, which takes the charset from the
            // response's Content-Type header and uses UTF-8 only when none is given.
            return bytes != null && bytes.Length > 0 ? Encoding.UTF8.GetString(bytes) : "";
        }
        protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }
        protected virtual void CompleteContent() { }
        public virtual void Dispose() { }

        /// <summary>Hands the whole body over; false when the handler stopped the download.</summary>
        internal virtual bool Deliver(byte[] body)
        {
            if (body.Length > 0 && !ReceiveData(body, body.Length)) return false;
            CompleteContent();
            isDone = true;
            return true;
        }
        internal void MarkDone() { isDone = true; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        byte[] received;
        protected override byte[] GetData() { return received; }
        internal override bool Deliver(byte[] body)
        {
            received = body;
            MarkDone();
            return true;
        }
    }

    /// <summary>For handlers written in script: the body is passed to ReceiveData in pieces the
    /// size of the preallocated buffer (64 KB pieces without one).</summary>
    public class DownloadHandlerScript : DownloadHandler
    {
        readonly byte[] buffer;
        public DownloadHandlerScript() { }
        public DownloadHandlerScript(byte[] preallocatedBuffer)
        {
            if (preallocatedBuffer == null || preallocatedBuffer.Length < 1)
                throw new ArgumentException("Cannot create a preallocated-buffer DownloadHandlerScript backed by a null or zero-length array");
            buffer = preallocatedBuffer;
        }

        internal override bool Deliver(byte[] body)
        {
            int size = buffer != null ? buffer.Length : 65536;
            for (int offset = 0; offset < body.Length; offset += size)
            {
                int n = Math.Min(size, body.Length - offset);
                byte[] piece = buffer ?? new byte[n];
                Array.Copy(body, offset, piece, 0, n);
                if (!ReceiveData(piece, n)) return false;
            }
            CompleteContent();
            MarkDone();
            return true;
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        byte[] received;
        Texture2D decoded;
        /// <summary>
        /// This flag is stored but never read in this stub, so every texture stays readable. In
        /// Unity, a texture made non-readable keeps no copy of its pixels that scripts can read.
        /// </summary>
        readonly bool readable;
        public DownloadHandlerTexture() : this(true) { }
        public DownloadHandlerTexture(bool readable) { this.readable = readable; }

        /// <summary>The image's size is read from its PNG or JPEG header; data that is not an
        /// image gives an 8x8 texture.</summary>
        public Texture2D texture
        {
            get
            {
                if (decoded == null && received != null)
                {
                    decoded = new Texture2D(8, 8);
                    decoded.LoadImage(received);
                }
                return decoded;
            }
        }
        protected override byte[] GetData() { return received; }
        internal override bool Deliver(byte[] body)
        {
            received = body;
            MarkDone();
            return true;
        }
        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (!(www.downloadHandler is DownloadHandlerTexture handler))
                throw new InvalidOperationException("Invalid DownloadHandler type");
            return handler.texture;
        }
    }

    /// <summary>WAV (PCM) data is decoded into samples. Other formats are not decoded: an MP3
    /// gives a silent clip as long as its frames say, anything else an empty clip.</summary>
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        byte[] received;
        AudioClip clip;
        readonly string uri;
        readonly AudioType type;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { uri = url; type = audioType; }

        public AudioClip audioClip
        {
            get
            {
                if (clip == null && received != null) clip = AudioData.Decode(received, type, Path.GetFileNameWithoutExtension(uri ?? ""));
                return clip;
            }
        }
        protected override byte[] GetData() { return received; }
        internal override bool Deliver(byte[] body)
        {
            received = body;
            MarkDone();
            return true;
        }
        public static AudioClip GetContent(UnityWebRequest www)
        {
            if (!(www.downloadHandler is DownloadHandlerAudioClip handler))
                throw new InvalidOperationException("Invalid DownloadHandler type");
            return handler.audioClip;
        }
    }

    static class AudioData
    {
        internal static AudioClip Decode(byte[] d, AudioType type, string name)
        {
            if (d.Length >= 12 && Encoding.ASCII.GetString(d, 0, 4) == "RIFF" && Encoding.ASCII.GetString(d, 8, 4) == "WAVE")
            {
                AudioClip wav = Wav(d, name);
                if (wav != null) return wav;
            }
            if (type == AudioType.MPEG || type == AudioType.UNKNOWN)
            {
                var (frames, rate, channels, perFrame) = Mp3Frames(d);
                if (frames > 0) return AudioClip.Create(name, frames * perFrame, channels, rate, false);
            }
            return AudioClip.Create(name, 0, 1, 44100, false);
        }

        static AudioClip Wav(byte[] d, string name)
        {
            int channels = 0, rate = 0, bits = 0, pos = 12;
            while (pos + 8 <= d.Length)
            {
                string id = Encoding.ASCII.GetString(d, pos, 4);
                int size = BitConverter.ToInt32(d, pos + 4);
                int start = pos + 8;
                if (id == "fmt " && start + 16 <= d.Length)
                {
                    if (BitConverter.ToInt16(d, start) != 1) return null;
                    channels = BitConverter.ToInt16(d, start + 2);
                    rate = BitConverter.ToInt32(d, start + 4);
                    bits = BitConverter.ToInt16(d, start + 14);
                }
                else if (id == "data" && channels > 0 && (bits == 8 || bits == 16))
                {
                    int bytesPer = bits / 8;
                    int count = Math.Min(size, d.Length - start) / bytesPer;
                    var samples = new float[count - count % channels];
                    for (int i = 0; i < samples.Length; i++)
                        samples[i] = bits == 16 ? BitConverter.ToInt16(d, start + i * 2) / 32768f : (d[start + i] - 128) / 128f;
                    AudioClip clip = AudioClip.Create(name, samples.Length / channels, channels, rate, false);
                    clip.SetData(samples, 0);
                    return clip;
                }
                pos = start + size + (size & 1);
            }
            return null;
        }

        static readonly int[] Mpeg1Rates = { 44100, 48000, 32000 };
        static readonly int[,] Bitrates =
        {
            { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 },   // MPEG-1 layer III
            { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 },       // MPEG-2/2.5 layer III
        };

        /// <summary>Counts the layer III frames of an MP3 (after any ID3v2 tag).</summary>
        static (int frames, int rate, int channels, int perFrame) Mp3Frames(byte[] d)
        {
            int pos = 0, frames = 0, rate = 0, channels = 1, perFrame = 1152;
            if (d.Length > 10 && d[0] == 'I' && d[1] == 'D' && d[2] == '3')
                pos = 10 + ((d[6] & 0x7F) << 21 | (d[7] & 0x7F) << 14 | (d[8] & 0x7F) << 7 | (d[9] & 0x7F));
            while (pos + 4 <= d.Length)
            {
                if (d[pos] != 0xFF || (d[pos + 1] & 0xE0) != 0xE0) { pos++; continue; }
                int version = (d[pos + 1] >> 3) & 3;       // 3 = MPEG-1, 2 = MPEG-2, 0 = MPEG-2.5
                int layer = (d[pos + 1] >> 1) & 3;         // 1 = layer III
                int bitrateIndex = d[pos + 2] >> 4;
                int rateIndex = (d[pos + 2] >> 2) & 3;
                if (version == 1 || layer != 1 || bitrateIndex == 0 || bitrateIndex == 15 || rateIndex == 3) { pos++; continue; }
                int r = Mpeg1Rates[rateIndex] / (version == 3 ? 1 : version == 2 ? 2 : 4);
                int kbps = Bitrates[version == 3 ? 0 : 1, bitrateIndex];
                int padding = (d[pos + 2] >> 1) & 1;
                int length = version == 3 ? 144000 * kbps / r + padding : 72000 * kbps / r + padding;
                if (length < 4) { pos++; continue; }
                rate = r;
                perFrame = version == 3 ? 1152 : 576;
                channels = (d[pos + 3] >> 6) == 3 ? 1 : 2;
                frames++;
                pos += length;
            }
            return (frames, rate, channels, perFrame);
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return GetTexture(uri, false); }
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable));
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType));
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    /// <summary>Form fields for a POST, encoded as Unity does: application/x-www-form-urlencoded
    /// when there is no binary data, multipart/form-data otherwise.</summary>
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary;
        bool containsFiles;

        public WWWForm()
        {
            var chars = new char[40];
            var random = new System.Random();
            const string set = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            for (int i = 0; i < chars.Length; i++) chars[i] = set[random.Next(set.Length)];
            boundary = new string(chars);
        }

        public void AddField(string fieldName, string value)
        {
            // A null value throws, as it does in Unity.
            fields.Add((fieldName, Encoding.UTF8.GetBytes(value), null, "text/plain; charset=\"utf-8\""));
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            containsFiles = true;
            if (mimeType == null)
            {
                bool png = contents.Length > 8 && contents[0] == 0x89 && contents[1] == 0x50 && contents[2] == 0x4E && contents[3] == 0x47
                    && contents[4] == 0x0D && contents[5] == 0x0A && contents[6] == 0x1A && contents[7] == 0x0A;
                mimeType = png ? "image/png" : "application/octet-stream";
            }
            fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType));
        }

        internal string ContentType
        {
            get { return containsFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded"; }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                if (containsFiles)
                {
                    byte[] dashes = Encoding.ASCII.GetBytes("--");
                    byte[] crlf = Encoding.ASCII.GetBytes("\r\n");
                    byte[] b = Encoding.ASCII.GetBytes(boundary);
                    foreach (var f in fields)
                    {
                        ms.Write(dashes); ms.Write(b); ms.Write(crlf);
                        string head = f.fileName == null
                            ? "Content-Type: " + f.mime + "\r\nContent-disposition: form-data; name=\"" + f.name + "\"\r\n\r\n"
                            : "Content-disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n";
                        ms.Write(Encoding.UTF8.GetBytes(head));
                        ms.Write(f.value);
                        ms.Write(crlf);
                    }
                    ms.Write(dashes); ms.Write(b); ms.Write(dashes);
                }
                else
                {
                    for (int i = 0; i < fields.Count; i++)
                    {
                        if (i > 0) ms.WriteByte((byte)'&');
                        string pair = Uri.EscapeDataString(fields[i].name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(fields[i].value));
                        ms.Write(Encoding.ASCII.GetBytes(pair));
                    }
                }
                return ms.ToArray();
            }
        }
    }

    /// <summary>Unity's older web class: the constructor starts the request; yield it (or poll
    /// isDone) until it is done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public bool isDone { get { return request.isDone; } }
        /// <summary>Null while running and after a success; else the network error, or the HTTP
        /// status and its reason.</summary>
        public string error
        {
            get
            {
                if (!isDone) return null;
                if (request.isNetworkError) return request.error;
                return request.isHttpError ? request.responseCode + " " + request.reason : null;
            }
        }
        public override bool keepWaiting { get { return !isDone; } }

        public byte[] bytes
        {
            get
            {
                if (!isDone)
                {
                    Debug.LogError("You are trying to load data from a www stream which has not completed the download yet.\nYou need to yield the download or wait until isDone returns true.");
                    return new byte[0];
                }
                return request.downloadHandler.data ?? new byte[0];
            }
        }

        /// <summary>Replaces the texture's contents with the downloaded PNG or JPEG.</summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            texture.LoadImage(bytes);
        }

        public void Dispose() { request.Dispose(); }
    }
}
