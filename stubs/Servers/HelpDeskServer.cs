// Stand-in for the help-desk service that takes the app's feedback tickets (which cannot be had): a
// loopback server on ASP.NET for "POST /api/v2/tickets.json". A ticket is taken only with Basic
// authentication by "<agent>/token:<api token>" of the token it was started with; it is kept and
// answered with 201 Created and its id. A wrong or missing token gets 401, a body that is no ticket 422.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.Servers
{
    public sealed class HelpDeskServer : IDisposable
    {
        private readonly string _apiToken;
        private readonly List<JsonObject> _tickets = new List<JsonObject>();
        private WebApplication _app;

        /// <summary>Address of the ticket API, for the app's setting.</summary>
        public string TicketsUrl { get; private set; }

        /// <summary>The tickets taken, as posted ("ticket" objects).</summary>
        public JsonObject[] Tickets
        {
            get { lock (_tickets) { return _tickets.ToArray(); } }
        }

        public HelpDeskServer(string apiToken)
        {
            _apiToken = apiToken;
        }

        /// <summary>Starts listening on 127.0.0.1; port 0 takes a free one.</summary>
        public HelpDeskServer Start(int port = 0)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            _app = builder.Build();
            _app.MapPost("/api/v2/tickets.json", async (HttpContext context) =>
            {
                string authorization = context.Request.Headers.Authorization.ToString();
                if (!authorization.StartsWith("Basic ") || !IsTokenOf(Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6)))))
                {
                    return Results.StatusCode(StatusCodes.Status401Unauthorized);
                }
                string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                if (JsonNode.Parse(body)?["ticket"] is not JsonObject ticket || ticket["comment"]?["body"] == null)
                {
                    return Results.StatusCode(StatusCodes.Status422UnprocessableEntity);
                }
                int id;
                lock (_tickets)
                {
                    _tickets.Add(ticket);
                    id = _tickets.Count;
                }
                return Results.Json(new { ticket = new { id } }, statusCode: StatusCodes.Status201Created);
            });
            _app.StartAsync().GetAwaiter().GetResult();
            TicketsUrl = _app.Urls.First() + "/api/v2/tickets.json";
            return this;
        }

        private bool IsTokenOf(string credentials)
        {
            int separator = credentials.IndexOf("/token:", StringComparison.Ordinal);
            return separator > 0 && credentials.Substring(separator + "/token:".Length) == _apiToken;
        }

        public void Dispose()
        {
            _app?.StopAsync().GetAwaiter().GetResult();
        }
    }
}
