// Stand-in for the Testify test-session server (the kit's `_apiDomain`): answers the kit's seven
// /game/ calls from data.json (API keys and their company, tests with survey questions and testers
// allowed or refused; a "busy" test refuses sessions with retry, a "videoBusy" one the first
// recording chunk of each session) and keeps what it receives under
// the data folder: sessions/<id>.json, journey.log (one JSON line per log), videos/<id>.json (video
// meta) and videos/<finalName> (chunks joined). Start: dotnet run --project stubs/TestifyServer -- <port> [dataDir]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Web;

namespace TestifyServer
{
    public static class Program
    {
        static JsonNode data;
        static string dataDir;
        static HashSet<string> busyVideos = new HashSet<string>();

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            dataDir = args.Length > 1 ? Path.GetFullPath(args[1]) : Directory.CreateTempSubdirectory("testify-server-").FullName;
            Directory.CreateDirectory(Path.Combine(dataDir, "sessions"));
            Directory.CreateDirectory(Path.Combine(dataDir, "videos"));
            data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("data in " + dataDir);
            Console.WriteLine("listening on http://127.0.0.1:" + port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath;
                int at = path.IndexOf("/game/");
                string call = at < 0 ? "" : path.Substring(at + 6).Trim('/');
                JsonObject answer;
                try
                {
                    answer = Answer(call, ReadForm(context.Request)) ?? Refuse("Unknown call");
                }
                catch (Exception e)
                {
                    answer = Refuse("Bad request: " + e.Message);
                }
                Console.WriteLine(context.Request.HttpMethod + " " + path + " -> " + answer.ToJsonString());
                byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
                try
                {
                    context.Response.StatusCode = (string)answer["msg"] == "Unknown call" ? 404 : 200;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body);
                    context.Response.Close();
                }
                catch (HttpListenerException)
                {
                    // The kit gave up on the request (WWW.Dispose).
                }
            }
        }

        static JsonObject Answer(string call, Dictionary<string, object> form)
        {
            string key = Field(form, "api-key");
            string tester = Field(form, "testerHash") ?? "";
            switch (call)
            {
                case "verify":
                    if (data["keys"][key] == null)
                        return Refuse("Unknown API key");
                    return new JsonObject { ["success"] = true, ["data"] = new JsonObject { ["company"] = data["keys"][key]["company"].DeepClone() } };
                case "retrieve-tests":
                {
                    JsonNode test = Test(key, Field(form, "test-id"));
                    if (test == null)
                        return Refuse("Unknown API key or test");
                    return new JsonObject { ["success"] = true, ["data"] = new JsonObject { ["id"] = int.Parse(Field(form, "test-id")), ["survey_questions"] = test["survey_questions"].DeepClone() } };
                }
                case "check-can-test":
                {
                    JsonNode test = data["tests"][Field(form, "testId")];
                    if (test == null)
                        return Refuse("Unknown test");
                    if (test["refused"][tester] != null)
                        return new JsonObject { ["success"] = true, ["canTest"] = false, ["message"] = test["refused"][tester].GetValue<string>() };
                    if (!test["allowed"].AsArray().Any(t => t.GetValue<string>() == tester))
                        return new JsonObject { ["success"] = true, ["canTest"] = false, ["message"] = "You are not invited to this test." };
                    return new JsonObject { ["success"] = true, ["canTest"] = true };
                }
                case "log-toolside-journey":
                {
                    if (data["tests"][Field(form, "testId")] == null)
                        return Refuse("Unknown test");
                    JsonObject line = new JsonObject { ["testId"] = Field(form, "testId"), ["testerHash"] = tester, ["logId"] = Field(form, "logId"), ["logInfo"] = Field(form, "logInfo") };
                    File.AppendAllText(Path.Combine(dataDir, "journey.log"), line.ToJsonString() + "\n");
                    return new JsonObject { ["success"] = true };
                }
                case "submit-session":
                {
                    JsonNode session = JsonNode.Parse(Field(form, "request"))["sessiondata"];
                    JsonNode test = Test((string)session["game"]["api_key"], (string)session["test"]["id"]);
                    if (test == null)
                        return Refuse("Unknown API key or test");
                    if (test["busy"] != null)
                        return Refuse("Server busy", true);
                    string id = (Directory.GetFiles(Path.Combine(dataDir, "sessions"), "*.json").Length + 1).ToString();
                    File.WriteAllText(Path.Combine(dataDir, "sessions", id + ".json"), Field(form, "request"));
                    return new JsonObject { ["success"] = true, ["test_session_id"] = id };
                }
                case "submit-screen-recording":
                {
                    string id = (string)JsonNode.Parse(Field(form, "request"))["test_session_id"];
                    if (data["keys"][key] == null || !HasSession(id))
                        return Refuse("Unknown API key or session");
                    File.WriteAllText(Path.Combine(dataDir, "videos", id + ".json"), Field(form, "request"));
                    return new JsonObject { ["success"] = true };
                }
                case "submit-screen-video":
                {
                    string id = Field(form, "sessionID");
                    if (data["keys"][key] == null || !HasSession(id))
                        return Refuse("Unknown API key or session");
                    JsonNode session = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "sessions", id + ".json")))["sessiondata"];
                    if (data["tests"][(string)session["test"]["id"]]["videoBusy"] != null && busyVideos.Add(id))
                        return Refuse("Server busy", true);
                    string parts = Path.Combine(dataDir, "videos", id + ".parts");
                    Directory.CreateDirectory(parts);
                    foreach (KeyValuePair<string, object> field in form.Where(f => f.Value is byte[]))
                    {
                        File.WriteAllBytes(Path.Combine(parts, field.Key.Substring("videoData".Length)), (byte[])field.Value);
                    }
                    string finalName = Field(form, "finalName");
                    if (finalName != null)
                    {
                        using (FileStream video = File.Create(Path.Combine(dataDir, "videos", Path.GetFileName(finalName))))
                        {
                            foreach (string part in Directory.GetFiles(parts).OrderBy(p => int.Parse(Path.GetFileName(p))))
                            {
                                video.Write(File.ReadAllBytes(part));
                            }
                        }
                        Directory.Delete(parts, true);
                    }
                    return new JsonObject { ["success"] = true };
                }
            }
            return null;
        }

        static JsonObject Refuse(string message, bool retry = false)
        {
            return new JsonObject { ["success"] = false, ["msg"] = message, ["retry"] = retry };
        }

        static JsonNode Test(string key, string testId)
        {
            JsonNode test = testId == null ? null : data["tests"][testId];
            return key != null && test != null && (string)test["key"] == key ? test : null;
        }

        static bool HasSession(string id)
        {
            return !string.IsNullOrEmpty(id) && id.All(char.IsDigit) && File.Exists(Path.Combine(dataDir, "sessions", id + ".json"));
        }

        static string Field(Dictionary<string, object> form, string name)
        {
            object value;
            return form.TryGetValue(name, out value) ? value as string : null;
        }

        // Fields of a url-encoded or multipart/form-data body; file parts come as bytes.
        static Dictionary<string, object> ReadForm(HttpListenerRequest request)
        {
            MemoryStream stream = new MemoryStream();
            request.InputStream.CopyTo(stream);
            byte[] body = stream.ToArray();
            Dictionary<string, object> form = new Dictionary<string, object>();
            string type = request.ContentType ?? "";
            int at = type.IndexOf("boundary=");
            if (at < 0)
            {
                var fields = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                foreach (string name in fields.AllKeys.Where(k => k != null))
                {
                    form[name] = fields[name];
                }
                return form;
            }
            byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(at + 9).Split(';')[0].Trim('"'));
            int pos = body.AsSpan().IndexOf(boundary);
            while (pos >= 0)
            {
                int start = pos + boundary.Length + 2;
                int next = start > body.Length ? -1 : body.AsSpan(start).IndexOf(boundary);
                if (next < 0)
                    break;
                next += start;
                int headEnd = start + body.AsSpan(start).IndexOf("\r\n\r\n"u8);
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                byte[] value = body[(headEnd + 4)..(next - 2)];
                Match name = Regex.Match(head, ";\\s*name=\"?([^\";\\r\\n]*)");
                bool isFile = Regex.IsMatch(head, "filename=");
                form[name.Groups[1].Value] = isFile ? value : Encoding.UTF8.GetString(value);
                pos = next;
            }
            return form;
        }
    }
}
