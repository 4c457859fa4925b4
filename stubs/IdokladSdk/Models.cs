// Stand-in for the iDoklad SDK (IdokladSdk.ApiModels): the request and reply models the program uses. Not the real library.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using IdokladSdk.Enums;

namespace IdokladSdk.ApiModels
{
    public class ContactCreate
    {
        [Required] public string CompanyName { get; set; }
        public string IdentificationNumber { get; set; }
        public string VatIdentificationNumber { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
        public string PostalCode { get; set; }
    }

    public class ContactGet : ContactCreate
    {
        public int Id { get; set; }
    }

    public class ReceivedInvoiceItemCreate
    {
        [Required] public string Name { get; set; }
        public PriceTypeEnum PriceType { get; set; }
        public VatRateTypeEnum VatRateType { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Amount { get; set; }
    }

    public class IssuedInvoiceItemWrite : ReceivedInvoiceItemCreate
    {
    }

    /// <summary>Fields that the received, issued and proforma invoice models share.</summary>
    public abstract class InvoiceWrite
    {
        public string Iban { get; set; }
        public string Swift { get; set; }
        public string Description { get; set; }
        public string OrderNumber { get; set; }
        public string Note { get; set; }
        public string VariableSymbol { get; set; }
        [Required] public DateTime DateOfIssue { get; set; }
        public DateTime DateOfMaturity { get; set; }
        public DateTime DateOfTaxing { get; set; }
    }

    public class ReceivedInvoiceCreate : InvoiceWrite
    {
        [Required] public int SupplierId { get; set; }
        public string ReceivedDocumentNumber { get; set; }
        public DateTime DateOfVatApplication { get; set; }
        [Required] public IEnumerable<ReceivedInvoiceItemCreate> ReceivedInvoiceItems { get; set; }
    }

    public class IssuedInvoiceCreate : InvoiceWrite
    {
        [Required] public int PurchaserId { get; set; }
        public string DocumentNumber { get; set; }
        [Required] public IEnumerable<IssuedInvoiceItemWrite> IssuedInvoiceItems { get; set; }
    }

    public class ProformaInvoiceCreate : InvoiceWrite
    {
        [Required] public int PurchaserId { get; set; }
        public string DocumentNumber { get; set; }
        [Required] public IEnumerable<IssuedInvoiceItemWrite> ProformaInvoiceItems { get; set; }
    }

    /// <summary>
    /// Only Id and DocumentNumber here, whereas the iDoklad API's invoice reply also carries dates,
    /// amounts, items and partner data.
    /// </summary>
    public class ReceivedInvoiceGet
    {
        public int Id { get; set; }
        public string DocumentNumber { get; set; }
    }

    public class IssuedInvoiceGet : ReceivedInvoiceGet
    {
    }
}
