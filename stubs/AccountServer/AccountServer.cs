// Stand-in for the maker's cloud account, navi and sync REST services (which cannot be had): a small
// loopback server on ASP.NET for the endpoints the REST clients of part 003 call. Accounts, tokens,
// purchases, items and settings are kept in memory; sign-in checks the password, a refresh token
// yields a new access token and a wrong one is refused. Plans come only from the account data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace AgriBusConnect.Stubs
{
    public class AccountServer : IDisposable
    {
        public class Account
        {
            public string Username { get; set; }
            public string Email { get; set; }
            public string Password { get; set; }
            public string Nickname { get; set; }
            public string Language { get; set; }
            public string Region { get; set; }
            public string Zoneinfo { get; set; }
            public bool SendMeNews { get; set; }
            public string SystemOfUnits { get; set; } = "Metric";
            public string Plan { get; set; } = "Free";
            /// <summary>The functions the plan gives (Advanced, Professional, ...); by default those of the plan.</summary>
            public string Functionality { get; set; }
            public bool RemovalRequested { get; set; }
            public Dictionary<string, JsonObject> Purchases { get; } = new Dictionary<string, JsonObject>();
        }

        private const string TimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
        private readonly object Lock = new object();
        private readonly Dictionary<string, (string Username, DateTime ExpiresAt)> AccessTokens = new Dictionary<string, (string, DateTime)>();
        private readonly Dictionary<string, string> RefreshTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, Dictionary<string, JsonObject>> Items = new Dictionary<string, Dictionary<string, JsonObject>>();
        private readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        private WebApplication App;

        public List<Account> Accounts { get; } = new List<Account>();
        /// <summary>Mails the server has sent (address, text): new passwords after a reset.</summary>
        public List<(string To, string Text)> SentMails { get; } = new List<(string, string)>();
        /// <summary>Custom tokens issued for the Firebase sign-in, with the user each stands for.</summary>
        public Dictionary<string, string> FirebaseCustomTokens { get; } = new Dictionary<string, string>();
        public TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromHours(1);
        public string BaseUrl { get; private set; }
        public string Region { get; set; } = "jp";

        /// <summary>Starts listening on 127.0.0.1; port 0 takes a free one. BaseUrl ends with "/".</summary>
        public AccountServer Start(int port = 0)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            App = builder.Build();
            MapManager();
            MapItems("fieldItems");
            MapItems("refLineItems");
            MapItems("taskRecordItems");
            MapSettings();
            // The region lookup answers with the region of the caller's address: this machine's.
            App.MapGet("/region", () => Region);
            App.MapGet("/files/{name}", (string name) =>
            {
                lock (Lock)
                {
                    if (!Files.TryGetValue(name, out var gzip))
                        return Results.NotFound();
                    return (IResult)new GzipResult(gzip);
                }
            });
            App.StartAsync().GetAwaiter().GetResult();
            BaseUrl = App.Urls.First() + "/";
            return this;
        }

        public void Dispose()
        {
            App?.StopAsync().GetAwaiter().GetResult();
        }

        public Account AddAccount(string email, string password, string plan = "Free")
        {
            lock (Lock)
            {
                var account = new Account { Username = Guid.NewGuid().ToString(), Email = email, Password = password, Plan = plan, Region = Region };
                Accounts.Add(account);
                return account;
            }
        }

        /// <summary>The items of one kind ("fieldItems", "refLineItems", "taskRecordItems") a user has on the server.</summary>
        public Dictionary<string, JsonObject> ItemsOf(string username, string kind)
        {
            lock (Lock)
            {
                var id = username + "/" + kind;
                if (!Items.TryGetValue(id, out var items))
                    Items[id] = items = new Dictionary<string, JsonObject>();
                return items;
            }
        }

        /// <summary>Stores an item as a save request would: its geometry is the gzip TSV given.</summary>
        public void PutItem(string username, string kind, string key, JsonObject request, byte[] gzipTsv)
        {
            lock (Lock)
            {
                var name = $"{kind}-{username}-{key}";
                Files[name] = gzipTsv;
                request.Remove("base64EncordedGzipTsv");
                request["geoInfoKey"] = key;
                request["username"] = username;
                request["deleted"] = false;
                request["geoInfoUrl"] = new JsonObject { ["url"] = BaseUrl + "files/" + name };
                ItemsOf(username, kind)[key] = request;
            }
        }

        /// <summary>Stores a settings item as the sync service's save does.</summary>
        public JsonObject PutSetting(string username, string type, string key, string json)
        {
            var body = JsonNode.Parse(json) as JsonObject;
            // The times are kept as the ticks of the clock time the item was written with.
            var setting = new JsonObject
            {
                ["key"] = key,
                ["deleted"] = false,
                ["json"] = json,
                ["lastModifiedDateTimeLong"] = Ticks(body["LastModifiedDateTime"]),
                ["metaDataUpdatedAtLong"] = Ticks(body["MetaDataUpdatedAt"]),
            };
            lock (Lock)
            {
                ItemsOf(username, "settings-" + type)[key] = setting;
            }
            return setting;
        }

        private static IResult Error(HttpStatusCode status, string code, string message)
        {
            return Results.Json(new JsonObject { ["code"] = code, ["message"] = message }, statusCode: (int)status);
        }

        private static async Task<JsonObject> Body(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
            {
                var text = await reader.ReadToEndAsync();
                return string.IsNullOrEmpty(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject;
            }
        }

        private Account Authorized(HttpRequest request)
        {
            string header = request.Headers.Authorization;
            if (header == null || !header.StartsWith("Bearer "))
                return null;
            lock (Lock)
            {
                if (!AccessTokens.TryGetValue(header.Substring(7), out var token) || token.ExpiresAt < DateTime.UtcNow)
                    return null;
                return Accounts.FirstOrDefault(a => a.Username == token.Username);
            }
        }

        private Account ByEmail(string email)
        {
            lock (Lock)
            {
                return Accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
            }
        }

        private static JsonObject UserInfo(Account a)
        {
            return new JsonObject
            {
                ["username"] = a.Username,
                ["email"] = a.Email,
                ["nickname"] = a.Nickname,
                ["language"] = a.Language,
                ["region"] = a.Region,
                ["zoneinfo"] = a.Zoneinfo,
                ["sendMeNews"] = a.SendMeNews,
                ["systemOfUnits"] = a.SystemOfUnits,
                ["calclatedPlan"] = a.Plan,
                ["functionality"] = a.Functionality ?? (a.Plan == "Free" ? "Basic" : "Standard"),
                ["purchaseInfo"] = new JsonObject { ["plan"] = a.Plan, ["purchases"] = new JsonArray() },
            };
        }

        private JsonObject IssueTokens(Account account, string refreshToken = null)
        {
            lock (Lock)
            {
                var accessToken = Guid.NewGuid().ToString("N");
                var expiresAt = DateTime.UtcNow + AccessTokenLifetime;
                AccessTokens[accessToken] = (account.Username, expiresAt);
                if (refreshToken == null)
                {
                    refreshToken = Guid.NewGuid().ToString("N");
                    RefreshTokens[refreshToken] = account.Username;
                }
                return new JsonObject
                {
                    ["accessToken"] = accessToken,
                    ["accessTokenExpiredAt"] = expiresAt.ToString(TimeFormat, CultureInfo.InvariantCulture),
                    ["refreshToken"] = refreshToken,
                    ["refreshTokenExpiredAt"] = DateTime.UtcNow.AddDays(30).ToString(TimeFormat, CultureInfo.InvariantCulture),
                    ["userInfo"] = UserInfo(account),
                };
            }
        }

        private Account CreateAccount(JsonObject body, string password)
        {
            var account = AddAccount((string)body["email"], password);
            account.Language = (string)body["language"];
            account.Zoneinfo = (string)body["zoneinfo"];
            account.Region = (string)body["region"] ?? account.Region;
            account.SendMeNews = (bool?)body["sendMeNews"] ?? false;
            return account;
        }

        private void SendNewPassword(Account account)
        {
            account.Password = Guid.NewGuid().ToString("N").Substring(0, 12);
            SentMails.Add((account.Email, "Your new password: " + account.Password));
        }

        private void MapManager()
        {
            App.MapPost("/v2/token", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var account = ByEmail((string)body["email"]);
                if (account == null)
                    return Error(HttpStatusCode.NotFound, "UserNotFoundException", "User does not exist.");
                if (account.Password == null || account.Password != (string)body["password"])
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Incorrect username or password.");
                return Results.Json(IssueTokens(account));
            });
            App.MapPost("/v2/token/refresh", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var refreshToken = (string)body["refreshToken"];
                Account account = null;
                lock (Lock)
                {
                    if (refreshToken != null && RefreshTokens.TryGetValue(refreshToken, out var username))
                        account = Accounts.FirstOrDefault(a => a.Username == username);
                }
                if (account == null || !string.Equals(account.Email, (string)body["email"], StringComparison.OrdinalIgnoreCase))
                    return Error(HttpStatusCode.BadRequest, "NotAuthorizedException", "Invalid Refresh Token");
                return Results.Json(IssueTokens(account, refreshToken));
            });
            App.MapPost("/v2/user/signup", async (HttpRequest request) =>
            {
                var body = await Body(request);
                if (ByEmail((string)body["email"]) != null)
                    return Error(HttpStatusCode.Conflict, "UsernameExistsException", "An account with the given email already exists.");
                var account = CreateAccount(body, null);
                SendNewPassword(account);
                return Results.Json(UserInfo(account));
            });
            App.MapPost("/v3/user/signup", async (HttpRequest request) =>
            {
                var body = await Body(request);
                if (ByEmail((string)body["email"]) != null)
                    return Error(HttpStatusCode.Conflict, "UsernameExistsException", "An account with the given email already exists.");
                if (string.IsNullOrEmpty((string)body["password"]))
                    return Error(HttpStatusCode.BadRequest, "InvalidPasswordException", "Password is empty.");
                return Results.Json(IssueTokens(CreateAccount(body, (string)body["password"])));
            });
            App.MapPut("/v1/user/password/reset", async (HttpRequest request) =>
            {
                var account = ByEmail((string)(await Body(request))["email"]);
                if (account == null)
                    return Error(HttpStatusCode.NotFound, "UserNotFoundException", "User does not exist.");
                SendNewPassword(account);
                return Results.Ok();
            });
            App.MapPut("/v1/user/password", async (HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                var body = await Body(request);
                if (account.Password != (string)body["currentPassword"])
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Incorrect username or password.");
                account.Password = (string)body["newPassword"];
                return Results.Json(UserInfo(account));
            });
            App.MapGet("/v1/user", (HttpRequest request) =>
            {
                var account = Authorized(request);
                return account == null ? Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.") : Results.Json(UserInfo(account));
            });
            App.MapPut("/v1/user", async (HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                var body = await Body(request);
                account.Language = (string)body["language"] ?? account.Language;
                account.Nickname = (string)body["nickname"] ?? account.Nickname;
                account.SendMeNews = (bool?)body["sendMeNews"] ?? account.SendMeNews;
                account.SystemOfUnits = (string)body["systemOfUnits"] ?? account.SystemOfUnits;
                return Results.Json(UserInfo(account));
            });
            App.MapPut("/v1/user/inquiry", (HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                account.RemovalRequested = true;
                return Results.Json(new JsonObject());
            });
            App.MapPut("/v3/user/systemOfUnits", async (HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                var units = (string)(await Body(request))["systemOfUnits"];
                if (units != "Metric" && units != "Imperial")
                    return Error(HttpStatusCode.BadRequest, "InvalidParameterException", "Unknown system of units.");
                account.SystemOfUnits = units;
                return Results.Ok();
            });
            App.MapGet("/v1/firebase/customToken", (HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                var customToken = Guid.NewGuid().ToString("N");
                lock (Lock)
                {
                    FirebaseCustomTokens[customToken] = account.Username;
                    Firebase.Auth.FirebaseAuth.CustomTokens[customToken] = account.Username;
                }
                return Results.Json(new JsonObject { ["customToken"] = customToken });
            });
            App.MapPut("/v1/navi/{deviceId}/purchases", async (string deviceId, HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                var body = await Body(request);
                lock (Lock)
                {
                    account.Purchases[deviceId] = body;
                }
                return Results.Ok();
            });
            App.MapPost("/v1/navi/purchases/check", async (HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                var token = (string)(await Body(request))["standardPlan"]?["purchaseToken"];
                lock (Lock)
                {
                    // The plan changes hands when the purchase is recorded under another account.
                    var elsewhere = Accounts.Any(a => a != account && a.Purchases.Values.Any(p => (string)p["standardPlan"]?["purchaseToken"] == token));
                    return Results.Json(new JsonObject { ["planWillBeUpdated"] = elsewhere });
                }
            });
            App.MapPut("/v1/navi/{deviceId}/purchases/replace", async (string deviceId, HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                var body = await Body(request);
                var token = (string)body["standardPlan"]?["purchaseToken"];
                lock (Lock)
                {
                    foreach (var other in Accounts)
                    {
                        foreach (var key in other.Purchases.Where(p => (string)p.Value["standardPlan"]?["purchaseToken"] == token).Select(p => p.Key).ToList())
                            other.Purchases.Remove(key);
                    }
                    account.Purchases[deviceId] = body;
                }
                return Results.Json(UserInfo(account));
            });
            App.MapPut("/v1/navi/{deviceId}/status", (string deviceId, HttpRequest request) =>
            {
                return Authorized(request) == null ? Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.") : Results.Ok();
            });
        }

        private void MapItems(string kind)
        {
            App.MapGet("/{version}/" + kind, (HttpRequest request, bool? deleted, string since) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                lock (Lock)
                {
                    var list = new JsonArray(ItemsOf(account.Username, kind).Values
                        .Where(i => deleted == null || (bool)i["deleted"] == deleted)
                        .Where(i => since == null || string.CompareOrdinal((string)i["lastModifiedDateTime"], since) >= 0)
                        .Select(i => i.DeepClone()).ToArray());
                    // The reference lines come as one page of contents.
                    return Results.Json(kind == "refLineItems" ? new JsonObject { ["contents"] = list } : (JsonNode)list);
                }
            });
            App.MapGet("/{version}/" + kind + "/{key}", (string key, HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                lock (Lock)
                {
                    if (!ItemsOf(account.Username, kind).TryGetValue(key, out var item))
                        return Error(HttpStatusCode.NotFound, "ItemNotFoundException", "Item does not exist.");
                    return Results.Json(item.DeepClone());
                }
            });
            App.MapPut("/v1/" + kind + "/{key}", async (string key, HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                var body = await Body(request);
                var base64 = (string)body["base64EncordedGzipTsv"];
                if (base64 == null)
                    return Error(HttpStatusCode.BadRequest, "InvalidParameterException", "The geometry is missing.");
                PutItem(account.Username, kind, key, body, Convert.FromBase64String(base64));
                return Results.Ok();
            });
            App.MapPut("/v1/" + kind + "/{key}/deleted", (string key, HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                lock (Lock)
                {
                    if (!ItemsOf(account.Username, kind).TryGetValue(key, out var item))
                        return Error(HttpStatusCode.NotFound, "ItemNotFoundException", "Item does not exist.");
                    item["deleted"] = true;
                    return Results.Ok();
                }
            });
            App.MapPut("/v2/" + kind + "/{key}/metaData", async (string key, HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                var body = await Body(request);
                lock (Lock)
                {
                    if (!ItemsOf(account.Username, kind).TryGetValue(key, out var item))
                        return Error(HttpStatusCode.NotFound, "ItemNotFoundException", "Item does not exist.");
                    foreach (var name in new[] { "name", "caption", "metaDataUpdatedAt" })
                        item[name] = body[name]?.DeepClone();
                    return Results.Json(item.DeepClone());
                }
            });
        }

        private void MapSettings()
        {
            App.MapGet("/v1/settings/{type}", (string type, HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                lock (Lock)
                {
                    return Results.Json(new JsonArray(ItemsOf(account.Username, "settings-" + type).Values
                        .Select(s => new JsonObject
                        {
                            ["key"] = s["key"]?.DeepClone(),
                            ["deleted"] = s["deleted"]?.DeepClone(),
                            ["lastModifiedDateTimeLong"] = s["lastModifiedDateTimeLong"]?.DeepClone(),
                            ["metaDataUpdatedAtLong"] = s["metaDataUpdatedAtLong"]?.DeepClone(),
                        }).ToArray()));
                }
            });
            App.MapGet("/v1/settings/{type}/{key}", (string type, string key, HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                lock (Lock)
                {
                    if (!ItemsOf(account.Username, "settings-" + type).TryGetValue(key, out var setting))
                        return Error(HttpStatusCode.NotFound, "ItemNotFoundException", "Setting does not exist.");
                    return Results.Json(new JsonObject { ["json"] = (string)setting["json"] });
                }
            });
            App.MapPut("/v1/settings/{type}/{key}", async (string type, string key, HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                var setting = PutSetting(account.Username, type, key, (await Body(request)).ToJsonString());
                return Results.Json(setting.DeepClone());
            });
            App.MapDelete("/v1/settings/{type}/{key}", (string type, string key, HttpRequest request) =>
            {
                var account = Authorized(request);
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, "NotAuthorizedException", "Access Token is invalid.");
                lock (Lock)
                {
                    if (!ItemsOf(account.Username, "settings-" + type).TryGetValue(key, out var setting))
                        return Error(HttpStatusCode.NotFound, "ItemNotFoundException", "Setting does not exist.");
                    setting["deleted"] = true;
                    return Results.Ok();
                }
            });
        }

        private static long Ticks(JsonNode time)
        {
            return time == null ? 0 : DateTimeOffset.Parse((string)time, CultureInfo.InvariantCulture).DateTime.Ticks;
        }

        /// <summary>Serves a stored geometry gzip-encoded, so a decompressing client reads the TSV.</summary>
        private class GzipResult : IResult
        {
            private readonly byte[] Gzip;

            public GzipResult(byte[] gzip)
            {
                Gzip = gzip;
            }

            public Task ExecuteAsync(HttpContext httpContext)
            {
                httpContext.Response.ContentType = "text/tab-separated-values";
                httpContext.Response.Headers.ContentEncoding = "gzip";
                return httpContext.Response.Body.WriteAsync(Gzip, 0, Gzip.Length);
            }
        }
    }
}
