// Stand-in for the mailing-list service (the MailChimp API 3.0) that the game subscribes players'
// e-mail addresses to; the real service can't be had here. A loopback HTTP server:
//   var server = new MailChimpServer(); server.Start();  // listens on server.Url, http://127.0.0.1:<free port>/
//   GET  <Url> or <Url>3.0/                     200 {} (the connection check)
//   POST <Url>3.0/lists/{listId}/members        body: a member, {"email_address": "...", "status": "subscribed",
//                                               "merge_fields": {...}}; needs an Authorization header (else 401)
//        200 with the member echoed (plus "id" and "list_id"); 400 "Member Exists" for an address that the
//        list already holds (case-insensitive); 400 "Invalid Resource" without an email_address
//   anything else                               404 "Resource Not Found"
//   server.Subscriptions                        the subscriptions recorded so far; server.Stop() ends it.
// Errors are JSON objects {"title", "status", "detail"} as the service sends them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MailChimp
{
    public class MailChimpServer
    {
        public class Subscription
        {
            public string ListId;
            public string EmailAddress;
            /// <summary>The member as posted, JSON.</summary>
            public string Body;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        private HttpListener _listener;

        public string Url { get; private set; }

        public List<Subscription> Subscriptions
        {
            get { lock (_subscriptions) return new List<Subscription>(_subscriptions); }
        }

        public void Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            if (_listener == null) return;
            _listener.Close();
            _listener = null;
        }

        private async Task Serve()
        {
            HttpListener listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                int status;
                string answer = Answer(context.Request, out status);
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(HttpListenerRequest request, out int status)
        {
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod == "GET" && (path == "/" || path == "/3.0/" || path == "/3.0"))
            {
                status = 200;
                return "{}";
            }
            Match members = Regex.Match(path, "^/3\\.0/lists/([^/]+)/members/?$");
            if (request.HttpMethod != "POST" || !members.Success)
                return Error(out status, 404, "Resource Not Found", "The requested resource could not be found.");
            string authorization = request.Headers["Authorization"];
            if (string.IsNullOrEmpty(authorization))
                return Error(out status, 401, "API Key Missing", "Your request did not include an API key.");

            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            JObject member;
            try
            {
                member = JObject.Parse(body);
            }
            catch (JsonException)
            {
                return Error(out status, 400, "Invalid Resource", "The body is not a JSON object.");
            }
            string email = (string)member["email_address"];
            if (string.IsNullOrEmpty(email))
                return Error(out status, 400, "Invalid Resource", "The resource submitted could not be validated: email_address is missing.");

            var subscription = new Subscription
            {
                ListId = members.Groups[1].Value,
                EmailAddress = email,
                Body = body
            };
            lock (_subscriptions)
            {
                if (_subscriptions.Exists(s => s.ListId == subscription.ListId && string.Equals(s.EmailAddress, email, StringComparison.OrdinalIgnoreCase)))
                    return Error(out status, 400, "Member Exists", email + " is already a list member.");
                _subscriptions.Add(subscription);
            }
            member["id"] = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant()))).ToLowerInvariant();
            member["list_id"] = subscription.ListId;
            status = 200;
            return member.ToString(Formatting.None);
        }

        private static string Error(out int status, int code, string title, string detail)
        {
            status = code;
            return new JObject { ["title"] = title, ["status"] = code, ["detail"] = detail }.ToString(Formatting.None);
        }
    }
}
