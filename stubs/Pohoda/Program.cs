// Stand-in for the accounting program POHODA in XML batch mode: `pohoda.exe /XML "user" "password" "ini"`.
// Reads the INI ([XML] database, input_xml/response_xml or input_folder/response_folder/delete_input),
// answers each dat:dataPack from its own data file pohoda.json and keeps imported invoices in imported.json.
// Not the real program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace PohodaStandIn
{
    static class Ns
    {
        public static readonly XNamespace Dat = "http://www.stormware.cz/schema/version_2/data.xsd";
        public static readonly XNamespace Rsp = "http://www.stormware.cz/schema/version_2/response.xsd";
        public static readonly XNamespace Lst = "http://www.stormware.cz/schema/version_2/list.xsd";
        public static readonly XNamespace LAdb = "http://www.stormware.cz/schema/version_2/list_addBook.xsd";
        public static readonly XNamespace Adb = "http://www.stormware.cz/schema/version_2/addressbook.xsd";
        public static readonly XNamespace Typ = "http://www.stormware.cz/schema/version_2/type.xsd";
        public static readonly XNamespace Inv = "http://www.stormware.cz/schema/version_2/invoice.xsd";
        public static readonly XNamespace Rdc = "http://www.stormware.cz/schema/version_2/documentresponse.xsd";
    }

    /// <summary>Answer of one dataPackItem.</summary>
    class ItemResult
    {
        public string State = "ok";
        public string Note;
        public XElement Content;
        public static ItemResult Error(string note, XElement content = null) => new ItemResult { State = "error", Note = note, Content = content };
    }

    class Program
    {
        const string BadLogin = "Chybné přihlašovací jméno nebo heslo.";

        PohodaData data;
        bool loginOk;
        string database;
        Unit unit;
        List<ImportedInvoice> imported;
        bool importedChanged;

        static int Main(string[] args)
        {
            if (args.Length < 4 || !string.Equals(args[0], "/XML", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("pouziti: pohoda.exe /XML \"uzivatel\" \"heslo\" \"cesta\\pohoda_xml.ini\"");
                return 2;
            }
            Dictionary<string, string> ini;
            try
            {
                ini = ReadIni(args[3]);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("INI soubor nelze nacist: " + ex.Message);
                return 1;
            }
            string inputXml = Get(ini, "input_xml"), responseXml = Get(ini, "response_xml");
            string inputFolder = Get(ini, "input_folder"), responseFolder = Get(ini, "response_folder");
            bool fileMode = inputXml != "" && responseXml != "";
            bool folderMode = inputFolder != "" && responseFolder != "";
            if (!fileMode && !folderMode)
            {
                Console.Error.WriteLine("INI soubor neobsahuje input_xml/response_xml ani input_folder/response_folder");
                return 1;
            }

            var p = new Program { data = Store.LoadData(), database = Get(ini, "database") };
            p.loginOk = p.data.users.Any(u => string.Equals(u.name, args[1], StringComparison.OrdinalIgnoreCase) && u.password == args[2]);
            p.unit = p.database == "" ? null : p.data.units.FirstOrDefault(u => string.Equals(u.database, p.database, StringComparison.OrdinalIgnoreCase));

            if (fileMode)
            {
                p.Answer(inputXml, responseXml);
            }
            if (folderMode)
            {
                Directory.CreateDirectory(responseFolder);
                bool delete = Get(ini, "delete_input") == "1";
                foreach (string file in Directory.GetFiles(inputFolder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                {
                    p.Answer(file, Path.Combine(responseFolder, Path.GetFileName(file)));
                    // After a refused login nothing was read, so the inputs stay for another try.
                    if (delete && p.loginOk)
                        File.Delete(file);
                }
            }
            if (p.importedChanged)
                Store.SaveImported(p.imported);
            return 0;
        }

        static string Get(Dictionary<string, string> ini, string key) => ini.TryGetValue(key, out var v) ? v : "";

        /// <summary>Reads the [XML] section; keys are case-insensitive, paths get the local separator.</summary>
        static Dictionary<string, string> ReadIni(string path)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string section = "";
            foreach (string raw in File.ReadAllLines(LocalPath(path), Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line == "" || line.StartsWith(";") || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq <= 0 || !section.Equals("XML", StringComparison.OrdinalIgnoreCase))
                    continue;
                string value = line.Substring(eq + 1).Trim();
                if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\""))
                    value = value.Substring(1, value.Length - 2);
                string key = line.Substring(0, eq).Trim();
                if (key.EndsWith("_xml", StringComparison.OrdinalIgnoreCase) || key.EndsWith("_folder", StringComparison.OrdinalIgnoreCase))
                    value = LocalPath(value);
                result[key] = value;
            }
            return result;
        }

        static string LocalPath(string p) => Path.DirectorySeparatorChar == '/' ? p.Replace('\\', '/') : p;

        /// <summary>Reads one request file and writes its responsePack.</summary>
        void Answer(string inputPath, string responsePath)
        {
            XElement response;
            XDocument request = null;
            string parseError = null;
            try
            {
                string text = File.ReadAllText(inputPath, Encoding.UTF8).TrimStart('\uFEFF');
                // The program writes UTF-8 even under a windows-1250 declaration: drop the declaration.
                text = Regex.Replace(text, @"^\s*<\?xml[^>]*\?>", "");
                request = XDocument.Parse(text);
            }
            catch (Exception ex)
            {
                parseError = "Soubor " + Path.GetFileName(inputPath) + " není platný XML dokument: " + ex.Message;
            }
            string packId = (string)request?.Root.Attribute("id") ?? Path.GetFileNameWithoutExtension(inputPath);

            if (!loginOk)
                response = Pack(packId, "error", BadLogin);
            else if (parseError != null)
                response = Pack(packId, "error", parseError);
            else if (request.Root.Name != Ns.Dat + "dataPack")
                response = Pack(packId, "error", "Kořenový element není dat:dataPack.");
            else
                response = AnswerPack(request.Root, packId, Path.GetFileName(inputPath));

            var doc = new XDocument(new XDeclaration("1.0", "utf-8", null), response);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(responsePath)));
            using (var w = XmlWriter.Create(responsePath, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                doc.Save(w);
        }

        XElement AnswerPack(XElement pack, string packId, string fileName)
        {
            if (database != "" && unit == null)
                return Pack(packId, "error", "Účetní jednotka " + database + " neexistuje.");
            string ico = ((string)pack.Attribute("ico") ?? "").Trim();
            if (unit != null && ico != "" && ico != unit.ico)
                return Pack(packId, "error", "IČ " + ico + " v datovém balíku neodpovídá IČ " + unit.ico + " účetní jednotky " + unit.database + ".");

            var items = pack.Elements(Ns.Dat + "dataPackItem").ToList();
            if (items.Count == 0)
                return Pack(packId, "error", "Datový balík neobsahuje žádnou položku dat:dataPackItem.");

            var answers = new List<XElement>();
            string firstError = null;
            foreach (var item in items)
            {
                string itemId = (string)item.Attribute("id") ?? "";
                ItemResult r;
                try
                {
                    r = AnswerItem(item.Elements().FirstOrDefault(), packId, fileName);
                }
                catch (Exception ex)
                {
                    r = ItemResult.Error("Chyba při zpracování: " + ex.Message);
                }
                var el = new XElement(Ns.Rsp + "responsePackItem",
                    new XAttribute("version", "2.0"), new XAttribute("id", itemId), new XAttribute("state", r.State));
                if (r.Note != null)
                    el.Add(new XAttribute("note", r.Note));
                if (r.Content != null)
                    el.Add(r.Content);
                answers.Add(el);
                if (r.State == "error" && firstError == null)
                    firstError = r.Note;
            }
            var root = Pack(packId, firstError == null ? "ok" : "error", firstError);
            root.Add(answers);
            return root;
        }

        ItemResult AnswerItem(XElement req, string packId, string fileName)
        {
            if (req == null)
                return ItemResult.Error("Položka dat:dataPackItem je prázdná.");
            if (req.Name == Ns.Lst + "listAccountingUnitRequest")
                return ListUnits();
            if (unit == null)
                return ItemResult.Error("Není zadána účetní jednotka (database).");
            if (req.Name == Ns.LAdb + "listAddressBookRequest")
                return ListAddressBook();
            if (req.Name == Ns.Lst + "listAccountingRequest")
                return ListAccounting((string)req.Attribute("agenda"));
            if (req.Name == Ns.Lst + "listClassificationVATRequest")
                return ListClassificationVAT((string)req.Attribute("agenda"));
            if (req.Name == Ns.Lst + "listLabelRequest")
                return ListLabels();
            if (req.Name == Ns.Inv + "invoice")
            {
                if (imported == null)
                    imported = Store.LoadImported();
                var r = Invoices.Import(req, unit, imported, packId, fileName);
                if (r.State == "ok")
                    importedChanged = true;
                return r;
            }
            // Any other request ends here as an error, such as orders, stock or bank documents,
            // while POHODA's XML interface handles these agendas too.
            return ItemResult.Error("Nepodporovaný požadavek " + req.Name.LocalName + " (" + req.Name.NamespaceName + ").");
        }

        static XElement List(XName name) =>
            new XElement(name, new XAttribute("version", "2.0"),
                new XAttribute("dateTimeStamp", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")), new XAttribute("state", "ok"));

        ItemResult ListUnits()
        {
            var list = List(Ns.Lst + "listAccountingUnit");
            foreach (var u in data.units)
                list.Add(new XElement(Ns.Lst + "itemAccountingUnit",
                    new XElement(Ns.Lst + "unitType", u.unitType),
                    new XElement(Ns.Lst + "year", u.year),
                    new XElement(Ns.Lst + "dataFile", u.database),
                    new XElement(Ns.Lst + "company", u.company),
                    new XElement(Ns.Lst + "ico", u.ico)));
            return new ItemResult { Content = list };
        }

        ItemResult ListAddressBook()
        {
            var list = List(Ns.LAdb + "listAddressBook");
            foreach (var a in unit.addressBook)
                list.Add(new XElement(Ns.LAdb + "addressbook", new XAttribute("version", "2.0"),
                    new XElement(Ns.Adb + "addressbookHeader",
                        new XElement(Ns.Adb + "id", a.id),
                        new XElement(Ns.Adb + "identity",
                            new XElement(Ns.Typ + "address",
                                new XElement(Ns.Typ + "company", a.company),
                                new XElement(Ns.Typ + "city", a.city),
                                new XElement(Ns.Typ + "street", a.street),
                                new XElement(Ns.Typ + "zip", a.zip),
                                new XElement(Ns.Typ + "ico", a.ico),
                                new XElement(Ns.Typ + "dic", a.dic))))));
            return new ItemResult { Content = list };
        }

        ItemResult ListAccounting(string agenda)
        {
            if (string.IsNullOrEmpty(agenda) || !unit.accounting.TryGetValue(agenda, out var items))
                return ItemResult.Error("Neznámá agenda '" + agenda + "' pro seznam předkontací.");
            var list = List(Ns.Lst + "listAccounting");
            foreach (var a in items)
                list.Add(new XElement(Ns.Lst + "itemAccounting", new XAttribute("code", a.code), new XAttribute("accounting", a.accounting)));
            return new ItemResult { Content = list };
        }

        ItemResult ListClassificationVAT(string agenda)
        {
            if (string.IsNullOrEmpty(agenda) || !unit.classificationVAT.TryGetValue(agenda, out var items))
                return ItemResult.Error("Neznámá agenda '" + agenda + "' pro seznam členění DPH.");
            var list = List(Ns.Lst + "listClassificationVAT");
            foreach (var c in items)
                list.Add(new XElement(Ns.Lst + "itemClassificationVAT", new XAttribute("code", c.code), new XAttribute("name", c.name)));
            return new ItemResult { Content = list };
        }

        ItemResult ListLabels()
        {
            var list = List(Ns.Lst + "listLabel");
            foreach (var l in unit.labels)
                list.Add(new XElement(Ns.Lst + "itemLabel", new XAttribute("id", l.id), new XAttribute("name", l.name)));
            return new ItemResult { Content = list };
        }

        XElement Pack(string id, string state, string note)
        {
            var root = new XElement(Ns.Rsp + "responsePack",
                new XAttribute("version", "2.0"), new XAttribute("id", id ?? ""), new XAttribute("state", state));
            if (note != null)
                root.Add(new XAttribute("note", note));
            root.Add(new XAttribute("programVersion", data.programVersion ?? ""),
                new XAttribute("application", "POHODA"),
                new XAttribute(XNamespace.Xmlns + "rsp", Ns.Rsp),
                new XAttribute(XNamespace.Xmlns + "lst", Ns.Lst),
                new XAttribute(XNamespace.Xmlns + "lAdb", Ns.LAdb),
                new XAttribute(XNamespace.Xmlns + "adb", Ns.Adb),
                new XAttribute(XNamespace.Xmlns + "typ", Ns.Typ),
                new XAttribute(XNamespace.Xmlns + "inv", Ns.Inv),
                new XAttribute(XNamespace.Xmlns + "rdc", Ns.Rdc));
            return root;
        }
    }
}
