// Stand-in for the game's server (not rebuilt): a plain HTTP server on 127.0.0.1 that answers the
// client in the format its own request and loader code writes and reads (RequestManager, LoaderHttp,
// Encryptor unencrypted, MessageHub's MessageInfo, DBManager.ReciveDatas, NetApi's manifest keys).
// It keeps no game rules.
//   GET|POST /api/manifest                      the manifest: versions, cdn/proxy/rtm at this server
//   GET      /assets/config/VER/FILE            002_DB/data/config/FILE
//   GET      /assets/bundle/VER/FORM/FILE       stubs/GameServer/data/bundle/FILE
//   POST     /api/  {"class","method","params"} a command (GET ?class=&method=&params[k]=v too)
//   POST     /push  {"cmd","payload"[,"data"]}  a push to the client, through its push connection
//   GET      /push/poll?after=N                 the push connection's side: the pushes after the Nth
// A command is answered {"ret":true,"timestamp":ms,"payload":params}; sign-in and the first load
// also carry the seed player as "data":{"set":...}, sign-in its account and the first load its "load"
// part (who the player is, the city ids) as the payload. A query that lists what the server holds is
// answered from the seed's "answers": "Class:method" (or the nearer "Class:method?param=value") maps
// to the keys that replace the echo's ("payload", "data"); a string "params.NAME" in an answer is the
// command's parameter NAME (with " as text" after it, as a string), so a row carries what was asked. A seed is data/NAME.json deep-merged with
// each data/NAME/*.json in name order (objects by key, arrays appended), over the seed that its "base"
// names if it names one (the rows it adds come after the base's); a string "now", "now+N" or
// "now-N" in it is the server's unix time in seconds plus N (with " as text" after it, that number
// as a string, for the rows the client reads as text). Answers are gzipped when the client
// accepts gzip. The log names each command with its parameters, and each push.
// Usage: GameServer PORT [--root REPO] [--seed NAME|FILE]
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GameServer
{
	public static class Program
	{
		/// <summary>The commands answered with the seed player's state.</summary>
		static readonly HashSet<string> SignIn = new HashSet<string> { "Player:login" };
		static readonly HashSet<string> FirstLoad = new HashSet<string> { "Player:loadUserData" };
		static string root;
		static string self;
		static string seed = "player";
		/// <summary>Every push posted so far; a poll gets those after the count it has seen.</summary>
		static readonly List<string> pushes = new List<string>();

		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: GameServer PORT [--root REPO] [--seed NAME|FILE]");
				return 2;
			}
			for (int i = 1; i + 1 < args.Length; i++)
			{
				if (args[i] == "--root")
					root = Path.GetFullPath(args[i + 1]);
				else if (args[i] == "--seed")
					seed = args[i + 1];
			}
			if (root == null)
				root = FindRoot();
			if (root == null)
			{
				Console.Error.WriteLine("GameServer: no repo (a folder with 002_DB/data) above the current folder; pass --root");
				return 2;
			}
			self = "127.0.0.1:" + port;
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://" + self + "/");
			listener.Start();
			Console.WriteLine("GameServer listening on http://" + self + "/ (repo " + root + ")");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				System.Threading.ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		static string FindRoot()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					if (Directory.Exists(Path.Combine(d.FullName, "002_DB", "data")) && Directory.Exists(Path.Combine(d.FullName, "stubs", "GameServer")))
						return d.FullName;
				}
			}
			return null;
		}

		static void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			int status = 200;
			byte[] body;
			try
			{
				while (path.Contains("//"))
					path = path.Replace("//", "/");
				string[] parts = path.Trim('/').Split('/');
				if (path.TrimEnd('/') == "/api/manifest")
				{
					body = Utf8(Manifest().ToJsonString());
				}
				else if (parts[0] == "api")
				{
					body = Utf8(Command(ReadCommand(request)).ToJsonString());
				}
				else if (path.TrimEnd('/') == "/push" && request.HttpMethod == "POST")
				{
					body = Utf8(Push(request));
				}
				else if (path.TrimEnd('/') == "/push/poll")
				{
					body = Utf8(Poll(request.QueryString["after"]).ToJsonString());
				}
				else if (parts.Length == 4 && parts[0] == "assets" && parts[1] == "config")
				{
					body = ReadFile(Path.Combine(root, "002_DB", "data", "config"), parts[3]);
				}
				else if (parts.Length == 5 && parts[0] == "assets" && parts[1] == "bundle")
				{
					body = ReadFile(Path.Combine(root, "stubs", "GameServer", "data", "bundle"), parts[4]);
				}
				else
				{
					body = null;
				}
				if (body == null)
				{
					status = 404;
					body = Utf8("not found");
				}
			}
			catch (Exception e)
			{
				status = 400;
				body = Utf8(e.Message);
			}
			if (!path.StartsWith("/push/poll"))
				Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " " + status);
			HttpListenerResponse response = context.Response;
			response.StatusCode = status;
			string accept = request.Headers["Accept-Encoding"];
			if (accept != null && accept.Contains("gzip"))
			{
				body = Gzip(body);
				response.AddHeader("Content-Encoding", "gzip");
			}
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		static JsonObject Manifest()
		{
			return new JsonObject
			{
				["app_ver"] = new JsonObject
				{
					["state"] = 1,
					["bundle_version"] = "1",
					["config_version"] = "1",
					["update_url"] = "",
				},
				["cdn"] = new JsonArray("http://" + self),
				["proxy_ip"] = new JsonArray(self),
				["rtm"] = new JsonObject
				{
					["project_id"] = "10001",
					["client_hosts"] = new JsonArray(self),
					["timeout"] = "30",
				},
				["en"] = false,
			};
		}

		/// <summary>The command: a JSON body, or for a GET the query's class, method and params[key].</summary>
		static JsonObject ReadCommand(HttpListenerRequest request)
		{
			if (request.HasEntityBody)
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
					return JsonNode.Parse(reader.ReadToEnd()).AsObject();
			}
			System.Collections.Specialized.NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query);
			JsonObject parameters = new JsonObject();
			foreach (string key in query.AllKeys)
			{
				if (key != null && key.StartsWith("params[") && key.EndsWith("]"))
					parameters[key.Substring(7, key.Length - 8)] = query[key];
			}
			return new JsonObject { ["class"] = query["class"], ["method"] = query["method"], ["params"] = parameters };
		}

		static JsonObject Command(JsonObject command)
		{
			string action = (string)command["class"] + ":" + (string)command["method"];
			JsonNode parameters = command["params"];
			Console.WriteLine("API " + action + " " + (parameters != null ? parameters.ToJsonString() : "{}"));
			JsonObject answer = new JsonObject
			{
				["ret"] = true,
				["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				["payload"] = parameters != null ? parameters.DeepClone() : new JsonObject(),
			};
			if (SignIn.Contains(action) || FirstLoad.Contains(action))
			{
				JsonObject player = LoadSeed();
				answer["data"] = new JsonObject { ["set"] = player["set"].DeepClone() };
				answer["payload"] = player[SignIn.Contains(action) ? "account" : "load"].DeepClone();
			}
			else
			{
				JsonObject fragment = Answer(LoadSeed()["answers"] as JsonObject, action, parameters as JsonObject);
				if (fragment != null)
				{
					foreach (KeyValuePair<string, JsonNode> part in fragment)
						answer[part.Key] = part.Value != null ? Asked(part.Value.DeepClone(), parameters as JsonObject) : null;
				}
			}
			return answer;
		}

		/// <summary>The seed's answer to the action: the one whose "?param=value" the parameters match, else the plain one.</summary>
		static JsonObject Answer(JsonObject answers, string action, JsonObject parameters)
		{
			if (answers == null)
				return null;
			foreach (KeyValuePair<string, JsonNode> entry in answers)
			{
				int query = entry.Key.IndexOf('?');
				if (query < 0 || entry.Key.Substring(0, query) != action || parameters == null)
					continue;
				bool match = entry.Key.Substring(query + 1).Split('&').All(condition =>
				{
					string[] pair = condition.Split(new[] { '=' }, 2);
					JsonNode value = parameters[pair[0]];
					return value != null && pair.Length == 2 && Plain(value) == pair[1];
				});
				if (match)
					return entry.Value as JsonObject;
			}
			return answers[action] as JsonObject;
		}

		/// <summary>The answer with each "params.NAME" string replaced by the command's parameter NAME.</summary>
		static JsonNode Asked(JsonNode node, JsonObject parameters)
		{
			string text = node is JsonValue value && value.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)value : null;
			if (text == null || !text.StartsWith("params."))
			{
				List<JsonNode> children = node is JsonObject obj ? obj.Select(e => e.Value).ToList() : node is JsonArray array ? array.ToList() : new List<JsonNode>();
				foreach (JsonNode child in children)
				{
					JsonNode asked = child != null ? Asked(child, parameters) : null;
					if (asked != child)
						child.ReplaceWith(asked);
				}
				return node;
			}
			bool asText = text.EndsWith(" as text");
			JsonNode given = parameters?[(asText ? text.Substring(0, text.Length - 8) : text).Substring(7)];
			return given == null ? node : asText ? JsonValue.Create(Plain(given)) : given.DeepClone();
		}

		static string Plain(JsonNode value)
		{
			return value is JsonValue && value.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)value : value.ToJsonString();
		}

		/// <summary>The seed: its file deep-merged with each file of its folder in name order, its times made absolute.</summary>
		static JsonObject LoadSeed()
		{
			JsonObject merged = Seed(seed);
			Times(merged, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			return merged;
		}

		/// <summary>A seed's file and folder; a "base" seed named in the file comes first, this one merged over it.</summary>
		static JsonObject Seed(string name)
		{
			string data = Path.Combine(root, "stubs", "GameServer", "data");
			string file = File.Exists(name) ? name : Path.Combine(data, name + ".json");
			JsonObject merged = JsonNode.Parse(File.ReadAllText(file)).AsObject();
			string folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), Path.GetFileNameWithoutExtension(file));
			if (Directory.Exists(folder))
			{
				foreach (string part in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
					Merge(merged, JsonNode.Parse(File.ReadAllText(part)).AsObject());
			}
			if (merged["base"] is JsonValue under)
			{
				merged.Remove("base");
				JsonObject first = Seed((string)under);
				Merge(first, merged);
				merged = first;
			}
			return merged;
		}

		static void Merge(JsonObject into, JsonObject from)
		{
			foreach (KeyValuePair<string, JsonNode> entry in from.ToList())
			{
				JsonNode value = entry.Value != null ? entry.Value.DeepClone() : null;
				if (into[entry.Key] is JsonObject target && value is JsonObject source)
					Merge(target, source);
				else if (into[entry.Key] is JsonArray list && value is JsonArray more)
				{
					foreach (JsonNode item in more.ToList())
					{
						more.Remove(item);
						list.Add(item);
					}
				}
				else
					into[entry.Key] = value;
			}
		}

		/// <summary>Replaces each "now", "now+N" or "now-N" string below the node with that many seconds from now.</summary>
		static void Times(JsonNode node, long now)
		{
			List<KeyValuePair<object, JsonNode>> children = node is JsonObject obj
				? obj.Select(e => new KeyValuePair<object, JsonNode>(e.Key, e.Value)).ToList()
				: node is JsonArray array ? array.Select((e, i) => new KeyValuePair<object, JsonNode>(i, e)).ToList() : new List<KeyValuePair<object, JsonNode>>();
			foreach (KeyValuePair<object, JsonNode> child in children)
			{
				string text = child.Value is JsonValue value && value.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)value : null;
				bool asText = text != null && text.EndsWith(" as text");
				long? time = text != null ? Time(asText ? text.Substring(0, text.Length - 8) : text, now) : null;
				if (time == null)
				{
					if (child.Value != null)
						Times(child.Value, now);
					continue;
				}
				JsonNode replaced = asText ? JsonValue.Create(time.Value.ToString()) : JsonValue.Create(time.Value);
				if (child.Key is string key)
					node[key] = replaced;
				else
					node[(int)child.Key] = replaced;
			}
		}

		static long? Time(string text, long now)
		{
			long offset;
			if (text == "now")
				return now;
			if (text.Length > 4 && text.StartsWith("now") && (text[3] == '+' || text[3] == '-') && long.TryParse(text.Substring(3), out offset))
				return now + offset;
			return null;
		}

		/// <summary>Keeps a posted push for the push connection; its cmd must be there.</summary>
		static string Push(HttpListenerRequest request)
		{
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			JsonObject push = JsonNode.Parse(body).AsObject();
			if (push["cmd"] == null)
				throw new ArgumentException("a push needs a cmd");
			if (push["timestamp"] == null)
				push["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			Console.WriteLine("PUSH " + push.ToJsonString());
			lock (pushes)
			{
				pushes.Add(push.ToJsonString());
				Monitor.PulseAll(pushes);
				return "{\"count\":" + pushes.Count + "}";
			}
		}

		/// <summary>The pushes after the first N, waiting up to 20 s for one; none for a negative N, only the count.</summary>
		static JsonObject Poll(string after)
		{
			int seen = int.Parse(after ?? "-1");
			lock (pushes)
			{
				if (seen >= 0 && pushes.Count <= seen)
					Monitor.Wait(pushes, TimeSpan.FromSeconds(20));
				JsonArray list = new JsonArray();
				for (int i = Math.Max(seen, 0); seen >= 0 && i < pushes.Count; i++)
					list.Add(pushes[i]);
				return new JsonObject { ["count"] = pushes.Count, ["pushes"] = list };
			}
		}

		static byte[] ReadFile(string folder, string name)
		{
			name = Uri.UnescapeDataString(name);
			if (Path.GetFileName(name) != name)
				return null;
			string path = Path.Combine(folder, name);
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		static byte[] Utf8(string text)
		{
			return Encoding.UTF8.GetBytes(text);
		}

		static byte[] Gzip(byte[] data)
		{
			using (MemoryStream output = new MemoryStream())
			{
				using (GZipStream zip = new GZipStream(output, CompressionLevel.Fastest))
					zip.Write(data, 0, data.Length);
				return output.ToArray();
			}
		}
	}
}
