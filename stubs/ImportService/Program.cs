// Stand-in for the web import service and the library download server, which can't be had
// here. It serves, on 127.0.0.1 and the port given as its argument, every request that
// SystemVisionApi makes (under /api/1.0/) and the files that LibUpdater downloads (under
// /files/), from the data files beside it. API requests must carry a bearer token; posted
// messages are appended to messages.log in the working folder.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace ImportService
{
    public class Program
    {
        private const string API_PREFIX = "/api/1.0/";
        private const string FILES_PREFIX = "/files/";
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            string address = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            listener.Prefixes.Add(address);
            listener.Start();
            Console.WriteLine("Listening on " + address);

            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Serve(context);
                }
                catch (Exception e)
                {
                    Answer(context, 500, JsonConvert.SerializeObject(e.Message));
                }
            }
        }

        private static void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath;
            if (path.StartsWith(FILES_PREFIX))
            {
                ServeFile(context, path.Substring(FILES_PREFIX.Length));
                return;
            }
            if (!path.StartsWith(API_PREFIX))
            {
                Answer(context, 404, "\"Not found\"");
                return;
            }

            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || string.IsNullOrWhiteSpace(authorization.Substring("Bearer ".Length)))
            {
                Answer(context, 401, "\"A bearer token is required\"");
                return;
            }

            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            var query = request.QueryString;
            switch (request.HttpMethod + " " + path.Substring(API_PREFIX.Length).TrimEnd('/'))
            {
                case "GET components":
                    Answer(context, 200, JsonConvert.SerializeObject(Components().Where(c => query["library"] == null || Same(c["Lib"], query["library"]))));
                    break;
                case "POST components/list":
                    // One list per reference, in the order asked, empty where nothing matches.
                    var components = Components();
                    var lists = JArray.Parse(body).Select(r => components.Where(c => Same(c["ComponentId"], (string)r["ComponentId"]) && (r["library"] == null || r["library"].Type == JTokenType.Null || Same(c["Lib"], (string)r["library"]))));
                    Answer(context, 200, JsonConvert.SerializeObject(lists));
                    break;
                case "GET designs":
                    ServeDesigns(context, query["designID"], query["revisionID"]);
                    break;
                case "POST usermessaging":
                    File.AppendAllText("messages.log", DateTime.Now.ToString("s") + " " + request.Url.Query + " " + body + Environment.NewLine);
                    Answer(context, 200, "\"OK\"");
                    break;
                // The body of an import post is read but neither kept nor checked; every such post
                // gets "OK".
                case "POST importtool":
                    Answer(context, 200, "\"OK\"");
                    break;
                default:
                    Answer(context, 404, "\"Not found\"");
                    break;
            }
        }

        /// <summary>
        /// Without an id, the list of designs with each one's latest revision; with an id and a
        /// revision, that revision in full.
        /// </summary>
        private static void ServeDesigns(HttpListenerContext context, string designID, string revisionID)
        {
            var designs = JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "designs.json")));
            if (designID == null)
            {
                var entries = designs.GroupBy(d => (string)d["DesignID"]).Select(g => new
                {
                    DesignID = g.Key,
                    LatestRevisionID = (string)g.OrderBy(d => (int)d["RevisionID"]).Last()["RevisionID"],
                    Name = (string)g.First()["Design"]["Name"]
                });
                Answer(context, 200, JsonConvert.SerializeObject(entries));
                return;
            }

            var design = designs.FirstOrDefault(d => (string)d["DesignID"] == designID && (string)d["RevisionID"] == revisionID);
            if (design == null)
                Answer(context, 404, "\"No such design revision\"");
            else
                Answer(context, 200, design.ToString());
        }

        /// <summary>
        /// LibVersions.json as it is, and LIB.zip zipped from the folder libraries\LIB.
        /// </summary>
        private static void ServeFile(HttpListenerContext context, string name)
        {
            string libraries = Path.Combine(DataFolder, "libraries");
            string library = name.EndsWith(".zip") ? name.Substring(0, name.Length - 4) : null;
            if (name == "LibVersions.json")
            {
                Answer(context, 200, File.ReadAllBytes(Path.Combine(DataFolder, name)));
            }
            else if (library != null && Directory.GetDirectories(libraries).Select(Path.GetFileName).Contains(library))
            {
                string zip = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
                ZipFile.CreateFromDirectory(Path.Combine(libraries, library), zip);
                Answer(context, 200, File.ReadAllBytes(zip));
                File.Delete(zip);
            }
            else
            {
                Answer(context, 404, "\"Not found\"");
            }
        }

        private static IEnumerable<JToken> Components()
        {
            return JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "components.json")));
        }

        private static bool Same(JToken value, string wanted)
        {
            return string.Equals((string)value, wanted, StringComparison.OrdinalIgnoreCase);
        }

        private static void Answer(HttpListenerContext context, int status, string json)
        {
            context.Response.ContentType = "application/json";
            Answer(context, status, Encoding.UTF8.GetBytes(json));
        }

        private static void Answer(HttpListenerContext context, int status, byte[] content)
        {
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = content.Length;
            context.Response.OutputStream.Write(content, 0, content.Length);
            context.Response.Close();
        }
    }
}
