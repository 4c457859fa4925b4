using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QRCodeScanner
{
    /// <summary>
    /// Zadani QR kodu ze ctecky: USB ctecka pise primo do txtKody, Bluetooth ctecka pres schranku,
    /// mobilni aplikace QR Droid pres export do CSV. Jeden kod na radek.
    /// </summary>
    public class QRKodyForm : Form
    {
        public TextBox txtKody;
        public Button btnOpenCSV;
        public Button btnCopyClipb;
        private Button btnOK;

        public QRKodyForm()
        {
            txtKody = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(660, 300), Name = "txtKody" };
            btnOpenCSV = new Button { Text = "Načíst CSV z mobilu", Location = new System.Drawing.Point(12, 322), Size = new System.Drawing.Size(160, 27), Name = "btnOpenCSV" };
            btnCopyClipb = new Button { Text = "Vložit ze schránky", Location = new System.Drawing.Point(180, 322), Size = new System.Drawing.Size(160, 27), Name = "btnCopyClipb" };
            // Setting DialogResult makes the button close the form shown with ShowDialog and
            // return OK, with no Click handler.
            btnOK = new Button { Text = "OK", Location = new System.Drawing.Point(572, 322), Size = new System.Drawing.Size(100, 27), DialogResult = DialogResult.OK };
            btnOpenCSV.Click += btnOpenCSV_Click;
            btnCopyClipb.Click += btnCopyClipb_Click;
            Controls.AddRange(new Control[] { txtKody, btnOpenCSV, btnCopyClipb, btnOK });
            // With no AcceptButton, Enter in the multiline txtKody always starts a new line, so an
            // Enter typed by the USB reader after a code does not close the dialog.
            AcceptButton = null;
            ClientSize = new System.Drawing.Size(684, 361);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "QR kódy ze čtečky";
        }

        private void btnOpenCSV_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "CSV soubory (*.csv)|*.csv|Všechny soubory (*.*)|*.*" })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    NactiCSV(dlg.FileName);
                }
            }
        }

        /// <summary>
        /// Z CSV exportu mobilni aplikace vezme z kazdeho radku pole s platebnim kodem (SPD/SID/SPAYD).
        /// </summary>
        public void NactiCSV(string soubor)
        {
            List<string> kody = new List<string>();
            foreach (string radek in File.ReadAllLines(soubor))
            {
                // Splits only at a quote-comma-quote or quote-semicolon-quote boundary, so commas
                // or semicolons inside a quoted field stay in it. The first and last fields keep
                // their outer quote, for example "SPD*1.0*..." at the end of a line.
                foreach (string pole in radek.Split(new[] { "\",\"", "\";\"" }, StringSplitOptions.None))
                {
                    // Strips the leftover outer quote first, then turns doubled quotes back into
                    // one, as CSV escapes them.
                    string kod = pole.Trim().Trim('"').Replace("\"\"", "\"");
                    // Case-sensitive prefix match; every other column (names, dates) is dropped.
                    if (kod.StartsWith("SPD*") || kod.StartsWith("SID*") || kod.StartsWith("SPAYD*"))
                    {
                        kody.Add(kod);
                    }
                }
            }
            // Replaces any text already in the box; a file with no matching code empties it.
            txtKody.Text = string.Join(Environment.NewLine, kody);
        }

        private void btnCopyClipb_Click(object sender, EventArgs e)
        {
            // GetText gives an empty string when the clipboard holds no text; Trim also drops the
            // reader's trailing newline.
            string schranka = Clipboard.GetText().Trim();
            if (schranka.Length > 0)
            {
                // A newline is put in front only when the box has text not already ending in one,
                // so codes stay one per line.
                txtKody.AppendText((txtKody.Text.Length > 0 && !txtKody.Text.EndsWith(Environment.NewLine) ? Environment.NewLine : "") + schranka);
            }
        }
    }
}
