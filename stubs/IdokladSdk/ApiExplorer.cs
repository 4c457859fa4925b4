// Stand-in for the iDoklad SDK (IdokladSdk): ApiExplorer and its resource clients. Not the real library.
using IdokladSdk.ApiModels;

namespace IdokladSdk
{
    public class ApiExplorer
    {
        public ApiContext Context { get; }
        public Clients.AgendaClient Agendas { get; }
        public Clients.ContactClient Contacts { get; }
        public Clients.ReceivedInvoiceClient ReceivedInvoices { get; }
        public Clients.IssuedInvoiceClient IssuedInvoices { get; }

        public ApiExplorer(ApiContext context)
        {
            Context = context;
            Agendas = new Clients.AgendaClient(context);
            Contacts = new Clients.ContactClient(context);
            ReceivedInvoices = new Clients.ReceivedInvoiceClient(context);
            IssuedInvoices = new Clients.IssuedInvoiceClient(context);
        }
    }
}

namespace IdokladSdk.Clients
{
    public class AgendaClient
    {
        private readonly ApiContext ctx;
        internal AgendaClient(ApiContext ctx) { this.ctx = ctx; }
        /// <summary>GET Agendas/Contact: the agenda's own company.</summary>
        public ContactGet AgendaContact() => ctx.Call<ContactGet>("GET", "Agendas/Contact", null);
    }

    public class ContactClient
    {
        private readonly ApiContext ctx;
        internal ContactClient(ApiContext ctx) { this.ctx = ctx; }
        /// <summary>GET Contacts/Default: an empty contact to fill in.</summary>
        public ContactCreate Default() => ctx.Call<ContactCreate>("GET", "Contacts/Default", null);
        /// <summary>POST Contacts.</summary>
        public ContactGet Create(ContactCreate contact) => ctx.Call<ContactGet>("POST", "Contacts", contact);
    }

    public class ReceivedInvoiceClient
    {
        private readonly ApiContext ctx;
        internal ReceivedInvoiceClient(ApiContext ctx) { this.ctx = ctx; }
        /// <summary>POST ReceivedInvoices.</summary>
        public ReceivedInvoiceGet Create(ReceivedInvoiceCreate invoice) => ctx.Call<ReceivedInvoiceGet>("POST", "ReceivedInvoices", invoice);
    }

    public class IssuedInvoiceClient
    {
        private readonly ApiContext ctx;
        internal IssuedInvoiceClient(ApiContext ctx) { this.ctx = ctx; }
        /// <summary>POST IssuedInvoices.</summary>
        public IssuedInvoiceGet Create(IssuedInvoiceCreate invoice) => ctx.Call<IssuedInvoiceGet>("POST", "IssuedInvoices", invoice);
    }
}
