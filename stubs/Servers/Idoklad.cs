// Stand-in part of the Servers program (see Program.cs): iDoklad REST API v2 – client-credentials token,
// agenda contact, contacts, received/issued/proforma invoices and their attachments (GET {kind} lists
// them), kept in memory and seeded from idoklad.json. Not the real service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>
    /// Contacts and documents live only in static dictionaries that are filled on first use, so
    /// anything created through this stub is lost when the process ends, unlike the real iDoklad
    /// service, which keeps it.
    /// </summary>
    public static class Idoklad
    {
        const string ApiPrefix = "/developer/api/v2/";
        static readonly string[] DocumentKinds = { "ReceivedInvoices", "IssuedInvoices", "ProformaInvoices" };

        static JObject data;
        static readonly HashSet<string> tokens = new HashSet<string>();
        static readonly Dictionary<int, JObject> contacts = new Dictionary<int, JObject>();
        static readonly Dictionary<string, Dictionary<int, JObject>> documents = new Dictionary<string, Dictionary<int, JObject>>();
        static readonly Dictionary<string, int> numberSeq = new Dictionary<string, int>();

        static void Load()
        {
            if (data != null) return;
            data = JObject.Parse(File.ReadAllText(Path.Combine(Program.DataDir, "idoklad.json")));
            foreach (JObject c in (JArray)data["Contacts"] ?? new JArray())
                contacts[(int)c["Id"]] = c;
            foreach (var kind in DocumentKinds)
            {
                documents[kind] = new Dictionary<int, JObject>();
                numberSeq[kind] = 0;
            }
        }

        public static bool Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string method = ctx.Request.HttpMethod;
            if (path == "/identity/server/connect/token" && method == "POST")
            {
                Load();
                IssueToken(ctx);
                return true;
            }
            if (!path.StartsWith(ApiPrefix, StringComparison.OrdinalIgnoreCase)) return false;
            Load();

            string auth = ctx.Request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !tokens.Contains(auth.Substring(7).Trim()))
            {
                Json(ctx, 401, new JObject { ["Message"] = "Authorization has been denied for this request." });
                return true;
            }

            string[] seg = path.Substring(ApiPrefix.Length).Trim('/').Split('/');
            string res = seg[0];
            if (method == "GET" && seg.Length == 2 && Is(res, "Agendas") && Is(seg[1], "Contact"))
                Json(ctx, 200, Contact(new JObject(), (JObject)data["Agenda"]));
            else if (method == "GET" && seg.Length == 2 && Is(res, "Contacts") && Is(seg[1], "Default"))
                Json(ctx, 200, Contact(new JObject { ["Id"] = 0 }, new JObject()));
            else if (method == "GET" && seg.Length == 2 && Is(res, "Contacts") && int.TryParse(seg[1], out int cid) && contacts.ContainsKey(cid))
                Json(ctx, 200, contacts[cid]);
            else if (method == "GET" && seg.Length == 1 && DocumentKinds.Any(k => Is(k, res)))
                Json(ctx, 200, new JArray(documents[DocumentKinds.First(k => Is(k, res))].Values));
            else if (method == "POST" && seg.Length == 1 && Is(res, "Contacts"))
                CreateContact(ctx);
            else if (method == "POST" && seg.Length == 1 && DocumentKinds.Any(k => Is(k, res)))
                CreateDocument(ctx, DocumentKinds.First(k => Is(k, res)));
            else if (method == "PUT" && seg.Length == 3 && Is(seg[1], "SetAttachment") && DocumentKinds.Any(k => Is(k, res)))
                SetAttachment(ctx, DocumentKinds.First(k => Is(k, res)), seg[2]);
            else
                Json(ctx, 404, new JObject { ["Message"] = "No HTTP resource was found that matches the request URI '" + path + "'." });
            return true;
        }

        static bool Is(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        static void Json(HttpListenerContext ctx, int status, JToken body) =>
            Program.Send(ctx, status, "application/json", body.ToString(Formatting.None));

        // POST form grant_type=client_credentials, client_id, client_secret, scope=idoklad_api.
        static void IssueToken(HttpListenerContext ctx)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in Program.ReadBody(ctx).Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = Unescape(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
            }
            form.TryGetValue("grant_type", out string grant);
            form.TryGetValue("client_id", out string id);
            form.TryGetValue("client_secret", out string secret);
            form.TryGetValue("scope", out string scope);
            if (grant != "client_credentials")
                Json(ctx, 400, new JObject { ["error"] = "unsupported_grant_type", ["error_description"] = "Only client_credentials is supported." });
            else if (id != (string)data["ClientId"] || secret != (string)data["ClientSecret"])
                Json(ctx, 400, new JObject { ["error"] = "invalid_client", ["error_description"] = "Invalid client_id or client_secret." });
            else if (!string.IsNullOrEmpty(scope) && !scope.Split(' ').Contains("idoklad_api"))
                Json(ctx, 400, new JObject { ["error"] = "invalid_scope", ["error_description"] = "Unknown scope '" + scope + "'." });
            else
            {
                string token = Guid.NewGuid().ToString("N");
                // Tokens stay in the set for the life of the process and are never checked for
                // age, so a token still works after the 3600 seconds announced in expires_in,
                // whereas real iDoklad tokens expire.
                tokens.Add(token);
                Json(ctx, 200, new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 });
            }
        }

        static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        static readonly string[] ContactFields = { "CompanyName", "IdentificationNumber", "VatIdentificationNumber", "City", "Street", "PostalCode" };

        static JObject Contact(JObject target, JObject source)
        {
            foreach (var f in ContactFields) target[f] = (string)source[f] ?? "";
            return target;
        }

        // Reads the body leniently (trailing commas are fine); null after answering 400 when it is not a JSON object.
        static JObject ReadJson(HttpListenerContext ctx)
        {
            string body = Program.ReadBody(ctx);
            try
            {
                using (var reader = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None })
                {
                    if (JToken.ReadFrom(reader) is JObject o) return o;
                }
            }
            catch (JsonException ex)
            {
                Json(ctx, 400, new JObject { ["Message"] = "The request is invalid. " + ex.Message });
                return null;
            }
            Json(ctx, 400, new JObject { ["Message"] = "The request is invalid. A JSON object is expected." });
            return null;
        }

        static void CreateContact(HttpListenerContext ctx)
        {
            var body = ReadJson(ctx);
            if (body == null) return;
            if (string.IsNullOrWhiteSpace((string)body["CompanyName"]))
            {
                Json(ctx, 400, new JObject { ["Message"] = "The request is invalid. CompanyName is required." });
                return;
            }
            int id = contacts.Count == 0 ? 1 : contacts.Keys.Max() + 1;
            var contact = Contact(new JObject { ["Id"] = id }, body);
            contacts[id] = contact;
            Console.WriteLine("iDoklad: contact " + id + " " + contact["CompanyName"]);
            Json(ctx, 200, contact);
        }

        static void CreateDocument(HttpListenerContext ctx, string kind)
        {
            var body = ReadJson(ctx);
            if (body == null) return;
            string partyField = kind == "ReceivedInvoices" ? "SupplierId" : "PurchaserId";
            string itemsField = kind == "ReceivedInvoices" ? "ReceivedInvoiceItems" : kind == "IssuedInvoices" ? "IssuedInvoiceItems" : "ProformaInvoiceItems";
            var errors = new List<string>();

            int partyId = ToInt(body[partyField]);
            if (partyId == 0) errors.Add(partyField + " is required.");
            else if (!contacts.ContainsKey(partyId)) errors.Add(partyField + ": contact " + partyId + " does not exist.");

            DateTime? issued = ToDate(body["DateOfIssue"]);
            if (issued == null) errors.Add("DateOfIssue is required.");

            var items = body[itemsField] as JArray;
            if (items == null || items.Count == 0) errors.Add(itemsField + " must contain at least one item.");
            else
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i] as JObject;
                    string at = itemsField + "[" + i + "]";
                    if (item == null) { errors.Add(at + " is not an object."); continue; }
                    if (string.IsNullOrWhiteSpace((string)item["Name"])) errors.Add(at + ".Name is required.");
                    int vat = ToInt(item["VatRateType"], -1);
                    if (vat < 0 || vat > 3) errors.Add(at + ".VatRateType is not valid.");
                    int price = ToInt(item["PriceType"], -1);
                    if (price < 0 || price > 2) errors.Add(at + ".PriceType is not valid.");
                    if (!IsNumber(item["UnitPrice"])) errors.Add(at + ".UnitPrice is required.");
                    if (!IsNumber(item["Amount"])) errors.Add(at + ".Amount is required.");
                }

            if (errors.Count > 0)
            {
                Json(ctx, 400, new JObject { ["Message"] = "The request is invalid. " + string.Join(" ", errors) });
                return;
            }

            var store = documents[kind];
            int id = store.Count == 0 ? 1 : store.Keys.Max() + 1;
            string number = (string)body["DocumentNumber"];
            if (string.IsNullOrWhiteSpace(number) || kind == "ReceivedInvoices")
            {
                numberSeq[kind]++;
                number = (string)data["NumberPrefixes"]?[kind] + issued.Value.Year + numberSeq[kind].ToString("0000");
            }
            body["Id"] = id;
            body["DocumentNumber"] = number;
            store[id] = body;
            Console.WriteLine("iDoklad: " + kind + " " + id + " " + number);
            Json(ctx, 200, body);
        }

        static int ToInt(JToken t, int missing = 0)
        {
            if (t == null || t.Type == JTokenType.Null) return missing;
            return int.TryParse(t.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n : missing;
        }

        static bool IsNumber(JToken t) => t != null && (t.Type == JTokenType.Integer || t.Type == JTokenType.Float
            || (t.Type == JTokenType.String && decimal.TryParse((string)t, NumberStyles.Number, CultureInfo.InvariantCulture, out _)));

        static DateTime? ToDate(JToken t)
        {
            if (t == null || t.Type == JTokenType.Null) return null;
            if (!DateTime.TryParse(t.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime d)) return null;
            return d == DateTime.MinValue ? (DateTime?)null : d;
        }

        // PUT {kind}/SetAttachment/{id}, multipart body with the file in field "attachment"; answers true.
        static void SetAttachment(HttpListenerContext ctx, string kind, string idText)
        {
            byte[] raw;
            using (var ms = new MemoryStream())
            {
                ctx.Request.InputStream.CopyTo(ms);
                raw = ms.ToArray();
            }
            if (!int.TryParse(idText, out int id) || !documents[kind].TryGetValue(id, out JObject doc))
            {
                Json(ctx, 404, new JObject { ["Message"] = "Document " + idText + " does not exist in " + kind + "." });
                return;
            }
            var file = ReadMultipartFile(ctx.Request.ContentType, raw, "attachment");
            if (file == null || file.Item2.Length == 0)
            {
                Json(ctx, 400, new JObject
                {
                    ["Message"] = "The request is invalid.",
                    ["ModelState"] = new JObject { ["File"] = new JArray("The attachment file is missing.") }
                });
                return;
            }
            doc["Attachment"] = new JObject { ["FileName"] = file.Item1, ["Size"] = file.Item2.Length };
            Console.WriteLine("iDoklad: " + kind + " " + id + " attachment " + file.Item1 + " (" + file.Item2.Length + " B)");
            Json(ctx, 200, new JValue(true));
        }

        // Finds the part named `field` that carries a filename; returns (file name, bytes) or null.
        static Tuple<string, byte[]> ReadMultipartFile(string contentType, byte[] raw, string field)
        {
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            string body = latin1.GetString(raw);
            string boundary = null;
            var m = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)\"?");
            if (m.Success && body.Contains("--" + m.Groups[1].Value)) boundary = m.Groups[1].Value;
            else if (body.StartsWith("--"))
            {
                int eol = body.IndexOf("\r\n");
                if (eol > 2) boundary = body.Substring(2, eol - 2);
            }
            if (boundary == null) return null;

            foreach (var part in body.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int headEnd = part.IndexOf("\r\n\r\n");
                if (headEnd < 0) continue;
                string head = part.Substring(0, headEnd);
                var fileName = Regex.Match(head, "filename=\"?([^\";\r\n]*)\"?", RegexOptions.IgnoreCase);
                if (!fileName.Success || !Regex.IsMatch(head, "[; ]name=\"?" + Regex.Escape(field) + "\"?(;|\r|\n|$)", RegexOptions.IgnoreCase))
                    continue;
                string content = part.Substring(headEnd + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                return Tuple.Create(fileName.Groups[1].Value, latin1.GetBytes(content));
            }
            return null;
        }
    }
}
