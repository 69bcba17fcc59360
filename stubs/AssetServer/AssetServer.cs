// Stand-in for the site's asset server: HTTP on 127.0.0.1 at the port given, over the data file
// beside it (AssetData.txt), which it reads at start and writes back when a call changes it. It
// answers the calls the viewer makes, under /api/: properties, login, setlocation,
// asset/copybehaviours and asset/connect.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

public class AssetServer
{
    readonly HttpListener Listener = new HttpListener();
    readonly string DataFile;
    readonly List<string> Comments = new List<string>();
    readonly List<string[]> Records = new List<string[]>();
    readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();

    public static void Main(string[] args)
    {
        int Port = args.Length > 0 ? int.Parse(args[0]) : 8086;
        Start(Port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AssetData.txt"));
        Console.WriteLine("Asset server on 127.0.0.1:" + Port);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Reads the data file and answers on 127.0.0.1:Port until Stop.</summary>
    public static AssetServer Start(int Port, string DataFile)
    {
        AssetServer Server = new AssetServer(DataFile);
        Server.Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        Server.Listener.Start();
        new Thread(Server.Serve) { IsBackground = true }.Start();
        return Server;
    }

    AssetServer(string DataFile)
    {
        this.DataFile = DataFile;
        foreach (string Line in File.ReadAllLines(DataFile))
        {
            if (Line.StartsWith("#"))
            {
                Comments.Add(Line);
            }
            else if (Line.Trim().Length > 0)
            {
                Records.Add(Line.Split('\t'));
            }
        }
    }

    public void Stop()
    {
        Listener.Close();
    }

    void Serve()
    {
        while (Listener.IsListening)
        {
            HttpListenerContext Context;
            try
            {
                Context = Listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            string Reply;
            lock (Records)
            {
                Reply = Answer(Context.Request);
            }
            byte[] Body = Encoding.UTF8.GetBytes(Reply ?? "Unknown call");
            Context.Response.StatusCode = Reply == null ? 404 : 200;
            Context.Response.ContentType = "text/plain; charset=utf-8";
            try
            {
                Context.Response.OutputStream.Write(Body, 0, Body.Length);
                Context.Response.Close();
            }
            catch (IOException)
            {
                // The viewer quit before its reply was sent.
            }
        }
    }

    string Answer(HttpListenerRequest Request)
    {
        NameValueCollection Query = Request.QueryString;
        NameValueCollection Form = ReadForm(Request);
        switch (Request.Url.AbsolutePath)
        {
            case "/api/properties":
                return string.Join("\n", Find("property").Select(P => P[1] + "|" + P[2] + "|" + P[3]));
            case "/api/login":
                string[] User = Find("user").FirstOrDefault(U => U[1] == Form["user"] && U[2] == Form["password"]);
                if (User == null)
                {
                    return "FAIL";
                }
                string Key = Guid.NewGuid().ToString("N");
                Sessions[Key] = User[1];
                return "OK|" + Key + "|" + User[3];
            case "/api/setlocation":
                string[] Located = Asset(Form["id"]);
                if (Located == null)
                {
                    return "FAIL";
                }
                Located[2] = Form["position"];
                Located[3] = Form["rotation"];
                Located[4] = Form["scale"];
                Located[5] = Form["offsets"] ?? string.Empty;
                Save();
                return "OK";
            case "/api/asset/copybehaviours":
                string[] To = Asset(Query["to"]);
                string[] From = Asset(Query["from"]);
                if (!SignedIn(Query) || To == null || From == null)
                {
                    return "FAIL";
                }
                To[6] = From[6];
                Save();
                return "OK";
            case "/api/asset/connect":
                if (!SignedIn(Query) || Asset(Query["from"]) == null || Asset(Query["to"]) == null || string.IsNullOrEmpty(Query["relationship"]))
                {
                    return "FAIL";
                }
                string[] Link = { "relationship", Query["from"], Query["relationship"], Query["to"] };
                if (!Find("relationship").Any(R => R.SequenceEqual(Link)))
                {
                    Records.Add(Link);
                    Save();
                }
                return "OK";
        }
        return null;
    }

    bool SignedIn(NameValueCollection Query)
    {
        return Query["key"] != null && Sessions.ContainsKey(Query["key"]);
    }

    IEnumerable<string[]> Find(string Kind)
    {
        return Records.Where(R => R[0] == Kind);
    }

    string[] Asset(string ID)
    {
        return Find("asset").FirstOrDefault(A => A[1] == ID);
    }

    void Save()
    {
        File.WriteAllLines(DataFile, Comments.Concat(Records.Select(R => string.Join("\t", R))));
    }

    /// <summary>The fields of a form POST (application/x-www-form-urlencoded).</summary>
    static NameValueCollection ReadForm(HttpListenerRequest Request)
    {
        return HttpUtility.ParseQueryString(Request.HasEntityBody ? new StreamReader(Request.InputStream, Encoding.UTF8).ReadToEnd() : string.Empty);
    }
}
