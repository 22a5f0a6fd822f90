// Stand-in for Unity's WWW and WWWForm: the request completes when constructed (file: URLs read from disk,
// http(s): through HttpClient), so isDone is true at once; text/bytes/error/texture/responseHeaders as in Unity.
// A relative URL is taken relative to the game server's address, the events URL (com.dh.hero.UnityBridge), as the
// server's events name their images (stubs/server/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine;

public class WWW : IDisposable
{
    static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    Texture2D tex;

    public string url { get; }
    public byte[] bytes { get; private set; } = new byte[0];
    public string error { get; private set; }
    public bool isDone => true;
    public float progress => 1;
    public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
    public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
    public Texture2D texture
    {
        get
        {
            if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(bytes); }
            return tex;
        }
    }

    public WWW(string url) : this(url, (HttpContent)null, null) { }
    public WWW(string url, WWWForm form) : this(url, form.Content(), null) { }
    public WWW(string url, byte[] postData) : this(url, new ByteArrayContent(postData), null) { }
    public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, new ByteArrayContent(postData), headers) { }

    WWW(string url, HttpContent body, Dictionary<string, string> headers)
    {
        this.url = url;
        try
        {
            var uri = Uri.TryCreate(url, UriKind.Absolute, out var abs) ? abs : new Uri(new Uri(com.dh.hero.UnityBridge.getConfigUrl()), url);
            if (uri.IsFile) { bytes = File.ReadAllBytes(uri.LocalPath); return; }
            var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, uri) { Content = body };
            if (headers != null)
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && body != null)
                    {
                        body.Headers.Remove(h.Key);
                        body.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
            // The request blocks the calling thread, for up to the client's ten-second timeout,
            // where Unity's WWW downloads in the background.
            using var response = http.Send(request);
            using var ms = new MemoryStream();
            response.Content.ReadAsStream().CopyTo(ms);
            bytes = ms.ToArray();
            foreach (var h in response.Headers.Concat(response.Content.Headers))
                responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
            if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
        }
        catch (Exception e) { error = e.Message; }
    }

    public void Dispose() { }
}

public class WWWForm
{
    readonly List<(string field, byte[] data, string file, string mime)> parts = new List<(string, byte[], string, string)>();
    bool binary;

    public void AddField(string fieldName, string value) => parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
    public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
    {
        binary = true;
        parts.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
    }
    public byte[] data => Content().ReadAsByteArrayAsync().GetAwaiter().GetResult();

    // url-encoded, or multipart/form-data once binary data is added (as Unity does).
    internal HttpContent Content()
    {
        if (!binary) return new FormUrlEncodedContent(parts.Select(p => new KeyValuePair<string, string>(p.field, Encoding.UTF8.GetString(p.data))));
        var multipart = new MultipartFormDataContent();
        foreach (var p in parts)
        {
            var c = new ByteArrayContent(p.data);
            if (p.mime != null) c.Headers.ContentType = new MediaTypeHeaderValue(p.mime);
            if (p.file != null) multipart.Add(c, p.field, p.file); else multipart.Add(c, p.field);
        }
        return multipart;
    }
}
