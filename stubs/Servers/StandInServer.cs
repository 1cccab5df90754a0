// Stand-in for the servers the game calls: one HTTP listener on 127.0.0.1 with a route table.
// Each server area registers its routes in a file of its own; they answer from what was uploaded or placed in the folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class StandInServer : IDisposable
{
    public class Request
    {
        public string Method;
        public string Path;                                   // without the query
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public Dictionary<string, (string fileName, byte[] data)> Files = new Dictionary<string, (string, byte[])>();
        public byte[] Body;
    }

    public class Reply
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = new byte[0];

        public static Reply Text(string text, int status = 200) => new Reply { Status = status, Body = Encoding.UTF8.GetBytes(text) };
        public static Reply Json(string json) => new Reply { ContentType = "application/json", Body = Encoding.UTF8.GetBytes(json) };
        public static Reply Bytes(byte[] data, string type) => new Reply { ContentType = type, Body = data };
        public static Reply NotFound() => Text("Not Found", 404);
    }

    readonly HttpListener listener = new HttpListener();
    readonly List<(string method, string prefix, Func<Request, Reply> handler)> routes = new List<(string, string, Func<Request, Reply>)>();

    /// <summary>Folder the servers answer from and keep uploads in.</summary>
    public readonly string Folder;
    public readonly string Url;
    /// <summary>Every request as "METHOD /path?query", in order.</summary>
    public readonly List<string> Requests = new List<string>();

    public StandInServer(string folder, int port = 0)
    {
        Folder = folder;
        Directory.CreateDirectory(folder);
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Url = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(Url + "/");
        GameServer.Register(this);
        CatalogueServer.Register(this);
        AssetServer.Register(this);
        LevelServer.Register(this);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>Routes a method and path prefix ("GET", "/lih/connect.php") to a handler; the longest prefix wins.</summary>
    public void Route(string method, string prefix, Func<Request, Reply> handler)
    {
        routes.Add((method, prefix, handler));
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }
    }

    void Answer(HttpListenerContext context)
    {
        Reply reply;
        try
        {
            Request request = Read(context.Request);
            lock (Requests) Requests.Add(request.Method + " " + context.Request.Url.PathAndQuery);
            Func<Request, Reply> handler = null;
            int best = -1;
            foreach (var route in routes)
            {
                if (route.method == request.Method && request.Path.StartsWith(route.prefix, StringComparison.Ordinal) && route.prefix.Length > best)
                {
                    handler = route.handler;
                    best = route.prefix.Length;
                }
            }
            lock (this) reply = handler != null ? handler(request) : Reply.NotFound();
        }
        catch (Exception e)
        {
            reply = Reply.Text(e.Message, 500);
        }
        context.Response.StatusCode = reply.Status;
        context.Response.ContentType = reply.ContentType;
        context.Response.ContentLength64 = reply.Body.Length;
        context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
        context.Response.Close();
    }

    static Request Read(HttpListenerRequest r)
    {
        Request request = new Request { Method = r.HttpMethod, Path = r.Url.AbsolutePath };
        foreach (string key in r.QueryString.AllKeys)
        {
            if (key != null) request.Query[key] = r.QueryString[key];
        }
        using (MemoryStream body = new MemoryStream())
        {
            r.InputStream.CopyTo(body);
            request.Body = body.ToArray();
        }
        string type = r.ContentType ?? string.Empty;
        if (type.StartsWith("application/x-www-form-urlencoded"))
        {
            foreach (string pair in Encoding.UTF8.GetString(request.Body).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                request.Form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
            }
        }
        else if (type.StartsWith("multipart/form-data"))
        {
            ReadMultipart(request, type.Substring(type.IndexOf("boundary=") + 9).Trim('"'));
        }
        return request;
    }

    // Splits a multipart body into text fields and files (a part with a filename).
    static void ReadMultipart(Request request, string boundary)
    {
        byte[] body = request.Body;
        byte[] marker = Encoding.ASCII.GetBytes("--" + boundary);
        int start = IndexOf(body, marker, 0);
        while (start >= 0)
        {
            int headerStart = start + marker.Length + 2;
            int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headerStart);
            int next = IndexOf(body, marker, headerStart);
            if (headerEnd < 0 || next < 0) break;
            string headers = Encoding.UTF8.GetString(body, headerStart, headerEnd - headerStart);
            byte[] data = new byte[next - 2 - (headerEnd + 4)];
            Array.Copy(body, headerEnd + 4, data, 0, data.Length);
            string name = Attribute(headers, "name");
            string fileName = Attribute(headers, "filename");
            if (name != null)
            {
                if (fileName != null) request.Files[name] = (fileName, data);
                else request.Form[name] = Encoding.UTF8.GetString(data);
            }
            start = next;
        }
    }

    static string Attribute(string headers, string name)
    {
        int i = headers.IndexOf(" " + name + "=\"", StringComparison.Ordinal);
        if (i < 0) i = headers.IndexOf(";" + name + "=\"", StringComparison.Ordinal);
        if (i < 0) return null;
        i += name.Length + 3;
        return headers.Substring(i, headers.IndexOf('"', i) - i);
    }

    static int IndexOf(byte[] data, byte[] pattern, int from)
    {
        for (int i = from; i <= data.Length - pattern.Length; i++)
        {
            int j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j]) j++;
            if (j == pattern.Length) return i;
        }
        return -1;
    }

    public void Dispose()
    {
        listener.Stop();
        listener.Close();
    }
}
