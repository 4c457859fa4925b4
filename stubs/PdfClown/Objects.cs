// Stand-in for PDF Clown's org.pdfclown.objects.PdfString: a text value. Not the real library.
namespace org.pdfclown.objects
{
    public class PdfString
    {
        public PdfString(string value) { StringValue = value; }

        public string StringValue { get; }

        public override string ToString() => StringValue;
    }
}
