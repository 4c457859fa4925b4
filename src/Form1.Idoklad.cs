/*
 * Shows an error dialog, maps SDK VAT rate and price-type values to the text and enum used on
 * invoice lines, and uploads a file to an invoice through a REST endpoint. The upload zips any
 * file whose extension is not in the allowed list into XMLFilesFolder. It then sends the file with
 * the bearer token from IDOKapiContext and returns the response body, the transport error or a
 * local error text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using ZXing;
using Spire.Barcode;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using RestSharp;
using Newtonsoft.Json;
using NLog;
using System.Security.Cryptography;
using System.Net;
using System.IO.Ports;
using IdokladSdk;
using IdokladSdk.Enums;

namespace QRCodeScanner
{
    public partial class Form1 : Form
    {

		private void showMoneyMissing(string msg = "")
		{
			string txt = "";
			// The error detail is added after a blank line only when one is given.
			if (!string.IsNullOrEmpty(msg)) txt = (Environment.NewLine + Environment.NewLine + "Chyba: " + msg);
			MessageBox.Show("Money S3 není na tomto PC nainstalováno. Prosím nainstalujte nejdříve Money S3." + txt, "Money S3 nenalezeno", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private string GetIdokladSazbaDPH(VatRateTypeEnum VATRateType)
        {
			string sazbaDPH = "";

			// Any rate type not matched below returns an empty string.
			switch (VATRateType)
			{
				case VatRateTypeEnum.Basic:
					sazbaDPH = "21 %";
					break;
				case VatRateTypeEnum.Reduced1:
					sazbaDPH = "15 %";
					break;
				case VatRateTypeEnum.Zero:
					sazbaDPH = "0 %";
					break;
				case VatRateTypeEnum.Reduced2:
					sazbaDPH = "10 %";
					break;
			}
			return sazbaDPH;
		}

		private PriceTypeEnum GetIDokladDPHType(string withVAT, string withoutVAT)
        {
			// The amounts are compared as text, so "100" and "100" give OnlyBase while "100" and
			// "121" give WithoutVat.
			if (withoutVAT == withVAT) return PriceTypeEnum.OnlyBase;

            return PriceTypeEnum.WithoutVat;
        }

		String uploadIDokladAttachment(int invID, string filename, string agenda)
		{
			string msg = "";
			if (invID != 0 && !string.IsNullOrEmpty(filename) && File.Exists(filename))
			{
				try
				{
					var ext = Path.GetExtension(filename)?.ToLower();
					var origFileName = Path.GetFileName(filename);

					List <string > exten = new List<string> { ".png", ".jpeg", ".jpg",".pdf", ".zip", ".rar", ".xlsx", ".docx", ".odt", ".ods", ".txt" };

					// A file such as report.xml becomes report.xml.zip; any earlier zip of that
					// name is deleted first.
					if (!exten.Contains(ext))
					{
						var newfn = Path.Combine(XMLFilesFolder, origFileName + ".zip");
						File.Delete(newfn);
						using (FileStream zipFile = new FileStream(newfn, FileMode.Create))
						{
							using (ZipArchive arch = new ZipArchive(zipFile, ZipArchiveMode.Create))
							{
								arch.CreateEntryFromFile(filename, origFileName);
								// The filename and extension now refer to the zip, so the archive
								// is what gets uploaded.
								filename = newfn;
								ext = ".zip";
							}
						}
					}

					var client = new RestClient(Properties.Settings.Default.IdokladURL);
					var request = new RestRequest($"/developer/api/v2/{agenda}/SetAttachment/{invID}", Method.PUT);
					request.AddHeader("Content-Type", "application/form-data");
					request.AddHeader("Authorization", "Bearer " + IDOKapiContext.Token.AccessToken);
					request.AddHeader("Accept", "application/json");
					var fn = Path.GetFileNameWithoutExtension(filename);
					// The name is cut to 35 characters before the extension is added back.
					if (fn.Length > 35) fn = fn.Substring(0, 35);
					request.AddFile("attachment", File.ReadAllBytes(filename), fn + ext);
					var rest = client.Execute(request) as RestResponse;
					// A non-empty body is returned even when the status is an error.
					if (!string.IsNullOrEmpty(rest.Content))
						msg = rest.Content;
					else
						msg = rest.ErrorMessage;
				}
				catch (Exception ex) 
				{ 
					msg = "Chyba při ukládání přílohy: "+ex.Message;
				}

			}
			else
			{
				// This is reached when the ID is 0, the path is empty or the file does not exist.
				msg = $"ID faktury {invID} je chybné nebo příloha {filename} neexistuje.";
			}
			return msg;
		}

	}
}
