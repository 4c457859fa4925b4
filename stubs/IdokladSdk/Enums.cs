// Stand-in for the iDoklad SDK (IdokladSdk.Enums): VAT rate and price types, sent as numbers. Not the real library.
namespace IdokladSdk.Enums
{
    public enum VatRateTypeEnum
    {
        Basic = 0,
        Reduced1 = 1,
        Zero = 2,
        Reduced2 = 3,
        // Older names used by the program: Higher is the basic 21 % rate, Low 15 %, Low2 10 %.
        Higher = Basic,
        Low = Reduced1,
        Low2 = Reduced2,
    }

    public enum PriceTypeEnum
    {
        WithVat = 0,
        WithoutVat = 1,
        OnlyBase = 2,
    }
}
