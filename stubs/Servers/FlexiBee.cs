// Stand-in part of the Servers program (see Program.cs): FlexiBee REST API (XML only), HTTP Basic
// authentication against the users in flexibee.json, the companies and their records from that file,
// kept in memory. GET /c.xml; GET /c/{db}/{evidence}[/(filter)|/{id}].xml with limit, start, order and
// detail=custom:...; PUT/POST /c/{db}/{evidence}.xml with a <winstrom> import (create/update="ignore",
// ids code:/in:/ext:/number). Not the real service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>
    /// Records, companies and users are held in static in-memory fields that are read once from
    /// flexibee.json on the first request, so records imported here are lost when the process ends,
    /// unlike the real FlexiBee server, which stores them in its company database.
    /// </summary>
    public static class FlexiBee
    {
        class Rec
        {
            public int Id;
            public List<string> Ext = new List<string>();
            public Dictionary<string, string> F = new Dictionary<string, string>();
        }

        class Company
        {
            public int Id;
            public string Db, Nazev, StavEnum;
            public bool Show;
            public Dictionary<string, List<Rec>> Ev = new Dictionary<string, List<Rec>>();
        }

        class ImportError : Exception
        {
            public string For;
            public ImportError(string message, string forField = null) : base(message) { For = forField; }
        }

        static readonly string[] Importable = { "adresar", "typ-faktury-prijate", "typ-faktury-vydane", "faktura-prijata", "faktura-vydana" };

        // Fields a new record must carry, per evidence.
        static readonly Dictionary<string, string[]> Required = new Dictionary<string, string[]>
        {
            { "adresar", new[] { "nazev" } },
            { "typ-faktury-prijate", new[] { "kod" } },
            { "typ-faktury-vydane", new[] { "kod" } },
            { "faktura-prijata", new[] { "typDokl" } },
            { "faktura-vydana", new[] { "typDokl" } },
        };

        // Reference fields that are resolved: "evidence/field" -> evidence referred to.
        static readonly Dictionary<string, string> Refs = new Dictionary<string, string>
        {
            { "faktura-prijata/typDokl", "typ-faktury-prijate" },
            { "faktura-vydana/typDokl", "typ-faktury-vydane" },
            { "faktura-prijata/firma", "adresar" },
            { "faktura-vydana/firma", "adresar" },
        };

        static List<Company> companies;
        static Dictionary<string, string> users;
        static int nextId = 1;

        public static bool Handle(HttpListenerContext ctx)
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            while (path.Contains("//")) path = path.Replace("//", "/");
            if (!(path == "/c.xml" || path.StartsWith("/c/")))
                return false;

            Load();
            if (!Authorized(ctx))
            {
                ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"FlexiBee\"");
                SendError(ctx, 401, "Nesprávné uživatelské jméno nebo heslo. Přihlášení se nezdařilo.");
                return true;
            }

            if (path == "/c.xml")
            {
                var root = new XElement("companies");
                foreach (var c in companies)
                    root.Add(new XElement("company",
                        new XElement("dbNazev", c.Db), new XElement("id", c.Id), new XElement("nazev", c.Nazev),
                        new XElement("show", c.Show ? "true" : "false"), new XElement("stavEnum", c.StavEnum)));
                SendXml(ctx, 200, root);
                return true;
            }

            var m = Regex.Match(path, @"^/c/([^/]+)/([^/()]+?)(?:/(.+))?\.xml$");
            if (!m.Success)
            {
                SendError(ctx, 404, "Neznámá adresa: " + path);
                return true;
            }
            var company = companies.FirstOrDefault(c => c.Db == m.Groups[1].Value);
            if (company == null)
            {
                SendError(ctx, 404, "Firma '" + m.Groups[1].Value + "' neexistuje.");
                return true;
            }
            string evidence = m.Groups[2].Value;
            string segment = m.Groups[3].Success ? m.Groups[3].Value : null;

            string method = ctx.Request.HttpMethod;
            if (method == "GET")
                List(ctx, company, evidence, segment, ParseQuery(ctx.Request.Url.Query));
            else if (method == "PUT" || method == "POST")
                Import(ctx, company, Program.ReadBody(ctx));
            else
                SendError(ctx, 405, "Metoda " + method + " není podporována.");
            return true;
        }

        static void Load()
        {
            if (companies != null) return;
            var data = JObject.Parse(File.ReadAllText(Path.Combine(Program.DataDir, "flexibee.json")));
            users = new Dictionary<string, string>();
            foreach (var u in data["users"])
                users[(string)u["user"]] = (string)u["password"];
            companies = new List<Company>();
            foreach (var jc in data["companies"])
            {
                var c = new Company
                {
                    Id = companies.Count + 1,
                    Db = (string)jc["dbNazev"],
                    Nazev = (string)jc["nazev"],
                    Show = (bool)jc["show"],
                    StavEnum = (string)jc["stavEnum"],
                };
                foreach (JProperty ev in ((JObject)jc["evidence"] ?? new JObject()).Properties())
                {
                    var list = new List<Rec>();
                    foreach (JObject jr in ev.Value)
                    {
                        var r = new Rec { Id = nextId++ };
                        foreach (var p in jr.Properties())
                            r.F[p.Name] = p.Value.Type == JTokenType.Boolean ? ((bool)p.Value ? "true" : "false") : (string)p.Value;
                        list.Add(r);
                    }
                    c.Ev[ev.Name] = list;
                }
                foreach (var ev in Importable)
                    if (!c.Ev.ContainsKey(ev)) c.Ev[ev] = new List<Rec>();
                companies.Add(c);
            }
        }

        static bool Authorized(HttpListenerContext ctx)
        {
            string h = ctx.Request.Headers["Authorization"];
            if (h == null || !h.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
            string up;
            try { up = Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6).Trim())); }
            catch (FormatException) { return false; }
            int i = up.IndexOf(':');
            return i > 0 && users.TryGetValue(up.Substring(0, i), out string pass) && pass == up.Substring(i + 1);
        }

        static Dictionary<string, string> ParseQuery(string query)
        {
            var q = new Dictionary<string, string>();
            foreach (var part in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = part.IndexOf('=');
                string k = Uri.UnescapeDataString(i < 0 ? part : part.Substring(0, i));
                q[k] = i < 0 ? "" : Uri.UnescapeDataString(part.Substring(i + 1));
            }
            return q;
        }

        // ---------- GET ----------

        static void List(HttpListenerContext ctx, Company c, string evidence, string segment, Dictionary<string, string> q)
        {
            if (!c.Ev.TryGetValue(evidence, out List<Rec> list))
            {
                SendError(ctx, 404, "Evidence '" + evidence + "' neexistuje.");
                return;
            }
            IEnumerable<Rec> recs = list;
            if (segment != null)
            {
                if (segment.StartsWith("(") && segment.EndsWith(")"))
                {
                    Func<Rec, bool> filter;
                    try { filter = ParseFilter(segment.Substring(1, segment.Length - 2)); }
                    catch (FormatException ex) { SendError(ctx, 400, ex.Message); return; }
                    recs = recs.Where(filter);
                }
                else
                {
                    var r = Find(list, segment);
                    if (r == null)
                    {
                        SendError(ctx, 404, "Záznam '" + segment + "' v evidenci '" + evidence + "' nebyl nalezen.");
                        return;
                    }
                    recs = new[] { r };
                }
            }
            if (q.TryGetValue("order", out string order) && order != "")
            {
                bool desc = order.EndsWith("@D");
                string field = order.Split('@')[0];
                recs = desc ? recs.OrderByDescending(r => Get(r, field), Comparer<string>.Create(Compare))
                            : recs.OrderBy(r => Get(r, field), Comparer<string>.Create(Compare));
            }
            if (q.TryGetValue("start", out string start) && int.TryParse(start, out int s))
                recs = recs.Skip(s);
            int limit = 20;
            if (q.TryGetValue("limit", out string lim)) int.TryParse(lim, out limit);
            if (limit > 0)
                recs = recs.Take(limit);

            string[] fields = null;
            if (q.TryGetValue("detail", out string detail) && detail.StartsWith("custom:"))
                fields = detail.Substring(7).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            var root = new XElement("winstrom", new XAttribute("version", "1.0"));
            foreach (var r in recs)
            {
                var e = new XElement(evidence, new XElement("id", r.Id));
                foreach (var f in fields ?? r.F.Keys.ToArray())
                    if (f != "id")
                        e.Add(new XElement(f, r.F.TryGetValue(f, out string v) ? v : ""));
                root.Add(e);
            }
            SendXml(ctx, 200, root);
        }

        static string Get(Rec r, string field)
        {
            if (field == "id") return r.Id.ToString();
            return r.F.TryGetValue(field, out string v) ? v : "";
        }

        // Record by identifier: number, code:KOD, in:IČ, ext:...
        static Rec Find(List<Rec> list, string ident)
        {
            ident = ident.Trim();
            if (int.TryParse(ident, out int id)) return list.FirstOrDefault(r => r.Id == id);
            if (ident.StartsWith("code:")) return list.FirstOrDefault(r => string.Equals(Get(r, "kod"), ident.Substring(5), StringComparison.OrdinalIgnoreCase));
            if (ident.StartsWith("in:")) return list.FirstOrDefault(r => Get(r, "ic") == ident.Substring(3));
            if (ident.StartsWith("ext:")) return list.FirstOrDefault(r => r.Ext.Contains(ident));
            return null;
        }

        // Filter: conditions "field op value" joined by "and" (binds first) and "or"; op is =, !=, <, <=,
        // >, >=, "is empty", "is not empty"; values: true/false, numbers, 'text', now(), currentYear().
        static Func<Rec, bool> ParseFilter(string text)
        {
            var ors = Regex.Split(text.Trim(), @"\s+or\s+", RegexOptions.IgnoreCase)
                .Select(o => Regex.Split(o, @"\s+and\s+", RegexOptions.IgnoreCase).Select(ParseCondition).ToList())
                .ToList();
            return r => ors.Any(ands => ands.All(cond => cond(r)));
        }

        static Func<Rec, bool> ParseCondition(string s)
        {
            // Only comparison and emptiness operators are accepted, so a condition using operators
            // the real FlexiBee filter language also offers, such as like, begins, ends or in, is
            // rejected here with a 400 reply.
            var m = Regex.Match(s.Trim(), @"^([\w\-]+)\s*(<=|>=|!=|<>|=|<|>|is\s+not\s+empty|is\s+empty)\s*(.*)$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new FormatException("Nepodporovaná podmínka filtru: " + s);
            string field = m.Groups[1].Value;
            string op = Regex.Replace(m.Groups[2].Value.ToLowerInvariant(), @"\s+", " ");
            string val = m.Groups[3].Value.Trim();
            if (val.Length >= 2 && val.StartsWith("'") && val.EndsWith("'")) val = val.Substring(1, val.Length - 2);
            else if (val == "now()") val = DateTime.Today.ToString("yyyy-MM-dd");
            else if (val == "currentYear()") val = DateTime.Today.Year.ToString();
            else if (op != "is empty" && op != "is not empty" && val == "")
                throw new FormatException("Chybí hodnota v podmínce filtru: " + s);

            return r =>
            {
                string v = Get(r, field);
                if (op == "is empty") return v == "";
                if (op == "is not empty") return v != "";
                if (op == "!=" || op == "<>") return Compare(v, val) != 0;
                if (v == "") return false;
                int c = Compare(v, val);
                switch (op)
                {
                    case "=": return c == 0;
                    case "<": return c < 0;
                    case "<=": return c <= 0;
                    case ">": return c > 0;
                    default: return c >= 0;
                }
            };
        }

        static int Compare(string a, string b)
        {
            if (decimal.TryParse(a, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal da) &&
                decimal.TryParse(b, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal db))
                return da.CompareTo(db);
            if (IsDate(a, out DateTime ta) && IsDate(b, out DateTime tb))
                return ta.CompareTo(tb);
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        static bool IsDate(string s, out DateTime d)
        {
            d = DateTime.MinValue;
            return s.Length >= 10 && DateTime.TryParseExact(s.Substring(0, 10), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
        }

        // ---------- PUT / POST ----------

        static void Import(HttpListenerContext ctx, Company c, string body)
        {
            XDocument doc;
            try { doc = XDocument.Parse(body); }
            catch (XmlException ex)
            {
                SendError(ctx, 400, "Chyba při čtení XML: " + ex.Message);
                return;
            }
            if (doc.Root.Name.LocalName != "winstrom")
            {
                SendError(ctx, 400, "Kořenový element musí být <winstrom>, je <" + doc.Root.Name.LocalName + ">.");
                return;
            }

            int created = 0, updated = 0, skipped = 0, failed = 0;
            var messages = new List<string>();
            var results = new XElement("results");
            foreach (var el in doc.Root.Elements())
            {
                string ev = el.Name.LocalName;
                var ids = el.Elements("id").Select(i => i.Value.Trim()).Where(i => i != "").ToList();
                var result = new XElement("result");
                try
                {
                    if (!c.Ev.TryGetValue(ev, out List<Rec> list))
                        throw new ImportError("Evidence '" + ev + "' neexistuje.");
                    Rec rec = ids.Select(i => Find(list, i)).FirstOrDefault(r => r != null);
                    if (rec != null)
                    {
                        if ((string)el.Attribute("update") == "ignore")
                            skipped++;
                        else
                        {
                            var values = ReadFields(c, ev, el, rec);
                            foreach (var kv in values) rec.F[kv.Key] = kv.Value;
                            rec.Ext.AddRange(ids.Where(i => i.StartsWith("ext:") && !rec.Ext.Contains(i)));
                            updated++;
                        }
                    }
                    else
                    {
                        if ((string)el.Attribute("create") == "fail")
                            throw new ImportError("Záznam '" + string.Join(", ", ids) + "' neexistuje a vytváření je zakázáno (create=\"fail\").");
                        var values = ReadFields(c, ev, el, null);
                        if (Required.TryGetValue(ev, out string[] req))
                            foreach (var f in req)
                                if (!values.TryGetValue(f, out string v) || v == "")
                                    throw new ImportError("Položka '" + f + "' musí být vyplněna.", f);
                        rec = new Rec { Id = nextId++, F = values };
                        rec.Ext.AddRange(ids.Where(i => i.StartsWith("ext:")));
                        list.Add(rec);
                        created++;
                    }
                    result.Add(new XElement("id", rec.Id), new XElement("ref", "/c/" + c.Db + "/" + ev + "/" + rec.Id + ".xml"));
                    if (ids.Count > 0) result.Add(new XElement("request-id", ids[0]));
                }
                catch (ImportError ex)
                {
                    failed++;
                    messages.Add(ev + ": " + ex.Message);
                    if (ids.Count > 0) result.Add(new XElement("request-id", ids[0]));
                    var error = new XElement("error", new XAttribute("message", ex.Message));
                    if (ex.For != null) error.Add(new XAttribute("for", ex.For));
                    result.Add(new XElement("errors", error));
                }
                results.Add(result);
            }

            var root = new XElement("winstrom", new XAttribute("version", "1.0"),
                new XElement("success", failed == 0 ? "true" : "false"));
            if (failed > 0)
                root.Add(new XElement("message", string.Join(" ", messages)));
            root.Add(new XElement("stats",
                    new XElement("created", created), new XElement("updated", updated), new XElement("deleted", 0),
                    new XElement("skipped", skipped), new XElement("failed", failed)),
                results);
            SendXml(ctx, failed > 0 ? 400 : created > 0 ? 201 : 200, root);
        }

        // The simple fields of an import record (nested ones such as prilohy are not kept), checked:
        // sum* numbers, dat*/duzp* dates yyyy-MM-dd, references resolved, kod unique in its evidence.
        static Dictionary<string, string> ReadFields(Company c, string ev, XElement el, Rec self)
        {
            var f = new Dictionary<string, string>();
            foreach (var child in el.Elements())
            {
                string name = child.Name.LocalName;
                if (name == "id" || child.HasElements) continue;
                string v = child.Value.Trim();
                if (v != "" && name.StartsWith("sum") &&
                    !decimal.TryParse(v, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal _))
                    throw new ImportError("Hodnota '" + v + "' položky '" + name + "' není číslo.", name);
                if (v != "" && (name.StartsWith("dat") || name.StartsWith("duzp")) && !IsDate(v, out DateTime _))
                    throw new ImportError("Hodnota '" + v + "' položky '" + name + "' není datum (yyyy-MM-dd).", name);
                if (v != "" && Refs.TryGetValue(ev + "/" + name, out string target))
                {
                    var r = Find(c.Ev[target], v);
                    if (r == null)
                    {
                        if ((string)child.Attribute("if-not-found") != "null")
                            throw new ImportError("Záznam '" + v + "' v evidenci '" + target + "' nebyl nalezen.", name);
                        v = "";
                    }
                    else if (r.F.TryGetValue("kod", out string kod) && kod != "")
                        v = "code:" + kod;
                }
                f[name] = v;
            }
            if (f.TryGetValue("kod", out string k) && k != "" &&
                c.Ev[ev].Any(r => r != self && string.Equals(Get(r, "kod"), k, StringComparison.OrdinalIgnoreCase)))
                throw new ImportError("Kód '" + k + "' již v evidenci '" + ev + "' existuje.", "kod");
            return f;
        }

        // ---------- replies ----------

        static void SendXml(HttpListenerContext ctx, int status, XElement root)
        {
            Program.Send(ctx, status, "application/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + root.ToString());
        }

        static void SendError(HttpListenerContext ctx, int status, string message)
        {
            SendXml(ctx, status, new XElement("winstrom", new XAttribute("version", "1.0"),
                new XElement("success", "false"), new XElement("message", message)));
        }
    }
}
