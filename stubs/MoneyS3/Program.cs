// Stand-in for the Money S3 accounting program's XML import/export command line (MoneyS3.exe).
// Not the real program. Data: moneys3.json beside the exe; imported invoices are appended to
// moneys3_doklady.json beside the exe.
// Usage: MoneyS3.exe /a<agenda> /y<year> /p"<password>" /eXXXML /fc<E_SEZNAMY|I_FP+FV> /ftD /fw- /fmN /fd"<dataFile>" /fr"<resultFile>"
//   E_SEZNAMY: writes the lists file dataFile and a small result file resultFile.
//   I_FP+FV:   reads the MoneyData request dataFile and writes the output file resultFile.
// Exit code 0 on success, 1 on any error (unknown agenda/year, wrong password, bad command or request).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace MoneyS3
{
    public class Data { public List<Agenda> Agendy = new List<Agenda>(); }

    public class Agenda
    {
        public string Kod, Nazev, Ico, Heslo;
        public bool PredkontaceDE;
        public List<UcetniRok> Roky = new List<UcetniRok>();
        public List<Predkontace> Predkontace = new List<Predkontace>();
        public List<ClenDPH> ClenDPH = new List<ClenDPH>();
    }

    public class UcetniRok { public string Rok, Od, Do; }
    public class Predkontace { public string Zkrat, Popis, Typ; }
    public class ClenDPH { public string Zkrat, Popis, Typ, Kolonka, DatumOd; }

    public class DalsiSazba { public string Sazba; public decimal Zaklad, DPH; }

    /// <summary>One imported invoice, as kept in moneys3_doklady.json.</summary>
    public class Doklad
    {
        public string Agenda, Rok, Druh, Seznam, Cislo, GUID, PrijatDokl, EvCisDokl, Rada, Dobropis;
        public string VarSymbol, SpecSymbol, KonstSym, Objednavka, UcetAgendy;
        public string Vystaveno, PlnenoDPH, Doruceno, Splatno, DatUcPr, DobrDUZP;
        public string PredKontac, KodDPH, Popis, Poznamka;
        public string PartnerNazev, PartnerICO, PartnerDIC, PartnerUlice, PartnerMisto, PartnerPSC, Ucet, KodBanky;
        public decimal Zaklad0, Zaklad5, DPH5, Zaklad22, DPH22, Celkem;
        public List<DalsiSazba> DalsiSazby = new List<DalsiSazba>();
        public List<string> Prilohy = new List<string>();
        public string Status, Importovano;
    }

    public static class Program
    {
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string[] Seznamy = { "SeznamFaktPrij", "SeznamFaktPrij_DPP", "SeznamFaktVyd", "SeznamFaktVyd_DPP" };

        public static int Main(string[] args)
        {
            string agendaKod = null, rok = null, heslo = null, prikaz = null, dataFile = null, resultFile = null;
            foreach (string raw in args)
            {
                string a = raw.Trim();
                if (a.StartsWith("/fd")) dataFile = Val(a, 3);
                else if (a.StartsWith("/fr")) resultFile = Val(a, 3);
                else if (a.StartsWith("/fc")) prikaz = Val(a, 3);
                else if (a.StartsWith("/f") || a.StartsWith("/e")) { } // /ft /fw /fm /eXXXML: format options, accepted as given
                else if (a.StartsWith("/a")) agendaKod = Val(a, 2);
                else if (a.StartsWith("/y")) rok = Val(a, 2);
                else if (a.StartsWith("/p")) heslo = Val(a, 2);
                else return Fail(prikaz, resultFile, "Neznámý parametr: " + a);
            }

            try
            {
                Data data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(Path.Combine(Dir, "moneys3.json")));
                Agenda agenda = data.Agendy.FirstOrDefault(x => string.Equals(x.Kod, agendaKod, StringComparison.OrdinalIgnoreCase));
                if (agenda == null)
                    return Fail(prikaz, resultFile, "Agenda '" + agendaKod + "' neexistuje.");
                UcetniRok ucRok = agenda.Roky.FirstOrDefault(x => x.Rok == rok);
                if (ucRok == null)
                    return Fail(prikaz, resultFile, "Účetní rok '" + rok + "' agendy " + agenda.Kod + " neexistuje.");
                if ((agenda.Heslo ?? "") != (heslo ?? ""))
                    return Fail(prikaz, resultFile, "Chybné heslo k agendě " + agenda.Kod + ".");
                if (string.IsNullOrEmpty(dataFile))
                    return Fail(prikaz, resultFile, "Chybí datový soubor (/fd).");

                if (prikaz == "E_SEZNAMY")
                {
                    Export(agenda, ucRok, dataFile);
                    if (!string.IsNullOrEmpty(resultFile))
                        WriteExportResult(resultFile, "OK", null, dataFile);
                    return 0;
                }
                if (prikaz == "I_FP+FV")
                {
                    if (string.IsNullOrEmpty(resultFile))
                        return Fail(prikaz, resultFile, "Chybí výstupní soubor (/fr).");
                    Import(agenda, ucRok, dataFile, resultFile);
                    return 0;
                }
                return Fail(prikaz, resultFile, "Neznámý příkaz /fc" + prikaz);
            }
            catch (Exception ex)
            {
                return Fail(prikaz, resultFile, ex.Message);
            }
        }

        static string Val(string arg, int prefix)
        {
            string v = arg.Substring(prefix);
            if (v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"')
                v = v.Substring(1, v.Length - 2);
            return v;
        }

        /// <summary>Error: message to stderr; only the export writes a result file (the import writes no output).</summary>
        static int Fail(string prikaz, string resultFile, string msg)
        {
            Console.Error.WriteLine("MoneyS3: " + msg);
            if (prikaz == "E_SEZNAMY" && !string.IsNullOrEmpty(resultFile))
            {
                try { WriteExportResult(resultFile, "FatalError", msg, null); } catch { }
            }
            return 1;
        }

        static void WriteExportResult(string resultFile, string status, string error, string dataFile)
        {
            var root = new XElement("MoneyData", new XElement("Status", status));
            if (dataFile != null) root.Add(new XElement("Soubor", Path.GetFullPath(dataFile)));
            if (error != null) root.Add(new XElement("ErrorInfo", new XElement("ErrorCode", "1"), new XElement("ErrorDescription", error)));
            Save(new XDocument(new XDeclaration("1.0", "utf-8", null), root), resultFile);
        }

        static void Save(XDocument doc, string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            doc.Save(path);
        }

        // ---------------- export of lists ----------------

        static void Export(Agenda agenda, UcetniRok rok, string dataFile)
        {
            var root = new XElement("MoneyData",
                new XAttribute("ICAgendy", agenda.Ico ?? ""),
                new XAttribute("HospRokOd", rok.Od),
                new XAttribute("HospRokDo", rok.Do));

            string polozka = agenda.PredkontaceDE ? "PredkontaceDE" : "Predkontace";
            root.Add(new XElement(agenda.PredkontaceDE ? "SeznamPredkontaciDE" : "SeznamPredkontaci",
                agenda.Predkontace.Select(p => new XElement(polozka,
                    new XElement("Zkrat", p.Zkrat), new XElement("Popis", p.Popis), new XElement("Typ", p.Typ)))));

            root.Add(new XElement("SeznamClenDPH",
                agenda.ClenDPH.Select(c => new XElement("ClenDPH",
                    new XElement("Zkrat", c.Zkrat), new XElement("Popis", c.Popis), new XElement("Typ", c.Typ),
                    new XElement("Kolonka", c.Kolonka), new XElement("DatumOd", c.DatumOd)))));

            Save(new XDocument(new XDeclaration("1.0", "utf-8", null), root), dataFile);
        }

        // ---------------- import of invoices ----------------

        static void Import(Agenda agenda, UcetniRok rok, string dataFile, string resultFile)
        {
            XDocument req = XDocument.Load(dataFile);
            if (req.Root.Name.LocalName != "MoneyData")
                throw new Exception("Kořenový element požadavku není MoneyData.");
            string reqDir = Path.GetDirectoryName(Path.GetFullPath(dataFile));

            string storePath = Path.Combine(Dir, "moneys3_doklady.json");
            List<Doklad> store = File.Exists(storePath)
                ? JsonConvert.DeserializeObject<List<Doklad>>(File.ReadAllText(storePath)) ?? new List<Doklad>()
                : new List<Doklad>();

            var outRoot = new XElement("MoneyData");
            foreach (string seznam in Seznamy)
            {
                string polozka = seznam.Substring("Seznam".Length);
                var outList = new XElement(seznam);
                foreach (XElement list in req.Root.Elements(seznam))
                    foreach (XElement e in list.Elements())
                        outList.Add(ImportDoc(e, polozka, agenda, rok, reqDir, store));
                outRoot.Add(outList);
            }

            File.WriteAllText(storePath, JsonConvert.SerializeObject(store, Formatting.Indented));
            Save(new XDocument(new XDeclaration("1.0", "utf-8", null), outRoot), resultFile);
        }

        static string Text(XElement parent, string name)
        {
            XElement e = parent?.Element(name);
            return e == null ? null : e.Value.Trim();
        }

        static XElement ImportDoc(XElement e, string polozka, Agenda agenda, UcetniRok rok, string reqDir, List<Doklad> store)
        {
            var fatal = new List<string[]>();
            var warn = new List<string[]>();
            bool prijata = polozka.StartsWith("FaktPrij");

            var reference = new XElement("Reference");
            string guidRaw = (string)e.Element("GUID");
            string dokladRaw = (string)e.Element("Doklad");
            if (!string.IsNullOrEmpty(guidRaw)) reference.Add(new XElement("ID", guidRaw));
            if (!string.IsNullOrEmpty(dokladRaw)) reference.Add(new XElement("ID", dokladRaw));

            var d = new Doklad
            {
                Agenda = agenda.Kod, Rok = rok.Rok, Seznam = polozka,
                Druh = Text(e, "Druh"), Dobropis = Text(e, "Dobropis"),
                GUID = guidRaw?.Trim(), PrijatDokl = Text(e, "PrijatDokl"), EvCisDokl = Text(e, "EvCisDokl"),
                Rada = Text(e, "Rada"), VarSymbol = Text(e, "VarSymbol"), SpecSymbol = Text(e, "SpecSymbol"),
                KonstSym = Text(e, "KonstSym"), Objednavka = Text(e, "CObjednavk"), UcetAgendy = Text(e, "Ucet"),
                PredKontac = Text(e, "PredKontac"), KodDPH = Text(e, "KodDPH"),
                Popis = Text(e, "Popis"), Poznamka = Text(e, "Poznamka"),
            };

            if (e.Name.LocalName != polozka)
                fatal.Add(new[] { "1", "Element " + e.Name.LocalName + " nepatří do seznamu Seznam" + polozka + "." });

            // partner
            XElement dod = e.Element("DodOdb");
            if (dod != null)
            {
                d.PartnerNazev = new[] { Text(dod, "Nazev"), Text(dod, "ObchNazev"), Text(dod, "FaktNazev") }.FirstOrDefault(s => !string.IsNullOrEmpty(s));
                d.PartnerICO = Text(dod, "ICO");
                d.PartnerDIC = Text(dod, "DIC");
                XElement adr = dod.Element("FaktAdresa") ?? dod.Element("ObchAdresa");
                d.PartnerUlice = Text(adr, "Ulice");
                d.PartnerMisto = Text(adr, "Misto");
                d.PartnerPSC = Text(adr, "PSC");
                d.Ucet = Text(dod, "Ucet");
                d.KodBanky = Text(dod, "KodBanky");
            }
            if (string.IsNullOrEmpty(d.PartnerNazev) && string.IsNullOrEmpty(d.PartnerICO))
                fatal.Add(new[] { "2", "Chybí partner dokladu (DodOdb: název ani IČ)." });

            // dates
            d.Vystaveno = Datum(e, "Vystaveno", fatal);
            d.PlnenoDPH = Datum(e, "PlnenoDPH", fatal);
            d.Doruceno = Datum(e, "Doruceno", fatal);
            d.Splatno = Datum(e, "Splatno", fatal);
            d.DatUcPr = Datum(e, "DatUcPr", fatal);
            d.DobrDUZP = Datum(e, "DobrDUZP", fatal);
            if (string.IsNullOrEmpty(Text(e, "Vystaveno")))
                fatal.Add(new[] { "3", "Chybí datum vystavení (Vystaveno)." });

            // amounts
            XElement souhrn = e.Element("SouhrnDPH");
            d.Zaklad0 = Castka(souhrn, "Zaklad0", fatal);
            d.Zaklad5 = Castka(souhrn, "Zaklad5", fatal);
            d.DPH5 = Castka(souhrn, "DPH5", fatal);
            d.Zaklad22 = Castka(souhrn, "Zaklad22", fatal);
            d.DPH22 = Castka(souhrn, "DPH22", fatal);
            if (souhrn != null)
                foreach (XElement s in souhrn.Elements("SeznamDalsiSazby").Elements("DalsiSazba"))
                    d.DalsiSazby.Add(new DalsiSazba { Sazba = Text(s, "Sazba"), Zaklad = Castka(s, "Zaklad", fatal), DPH = Castka(s, "DPH", fatal) });
            d.Celkem = d.Zaklad0 + d.Zaklad5 + d.DPH5 + d.Zaklad22 + d.DPH22 + d.DalsiSazby.Sum(s => s.Zaklad + s.DPH);

            // document number
            if (prijata)
            {
                if (!string.IsNullOrEmpty(d.GUID) && store.Any(x => x.Agenda == d.Agenda && x.Rok == d.Rok && x.GUID == d.GUID))
                    fatal.Add(new[] { "5", "Doklad s GUID " + d.GUID + " již byl importován." });
                int poradi = store.Count(x => x.Agenda == d.Agenda && x.Rok == d.Rok && x.Seznam.StartsWith("FaktPrij") && x.Rada == d.Rada) + 1;
                d.Cislo = (d.Rada ?? "") + poradi.ToString("0000");
            }
            else
            {
                string cislo = dokladRaw?.Trim();
                if (string.IsNullOrEmpty(cislo))
                    fatal.Add(new[] { "4", "Chybí číslo dokladu (Doklad)." });
                else
                {
                    if (cislo.Length > 10)
                    {
                        warn.Add(new[] { "101", "Číslo dokladu " + cislo + " zkráceno na 10 znaků." });
                        cislo = cislo.Substring(0, 10);
                    }
                    if (store.Any(x => x.Agenda == d.Agenda && x.Rok == d.Rok && x.Seznam.StartsWith("FaktVyd") && x.Cislo == cislo))
                        fatal.Add(new[] { "5", "Doklad " + cislo + " již existuje." });
                }
                d.Cislo = cislo;
            }

            // lists of the agenda
            if (!string.IsNullOrEmpty(d.PredKontac) && !agenda.Predkontace.Any(p => p.Zkrat == d.PredKontac))
                warn.Add(new[] { "102", "Předkontace " + d.PredKontac + " v agendě neexistuje, doklad je bez předkontace." });
            if (!string.IsNullOrEmpty(d.KodDPH) && !agenda.ClenDPH.Any(c => c.Zkrat == d.KodDPH))
                warn.Add(new[] { "103", "Členění DPH " + d.KodDPH + " v agendě neexistuje, doklad je bez členění DPH." });

            // attachments: files beside the request
            foreach (XElement dok in e.Elements("Dokumenty").Elements("Dokument"))
            {
                string jmeno = dok.Value.Trim();
                if (jmeno.Length == 0) continue;
                if (File.Exists(Path.Combine(reqDir, jmeno))) d.Prilohy.Add(Path.Combine(reqDir, jmeno));
                else warn.Add(new[] { "104", "Příloha " + jmeno + " nenalezena." });
            }

            d.Status = fatal.Count > 0 ? "FatalError" : warn.Count > 0 ? "WarningError" : "OK";
            var result = new XElement(polozka, reference, new XElement("Status", d.Status));
            if (fatal.Count == 0)
            {
                d.Importovano = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                store.Add(d);
                result.Add(new XElement("Doklad", d.Cislo));
            }
            foreach (string[] err in fatal.Concat(warn))
                result.Add(new XElement("ErrorInfo", new XElement("ErrorCode", err[0]), new XElement("ErrorDescription", err[1])));
            return result;
        }

        static string Datum(XElement e, string name, List<string[]> fatal)
        {
            string s = Text(e, name);
            if (string.IsNullOrEmpty(s)) return null;
            if (!DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            {
                fatal.Add(new[] { "3", "Neplatné datum " + name + ": " + s });
                return null;
            }
            return s;
        }

        static decimal Castka(XElement parent, string name, List<string[]> fatal)
        {
            string s = Text(parent, name);
            if (string.IsNullOrEmpty(s)) return 0m;
            if (!decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal v))
            {
                fatal.Add(new[] { "6", "Neplatná částka " + name + ": " + s });
                return 0m;
            }
            return v;
        }
    }
}
