// Stand-in part of the Servers program (see Program.cs): the vendor web, answered from vendor.json,
// read on each request (a test may rewrite it while the servers run):
// GET /verze.php -> "verze" (Json_Version: Cislo, Stazeni, StazeniXP, Popis),
// GET /info.php -> "novinky" (Json_News: Start, Lenght, Important, Display, Link, Text),
// GET /licence.php?nr=..&ownr=.. -> "licence", a refusal (Platna false, Zprava) whatever is asked.
// Not the real service.
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public static class Vendor
    {
        public static bool Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.TrimStart('/').ToLowerInvariant();
            string part = path == "verze.php" ? "verze" : path == "info.php" ? "novinky" : path == "licence.php" ? "licence" : null;
            if (ctx.Request.HttpMethod != "GET" || part == null)
                return false;

            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(Program.DataDir, "vendor.json")));
            JObject answer = (JObject)data[part];
            if (part == "licence")
                answer["Platna"] = false;
            Program.Send(ctx, 200, "application/json", answer.ToString());
            return true;
        }
    }
}
