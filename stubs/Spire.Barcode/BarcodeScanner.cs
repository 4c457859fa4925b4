// Stand-in for Spire.Barcode's scanner: QRCodeScanner's second QR decoder ("spire"),
// on ZXing.Net with a set-up unlike the first decoder's. Not the real library.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Spire.Barcode
{
	public static class BarcodeScanner
	{
		/// <summary>Texts of all QR codes found in the image; empty if none.</summary>
		public static string[] Scan(Bitmap image)
		{
			// Global histogram thresholding (instead of the default local one),
			// TryHarder, inverted images too, and several codes per image.
			var reader = new BarcodeReader(new QRCodeReader(),
				bitmap => new BitmapLuminanceSource(bitmap),
				luminance => new GlobalHistogramBinarizer(luminance))
			{
				AutoRotate = true,
				TryInverted = true,
				Options = new DecodingOptions
				{
					TryHarder = true,
					PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE },
				},
			};
			Result[] results = reader.DecodeMultiple(image);
			if (results == null) return new string[0];
			return results.Where(r => !string.IsNullOrEmpty(r.Text)).Select(r => r.Text).Distinct().ToArray();
		}
	}
}
