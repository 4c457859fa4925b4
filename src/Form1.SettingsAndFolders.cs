/*
 * Copies the form's current settings into the application settings store when the form closes and
 * saves them, then clears the XML input folder. The stored data covers the connection fields, the
 * combo-box dictionaries, the selected combo keys, check boxes and radio choices for several
 * target programs. Helpers check whether a folder can be written or read, and create a folder with
 * optional checks that can end the process. Load errors are logged instead of propagated. The APP_
 * constants are chosen from three flags, and the ISDOC option is enabled or disabled to match the
 * chosen program.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows.Forms;

namespace QRCodeScanner
{
    public partial class Form1 : Form
    {
        #region ***UZIVATELSKE FUNKCE***
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Any exception in the block is only logged and the form still closes. Assignments to
            // Properties.Settings.Default are held in memory until Save, so a failure before Save
            // persists nothing.
            try
            {

                Properties.Settings.Default["PohodaCesta"] = txtAdrPohoda.Text;
                Properties.Settings.Default["PohodaJmeno"] = txtJmeno.Text;
                // Each secret is stored as a pair of keys: the "Sifr" key gets the Encrypt result
                // and the plain key is cleared. If Encrypt throws, the "Sifr" key is cleared and
                // the plain text goes to the plain key. Either way only one key of the pair holds
                // the value, and a failed encryption does not abort the rest of the save.
                try
                {
                    SimplerAES aes = new SimplerAES();
                    string sifPohoda = aes.Encrypt(txtHeslo.Text);
                    Properties.Settings.Default["PohodaHesloSifr"] = sifPohoda;
                    Properties.Settings.Default["PohodaHeslo"] = "";
                }
                catch (Exception ex)
                {
                    logger.Error("Sifrovani hesla Pohody se nezdarilo, chyba: " + ex.Message);
                    Properties.Settings.Default["PohodaHesloSifr"] = "";
                    Properties.Settings.Default["PohodaHeslo"] = txtHeslo.Text;
                }
                // Each combo box's dictionary is stored whole as a JSON string. The selected entry
                // is stored separately through GetSelectedComboKey, so the list and the choice are
                // restored from two different keys.
                Properties.Settings.Default["SeznamUcJednotek"] = JsonConvert.SerializeObject(cmbUcetniJednDict);
                Properties.Settings.Default["SeznamPredkontaci"] = JsonConvert.SerializeObject(cmbPredkontaceDict);
                Properties.Settings.Default["SeznamCleneniDPH"] = JsonConvert.SerializeObject(cmbCleneniDPHDict);
                Properties.Settings.Default["Stitky"] = JsonConvert.SerializeObject(cmbStitkyDict);
                Properties.Settings.Default["SeznamUcJednotekVybrana"] = GetSelectedComboKey(cmbUcetniJednotky);
                Properties.Settings.Default["SeznamPredkontaciVybrana"] = GetSelectedComboKey(cmbPredkontace);
                Properties.Settings.Default["SeznamCleneniDPHVybrana"] = GetSelectedComboKey(cmbCleneniDPH);
                Properties.Settings.Default["StitkyVybrany"] = GetSelectedComboKey(cmbStitky);
                Properties.Settings.Default["KontrolaDuplicity"] = chkDuplicity.Checked;

                #region Moneys3
                Properties.Settings.Default["MS3Cesta"] = cnfMoneyS3Exe;
                Properties.Settings.Default["MS3SeznamZkratekPDP"] = cnfMS3SeznamZkratekPDP;
                Properties.Settings.Default["MS3CisRadaPrijate"] = txtMS3CisRadaPrijate.Text;
                // The AutoCompleteCustomSource collection of each number-series box is serialized
                // as JSON, so the history of typed values is kept next to the current text.
                Properties.Settings.Default["MS3CisRadaPrijateHistorie"] = JsonConvert.SerializeObject(txtMS3CisRadaPrijate.AutoCompleteCustomSource);
                Properties.Settings.Default["MS3CisRadaVydane"] = txtMS3CisRadaVydane.Text;
                Properties.Settings.Default["MS3CisRadaVydaneHistorie"] = JsonConvert.SerializeObject(txtMS3CisRadaVydane.AutoCompleteCustomSource);
                Properties.Settings.Default["MS3UcetZkratka"] = txtMS3UcetZkratka.Text;
                Properties.Settings.Default["MS3UcetZkratkaHistorie"] = JsonConvert.SerializeObject(txtMS3UcetZkratka.AutoCompleteCustomSource);
                try
                {
                    SimplerAES aes = new SimplerAES();
                    string sifMS3 = aes.Encrypt(txtHesloMS3.Text);
                    Properties.Settings.Default["MS3PassSifr"] = sifMS3;
                    Properties.Settings.Default["MS3Pass"] = "";
                }
                catch (Exception ex)
                {
                    logger.Error("Sifrovani hesla MS3 se nezdarilo, chyba: " + ex.Message);
                    Properties.Settings.Default["MS3PassSifr"] = "";
                    Properties.Settings.Default["MS3Pass"] = txtHesloMS3.Text;
                }
                Properties.Settings.Default["MS3SeznamUcJednotek"] = JsonConvert.SerializeObject(cmbUcetniJednDictMS3);
                Properties.Settings.Default["MS3SeznamPredkontaci"] = JsonConvert.SerializeObject(cmbPredkontaceDictMS3);
                Properties.Settings.Default["MS3SeznamCleneniDPH"] = JsonConvert.SerializeObject(cmbCleneniDPHDictMS3);
                // Unlike the other "Vybrana" keys, this one takes the text of txtMS3AgendaRokExt
                // rather than a combo key.
                Properties.Settings.Default["MS3SeznamUcJednotekVybrana"] = txtMS3AgendaRokExt.Text;
                Properties.Settings.Default["MS3SeznamPredkontaciVybrana"] = GetSelectedComboKey(cmbPredkontaceS3);
                Properties.Settings.Default["MS3SeznamCleneniDPHVybrana"] = GetSelectedComboKey(cmbCleneniDPHS3);
                Properties.Settings.Default["MS3KontrolaDuplicity"] = chkDuplicityMS3.Checked;
                Properties.Settings.Default["MS3SmazData"] = ChkMS3DeleteData.Checked;
                Properties.Settings.Default["MS3UkladatPrilohy"] = chkImportPrilohyMS3.Checked;
                #endregion

                #region Flexibee
                Properties.Settings.Default["FBServer"] = txtFBServer.Text;
                Properties.Settings.Default["FBUser"] = txtFBUser.Text;
                try
                {
                    SimplerAES aes = new SimplerAES();
                    string sifFB = aes.Encrypt(txtFBPass.Text);
                    Properties.Settings.Default["FBPassSifr"] = sifFB;
                    Properties.Settings.Default["FBPass"] = "";
                }
                catch (Exception ex)
                {
                    logger.Error("Sifrovani hesla FB se nezdarilo, chyba: " + ex.Message);
                    Properties.Settings.Default["FBPassSifr"] = "";
                    Properties.Settings.Default["FBPass"] = txtFBPass.Text;
                }
                Properties.Settings.Default["FBSeznamUcJednotek"] = JsonConvert.SerializeObject(cmbUcetniJednDictFB);
                Properties.Settings.Default["FBSeznamUcJednotekVybrana"] = GetSelectedComboKey(cmbFBUcetniJednotky);
                Properties.Settings.Default["FBSeznamPredkontaci"] = JsonConvert.SerializeObject(cmbPredkontaceDictFB);
                Properties.Settings.Default["FBSeznamPredkontaciVybrana"] = GetSelectedComboKey(cmbPredkontaceFB);
                Properties.Settings.Default["FBStitky"] = JsonConvert.SerializeObject(cmbStitkyDictFB);
                Properties.Settings.Default["FBStitkyVybrany"] = GetSelectedComboKey(cmbStitkyFB);
                Properties.Settings.Default["FBKontrolaDuplicity"] = chkDuplicityFB.Checked;
                Properties.Settings.Default["FBUkladatPrilohy"] = chkImportPrilohyFB.Checked;
                #endregion

                #region IDoklad
                // The client ID and the client secret are encrypted in separate try blocks, so one
                // can end up encrypted while the other falls back to plain text.
                try
                {
                    SimplerAES aes = new SimplerAES();
                    string sifID = aes.Encrypt(txtiDokClientID.Text);
                    Properties.Settings.Default["IDOKClientIDSifr"] = sifID;
                    Properties.Settings.Default["IDOKClientID"] = "";
                }
                catch (Exception ex)
                {
                    logger.Error("Sifrovani hesla IDOK se nezdarilo, chyba: " + ex.Message);
                    Properties.Settings.Default["IDOKClientIDSifr"] = "";
                    Properties.Settings.Default["IDOKClientID"] = txtiDokClientID.Text;
                }
                try
                {
                    SimplerAES aes = new SimplerAES();
                    string sifSe = aes.Encrypt(txtiDokClientSecret.Text);
                    Properties.Settings.Default["IDOKClientSecretSifr"] = sifSe;
                    Properties.Settings.Default["IDOKClientSecret"] = "";
                }
                catch (Exception ex)
                {
                    logger.Error("Sifrovani secret IDOK se nezdarilo, chyba: " + ex.Message);
                    Properties.Settings.Default["IDOKClientSecretSifr"] = "";
                    Properties.Settings.Default["IDOKClientSecret"] = txtiDokClientSecret.Text;
                }
                Properties.Settings.Default["IDOKKontrolaDuplicity"] = chkIDOKDuplicity.Checked;
                Properties.Settings.Default["IDOKUkladatPrilohy"] = chkIDOKAttachment.Checked;
                Properties.Settings.Default["IDOKAgenda"] = txtIDOKAgenda.Text;
                Properties.Settings.Default["IDOKAgendaIC"] = txtIDOKAgendaIC.Text;
                #endregion

                Properties.Settings.Default["AdresarPDFImport"] = fileName.Text;
                Properties.Settings.Default["BankaUcet"] = txtAccountNr.Text;
                Properties.Settings.Default["BankaUcetPredcisli"] = txtAccountNrPrefix.Text;
                Properties.Settings.Default["BankaKod"] = GetSelectedComboKey(cmbBankCode);
                Properties.Settings.Default["BankaGenerujSoubor"] = chkMakeKPCFile.Checked;
                Properties.Settings.Default["AkceSFakturamiPoSkenu"] = GetSelectedComboKey(cmbDoWithPDFFiles);
                // Stores the tab index as an integer, so reordering the tabs changes which program
                // is restored.
                Properties.Settings.Default["SelectedProgram"] = tabControl2.SelectedIndex;
                // If neither radio button is checked, no assignment happens and the key keeps the
                // value it already had. The same holds for the two pairs below.
                if (this.rbPDF.Checked)
                {
                    Properties.Settings.Default["TypImportuPDFISDOC"] = "PDF";
                }
                else if (this.rbISDOC.Checked)
                {
                    Properties.Settings.Default["TypImportuPDFISDOC"] = "ISDOC";
                }

                if (this.rbPrijate.Checked)
                {
                    Properties.Settings.Default["ImportPrijateVydane"] = "p";
                }
                else if (this.rbVydane.Checked)
                {
                    Properties.Settings.Default["ImportPrijateVydane"] = "v";
                }
                if (this.rbElFakt.Checked)
                {
                    Properties.Settings.Default["TypFakturPapEl"] = "el";
                }
                else if (this.rbPapFakt.Checked)
                {
                    Properties.Settings.Default["TypFakturPapEl"] = "pap";
                }

                Properties.Settings.Default["QRCtecka"] = GetSelectedComboKey(cmbReaders);


                // This single Save writes every value assigned above.
                Properties.Settings.Default.Save();

                logger.Info("Settings ulozeny");

                // Runs only after Save, so a failure here is logged without losing the settings.
                // Only files directly in XMLInputDirectoryName are deleted, not subfolders. If the
                // folder is missing, GetFiles throws and the error is logged.
                String[] filelist = Directory.GetFiles(XMLInputDirectoryName);
                foreach (String fileloc in filelist)
                {
                    File.Delete(fileloc);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Chyba pri ukladani settings: " + ex.Message);
            }
        }

        /// <summary>
        /// Funkce zjisti jestli se do zadaneho adresare daji zapisovat soubory
        /// </summary>
        public Boolean IsDirectoryWritable(string dirPath)
        {
            // Returns false for a null or empty path and for a folder that does not exist.
            // Otherwise it returns true only if a probe file can be created there.
            Boolean itIs = false;
            if (dirPath != null && dirPath != "")
            {
                if (new DirectoryInfo(dirPath).Exists)
                {
                    try
                    {
                        // The probe file gets a random name and a one-byte buffer.
                        // FileOptions.DeleteOnClose removes it when the using block disposes the
                        // stream, so a successful check leaves no file behind.
                        using (FileStream fs = File.Create(Path.Combine(dirPath,
                                Path.GetRandomFileName()),
                            1, FileOptions.DeleteOnClose))
                        { }
                        logger.Info("Adresar " + dirPath + " je dostupny pro zapis");
                        itIs = true;
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Adresar " + dirPath + " je nedostupny pro zapis, chyba: " + ex.Message);
                        itIs = false;
                    }
                }
                else
                {
                    itIs = false;
                    logger.Error("Adresar " + dirPath + " neexistuje ");
                }
            }
            else
            {
                itIs = false;
                logger.Error("Adresar neexistuje ");
            }
            return itIs;
        }


        /// <summary>
        /// Funkce zjisti jestli se do zadaneho adresare daji cist soubory
        /// </summary>
        public Boolean IsDirectoryReadable(string dirPath)
        {
            // Returns false for a null or empty path, for a missing folder, or for an
            // UnauthorizedAccessException whose message lacks "read-only". Every other outcome of
            // the probe counts as readable.
            Boolean itIs = false;
            if (dirPath != null && dirPath != "")
            {
                DirectoryInfo dirInf = new DirectoryInfo(dirPath);
                if (dirInf.Exists)
                {
                    try
                    {
                        // Reading the folder's access control list is the probe. Its result is
                        // discarded; only whether it throws matters.
                        dirInf.GetAccessControl();
                        itIs = true;
                        logger.Info("Adresar " + dirPath + " je dostupny");
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        // The test looks at the exception message text, so an access denial whose
                        // message contains "read-only" is still reported as readable.
                        if (ex.Message.Contains("read-only"))
                        {
                            itIs = true;
                            logger.Info("Adresar " + dirPath + " je pouze pro cteni, chyba: " + ex.Message);
                        }
                        else
                        {
                            itIs = false;
                            logger.Error("Adresar " + dirPath + " je nedostupny, chyba: " + ex.Message);
                        }
                    }
                    catch (PlatformNotSupportedException ex)
                    {
                        // When the probe cannot run or fails for another reason, the folder is
                        // treated as readable, and the error is only logged.
                        itIs = true;
                        logger.Error("CHyba pri kontrole dostupnosti adresare " + dirPath + " , PlatformNotSupportedException chyba: " + ex.Message);
                    }
                    catch (Exception ex)
                    {
                        itIs = true;
                        logger.Error("CHyba pri kontrole dostupnosti adresare " + dirPath + " , chyba: " + ex.Message);
                    }
                }
                else
                {
                    itIs = false;
                    logger.Error("Adresar " + dirPath + " neexistuje ");
                }
            }
            else
            {
                itIs = false;
                logger.Error("Adresar neexistuje ");
            }
            return itIs;
        }

        /// <summary>
        /// Funkce vytvori adresar a da jeho nazev
        /// </summary>
        private string CreateDirectory(string dirPath, string dirName, Boolean testWritable, Boolean testReadable, Boolean exitApp)
        {
            // Returns the full combined path on success, or "" when creation or a requested check
            // fails. Callers can test for "" unless exitApp ends the process first.
            string dirTmpName = "";
            string newDirectoryName = Path.Combine(dirPath, dirName);
            try
            {
                // Directory.CreateDirectory also succeeds when the folder already exists, so
                // existing folders pass straight to the optional checks.
                Directory.CreateDirectory(newDirectoryName);
                dirTmpName = newDirectoryName;
                logger.Info("Vytvoreni adresare " + newDirectoryName);
                // The write check runs before the read check. Either failing clears the result,
                // but both checks still run and log.
                if (testWritable && !IsDirectoryWritable(newDirectoryName))
                {
                    dirTmpName = "";
                    logger.Error("Do adresare " + newDirectoryName + " nelze zapisovat");
                }
                if (testReadable && !IsDirectoryReadable(newDirectoryName))
                {
                    dirTmpName = "";
                    logger.Error("Adresar " + newDirectoryName + " nelze cist");
                }
            }
            catch (Exception ex)
            {
                dirTmpName = "";
                logger.Error("Vytvoreni adresare " + newDirectoryName + " se nezdarilo. Chyba: " + ex.Message);
            }
            // With exitApp set, a failed folder shows an error box and Environment.Exit(1) ends
            // the process, so this method never returns "" to such a caller.
            if (dirTmpName == "" & exitApp)
            {
                logger.Error("Ukonceni aplikace");
                MessageBox.Show("Adresář " + newDirectoryName + " nebylo možné založit nebo nemá oprávnění pro čtení nebo pro zápis. Aplikace bude nyní ukončena.", "Chyba při vytváření adresáře", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Environment.Exit(1);
            }
            return dirTmpName;
        }

        /// <summary>
        /// Wrapping base.OnLoad means an exception thrown by Load handlers is logged and the form
        /// continues to show instead of failing to start.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
            }
            catch (Exception ex)
            {
                logger.Error("Chyba pri spusteni alikace: " + ex.Message);
                // A stack trace containing "HideSplashScreen" adds a second log line to tell this
                // case apart from other load errors.
                if (ex.StackTrace.Contains("HideSplashScreen"))
                {
                    logger.Error("hide splash screen error");
                }
            }
        }

        private string getSelectedApp(bool flag1, bool flag2, bool flag3)
        {
            // The four checks are mutually exclusive, and any combination they do not list keeps
            // the default APP_POHODA. For example, (false, true, true) gives APP_MONEYS3, (false,
            // false, true) gives APP_FLEXIBEE, and (true, false, false) falls back to APP_POHODA.
            // The method only ever returns APP_POHODA, APP_FLEXIBEE or APP_MONEYS3.
            string result = APP_POHODA;
            if (flag1 == false && flag2 == false && flag3 == false) result = APP_POHODA;
            if (flag1 == false && flag2 == false && flag3 == true) result = APP_FLEXIBEE;
            if (flag1 == false && flag2 == true && flag3 == true) result = APP_MONEYS3;
            if (flag1 == true && flag2 == true && flag3 == true) result = APP_POHODA;
            return result;
        }

        private void setControls()
        {
            // For APP_POHODA, ISDOC is only re-enabled; the current choice is left as it is. A
            // SelectedApp value not listed here changes nothing.
            if(SelectedApp == APP_POHODA)
            {
                rbISDOC.Enabled = true;
            }
            else if (SelectedApp == APP_FLEXIBEE)
            {
                // PDF is selected before ISDOC is unchecked and disabled, so the import type is
                // never left with neither option chosen. The same order repeats in the two
                // branches below.
                if (rbISDOC.Checked)
                {
                    rbPDF.Checked = true;
                }
                rbISDOC.Checked = false;
                rbISDOC.Enabled = false;

            }
            else if (SelectedApp == APP_MONEYS3)
            {
                if (rbISDOC.Checked)
                {
                    rbPDF.Checked = true;
                }
                rbISDOC.Checked = false;
                rbISDOC.Enabled = false;
            }
            else if (SelectedApp == APP_IDOKLAD)
            {
                if (rbISDOC.Checked)
                {
                    rbPDF.Checked = true;
                }
                rbISDOC.Checked = false;
                rbISDOC.Enabled = false;
            }
        }

        #endregion

    }
}
