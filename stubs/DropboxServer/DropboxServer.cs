// Stand-in for the Dropbox HTTP API v2, which this machine cannot reach: serves one local folder
// on 127.0.0.1 through the two endpoints the reader calls, /2/files/list_folder and
// /2/files/download, and accepts only the bearer token it was started with.
//   dotnet run --project stubs/DropboxServer -- FOLDER TOKEN PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace DropboxStandIn
{
    public class DropboxServer : IDisposable
    {
        readonly string folder;
        readonly string token;
        readonly HttpListener listener = new HttpListener();

        public DropboxServer(string folder, string token, int port)
        {
            this.folder = Path.GetFullPath(folder);
            this.token = token;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: DropboxServer FOLDER TOKEN PORT");
                return;
            }
            new DropboxServer(args[0], args[1], int.Parse(args[2]));
            Console.WriteLine("Serving " + args[0] + " on http://127.0.0.1:" + args[2]);
            Thread.Sleep(Timeout.Infinite);
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }

                try { Answer(context.Request, context.Response); }
                catch (Exception e) { Reply(context.Response, 500, Error("internal/" + e.Message)); }
            }
        }

        void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            if (request.Headers["Authorization"] != "Bearer " + token)
            {
                Reply(response, 401, Error("invalid_access_token/"));
                return;
            }

            if (request.Url.AbsolutePath == "/2/files/list_folder")
            {
                string body = new StreamReader(request.InputStream).ReadToEnd();
                string path;
                // Paths are looked up on the local file system, so their case matters wherever
                // that system is case-sensitive, while Dropbox matches paths without regard to
                // case.
                if (!TryGetPath(body, out path) || !Directory.Exists(path))
                {
                    Reply(response, 409, Error("path/not_found/"));
                    return;
                }

                List<Dictionary<string, object>> entries = new List<Dictionary<string, object>>();
                foreach (string entry in Directory.GetFileSystemEntries(path))
                {
                    string display = "/" + Path.GetRelativePath(folder, entry).Replace('\\', '/');
                    Dictionary<string, object> listed = new Dictionary<string, object>
                    {
                        { ".tag", Directory.Exists(entry) ? "folder" : "file" },
                        { "name", Path.GetFileName(entry) },
                        { "path_lower", display.ToLowerInvariant() },
                        { "path_display", display }
                    };
                    if (File.Exists(entry)) listed["size"] = new FileInfo(entry).Length;
                    entries.Add(listed);
                }
                // The listing always comes in one page with an empty cursor, and its entries lack
                // the id, rev and modification times that Dropbox returns.
                Reply(response, 200, JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "entries", entries }, { "cursor", "" }, { "has_more", false }
                }));
            }
            else if (request.Url.AbsolutePath == "/2/files/download")
            {
                string path;
                if (!TryGetPath(request.Headers["Dropbox-API-Arg"], out path) || !File.Exists(path))
                {
                    Reply(response, 409, Error("path/not_found/"));
                    return;
                }
                // Unlike Dropbox, no Dropbox-API-Result header with the file's metadata goes out
                // with the bytes.
                byte[] content = File.ReadAllBytes(path);
                response.StatusCode = 200;
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = content.Length;
                response.OutputStream.Write(content, 0, content.Length);
                response.Close();
            }
            else
            {
                Reply(response, 404, Error("unknown_endpoint/"));
            }
        }

        /// <summary>
        /// The local path for the argument's Dropbox path ("" is the root); none outside the folder.
        /// </summary>
        bool TryGetPath(string argument, out string path)
        {
            path = null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(argument ?? ""))
                {
                    string dropboxPath = document.RootElement.GetProperty("path").GetString().TrimStart('/');
                    path = Path.GetFullPath(Path.Combine(folder, dropboxPath));
                }
            }
            catch (Exception)
            {
                return false;
            }
            return path == folder || path.StartsWith(folder + Path.DirectorySeparatorChar);
        }

        static string Error(string summary)
        {
            // Errors carry only error_summary, while Dropbox also sends a structured error object
            // beside it.
            return JsonSerializer.Serialize(new Dictionary<string, string> { { "error_summary", summary } });
        }

        static void Reply(HttpListenerResponse response, int status, string json)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
