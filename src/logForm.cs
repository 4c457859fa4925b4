using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NLog;
using NLog.Targets;

namespace QRCodeScanner
{
    /// <summary>
    /// Prohlizec dnesniho logu aplikace (soubor ciloveho logu NLog "logfile").
    /// </summary>
    public class logForm : Form
    {
        public TextBox txtLog;

        public logForm()
        {
            txtLog = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Name = "txtLog" };
            Controls.Add(txtLog);
            ClientSize = new System.Drawing.Size(900, 500);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Logy aplikace";
            // Read once on Load; the text is not refreshed while the form stays open.
            Load += (s, e) => txtLog.Text = NactiLog();
        }

        public static string NactiLog()
        {
            // Gives null both when NLog has no configuration and when no file target is named
            // "logfile".
            FileTarget cil = LogManager.Configuration?.FindTargetByName<FileTarget>("logfile");
            if (cil == null)
            {
                return "Log není nastaven.";
            }
            // FileName is a layout, for example with ${shortdate}; rendering it with the current
            // time gives the path of the current file.
            string soubor = cil.FileName.Render(new LogEventInfo { TimeStamp = DateTime.Now });
            if (!File.Exists(soubor))
            {
                return "Log " + soubor + " neexistuje.";
            }
            // FileShare.ReadWrite allows opening the file while NLog still holds it open for
            // writing; otherwise the open can throw IOException.
            using (FileStream fs = new FileStream(soubor, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
