// Stand-in for POHODA's XML batch mode: reads one inv:invoice of an import dataPack, gives it a
// document number, keeps it in imported.json and builds its inv:invoiceResponse. Not the real program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace PohodaStandIn
{
    static class Invoices
    {
        // invoiceType → agenda and the prefix of numbers given by the stand-in
        static readonly Dictionary<string, (string agenda, string prefix)> Types = new Dictionary<string, (string, string)>
        {
            ["issuedInvoice"] = ("issued_invoice", "FV"),
            ["issuedCreditNotice"] = ("issued_invoice", "OV"),
            ["issuedDebitNote"] = ("issued_invoice", "VV"),
            ["issuedAdvanceInvoice"] = ("issued_invoice", "ZV"),
            ["issuedProformaInvoice"] = ("issued_invoice", "PV"),
            ["issuedCorrectiveTax"] = ("issued_invoice", "DV"),
            ["receivable"] = ("issued_invoice", "OH"),
            ["penalty"] = ("issued_invoice", "PE"),
            ["receivedInvoice"] = ("received_invoice", "FP"),
            ["receivedCreditNotice"] = ("received_invoice", "OP"),
            ["receivedDebitNote"] = ("received_invoice", "VP"),
            ["receivedAdvanceInvoice"] = ("received_invoice", "ZP"),
            ["receivedProformaInvoice"] = ("received_invoice", "PP"),
            ["receivedCorrectiveTax"] = ("received_invoice", "DP"),
            ["commitment"] = ("received_invoice", "OZ"),
        };

        static readonly XNamespace inv = Ns.Inv, typ = Ns.Typ, rdc = Ns.Rdc;

        public static ItemResult Import(XElement invoice, Unit unit, List<ImportedInvoice> store, string packId, string fileName)
        {
            try
            {
                var inv1 = Read(invoice, unit, store);
                inv1.dataPackId = packId;
                inv1.sourceFile = fileName;
                inv1.importedAt = DateTime.Now.ToString("s");
                store.Add(inv1);
                return new ItemResult
                {
                    Content = new XElement(inv + "invoiceResponse", new XAttribute("version", "2.0"), new XAttribute("state", "ok"),
                        new XElement(rdc + "producedDetails",
                            new XElement(rdc + "id", inv1.id),
                            new XElement(rdc + "number", inv1.number),
                            new XElement(rdc + "actionType", "add")))
                };
            }
            catch (InvoiceError e)
            {
                return ItemResult.Error(e.Message,
                    new XElement(inv + "invoiceResponse", new XAttribute("version", "2.0"), new XAttribute("state", "error"),
                        new XElement(rdc + "importDetails",
                            new XElement(rdc + "detail",
                                new XElement(rdc + "state", "error"),
                                new XElement(rdc + "note", e.Message)))));
            }
        }

        class InvoiceError : Exception { public InvoiceError(string m) : base(m) { } }

        static ImportedInvoice Read(XElement invoice, Unit unit, List<ImportedInvoice> store)
        {
            var h = invoice.Element(inv + "invoiceHeader") ?? throw new InvoiceError("Doklad neobsahuje inv:invoiceHeader.");
            string type = Text(h, inv + "invoiceType");
            if (type == "")
                throw new InvoiceError("Doklad neobsahuje typ dokladu inv:invoiceType.");
            if (!Types.TryGetValue(type, out var t))
                throw new InvoiceError("Neznámý typ dokladu inv:invoiceType '" + type + "'.");

            var r = new ImportedInvoice
            {
                database = unit.database,
                invoiceType = type,
                agenda = t.agenda,
                symVar = Text(h, inv + "symVar"),
                symConst = Text(h, inv + "symConst"),
                symSpec = Text(h, inv + "symSpec"),
                originalDocument = Text(h, inv + "originalDocument"),
                numberOrder = Text(h, inv + "numberOrder"),
                date = Date(h, "date", true),
                dateTax = Date(h, "dateTax", false),
                dateAccounting = Date(h, "dateAccounting", false),
                dateDue = Date(h, "dateDue", false),
                dateKHDPH = Date(h, "dateKHDPH", false),
                accounting = Text(h.Element(inv + "accounting"), typ + "ids"),
                classificationVAT = Text(h.Element(inv + "classificationVAT"), typ + "ids"),
                label = Text(h.Element(inv + "labels")?.Element(typ + "label"), typ + "ids"),
                paymentType = Text(h.Element(inv + "paymentType"), typ + "paymentType"),
                text = Text(h, inv + "text"),
                note = Text(h, inv + "note"),
                intNote = Text(h, inv + "intNote"),
            };
            var acc = h.Element(inv + "account") ?? h.Element(inv + "paymentAccount");
            r.accountNo = Text(acc, typ + "accountNo");
            r.bankCode = Text(acc, typ + "bankCode");

            // partner: a reference into the unit's address book or a full address
            var pi = h.Element(inv + "partnerIdentity");
            if (pi != null)
            {
                string pid = Text(pi, typ + "id");
                var adr = pi.Element(typ + "address");
                if (pid != "")
                    r.partner = unit.addressBook.FirstOrDefault(a => a.id == pid)
                        ?? throw new InvoiceError("Adresa s ID " + pid + " nebyla v adresáři nalezena.");
                else if (adr != null)
                    r.partner = new Address
                    {
                        company = Text(adr, typ + "company"), ico = Text(adr, typ + "ico"), dic = Text(adr, typ + "dic"),
                        city = Text(adr, typ + "city"), street = Text(adr, typ + "street"), zip = Text(adr, typ + "zip"),
                    };
            }

            // items
            var detail = invoice.Element(inv + "invoiceDetail");
            if (detail != null)
                foreach (var it in detail.Elements().Where(e => e.Name == inv + "invoiceItem" || e.Name == inv + "invoiceAdvancePaymentItem"))
                {
                    var hc = it.Element(inv + "homeCurrency");
                    r.items.Add(new InvoiceItem
                    {
                        text = Text(it, inv + "text"), quantity = Text(it, inv + "quantity"), unit = Text(it, inv + "unit"),
                        rateVAT = Text(it, inv + "rateVAT"), payVAT = Text(it, inv + "payVAT"), note = Text(it, inv + "note"),
                        unitPrice = Dec(hc, "unitPrice"), price = Dec(hc, "price"), priceVAT = Dec(hc, "priceVAT"),
                    });
                }

            // summary in home currency
            var sum = invoice.Element(inv + "invoiceSummary")?.Element(inv + "homeCurrency");
            r.priceNone = Dec(sum, "priceNone");
            r.priceLow = Dec(sum, "priceLow");
            r.priceLowVAT = Dec(sum, "priceLowVAT");
            r.priceHigh = Dec(sum, "priceHigh");
            r.priceHighVAT = Dec(sum, "priceHighVAT");
            r.price3 = Dec(sum, "price3");
            r.price3VAT = Dec(sum, "price3VAT");
            // The total only adds up the price and priceVAT values given in the items, or the
            // summary amounts when there are no items; nothing is worked out from quantity,
            // unitPrice or rateVAT. POHODA computes item prices and VAT itself.
            r.total = r.items.Count > 0
                ? r.items.Sum(i => i.price + i.priceVAT)
                : r.priceNone + r.priceLow + r.priceLowVAT + r.priceHigh + r.priceHighVAT + r.price3 + r.price3VAT;

            // document number: the requested one (refused when checkDuplicity="true" and already held)
            // or the next one of the series (typ:ids or the type's default) in the unit's year
            var inUnit = store.Where(x => x.database == unit.database && x.agenda == t.agenda).ToList();
            var num = h.Element(inv + "number");
            var requested = num?.Element(typ + "numberRequested");
            r.numberRequested = ((string)requested ?? "").Trim();
            if (r.numberRequested != "")
            {
                if ((string)requested.Attribute("checkDuplicity") == "true" && inUnit.Any(x => x.number == r.numberRequested))
                    throw new InvoiceError("Doklad s číslem " + r.numberRequested + " již existuje.");
                r.number = r.numberRequested;
            }
            else
            {
                string series = Text(num, typ + "ids");
                // Without typ:ids the series is the unit's last two year digits plus a fixed code
                // per type. For example, year 2024 with one issuedInvoice already held gives
                // 24FV0002. POHODA instead takes numbers from the number series set up in the
                // accounting unit.
                string prefix = series != "" ? series : Last2(unit.year) + t.prefix;
                int next = inUnit.Count(x => x.number != null && x.number.StartsWith(prefix) && x.number.Length == prefix.Length + 4) + 1;
                r.number = prefix + next.ToString("0000");
            }
            r.id = store.Where(x => x.database == unit.database).Select(x => x.id).DefaultIfEmpty(0).Max() + 1;
            return r;
        }

        static string Last2(string year) => year != null && year.Length >= 2 ? year.Substring(year.Length - 2) : "00";

        static string Text(XElement parent, XName name) => ((string)parent?.Element(name) ?? "").Trim();

        static string Date(XElement h, string name, bool required)
        {
            string s = Text(h, inv + name);
            if (s == "")
            {
                if (required)
                    throw new InvoiceError("Doklad neobsahuje datum inv:" + name + ".");
                return null;
            }
            if (!DateTime.TryParseExact(s, new[] { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                throw new InvoiceError("Chybné datum inv:" + name + " '" + s + "'.");
            return d.ToString("yyyy-MM-dd");
        }

        static decimal Dec(XElement parent, string name)
        {
            string s = Text(parent, typ + name).Replace(" ", "").Replace("\u00A0", "").Replace(',', '.');
            if (s == "")
                return 0;
            if (!decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                throw new InvoiceError("Chybná částka typ:" + name + " '" + s + "'.");
            return d;
        }
    }
}
