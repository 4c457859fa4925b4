// Stand-in for PdfiumViewer's PdfDocument: only the members QRCodeScanner calls,
// built on Docnet.Core (PDFium). Not the real library.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Models;

namespace PdfiumViewer
{
	public class PdfDocument : IDisposable
	{
		private byte[] _bytes;

		public int PageCount { get; }

		/// <summary>Page sizes in points (1/72 inch).</summary>
		public IList<SizeF> PageSizes { get; }

		private PdfDocument(byte[] bytes)
		{
			_bytes = bytes;
			var sizes = new List<SizeF>();
			// Scale 1.0 = one pixel per point, so the reader's page size is the size in points.
			using (var doc = DocLib.Instance.GetDocReader(bytes, new PageDimensions(1.0)))
			{
				PageCount = doc.GetPageCount();
				for (int i = 0; i < PageCount; i++)
					using (var page = doc.GetPageReader(i))
						sizes.Add(new SizeF(page.GetPageWidth(), page.GetPageHeight()));
			}
			PageSizes = sizes.AsReadOnly();
		}

		/// <summary>Opens a PDF file; throws if it cannot be read as a PDF.</summary>
		public static PdfDocument Load(string path)
		{
			return new PdfDocument(File.ReadAllBytes(path));
		}

		/// <summary>
		/// Renders a page to a Bitmap of exactly width x height pixels on a white background;
		/// the page is stretched to fill it. dpiX/dpiY only set the bitmap's resolution.
		/// </summary>
		public Image Render(int page, int width, int height, float dpiX, float dpiY, bool forPrinting)
		{
			if (_bytes == null) throw new ObjectDisposedException(nameof(PdfDocument));
			if (page < 0 || page >= PageCount) throw new ArgumentOutOfRangeException(nameof(page));
			SizeF size = PageSizes[page];
			double scale = Math.Max(width / (double)size.Width, height / (double)size.Height);
			var flags = RenderFlags.RenderAnnotations | (forPrinting ? RenderFlags.RenderForPrinting : 0);

			Bitmap rendered;
			using (var doc = DocLib.Instance.GetDocReader(_bytes, new PageDimensions(scale)))
			using (var reader = doc.GetPageReader(page))
			{
				int w = reader.GetPageWidth(), h = reader.GetPageHeight();
				byte[] bgra = reader.GetImage(flags);
				// PDFium leaves unpainted areas transparent: blend every pixel onto white.
				for (int p = 0; p < bgra.Length; p += 4)
				{
					int a = bgra[p + 3];
					for (int c = 0; c < 3; c++)
						bgra[p + c] = (byte)((bgra[p + c] * a + 255 * (255 - a)) / 255);
					bgra[p + 3] = 255;
				}
				rendered = new Bitmap(w, h, PixelFormat.Format32bppArgb);
				var data = rendered.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				for (int y = 0; y < h; y++)
					Marshal.Copy(bgra, y * w * 4, data.Scan0 + y * data.Stride, w * 4);
				rendered.UnlockBits(data);
			}

			if (rendered.Width != width || rendered.Height != height)
			{
				var exact = new Bitmap(width, height, PixelFormat.Format32bppArgb);
				using (var g = Graphics.FromImage(exact))
				{
					g.Clear(Color.White);
					g.DrawImage(rendered, new Rectangle(0, 0, width, height));
				}
				rendered.Dispose();
				rendered = exact;
			}
			rendered.SetResolution(dpiX, dpiY);
			return rendered;
		}

		public void Dispose()
		{
			_bytes = null;
		}
	}
}
