// Stand-in for PDF Clown (org.pdfclown.*): internal helper that reads PDF objects through PdfPig. Not the real library.
using System.Collections.Generic;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Tokens;

namespace org.pdfclown
{
    /// <summary>Resolves indirect objects, strings and streams of one open PdfPig document.</summary>
    internal sealed class PdfAccess
    {
        internal readonly PdfDocument Pdf;

        internal PdfAccess(PdfDocument pdf) { Pdf = pdf; }

        internal IToken Resolve(IToken token)
        {
            for (int i = 0; i < 32 && token is IndirectReferenceToken reference; i++)
                token = Pdf.Structure.GetObject(reference.Data)?.Data;
            return token;
        }

        internal IToken Get(DictionaryToken dict, string key)
        {
            if (dict == null || !dict.TryGet(NameToken.Create(key), out IToken value)) return null;
            return Resolve(value);
        }

        internal DictionaryToken GetDict(DictionaryToken dict, string key)
        {
            IToken value = Get(dict, key);
            return value as DictionaryToken ?? (value as StreamToken)?.StreamDictionary;
        }

        internal IReadOnlyList<IToken> GetArray(DictionaryToken dict, string key)
            => (Get(dict, key) as ArrayToken)?.Data ?? new IToken[0];

        internal static string Text(IToken token)
        {
            switch (token)
            {
                case StringToken s: return s.Data;
                case HexToken h: return h.Data;
                case NameToken n: return n.Data;
                default: return null;
            }
        }

        internal byte[] Decode(StreamToken stream)
            => stream.Decode(Pdf.Structure.FilterProvider, Pdf.Structure.TokenScanner).ToArray();
    }
}
