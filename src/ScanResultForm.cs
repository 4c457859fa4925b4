using System.Windows.Forms;

namespace QRCodeScanner
{
    /// <summary>
    /// Vysledek zpracovani souboru s QR kody: soubor, stav, typ QR, zprava, detail.
    /// </summary>
    public class ScanResultForm : Form
    {
        public DataGridView dataGridView1;

        public ScanResultForm()
        {
            dataGridView1 = new DataGridView();
            dataGridView1.Dock = DockStyle.Fill;
            // Without the extra new-row line, Rows.Count equals the number of result rows.
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.ReadOnly = true;
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // The column order here is the order of values passed to Rows.Add(params object[]).
            dataGridView1.Columns.Add("colSoubor", "Soubor");
            dataGridView1.Columns.Add("colStav", "Stav");
            dataGridView1.Columns.Add("colTypQR", "Typ QR kódu");
            dataGridView1.Columns.Add("colZprava", "Zpráva");
            dataGridView1.Columns.Add("colDetail", "Detail");
            Controls.Add(dataGridView1);
            ClientSize = new System.Drawing.Size(900, 400);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Výsledek zpracování";
        }
    }
}
