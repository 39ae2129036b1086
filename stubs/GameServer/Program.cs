// Stand-in for the game's server (not rebuilt): a plain HTTP server on 127.0.0.1 that answers the
// client in the format its own request and loader code writes and reads (RequestManager, LoaderHttp,
// Encryptor unencrypted, MessageHub's MessageInfo, DBManager.ReciveDatas, NetApi's manifest keys).
// It keeps no game rules.
//   GET|POST /api/manifest                      the manifest: versions, cdn/proxy/rtm at this server
//   GET      /assets/config/VER/FILE            002_DB/data/config/FILE
//   GET      /assets/bundle/VER/FORM/FILE       stubs/GameServer/data/bundle/FILE
//   POST     /api/  {"class","method","params"} a command (GET ?class=&method=&params[k]=v too)
// A command is answered {"ret":true,"timestamp":ms,"payload":params}; sign-in and the first load
// also carry the seed player (data/player.json) as "data":{"set":...}, sign-in its account and the
// first load its "load" part (who the player is, the city ids) as the payload; the mail list (Mail:getList)
// answers the seed player's mailbox, its "mail" part, whatever category is asked; the wishing well's
// state (Wishing:loadData) its "wish_well" part. Answers are gzipped when the client accepts gzip.
// Usage: GameServer PORT [--root REPO]
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;

namespace GameServer
{
	public static class Program
	{
		/// <summary>The commands answered with the seed player's state.</summary>
		static readonly HashSet<string> SignIn = new HashSet<string> { "Player:login" };
		static readonly HashSet<string> FirstLoad = new HashSet<string> { "Player:loadUserData" };
		/// <summary>The commands answered with a part of the seed file as their payload.</summary>
		static readonly Dictionary<string, string> SeedPayload = new Dictionary<string, string> { { "Mail:getList", "mail" }, { "Wishing:loadData", "wish_well" } };

		static string root;
		static string self;

		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: GameServer PORT [--root REPO]");
				return 2;
			}
			root = args.Length > 2 && args[1] == "--root" ? Path.GetFullPath(args[2]) : FindRoot();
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
			int status = 200;
			byte[] body;
			try
			{
				string path = request.Url.AbsolutePath;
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
			JsonObject answer = new JsonObject
			{
				["ret"] = true,
				["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				["payload"] = parameters != null ? parameters.DeepClone() : new JsonObject(),
			};
			if (SignIn.Contains(action) || FirstLoad.Contains(action))
			{
				JsonObject seed = JsonNode.Parse(File.ReadAllText(Path.Combine(root, "stubs", "GameServer", "data", "player.json"))).AsObject();
				answer["data"] = new JsonObject { ["set"] = seed["set"].DeepClone() };
				answer["payload"] = seed[SignIn.Contains(action) ? "account" : "load"].DeepClone();
			}
			else if (SeedPayload.ContainsKey(action))
			{
				JsonObject seed = JsonNode.Parse(File.ReadAllText(Path.Combine(root, "stubs", "GameServer", "data", "player.json"))).AsObject();
				answer["payload"] = seed[SeedPayload[action]].DeepClone();
			}
			return answer;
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
