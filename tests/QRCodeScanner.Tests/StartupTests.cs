/*
 * Xunit tests that open the main form and check what it shows once loading ends: the tab titles, a
 * bank-code list of more than 40 entries, and focus on the decode button. One test sets connection
 * fields and a tab, closes the form, checks that the stored password exists only in encrypted
 * form, then opens a second form with reset: false and expects the same values back. The help test
 * replaces Mono's help viewer with a shell script that appends each path it is given.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QRCodeScanner.Tests
{
    public class StartupTests
    {
        [Fact]
        public void FormLoadsToTheEndWithTabsAndBanks()
        {
            Form1 f = H.Start();
            try
            {
                TabControl tabs = H.Get<TabControl>(f, "tabControl2");
                // Assert.Equal compares the sequences item by item, so the tab order matters as
                // well as the titles.
                Assert.Equal(new[] { "Pohoda", "FlexiBee", "Money S3", "iDoklad" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.True(H.Get<ComboBox>(f, "cmbBankCode").Items.Count > 40);
                Assert.Same(H.Get<Button>(f, "DecodeQR"), f.ActiveControl);
                Assert.Contains("konec aktivni tlacitko", H.Log());
            }
            finally { f.Close(); }
        }

        [Fact]
        public void SettingsSurviveCloseAndStartWithPasswordEncrypted()
        {
            Form1 f = H.Start();
            H.Get<TextBox>(f, "txtFBServer").Text = "http://127.0.0.1:5089/";
            H.Get<TextBox>(f, "txtJmeno").Text = "Admin";
            H.Get<TextBox>(f, "txtHeslo").Text = "tajné heslo";
            H.Get<TabControl>(f, "tabControl2").SelectedIndex = 2;
            f.Close();

            var settings = QRCodeScanner.Properties.Settings.Default;
            // Reload discards the cached values and reads the persisted ones, so the checks below
            // see what closing the form actually stored.
            settings.Reload();
            Assert.Equal("", settings.PohodaHeslo);
            // The plain field must be empty while the encrypted one is filled and does not contain
            // the password's text.
            Assert.NotEqual("", settings.PohodaHesloSifr);
            Assert.DoesNotContain("tajné", settings.PohodaHesloSifr);

            Form1 g = H.Start(reset: false);
            try
            {
                Assert.Equal("http://127.0.0.1:5089/", H.Get<TextBox>(g, "txtFBServer").Text);
                Assert.Equal("Admin", H.Get<TextBox>(g, "txtJmeno").Text);
                Assert.Equal("tajné heslo", H.Get<TextBox>(g, "txtHeslo").Text);
                Assert.Equal(2, H.Get<TabControl>(g, "tabControl2").SelectedIndex);
            }
            finally { g.Close(); }
        }

        [Fact]
        public void HelpButtonAndF1AskTheViewerForTheHelpFileBesideTheExe()
        {
            // Mono's Help.ShowHelp starts $MONO_HELP_VIEWER with the file: a recorder of its argument here
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qrcs_help")).FullName;
            string viewer = Path.Combine(dir, "viewer.sh"), asked = Path.Combine(dir, "asked.txt");
            // Removing the old record keeps lines from an earlier run from counting toward the two
            // expected paths.
            File.Delete(asked);
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" >> \"" + asked + "\"\n");
            // The script has to be executable, or the viewer cannot be started.
            Process.Start("chmod", "+x \"" + viewer + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            Form1 f = H.Start();
            try
            {
                H.Click(f, "btnLocalHelp");
                H.Call(f, "OnHelpRequested", new HelpEventArgs(Point.Empty));
                // The viewer runs as a separate process, so this polls up to 50 times at 100 ms
                // (about 5 seconds) until both requests are written.
                for (int i = 0; i < 50 && (!File.Exists(asked) || File.ReadAllLines(asked).Length < 2); i++) Thread.Sleep(100);
                string chm = Path.Combine(H.BinDir, "Napoveda", "napoveda.chm");
                Assert.Equal(new[] { chm, chm }, File.ReadAllLines(asked));
                Assert.True(File.Exists(chm));
            }
            finally { f.Close(); Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null); }
        }
    }
}
