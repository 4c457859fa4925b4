/*
 * Event handlers and helpers of the main form cover help, bank account checks, the log password
 * prompt, the update check, the news and licence notices, licence actions and the code-list combo
 * boxes. The background worker runs off the UI thread and works in three steps. It reads the time
 * from a network time service to decide whether to show a licence notice, otherwise refreshes a
 * cached news file, and in both cases refreshes a cached bank-code CSV. All its control updates go
 * through Invoke. The four Ziskej* methods share the per-unit dictionaries cmbCleneniDPHDict,
 * cmbPredkontaceDict and their MS3 counterparts, and bind a filtered copy to a combo box depending
 * on whether rbVydane or rbPrijate is checked. The two non-MS3 methods can also write default
 * entries back into those shared dictionaries.
 */
using IdokladSdk;
using IdokladSdk.Exceptions;
using IdokladSdk.Model.Response;
using Newtonsoft.Json;
using QRCodeScanner.Properties;
using RestSharp;
using Spire.Barcode;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace QRCodeScanner
{
    public partial class Form1 : Form
    {
        #region Help
        /// <summary>
        /// Zobrazi Helpu aplikace pri stisku klavesy F1
        /// </summary>
        private void Form1_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Opens HELPFILE with this form as the parent; btnLocalHelp_Click makes the same call.
            Help.ShowHelp(this, HELPFILE);
        }
        #endregion

        #region Zad Cuju kontrolenr
        /// <summary>
        /// Checks the account prefix with a mod-11 rule: each of the six digits, after left-padding
        /// with zeros, is multiplied by its weight, and the sum must divide by 11. For example,
        /// "19" becomes "000019", giving 2*1 + 1*9 = 11, which is valid. An empty field pads to all
        /// zeros, sums to 0 and so passes. e.Cancel is never set, so focus can still leave the
        /// field; the only feedback is the errorProvider1 icon.
        /// </summary>
        private void txtAccountNrPrefix_Validating(object sender, CancelEventArgs e)
        {
            char[] pref = txtAccountNrPrefix.Text.PadLeft(6, '0').ToCharArray(); //All operations are performed right-to-left!
            // Weights are matched position by position with the padded characters, so the last
            // weight, 1, applies to the rightmost digit.
            byte[] prefw = new byte[] { 10, 5, 8, 4, 2, 1 };
            try
            {
                int prefControlWeightedSum = 0;
                for (byte prefControlDigit = 0; prefControlDigit < 6; prefControlDigit++)
                {
                    // char.GetNumericValue returns a double that is cast to int here, so each
                    // digit character adds its weight times its value.
                    prefControlWeightedSum += prefw[prefControlDigit] * (int)char.GetNumericValue(pref[prefControlDigit]);
                }
                // A sum divisible by 11 clears the error text, which removes the icon; any other
                // sum sets the message.
                if (prefControlWeightedSum % 11 == 0)
                {
                    errorProvider1.SetError(txtAccountNrPrefix, "");
                }
                else
                {
                    errorProvider1.SetError(txtAccountNrPrefix, "Chybně zadané předčíslí účtu.");
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while summing is shown in the same error icon, with its
                // message appended.
                errorProvider1.SetError(txtAccountNrPrefix, "Chybně zadané předčíslí účtu. Chyba: " + ex.Message);
            }
        }

        /// <summary>
        /// The main account number uses the same mod-11 rule over ten digits. For example, "19"
        /// pads to "0000000019", giving 2*1 + 1*9 = 11, which is valid. Unlike the prefix, an empty
        /// field is rejected even though its padded sum of 0 divides by 11, because the Length
        /// check below requires at least one character.
        /// </summary>
        private void txtAccountNr_Validating(object sender, CancelEventArgs e)
        {
            char[] acc = txtAccountNr.Text.PadLeft(10, '0').ToCharArray(); //All operations are performed right-to-left!
            // Ten weights for ten padded positions; the rightmost digit again has weight 1.
            int[] accw = new int[] { 6, 3, 7, 9, 10, 5, 8, 4, 2, 1 };
            try
            {
                int accControlWeightedSum = 0;
                for (byte accControlDigit = 0; accControlDigit < 10; accControlDigit++)
                {
                    accControlWeightedSum += accw[accControlDigit] * (int)char.GetNumericValue(acc[accControlDigit]);
                }
                // Both conditions must hold. The Length test makes an empty account number an
                // error while an empty prefix stays allowed.
                if (accControlWeightedSum % 11 == 0 && txtAccountNr.Text.Length > 0)
                {
                    errorProvider1.SetError(txtAccountNr, "");
                }
                else
                {
                    errorProvider1.SetError(txtAccountNr, "Chybně zadané číslo účtu.");
                }
            }
            catch (Exception ex)
            {
                errorProvider1.SetError(txtAccountNr, "Chybně zadané číslo účtu. Chyba: " + ex.Message);
            }
        }

        // SetError(Control, error), if error is empty string "", remove icon from control
        #endregion

        #region password
        private string ShowDialog(string text, string caption)
        {
            // Builds a small modal input form in code. Its return value is the typed text when the
            // dialog ends with OK, and an empty string otherwise, for example when the window is
            // closed with its close button.
            Form prompt = new Form() { Width = 300, Height = 150, FormBorderStyle = FormBorderStyle.FixedDialog, Text = caption, StartPosition = FormStartPosition.CenterScreen };

            Label textLabel = new Label() { Left = 20, Top = 20, Width = 200, Text = text };

            TextBox inputBox = new TextBox() { Left = 20, Top = 40, Width = 200 };
            // PasswordChar masks the typed characters with asterisks.
            inputBox.PasswordChar = '*';
            // Giving the button DialogResult.OK makes a click end the modal loop with OK; the
            // Click handler also closes the form explicitly.
            Button confirmation = new Button() { Text = "Ok", Left = 20, Top = 70, DialogResult = DialogResult.OK, Width = 100 };
            confirmation.Click += new EventHandler((sender, e) => { prompt.Close(); });
            prompt.Controls.Add(inputBox); prompt.Controls.Add(confirmation); prompt.Controls.Add(textLabel);
            // AcceptButton lets the Enter key confirm the dialog like a click on Ok.
            prompt.AcceptButton = confirmation;
            prompt.MaximizeBox = false;
            prompt.MinimizeBox = false;
            // The text is read after ShowDialog returns but before Dispose, while the TextBox
            // still exists.
            var ret = prompt.ShowDialog() == DialogResult.OK ? inputBox.Text : "";
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // by hand.
            prompt.Dispose();
            return ret;
        }
        #endregion password

        /// <summary>
        /// Asks for a password and opens logForm modally only when the input matches the fixed
        /// string exactly. Cancelling gives an empty string, which goes to the wrong-password
        /// message.
        /// </summary>
        private void btnLogs_Click(object sender, EventArgs e)
        {
            String userInput = ShowDialog("Zadejte heslo pro přístup k logům:", "Zadání hesla");
            // The comparison is ordinal and case-sensitive.
            if (userInput == "<LOG_ACCESS_PASSWORD>")
            {
                logForm.ShowDialog();
            }
            else
            {
                MessageBox.Show("Zadali jste špatné heslo", "Chybně zadané heslo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Downloads a JSON description of the newest version and compares it with the running
        /// assembly's version. Any difference counts as a new version, not only a higher number, so
        /// a server value of "1.2.3" against a local "1.2.4" still shows the download link.
        /// </summary>
        private void btnCheckVersion_Click(object sender, EventArgs e)
        {
            try
            {
                // HourGlass wraps the network call in a using block and is disposed when the block
                // ends.
                using (new HourGlass())
                {
                    Version currentVersion = Assembly.GetEntryAssembly().GetName().Version;
                    // Only Major.Minor.Build are joined. The Revision part is ignored, so the
                    // server's Cislo must use the same three-part form for the two to be equal.
                    string actualVersion = currentVersion.Major.ToString() + "." + currentVersion.Minor.ToString() + "." + currentVersion.Build.ToString();
                    using (MyWebClient client = new MyWebClient())
                    {
                        client.Encoding = System.Text.Encoding.UTF8;
                        // The request goes to the "verze.php" endpoint under the configured base
                        // URL Settings.Default.WebURL. A download or parse failure falls through
                        // to the catch below.
                        var Json_str = client.DownloadString(Settings.Default.WebURL + "verze.php");
                        var ver = JsonConvert.DeserializeObject<Json_Version>(Json_str);
                        string newVersionNumber = ver.Cislo;
                        string url = ver.Stazeni;
                        string urlXp = ver.StazeniXP;
                        string popis = ver.Popis;
                        if (newVersionNumber != actualVersion)
                        {
                            // výpis info, že máme novou verzi
                            lblVersion1.Visible = true;
                            lblVersion1.Text = "K dispozici je nová verze "
                                + newVersionNumber + ". Stáhnete ji zde:";
                            LinkLabel.Link link = new LinkLabel.Link();
                            // OS version 5.1 and higher within major 5 is the Windows XP / Server
                            // 2003 family; those systems get the StazeniXP link and all others get
                            // Stazeni.
                            if (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1)
                            {
                                link.LinkData = urlXp;
                                linkLabelVersion.Text = urlXp;
                            }
                            else
                            {
                                link.LinkData = url;
                                linkLabelVersion.Text = url;
                            }
                            // The old links are cleared before the new one is added, so a repeated
                            // check keeps exactly one link.
                            linkLabelVersion.Links.Clear();
                            linkLabelVersion.Links.Add(link);
                            linkLabelVersion.Visible = true;
                            lblPopis.Text = popis;
                            lblPopis.Visible = true;
                        }
                        else
                        {
                            // výpis info, že máme verzi aktuální
                            lblVersion1.Visible = true;
                            lblVersion1.Text = "Vaše verze je aktuální.";
                            // When the versions match, the link and the description are hidden,
                            // and anything shown by an earlier check disappears.
                            linkLabelVersion.Visible = false;
                            lblPopis.Visible = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are both logged and shown to the user; the labels keep whatever state
                // they had before.
                logger.Error("chyba pri kontrole aktualizace. Chyba: " + ex.Message);
                MessageBox.Show("Nepodařilo se zkontrolovat aktualizace na internetu. Prosím zkuste to později. Chyba: " + ex.Message, "Nelze zkontrolovat aktualizace", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the update link only if it is an absolute http or https address. After the user
        /// confirms, the link is handed to the shell and the application exits at once.
        /// </summary>
        private void linkLabelVersion_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string link = e.Link.LinkData as string;
            if (!IsWebLink(link))
            {
                logger.Error("Odkaz ke stazeni neni webova adresa: " + link);
                return;
            }
            if (MessageBox.Show("Chcete ukončit tento program a stáhnout novou verzi?", "Stažení nové verze", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Process.Start with a URL opens it in the default handler, usually the browser.
                Process.Start(link);
                Application.Exit();
            }
        }

        /// <summary>
        /// TryCreate returns false for null or relative strings, so a missing LinkData also gives
        /// false. Only the http and https schemes pass; file, mailto and similar schemes are
        /// rejected.
        /// </summary>
        private static bool IsWebLink(string link)
        {
            Uri uri;
            return Uri.TryCreate(link, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Runs once the form is first shown. It copies the configured path into the MS3 path box
        /// and then lists agendas for the year/extension in txtMS3AgendaRokExt.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            txtMS3Cesta.Text = cnfMoneyS3Exe;
            ZobrazAgendyMS3(txtMS3AgendaRokExt.Text);
        }

        /// <summary>
        /// Opens the link attached to the news label under the same http/https check as the update
        /// link, without asking for confirmation.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string link = e.Link.LinkData as string;
            if (!IsWebLink(link))
            {
                logger.Error("Odkaz novinek neni webova adresa: " + link);
                return;
            }
            Process.Start(link);
        }

        /// <summary>
        /// Funkce potlacuje nasovani a vlozeni textu do textulanich boxu metodou copy&paste
        /// </summary>
        private void checkbox_autocomplete(object sender, KeyPressEventArgs e)
        {
            // Marking every KeyPress as handled discards each typed character, so the boxes this
            // handler is attached to do not accept typed input.
            e.Handled = true;
        }

        /// <summary>
        /// Runs on a worker thread, so every change to linkLabel1 or lblNews is marshalled through
        /// Invoke. A licence notice, when shown, replaces the news: goto exits skips the news step
        /// but still refreshes the bank codes.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            #region kontrola licence
            // The current time comes from GetNistTime, which falls back to the local clock when
            // the service cannot be reached.
            logger.Info("backgroundWorker - kontrola licence");
            // kontrola datumu vyprseni licence
            DateTime actualDateTime = GetNistTime();
            // licenseExpiredDate greater than DateTime.MinValue serves as the sign that an expiry
            // date is set. A test licence triggers the notice when fewer than 7 days remain,
            // including dates already in the past.
            if (testLicense && licenseExpiredDate > DateTime.MinValue)
            {
                TimeSpan timeToExpired = licenseExpiredDate - actualDateTime;
                // For example, with expiry 6.5 days away, TotalDays is 6.5 and the notice is
                // shown; at exactly 7.0 days it is not shown.
                if (timeToExpired.TotalDays < 7)
                {
                    // blizi se termin vyprseni testovaci licence, zobrazime informaci pro objednani plne licence
                    try
                    {
                        logger.Info("backgroundWorker - zobrazeni info o nakupu testovaci licence");
                        linkLabel1.Invoke(new MethodInvoker(() =>
                        {
                            string mainPart = "Vaše testovací licence vyprší " + licenseExpiredDate.ToShortDateString() + ". Pokud se vám program líbí a chcete ho používat i nadále, prosím ";
                            string endPart = "objednejte si ho.";
                            linkLabel1.Text = mainPart + endPart;

                            linkLabel1.Links.Clear();
                            // The link region starts right after mainPart, so only the trailing
                            // phrase is clickable. The region length is endPart.Length - 1
                            // characters.
                            linkLabel1.Links.Add(mainPart.Length, endPart.Length - 1, makeOrderURL());
                            linkLabel1.BackColor = Color.LightYellow;
                            lblNews.Visible = true;
                        }));
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Chyba pri zobrazeni infa o prodlouzeni licence. Chyba: " + ex.Message);
                    }

                    // Jumps past the whole news section to the bank-code download.
                    goto exits;
                }
            }
            // A full licence uses a wider window: 14 days or fewer, boundary included. With 10
            // days left a full licence shows the renewal notice, while a test licence at 10 days
            // shows nothing and goes on to the news.
            if (!testLicense && licenseExpiredDate > DateTime.MinValue)
            {
                TimeSpan timeToExpired = licenseExpiredDate - actualDateTime;
                if (timeToExpired.TotalDays <= 14)
                {
                    //	blizi se vyprseni licence, zobrazime informaci pro prodlouzeni licence
                    try
                    {
                        logger.Info("backgroundWorker - zobrazeni info o prodlouzeni ostre licence");
                        linkLabel1.Invoke(new MethodInvoker(() =>
                        {
                            string mainPart = "Vaše licence vyprší " + licenseExpiredDate.ToShortDateString() + ". Pokud chcete program používat i nadále, prosím ";
                            string endPart = "objednejte si prodloužení licence.";
                            linkLabel1.Text = mainPart + endPart;

                            linkLabel1.Links.Clear();
                            linkLabel1.Links.Add(mainPart.Length, endPart.Length - 1, makeOrderURL());
                            linkLabel1.BackColor = Color.LightYellow;
                            lblNews.Visible = true;
                        }));
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Chyba pri zobrazeni infa o prodlouzeni licence. Chyba: " + ex.Message);
                    }
                    goto exits;
                }
            }

            #endregion
            #region nacteni novinek z webu
            logger.Info("backgroundWorker - nacitani novinek z webu");
            // The news JSON is cached as a local file in TmpDirectoryName and reused while it is
            // at most 7 days old.
            string localFileURLInfo = Path.Combine(TmpDirectoryName, LOCAL_URL_INFO);
            try
            {
                if (System.IO.File.Exists(localFileURLInfo))
                {
                    if (System.IO.File.Exists(localFileURLInfo))
                    {
                        // The age is measured from the file's last write time, which the download
                        // below resets.
                        var lastModification = DateTime.Now - System.IO.File.GetLastWriteTime(localFileURLInfo);
                        if (lastModification.TotalDays <= 7)
                        {
                            // pokud je soubor aktualni, tak nenacitam url, je aktualni 7 dnu
                            goto exit;
                        };
                    }
                }
                logger.Info("SOubor " + localFileURLInfo + " je stary neboo neexistuje, nacitame z netu");
                // File.Delete does not throw when the file is absent, so this is harmless when no
                // cached copy exists.
                System.IO.File.Delete(localFileURLInfo);
                using (MyWebClient wc = new MyWebClient())
                {
                    wc.Encoding = System.Text.Encoding.UTF8;
                    // If the download fails, the exception is caught below. If no cached file
                    // remains, the parsing step is skipped because of its File.Exists check.
                    wc.DownloadFile(URL_INFO, localFileURLInfo);
                    logger.Info("novinky stazeny");
                }
            exit:
                ;
            }
            catch (Exception e1)
            {
                logger.Error("Chyba pri nacitani novinek ze souboru http://invoice-scanner.example/info.php. Chyba: " + e1.Message);
            }
            logger.Info("backgroundWorker - nacitani http://invoice-scanner.example/info.php");
            // Parses the cached news and applies it on the UI thread. Display == 1 shows the text;
            // any other value clears the label. A link is added only when Lenght > 0, covering the
            // characters from Start onward. Important == 1 paints the background light yellow and
            // any other value makes it transparent.
            try
            {
                if (System.IO.File.Exists(localFileURLInfo))
                {
                    var Json_str = File.ReadAllText(localFileURLInfo);
                    Json_News news = JsonConvert.DeserializeObject<Json_News>(Json_str);
                    var json_Start = news.Start;
                    var json_Lenght = news.Lenght;
                    var json_Link = news.Link;
                    var json_Text = news.Text;
                    var json_Important = news.Important;
                    var json_Display = news.Display;
                    linkLabel1.Invoke(new MethodInvoker(() =>
                    {
                        if (json_Display == 1)
                        {
                            linkLabel1.Text = json_Text;
                            linkLabel1.Links.Clear();
                            if (json_Lenght > 0)
                            {
                                linkLabel1.Links.Add(json_Start, json_Lenght, json_Link);
                            }
                            if (json_Important == 1)
                            {
                                linkLabel1.BackColor = Color.LightYellow;
                            }
                            else
                            {
                                linkLabel1.BackColor = Color.Transparent;
                            }
                        }
                        else
                        {
                            linkLabel1.Text = "";
                            linkLabel1.Links.Clear();
                        }
                    }));
                    news = null;
                }
            }
            catch (Exception e1)
            {
                logger.Error("Chyba pri nacitani novinek ze souboru http://invoice-scanner.example/info.php. Chyba: " + e1.Message);
            }
            // Visibility of the "news" caption follows the label text. If parsing failed and left
            // earlier text in place, that text still counts.
            linkLabel1.Invoke(new MethodInvoker(() =>
            {
                bool visibleNews = false;
                if (!string.IsNullOrEmpty(linkLabel1.Text))
                {
                    visibleNews = true;
                }
                // This inner Invoke already runs on the UI thread, because it is called from
                // inside the outer Invoke.
                lblNews.Invoke(new MethodInvoker(() =>
                    {
                        lblNews.Visible = visibleNews;
                    }));
            }));
            logger.Info("backgroundWorker - konec nacitani http://invoice-scanner.example/info.php");
        #endregion
        // Both licence branches and the normal path end here, so the bank-code list is refreshed
        // on every run of the worker.
        exits:
            logger.Info("backgroundWorker - nacitani seznamu bank z webu");
            string localFilenameBankCodes = Path.Combine(TmpDirectoryName, BANK_CODES_DNL);
            try
            {
                if (System.IO.File.Exists(localFilenameBankCodes))
                {
                    if (System.IO.File.Exists(localFilenameBankCodes))
                    {
                        var lastModification = DateTime.Now - System.IO.File.GetLastWriteTime(localFilenameBankCodes);
                        // The bank-code CSV is cached for under 30 days, with 30 excluded, whereas
                        // the news cache accepts exactly 7.
                        if (lastModification.TotalDays < 30)
                        {
                            // pokud je soubor aktualni, tak nenacitam url, je aktualni 30 dnu
                            goto exit;
                        };
                    }
                }
                logger.Info("SOubor " + localFilenameBankCodes + " je stary neboo neexistuje, nacitame z netu");
                System.IO.File.Delete(localFilenameBankCodes);
                using (MyWebClient wc = new MyWebClient())
                {
                    wc.Encoding = System.Text.Encoding.UTF8;
                    // The fixed URL points to a published CSV of bank codes, which is saved as
                    // BANK_CODES_DNL in TmpDirectoryName.
                    wc.DownloadFile("https://www.cnb.cz/cs/platebni-styk/.galleries/ucty_kody_bank/download/kody_bank_CR.csv", localFilenameBankCodes);
                    logger.Info("seznam stazen");
                }
            exit:
                ;
            }
            catch (Exception e1)
            {
                logger.Error("Nepodarilo se nacist soubor se seznamem bank ze serveru. Chyba: " + e1.Message);
            }
        }

        private void btnLocalHelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, HELPFILE);
        }

        /// <summary>
        /// Uses the label's visible text itself as the target passed to Process.Start; no scheme
        /// check is made here.
        /// </summary>
        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(linkLabel2.Text);
        }

        /// <summary>
        /// Builds the order page URL with the query always starting "from=app&amp;lictyp=" followed
        /// by licenseType. Any type other than LICENSE_START adds a flag, testlic=1 for a test
        /// licence or prodl=1 otherwise, plus the owner and number taken from the licence labels.
        /// </summary>
        private string makeOrderURL()
        {
            string urlParams = "from=app";
            urlParams += "&lictyp=" + licenseType;
            if (licenseType != LICENSE_START)
            {
                if (testLicense)
                {
                    urlParams += "&testlic=1";
                    // EscapeDataString percent-encodes reserved characters, so an owner such as "A
                    // & B" is sent as "A%20%26%20B" and cannot split the query.
                    urlParams += "&ownr=" + Uri.EscapeDataString(lblLicOwner.Text);
                    urlParams += "&nr=" + Uri.EscapeDataString(lblLicNumber.Text);
                }
                else
                {
                    urlParams += "&prodl=1";
                    urlParams += "&ownr=" + Uri.EscapeDataString(lblLicOwner.Text);
                    urlParams += "&nr=" + Uri.EscapeDataString(lblLicNumber.Text);
                }
            }
            return "http://invoice-scanner.example/objednavka/?" + urlParams;
        }

        private void btnOrderLicense_Click(object sender, EventArgs e)
        {
            Process.Start(makeOrderURL());
        }

        /// <summary>
        /// Like linkLabel2, this opens the label's own text as the link target.
        /// </summary>
        private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(linkLabel3.Text);
        }

        /// <summary>
        /// After confirmation, resets the program to the Start licence. It clears the licence
        /// flags, shows "-----" in every licence label, empties the inputs and the settings keys,
        /// and recomputes validity and features.
        /// </summary>
        private void btnDeleteLic_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Opravdu chcete smazat existující licenci a přepnout aplikaci do Start verze?", "Smazání licence", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                testLicense = false;
                licenseType = LICENSE_START;
                btnOrderLicense.Visible = true;
                // The window title goes back to the stored title.
                this.Text = title;

                string noneLic = "-----";
                lblLicenseType.Text = LICENSE_START;
                lblLicenseType.ForeColor = System.Drawing.Color.Black;
                lblLicOwner.Text = noneLic;
                lblLicNumber.Text = noneLic;
                lblLicExpiredDate.Text = noneLic;
                lblLicExpiredDate.ForeColor = System.Drawing.Color.Black;
                lblLicCount.Text = noneLic;

                txtLicNumber.Text = "";
                txtLicOwner.Text = "";
                // The empty values are assigned to Settings.Default here; this method does not
                // call Save.
                Settings.Default["LicCislo"] = txtLicNumber.Text;
                Settings.Default["LicVlastnik"] = txtLicOwner.Text;
                // isLicenseValid receives the cleared number and owner, with false as the third
                // argument where btnUlozLicenci_Click passes true.
                validLisence = isLicenseValid(txtLicNumber.Text, txtLicOwner.Text, false);
                // setProgramFeatures runs after licenseType has been set to LICENSE_START, so
                // features follow the Start level.
                setProgramFeatures(licenseType);    // nastavim parametry programu podle typu licence
            }
        }

        /// <summary>
        /// Stores the entered number and owner in the settings and validates them. Only a failure
        /// gets a message, which says the program runs as Start.
        /// </summary>
        private void btnUlozLicenci_Click(object sender, EventArgs e)
        {
            Settings.Default["LicCislo"] = txtLicNumber.Text;
            Settings.Default["LicVlastnik"] = txtLicOwner.Text;
            validLisence = isLicenseValid(txtLicNumber.Text, txtLicOwner.Text, true);
            if (!validLisence)
            {
                MessageBox.Show("Licenci se nepodařilo ověřit, program běží ve Start verzi.", "Licence", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Owner-draw handler for the label combo. Each item must be a KeyValuePair&lt;string,
        /// string&gt;, otherwise the cast throws, and its Value is drawn in a colour picked from
        /// the text.
        /// </summary>
        private void cmbStitky_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when there is no item to draw, for example in an empty combo box, so
            // nothing is drawn.
            if (e.Index < 0)
            {
                return;
            }
            var item = (KeyValuePair<string, string>)((ComboBox)sender).Items[e.Index];
            var itemText = item.Value;
            System.Drawing.Brush brush = null;
            // The tests run in order on case-insensitive colour-word stems, and the first match
            // wins. A text containing both "zelen" and "modr" is drawn green; text with no match
            // is drawn black.
            if (itemText.IndexOf("červen", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                brush = System.Drawing.Brushes.Red;
            }
            else if (itemText.IndexOf("zelen", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                brush = System.Drawing.Brushes.Green;
            }
            else if (itemText.IndexOf("modr", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                brush = System.Drawing.Brushes.Blue;
            }
            else if (itemText.IndexOf("nacho", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                brush = System.Drawing.Brushes.Purple;
            }
            else if (itemText.IndexOf("žlut", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                brush = System.Drawing.Brushes.Yellow;
            }
            else if (itemText.IndexOf("oranž", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                brush = System.Drawing.Brushes.Orange;
            }
            else
            {
                brush = System.Drawing.Brushes.Black;
            }
            // DrawBackground paints the normal or highlighted background first, so the text goes
            // on top.
            e.DrawBackground();
            e.Graphics.DrawString(itemText, ((ComboBox)sender).Font, brush, e.Bounds.X, e.Bounds.Y);
        }

        /// <summary>
        /// Zmena import PDF faktur
        /// </summary>
        private void rbPDF_CheckedChanged(object sender, EventArgs e)
        {
            // Switches the texts to the PDF import wording and clears the ISDOC hint icon. The
            // handler does not test Checked, so it also runs when rbPDF is unchecked.
            lblAdr.Text = "Adresář s PDF fakturami pro import";
            lblDoWithPDF.Text = "Po zpracování všech PDF faktur:";
            DecodeQR.Text = "Zpracuj PDF faktury";
            btnQRResult.Text = "Ukaž výsledek zpracování";
            errorProviderISDOC.SetError(rbISDOC, "");	// vymazat error message, when changed to PDF
        }
 /// <summary>
        /// Zmena import ISDOC faktur
        /// </summary>
        private void rbISDOC_CheckedChanged(object sender, EventArgs e)
        {
            // Switches the texts to the ISDOC import wording and uses errorProviderISDOC to show a
            // VAT-rounding setup hint next to rbISDOC.
            lblAdr.Text = "Adresář s ISDOC fakturami pro import";
            lblDoWithPDF.Text = "Po zpracování všech ISDOC faktur:";
            DecodeQR.Text = "Zpracuj ISDOC faktury";
            btnQRResult.Text = "Ukaž výsledek zpracování";
            errorProviderISDOC.SetError(rbISDOC, "Při importu ISDOC doporučuji nastavit v Pohodě zaokrouhlení DPH." +
                Environment.NewLine +
                "V Pohodě v menu Nastavení/Globální nastavení/Daně/DPH-ostatní:" +
                Environment.NewLine +
                "  - zaškrtnout \"Kontrolovat toleranci DPH\"" +
                Environment.NewLine +
                "  - nastavit \"Max. odchylka v Kč\" alespoň na 0,5"
                );
            try
            {
                // zmeneni velikosti ikony errorProvideru
                Size SmallImageSize = SystemInformation.SmallIconSize;
                // The information icon is scaled down to the system small-icon size, so the hint
                // icon matches the size of the other icons.
                Bitmap bitmap = new Bitmap(SmallImageSize.Width, SmallImageSize.Height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(SystemIcons.Information.ToBitmap(), new Rectangle(Point.Empty, SmallImageSize));
                }
                // GetHicon creates a native icon handle from the bitmap, and Icon.FromHandle wraps
                // it.
                Icon icon = Icon.FromHandle(bitmap.GetHicon());
                errorProviderISDOC.Icon = icon;
            }
            catch (Exception exc)
            {
                // If scaling fails, the unscaled system information icon is used instead and the
                // error is logged.
                errorProviderISDOC.Icon = SystemIcons.Information;
                logger.Error("Nepodarilo se zmensit ikonu i errorptovideruISDOC, chyba: " + exc.Message);
            }
        }

  
        /// <summary>
        /// Funkce pridava do comboboxu členění DPH podle vybraného typu faktur (combobox Firma + combobox Výstup)
        /// </summary>
        private void ZiskejCleneniDPHProTypFaktur(string ucJedn)
        {
            #region Členění DPH
            // Získání stavu uctujUcedniJednotku a nastaveni comboboxu
            Dictionary<string, string> filteredCleneniDph = new Dictionary<string, string>();
            // This initial dictionary is replaced by TryGetValue. For a missing ucJedn the
            // variable becomes null, which the guard below catches, so nothing is bound.
            Dictionary<string, string> listCleneniDPHOptions = new Dictionary<string, string>();
            cmbCleneniDPHDict.TryGetValue(ucJedn, out listCleneniDPHOptions);

            // The combo is rebuilt only if the unit has options and cmbCleneniDPH is enabled;
            // otherwise the old binding stays.
            if (listCleneniDPHOptions != null && listCleneniDPHOptions.Count > 0 && cmbCleneniDPH.Enabled == true)
            {
                // Sestavení slovniku člemění DPH podle vybraneho formátu
                if (rbVydane.Checked)
                {
                    // pricteni prefixu DPT podle textu stitku
                    foreach (var cld in listCleneniDPHOptions)
                    {
                        // Issued-invoice entries are the values that start with cashReceived.
                        // Replace then removes every occurrence of that text, leaving the display
                        // text.
                        if (cld.Value.StartsWith(cashReceived))
                        {
                            string value = cld.Value.Replace(cashReceived, "");
                            filteredCleneniDph[cld.Key] = value; // nemusim testovat na duplicitu key
                        }
                    }
                    // pokud je prazdny, prictu tam zakladni hodnoty 
                    if (filteredCleneniDph.Count == 0)
                    {
                        //	za8krtnu cashReceived, abych doplnil chybejici zaznamy ale nesmim prepsat predtim vyplnene hodnoty, proto udelam novy dict
                        listCleneniDPHOptions["UD"] = "cashReceived::UD: Tuzemské plnění";
                        // When the unit has no issued-side entries, the four default
                        // classifications are added to the shared per-unit list, in prefixed form,
                        // and to the filtered list, in plain form.
                        listCleneniDPHOptions[UDPDP] = "cashReceived::UDpdp: Přenesení daňové povinnosti, dodavatel zboží nebo poskytovatel služeb";
                        listCleneniDPHOptions["UN"] = "cashReceived::UN: Nezahrnovat do přiznání DPH";
                        listCleneniDPHOptions[CLENENIDPH_NEVIM_VYD] = "cashReceived::UNevím: Bez členění DPH - uskutečněná plnění";
                        //	za8krtnu cashReceived, abych doplnil chybejici zaznamy ale nesmim prepsat predtim vyplnene hodnoty, proto udelam novy dict
                        filteredCleneniDph["UD"] = "UD: Tuzemské plnění";
                        filteredCleneniDph[UDPDP] = "UDpdp: Přenesení daňové povinnosti, dodavatel zboží nebo poskytovatel služeb";
                        filteredCleneniDph["UN"] = "UN: Nezahrnovat do přiznání DPH";
                        filteredCleneniDph[CLENENIDPH_NEVIM_VYD] = "UNevím: Bez členění DPH - uskutečněná plnění";
                        // Stores the extended list back under ucJedn, so later calls find the
                        // defaults already present and skip this block.
                        cmbCleneniDPHDict[ucJedn] = listCleneniDPHOptions;
                    }
                }
                else if (rbPrijate.Checked)
                {
                    // odstranenim prefixu DPT podle textu stitku
                    foreach (var cld in listCleneniDPHOptions)
                    {
                        // For received invoices the filter is reversed: entries without the
                        // cashReceived prefix are kept unchanged.
                        if (!cld.Value.StartsWith(cashReceived))
                        {
                            filteredCleneniDph[cld.Key] = cld.Value; // nemusim testovat na duplicitu key
                        }
                    }
                }
                // Binding a BindingSource over the dictionary makes each item a KeyValuePair, so
                // Value is shown and Key is returned as SelectedValue.
                cmbCleneniDPH.DataSource = new BindingSource(filteredCleneniDph, null);
                cmbCleneniDPH.DisplayMember = "Value";
                cmbCleneniDPH.ValueMember = "Key";
                logger.Info("pridani clelneni DPH do komboboxu");
            }
            #endregion
        }

        /// <summary>
        /// Funkce načítá předkontace podle právě zvolené firmy v comboboxu
        /// </summary>
        private void ZiskejPredkontaceproTypFaktur(string ucJedn)
        {
            #region Předkontace
            Dictionary<string, string> filteredPredkontace = new Dictionary<string, string>();


            // Získání stavu predkontace a nastaveni comboboxu	

            Dictionary<string, string> listPredkonatceOptions = new Dictionary<string, string>();
            // Same lookup pattern as for VAT classification: a missing unit gives null and the
            // guard skips binding.
            cmbPredkontaceDict.TryGetValue(ucJedn, out listPredkonatceOptions);

            if (listPredkonatceOptions != null && listPredkonatceOptions.Count > 0 && cmbPredkontace.Enabled == true)
            {
                // Sestavení slovniku předkontací podle vybraného formátu
                if (rbVydane.Checked)
                {
                    // pricteni prefixu USD podle textu stitku
                    foreach (var p in listPredkonatceOptions)
                    {
                        // Issued-invoice pre-postings are the values prefixed with issuedInvoice.
                        // For example, issuedInvoice + "A1: x" is shown as "A1: x" under key "A1".
                        if (p.Value.StartsWith(issuedInvoice))
                        {
                            string value = p.Value.Replace(issuedInvoice, "");
                            filteredPredkontace[p.Key] = value;
                        }
                    }
                    // pokud je prazdny, prictu tam zakladni hodnoty 
                    if (filteredPredkontace.Count == 0)
                    {
                        //nic nije naplnené, vyplním defaultnemi hodnoty
                        string predkontacePath = Path.Combine(XMLOutputtDirectoryName, ucJedn + "_predkont.xml");
                        if (File.Exists(predkontacePath))
                        {
                            XDocument xmlDoc = XDocument.Load(predkontacePath);
                            XNamespace ns = "http://www.stormware.cz/schema/version_2/list.xsd";
                            XNamespace ns2 = "http://www.stormware.cz/schema/version_2/response.xsd";
                            string state = (string)xmlDoc.Root.Attribute("state");
                            string note = (string)xmlDoc.Root.Attribute("note");
                            // The root state attribute must equal STATE_OK; otherwise the root
                            // note attribute is logged as the error.
                            if (state == STATE_OK)
                            {
                                // Only the responsePackItem with id "PredkontaceIssuedInvoice" is
                                // used. Each itemAccounting inside it supplies a code attribute
                                // and an accounting attribute.
                                var responsePackItem = xmlDoc.Root.Descendants(ns2 + "responsePackItem").FirstOrDefault(el => el.Attribute("id")?.Value == "PredkontaceIssuedInvoice");
                                if (responsePackItem != null)
                                {
                                    foreach (var itemAccounting in responsePackItem.Descendants(ns + "itemAccounting"))
                                    {
                                        var code = (string)itemAccounting.Attribute("code");
                                        var accounting = (string)itemAccounting.Attribute("accounting");
                                        //	za8krtnu issuedInvoice, abych doplnil chybejici zaznamy ale nesmim prepsat predtim vyplnene hodnoty, proto udelam novy dict
                                        listPredkonatceOptions[code] = issuedInvoice + code + ": " + accounting;
                                        // A repeated code overwrites its earlier entry in both
                                        // dictionaries, so each code appears once.
                                        filteredPredkontace[code] = code + ": " + accounting;
                                    }
                                    // The loaded entries are cached in the shared per-unit
                                    // dictionary, so the XML file is read only while the cache has
                                    // no issued-side entries.
                                    cmbPredkontaceDict[ucJedn] = listPredkonatceOptions;
                                }
                            }
                            else
                            {
                                logger.Error("Zkousim nacist predkontace pro vydane fa, ale Chyba: " + note);
                            }
                        }
                        else
                        {
                            logger.Error("Zkousim nacist predkontace pro vydane fa, ale Soubor " + predkontacePath + " nenalezen");
                        }
                    }
                }
                else if (rbPrijate.Checked)
                {
                    // odstranenim prefixu USD podle textu stitku
                    foreach (var p in listPredkonatceOptions)
                    {
                        // The received side mirrors the issued side, using the receivedInvoice
                        // prefix and the "PredkontaceReceivedInvoice" item of the same XML file.
                        if (p.Value.StartsWith(receivedInvoice))
                        {
                            string value = p.Value.Replace(receivedInvoice, "");
                            filteredPredkontace[p.Key] = value;
                        }
                    }

                    // pokud je prazdny, prictu tam zakladni hodnoty 
                    if (filteredPredkontace.Count == 0)
                    {
                        //nic nije naplnené, vyplním defaultnemi hodnoty
                        string predkontacePath = Path.Combine(XMLOutputtDirectoryName, ucJedn + "_predkont.xml");
                        if (File.Exists(predkontacePath))
                        {
                            XDocument xmlDoc = XDocument.Load(predkontacePath);
                            XNamespace ns = "http://www.stormware.cz/schema/version_2/list.xsd";
                            XNamespace ns2 = "http://www.stormware.cz/schema/version_2/response.xsd";
                            string state = (string)xmlDoc.Root.Attribute("state");
                            string note = (string)xmlDoc.Root.Attribute("note");
                            if (state == STATE_OK)
                            {
                                var responsePackItem = xmlDoc.Root.Descendants(ns2 + "responsePackItem").FirstOrDefault(el => el.Attribute("id")?.Value == "PredkontaceReceivedInvoice");
                                if (responsePackItem != null)
                                {
                                    foreach (var itemAccounting in responsePackItem.Descendants(ns + "itemAccounting"))
                                    {
                                        var code = (string)itemAccounting.Attribute("code");
                                        var accounting = (string)itemAccounting.Attribute("accounting");
                                        //	za8krtnu receivedInvoice, abych doplnil chybejici zaznamy ale nesmim prepsat predtim vyplnene hodnoty, proto udelam novy dict
                                        listPredkonatceOptions[code] = receivedInvoice + code + ": " + accounting;
                                        filteredPredkontace[code] = code + ": " + accounting;
                                    }
                                    cmbPredkontaceDict[ucJedn] = listPredkonatceOptions;
                                }
                            }
                            else
                            {
                                logger.Error("Zkousim nacist predkontace pro prijate fa, ale Chyba: " + note);
                            }
                        }
                        else
                        {
                            logger.Error("Zkousim nacist predkontace pro prijate fa, ale Soubor " + predkontacePath + " nenalezen");
                        }
                    }

                }

                // The "don't know" entry is added last in every case, so even an empty result
                // leaves one choice. If a loaded code equals PREDKONTACE_NEVIM, this text replaces
                // it.
                filteredPredkontace[PREDKONTACE_NEVIM] = "Nevím: Nevím, zaúčtuje se později";
                cmbPredkontace.DataSource = new BindingSource(filteredPredkontace, null);
                cmbPredkontace.DisplayMember = "Value";
                cmbPredkontace.ValueMember = "Key";
                logger.Info("pridani predkontaci pro vybrany typ faktur do komboboxu");
            }
            #endregion
        }


        /// <summary>
        /// Funkce načítá předkontace MS3 podle právě zvolené firmy v comboboxu
        /// </summary>
        private void ZiskejPredkontaceproTypFakturMS3(string selectedKey)
        {
            #region Předkontace S3
            Dictionary<string, string> filteredPredkontaceS3 = new Dictionary<string, string>();


            // Získání stavu predkontace a nastaveni comboboxu	

            Dictionary<string, string> listPredkonatceOptionsMS3 = new Dictionary<string, string>();
            // The MS3 dictionary marks the invoice side in the key rather than the value: "VF:"
            // for issued and "PF:" for received.
            cmbPredkontaceDictMS3.TryGetValue(selectedKey, out listPredkonatceOptionsMS3);

            if (listPredkonatceOptionsMS3 != null && listPredkonatceOptionsMS3.Count > 0 && cmbPredkontaceS3.Enabled == true)
            {
                // Sestavení slovniku předkontací podle vybraného formátu
                if (rbVydane.Checked)
                {
                    foreach (var p in listPredkonatceOptionsMS3)
                    {
                        // The prefix is removed to form the bound key, and the display text is
                        // built as "key: value". For example, key "VF:01" with value "x" becomes
                        // key "01" shown as "01: x". Unlike the non-MS3 version there is no
                        // fallback, so a side with no entries binds an empty list.
                        if (p.Key.StartsWith("VF:"))
                        {
                            string value = p.Key.Replace("VF:", "");
                            filteredPredkontaceS3[value] = value + ": " + p.Value;
                        }
                    }
                }
                else if (rbPrijate.Checked)
                {
                    foreach (var p in listPredkonatceOptionsMS3)
                    {
                        if (p.Key.StartsWith("PF:"))
                        {
                            string value = p.Key.Replace("PF:", "");
                            filteredPredkontaceS3[value] = value + ": " + p.Value;
                        }
                    }
                }
                // If neither radio button is checked, this binds an empty dictionary and the combo
                // is cleared.
                cmbPredkontaceS3.DataSource = new BindingSource(filteredPredkontaceS3, null);
                cmbPredkontaceS3.DisplayMember = "Value";
                cmbPredkontaceS3.ValueMember = "Key";
                logger.Info("pridani MS3 predkontaci pro vybrany typ faktur do komboboxu");
            }
            #endregion
        }

        /// <summary>
        /// Funkce přiodává MS3 členění DPH podle právě zvolené firmy v comboboxu
        /// </summary>
        private void ZiskejCleneniDPHProTypFakturMS3(string selectedKey)
        {
            #region členění DPH S3			
            Dictionary<string, string> filteredCleneniDPHS3 = new Dictionary<string, string>();
            Dictionary<string, string> listCleneniDPHOptionsMS3 = new Dictionary<string, string>();
            // Same lookup and guard as the MS3 pre-postings, here on cmbCleneniDPHDictMS3 and the
            // cmbCleneniDPHS3 enabled state.
            cmbCleneniDPHDictMS3.TryGetValue(selectedKey, out listCleneniDPHOptionsMS3);

            if (listCleneniDPHOptionsMS3 != null && listCleneniDPHOptionsMS3.Count > 0 && cmbCleneniDPHS3.Enabled == true)
            {
                // Sestavení slovniku členění DPH podle vybraného formátu
                if (rbVydane.Checked)
                {
                    foreach (var p in listCleneniDPHOptionsMS3)
                    {
                        // Keys with "VF:" go to issued invoices, with the prefix removed from the
                        // key and the display text built as "key: value".
                        if (p.Key.StartsWith("VF:"))
                        {
                            string value = p.Key.Replace("VF:", "");
                            filteredCleneniDPHS3[value] = value + ": " + p.Value;
                        }
                    }
                }
                else if (rbPrijate.Checked)
                {
                    foreach (var p in listCleneniDPHOptionsMS3)
                    {
                        // Keys with "PF:" go to received invoices by the same rule.
                        if (p.Key.StartsWith("PF:"))
                        {
                            string value = p.Key.Replace("PF:", "");
                            filteredCleneniDPHS3[value] = value + ": " + p.Value;
                        }
                    }
                }
                // As with the other combos, Value is shown and the stripped Key is returned as
                // SelectedValue.
                cmbCleneniDPHS3.DataSource = new BindingSource(filteredCleneniDPHS3, null);
                cmbCleneniDPHS3.DisplayMember = "Value";
                cmbCleneniDPHS3.ValueMember = "Key";
                logger.Info("pridani MS3 cleneni DPH pro vybrany typ faktur do komboboxu");
            }
            #endregion
        }

        /// <summary>
        /// Aktualni cas z casove sluzby NIST (protokol daytime), pri nedostupnosti mistni hodiny. Nikdy nevyhazuje vyjimku.
        /// </summary>
        private DateTime GetNistTime()
        {
            // Any failure, whether connect, read or parse, is logged and leads to the local clock,
            // so callers always receive a time.
            try
            {
                using (System.Net.Sockets.TcpClient tcp = new System.Net.Sockets.TcpClient())
                {
                    // The connection to the daytime port is given 3000 ms. When the wait times
                    // out, the using block disposes the client and the method returns
                    // DateTime.Now.
                    if (tcp.ConnectAsync("time.nist.gov", 13).Wait(3000))
                    {
                        // The read timeout also limits ReadToEnd, because the service sends one
                        // line and then closes the connection.
                        tcp.ReceiveTimeout = 3000;
                        using (StreamReader reader = new StreamReader(tcp.GetStream()))
                        {
                            // "JJJJJ YY-MM-DD HH:MM:SS TT L H msADV UTC(NIST) *"
                            string odpoved = reader.ReadToEnd().Trim();
                            // Trim removes the leading line break. The first field is five digits
                            // plus a space, so index 6 begins the date and 17 characters cover
                            // "yy-MM-dd HH:mm:ss". The value is parsed as UTC and converted to
                            // local time for comparison with the licence expiry date.
                            DateTime utc = DateTime.ParseExact(odpoved.Substring(6, 17), "yy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
                            return utc.ToLocalTime();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Cas z NIST nelze zjistit: " + ex.Message);
            }
            return DateTime.Now;
        }
    }
}
