// Stand-in for POHODA's XML batch mode: the data model of pohoda.json (users, units and their lists)
// and imported.json (invoices taken in by the import). Not the real program.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace PohodaStandIn
{
    class User { public string name; public string password; }

    class AccountingItem { public string code; public string accounting; }

    class ClassificationItem { public string code; public string name; }

    class LabelItem { public string id; public string name; }

    class Address
    {
        public string id, company, ico, dic, city, street, zip;
    }

    class Unit
    {
        public string database, unitType, year, company, ico;
        public Dictionary<string, List<AccountingItem>> accounting = new Dictionary<string, List<AccountingItem>>();
        public Dictionary<string, List<ClassificationItem>> classificationVAT = new Dictionary<string, List<ClassificationItem>>();
        public List<LabelItem> labels = new List<LabelItem>();
        public List<Address> addressBook = new List<Address>();
    }

    class PohodaData
    {
        /// <summary>
        /// A fixed text that Pack writes into the programVersion attribute of every responsePack,
        /// unlike POHODA, which reports its own version there.
        /// </summary>
        public string programVersion = "stand-in";
        public List<User> users = new List<User>();
        public List<Unit> units = new List<Unit>();
    }

    class InvoiceItem
    {
        public string text, quantity, unit, rateVAT, payVAT, note;
        public decimal unitPrice, price, priceVAT;
    }

    class ImportedInvoice
    {
        public string database;
        public int id;
        public string number;
        public string invoiceType, agenda, dataPackId, sourceFile, importedAt;
        public string numberRequested, originalDocument, symVar, symConst, symSpec, numberOrder;
        public string date, dateTax, dateAccounting, dateDue, dateKHDPH;
        public string accounting, classificationVAT, label, paymentType, text, note, intNote;
        public string accountNo, bankCode;
        public Address partner;
        public List<InvoiceItem> items = new List<InvoiceItem>();
        public decimal priceNone, priceLow, priceLowVAT, priceHigh, priceHighVAT, price3, price3VAT;
        public decimal total;
    }

    static class Store
    {
        public static string Dir => AppDomain.CurrentDomain.BaseDirectory;

        public static PohodaData LoadData() =>
            JsonConvert.DeserializeObject<PohodaData>(File.ReadAllText(Path.Combine(Dir, "pohoda.json")));

        static string ImportedPath => Path.Combine(Dir, "imported.json");

        public static List<ImportedInvoice> LoadImported() =>
            File.Exists(ImportedPath)
                ? JsonConvert.DeserializeObject<List<ImportedInvoice>>(File.ReadAllText(ImportedPath)) ?? new List<ImportedInvoice>()
                : new List<ImportedInvoice>();

        public static void SaveImported(List<ImportedInvoice> list) =>
            File.WriteAllText(ImportedPath, JsonConvert.SerializeObject(list, Formatting.Indented));
    }
}
