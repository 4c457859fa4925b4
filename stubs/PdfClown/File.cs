// Stand-in for PDF Clown's org.pdfclown.files.File: opens a PDF with PdfPig. Not the real library.
using System;
using org.pdfclown.documents;
using UglyToad.PdfPig;

namespace org.pdfclown.files
{
    /// <summary>An open PDF file; dispose to close it.</summary>
    public class File : IDisposable
    {
        private PdfDocument pdf;

        public File(string path)
        {
            pdf = PdfDocument.Open(path);
            Document = new Document(new PdfAccess(pdf));
        }

        public Document Document { get; }

        public void Dispose()
        {
            pdf?.Dispose();
            pdf = null;
        }
    }
}
