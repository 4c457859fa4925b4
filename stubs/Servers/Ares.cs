// Stand-in part of the Servers program (see Program.cs): ARES, the Czech business register's REST
// call GET /ekonomicke-subjekty-v-be/rest/ekonomicke-subjekty/{ico}, answered from ares.json
// (an array of subjects in ARES's JSON shape). Not the real service.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public static class Ares
    {
        const string Prefix = "/ekonomicke-subjekty-v-be/rest/ekonomicke-subjekty/";
        static JArray subjects;

        public static bool Handle(HttpListenerContext ctx)
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            if (ctx.Request.HttpMethod != "GET" || !path.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                return false;

            if (subjects == null)
                subjects = JArray.Parse(File.ReadAllText(Path.Combine(Program.DataDir, "ares.json")));

            string ico = path.Substring(Prefix.Length).Trim('/');
            var subject = subjects.FirstOrDefault(s => (string)s["ico"] == ico);
            if (subject == null)
            {
                var err = new JObject
                {
                    ["kod"] = "NENALEZENO",
                    ["subKod"] = "VYSTUP_SUBJEKT_NENALEZEN",
                    ["popis"] = "Ekonomický subjekt s IČO " + ico + " nebyl nalezen."
                };
                Program.Send(ctx, 404, "application/json", err.ToString());
                return true;
            }
            Program.Send(ctx, 200, "application/json", subject.ToString());
            return true;
        }
    }
}
