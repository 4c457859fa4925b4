// Stand-in for PDF Clown's org.pdfclown.documents.files: file specifications and embedded file streams, read with PdfPig. Not the real library.
using org.pdfclown.bytes;
using org.pdfclown.objects;
using UglyToad.PdfPig.Tokens;

namespace org.pdfclown.documents.files
{
    /// <summary>A file specification; a plain string one is this class, a dictionary one is FullFileSpecification.</summary>
    public class FileSpecification
    {
        internal FileSpecification(PdfString name, PdfString namedBaseObject)
        {
            Name = name;
            NamedBaseObject = namedBaseObject;
        }

        /// <summary>The file name (/UF, else /F, else /Unix, /DOS, /Mac).</summary>
        public PdfString Name { get; }

        /// <summary>The name-tree key this specification is filed under (null when it was not reached by name).</summary>
        public PdfString NamedBaseObject { get; }

        internal static FileSpecification Wrap(PdfAccess access, IToken token, PdfString key)
        {
            IToken value = access.Resolve(token);
            if (value is DictionaryToken dict)
            {
                string name = null;
                foreach (string k in new[] { "UF", "F", "Unix", "DOS", "Mac" })
                {
                    name = PdfAccess.Text(access.Get(dict, k));
                    if (name != null) break;
                }
                return new FullFileSpecification(access, dict, name == null ? null : new PdfString(name), key);
            }
            string text = PdfAccess.Text(value);
            return new FileSpecification(text == null ? null : new PdfString(text), key);
        }
    }

    public class FullFileSpecification : FileSpecification
    {
        private readonly PdfAccess access;
        private readonly DictionaryToken dict;

        internal FullFileSpecification(PdfAccess access, DictionaryToken dict, PdfString name, PdfString key) : base(name, key)
        {
            this.access = access;
            this.dict = dict;
        }

        /// <summary>The embedded file stream (/EF /UF, else /EF /F); null when the file is not embedded.</summary>
        public EmbeddedFile EmbeddedFile
        {
            get
            {
                DictionaryToken ef = access.GetDict(dict, "EF");
                StreamToken stream = access.Get(ef, "UF") as StreamToken ?? access.Get(ef, "F") as StreamToken;
                return stream == null ? null : new EmbeddedFile(access, stream);
            }
        }
    }

    public class EmbeddedFile
    {
        private readonly PdfAccess access;
        private readonly StreamToken stream;

        internal EmbeddedFile(PdfAccess access, StreamToken stream)
        {
            this.access = access;
            this.stream = stream;
        }

        /// <summary>The decoded file content.</summary>
        public IBuffer Data => new ByteBuffer(access.Decode(stream));
    }
}
