// Stand-in for the game's servers (game data, analytics, settings file, location lookup, web API):
// a plain local replacement, not the real services. Every request comes to one address and is
// answered by the host name in its Host header.

using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;

namespace Servers
{
    public static class StandInServers
    {
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            WriteIndented = true
        };

        public static WebApplication Start(int port, string dataFolder, string settingsFile, double lat = 37.5665, double lon = 126.978, Action<string> print = null)
        {
            print = print ?? Print;
            // The empty builder reads no appsettings, environment or launch settings and logs nothing.
            WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            builder.WebHost.UseKestrelCore();
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
            builder.Services.AddRoutingCore();
            WebApplication app = builder.Build();

            GameDataStore gameData = new GameDataStore(dataFolder);
            HashSet<string> tokens = new HashSet<string>();
            // The location answer is fixed from lat and lon and holds only status, lat and lon,
            // whereas ip-api.com looks up the caller's address and also returns country, city,
            // time zone and more.
            string location = "{\"status\":\"success\",\"lat\":" + lat.ToString(CultureInfo.InvariantCulture)
                + ",\"lon\":" + lon.ToString(CultureInfo.InvariantCulture) + "}";

            app.Map("/{**path}", async (HttpContext context) =>
            {
                string host = context.Request.Host.Host.ToLowerInvariant();
                string path = context.Request.Path.Value ?? "/";
                string body = await new StreamReader(context.Request.Body).ReadToEndAsync();

                if (host == "gamedata.example" && path == "/live")
                {
                    using JsonDocument doc = JsonDocument.Parse(body);
                    JsonElement root = doc.RootElement;
                    string appkey = Text(root, "appkey");
                    string username = Text(root, "username");
                    if (root.TryGetProperty("order", out JsonElement order) && order.GetInt32() == 0)
                    {
                        gameData.Save(appkey, username, Text(root, "data"));
                        print("gamedata save " + username);
                        await Answer(context, "\"ok\"");
                    }
                    else
                    {
                        string stored = gameData.Load(appkey, username);
                        print("gamedata load " + username + (stored == null ? " error" : " found"));
                        await Answer(context, stored == null ? "error" : JsonSerializer.Serialize(stored, JsonOptions));
                    }
                }
                else if (host == "analytics.example")
                {
                    string[] parts = path.Trim('/').Split('/');
                    print("analytics " + parts[0] + " " + (parts.Length > 1 ? parts[1] : "") + " " + body);
                    await Answer(context, "{}");
                }
                else if (host == "settings.example" && path == "/2048.setting.txt")
                {
                    await Answer(context, File.ReadAllText(settingsFile));
                }
                else if (host == "ip-api.com" && path == "/json")
                {
                    await Answer(context, location);
                }
                else if (host == "webapi.example")
                {
                    string api = "";
                    string requestField = QueryHelpers.ParseQuery(body).TryGetValue("request", out var values) ? values.ToString() : "";
                    if (requestField != "")
                    {
                        using JsonDocument doc = JsonDocument.Parse(requestField);
                        api = Text(doc.RootElement, "api") ?? "";
                    }

                    int code;
                    lock (tokens)
                    {
                        if (api == "authorize")
                        {
                            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                            tokens.Add(token);
                            context.Response.Headers.SetCookie = "auth=" + token + "; path=/";
                            code = 0;
                        }
                        else
                        {
                            string token = context.Request.Cookies["auth"];
                            code = token != null && tokens.Contains(token) ? 0 : 401;
                        }
                    }

                    print("webapi " + api + " " + code);
                    await Answer(context, code == 0 ? "{\"code\":0,\"data\":{}}" : "{\"code\":401,\"data\":\"not authorized\"}");
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
            });

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static string Text(JsonElement element, string name)
        {
            if (!element.TryGetProperty(name, out JsonElement value))
            {
                return null;
            }
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }

        static Task Answer(HttpContext context, string text)
        {
            context.Response.StatusCode = 200;
            context.Response.ContentType = "text/plain; charset=utf-8";
            return context.Response.WriteAsync(text);
        }

        static void Print(string line)
        {
            Console.Out.WriteLine(line);
            Console.Out.Flush();
        }

        // Saved game data by app key, then user name, kept in gamedata.json in the data folder.
        class GameDataStore
        {
            readonly string file;
            readonly Dictionary<string, Dictionary<string, string>> saves;

            public GameDataStore(string folder)
            {
                file = Path.Combine(folder, "gamedata.json");
                saves = File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file))
                    : new Dictionary<string, Dictionary<string, string>>();
            }

            public void Save(string appkey, string username, string data)
            {
                lock (saves)
                {
                    if (!saves.TryGetValue(appkey ?? "", out Dictionary<string, string> users))
                    {
                        users = new Dictionary<string, string>();
                        saves[appkey ?? ""] = users;
                    }
                    users[username ?? ""] = data ?? "";
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, JsonSerializer.Serialize(saves, JsonOptions));
                }
            }

            public string Load(string appkey, string username)
            {
                lock (saves)
                {
                    if (saves.TryGetValue(appkey ?? "", out Dictionary<string, string> users)
                        && users.TryGetValue(username ?? "", out string data))
                    {
                        return data;
                    }
                    return null;
                }
            }
        }
    }
}
