// Stand-in for PDF Clown's org.pdfclown.documents (Document, Names, Page): the catalog's embedded-file name tree and the page tree, read with PdfPig. Not the real library.
using System.Collections.Generic;
using org.pdfclown.documents.files;
using org.pdfclown.documents.interaction.annotations;
using org.pdfclown.objects;
using UglyToad.PdfPig.Tokens;

namespace org.pdfclown.documents
{
    public class Document
    {
        private readonly PdfAccess access;

        internal Document(PdfAccess access) { this.access = access; }

        private DictionaryToken Catalog => access.Pdf.Structure.Catalog.CatalogDictionary;

        /// <summary>The catalog's /Names dictionary (empty when absent).</summary>
        public Names Names => new Names(access, access.GetDict(Catalog, "Names"));

        /// <summary>The leaf pages of the page tree, in order.</summary>
        public IEnumerable<Page> Pages
        {
            // Each read walks the page tree again and returns a new list, whereas PDF Clown's
            // Pages is an editable list bound to the page tree.
            get
            {
                var pages = new List<Page>();
                CollectPages(access.GetDict(Catalog, "Pages"), pages, 0);
                return pages;
            }
        }

        private void CollectPages(DictionaryToken node, List<Page> pages, int depth)
        {
            if (node == null || depth > 64) return;
            if (node.ContainsKey(NameToken.Create("Kids")))
            {
                foreach (IToken kid in access.GetArray(node, "Kids"))
                    CollectPages(access.Resolve(kid) as DictionaryToken, pages, depth + 1);
            }
            else
            {
                pages.Add(new Page(access, node));
            }
        }
    }

    public class Names
    {
        private readonly PdfAccess access;
        private readonly DictionaryToken names;

        internal Names(PdfAccess access, DictionaryToken names)
        {
            this.access = access;
            this.names = names;
        }

        /// <summary>The /EmbeddedFiles name tree: name → file specification (empty when absent).</summary>
        public IEnumerable<KeyValuePair<PdfString, FileSpecification>> EmbeddedFiles
        {
            // Each read returns a new snapshot list that keeps duplicate keys, whereas PDF Clown's
            // EmbeddedFiles is an editable name-tree dictionary.
            get
            {
                var entries = new List<KeyValuePair<PdfString, FileSpecification>>();
                CollectEntries(access.GetDict(names, "EmbeddedFiles"), entries, 0);
                return entries;
            }
        }

        private void CollectEntries(DictionaryToken node, List<KeyValuePair<PdfString, FileSpecification>> entries, int depth)
        {
            if (node == null || depth > 64) return;
            IReadOnlyList<IToken> pairs = access.GetArray(node, "Names");
            for (int i = 0; i + 1 < pairs.Count; i += 2)
            {
                var key = new PdfString(PdfAccess.Text(access.Resolve(pairs[i])));
                entries.Add(new KeyValuePair<PdfString, FileSpecification>(key, FileSpecification.Wrap(access, pairs[i + 1], key)));
            }
            foreach (IToken kid in access.GetArray(node, "Kids"))
                CollectEntries(access.Resolve(kid) as DictionaryToken, entries, depth + 1);
        }
    }

    public class Page
    {
        private readonly PdfAccess access;
        private readonly DictionaryToken page;

        internal Page(PdfAccess access, DictionaryToken page)
        {
            this.access = access;
            this.page = page;
        }

        /// <summary>The page's /Annots (empty when absent).</summary>
        public IEnumerable<Annotation> Annotations
        {
            get
            {
                var annotations = new List<Annotation>();
                foreach (IToken item in access.GetArray(page, "Annots"))
                {
                    if (access.Resolve(item) is DictionaryToken dict)
                        annotations.Add(Annotation.Wrap(access, dict));
                }
                return annotations;
            }
        }
    }
}
