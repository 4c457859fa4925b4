// Stand-in for PDF Clown's org.pdfclown.documents.interaction.annotations: page annotations, with FileAttachment for /Subtype /FileAttachment. Not the real library.
using org.pdfclown.documents.files;
using UglyToad.PdfPig.Tokens;

namespace org.pdfclown.documents.interaction.annotations
{
    public class Annotation
    {
        internal readonly PdfAccess access;
        internal readonly DictionaryToken dict;

        internal Annotation(PdfAccess access, DictionaryToken dict)
        {
            this.access = access;
            this.dict = dict;
        }

        /// <summary>
        /// Only /FileAttachment gets a subclass here, whereas PDF Clown also gives /Link, /Text and
        /// other subtypes their own classes.
        /// </summary>
        internal static Annotation Wrap(PdfAccess access, DictionaryToken dict)
            => PdfAccess.Text(access.Get(dict, "Subtype")) == "FileAttachment"
                ? new FileAttachment(access, dict)
                : new Annotation(access, dict);
    }

    public class FileAttachment : Annotation
    {
        internal FileAttachment(PdfAccess access, DictionaryToken dict) : base(access, dict) { }

        /// <summary>The annotation's /FS file specification (null when absent).</summary>
        public FileSpecification DataFile
        {
            get
            {
                if (!dict.TryGet(NameToken.Create("FS"), out IToken fs)) return null;
                return FileSpecification.Wrap(access, fs, null);
            }
        }
    }
}
