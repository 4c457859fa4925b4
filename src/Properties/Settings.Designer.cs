//------------------------------------------------------------------------------
// Nastaveni aplikace (uzivatelska), cte se a zapisuje pres Settings.Default["klic"].
//------------------------------------------------------------------------------

namespace QRCodeScanner.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AdresarPDFImport {
            get {
                return ((string)(this["AdresarPDFImport"]));
            }
            set {
                this["AdresarPDFImport"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AkceSFakturamiPoSkenu {
            get {
                return ((string)(this["AkceSFakturamiPoSkenu"]));
            }
            set {
                this["AkceSFakturamiPoSkenu"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool BankaGenerujSoubor {
            get {
                return ((bool)(this["BankaGenerujSoubor"]));
            }
            set {
                this["BankaGenerujSoubor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BankaKod {
            get {
                return ((string)(this["BankaKod"]));
            }
            set {
                this["BankaKod"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BankaUcet {
            get {
                return ((string)(this["BankaUcet"]));
            }
            set {
                this["BankaUcet"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BankaUcetPredcisli {
            get {
                return ((string)(this["BankaUcetPredcisli"]));
            }
            set {
                this["BankaUcetPredcisli"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FBKontrolaDuplicity {
            get {
                return ((bool)(this["FBKontrolaDuplicity"]));
            }
            set {
                this["FBKontrolaDuplicity"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FBPass {
            get {
                return ((string)(this["FBPass"]));
            }
            set {
                this["FBPass"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FBPassSifr {
            get {
                return ((string)(this["FBPassSifr"]));
            }
            set {
                this["FBPassSifr"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FBServer {
            get {
                return ((string)(this["FBServer"]));
            }
            set {
                this["FBServer"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FBSeznamPredkontaci {
            get {
                return ((string)(this["FBSeznamPredkontaci"]));
            }
            set {
                this["FBSeznamPredkontaci"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FBSeznamPredkontaciVybrana {
            get {
                return ((string)(this["FBSeznamPredkontaciVybrana"]));
            }
            set {
                this["FBSeznamPredkontaciVybrana"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FBSeznamUcJednotek {
            get {
                return ((string)(this["FBSeznamUcJednotek"]));
            }
            set {
                this["FBSeznamUcJednotek"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FBSeznamUcJednotekVybrana {
            get {
                return ((string)(this["FBSeznamUcJednotekVybrana"]));
            }
            set {
                this["FBSeznamUcJednotekVybrana"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FBStitky {
            get {
                return ((string)(this["FBStitky"]));
            }
            set {
                this["FBStitky"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FBStitkyVybrany {
            get {
                return ((string)(this["FBStitkyVybrany"]));
            }
            set {
                this["FBStitkyVybrany"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FBUkladatPrilohy {
            get {
                return ((bool)(this["FBUkladatPrilohy"]));
            }
            set {
                this["FBUkladatPrilohy"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FBUser {
            get {
                return ((string)(this["FBUser"]));
            }
            set {
                this["FBUser"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IDOKAgenda {
            get {
                return ((string)(this["IDOKAgenda"]));
            }
            set {
                this["IDOKAgenda"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IDOKAgendaIC {
            get {
                return ((string)(this["IDOKAgendaIC"]));
            }
            set {
                this["IDOKAgendaIC"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IDOKClientID {
            get {
                return ((string)(this["IDOKClientID"]));
            }
            set {
                this["IDOKClientID"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IDOKClientIDSifr {
            get {
                return ((string)(this["IDOKClientIDSifr"]));
            }
            set {
                this["IDOKClientIDSifr"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IDOKClientSecret {
            get {
                return ((string)(this["IDOKClientSecret"]));
            }
            set {
                this["IDOKClientSecret"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IDOKClientSecretSifr {
            get {
                return ((string)(this["IDOKClientSecretSifr"]));
            }
            set {
                this["IDOKClientSecretSifr"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IDOKKontrolaDuplicity {
            get {
                return ((bool)(this["IDOKKontrolaDuplicity"]));
            }
            set {
                this["IDOKKontrolaDuplicity"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IDOKUkladatPrilohy {
            get {
                return ((bool)(this["IDOKUkladatPrilohy"]));
            }
            set {
                this["IDOKUkladatPrilohy"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("p")]
        public string ImportPrijateVydane {
            get {
                return ((string)(this["ImportPrijateVydane"]));
            }
            set {
                this["ImportPrijateVydane"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool KontrolaDuplicity {
            get {
                return ((bool)(this["KontrolaDuplicity"]));
            }
            set {
                this["KontrolaDuplicity"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LicCislo {
            get {
                return ((string)(this["LicCislo"]));
            }
            set {
                this["LicCislo"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LicVlastnik {
            get {
                return ((string)(this["LicVlastnik"]));
            }
            set {
                this["LicVlastnik"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3Cesta {
            get {
                return ((string)(this["MS3Cesta"]));
            }
            set {
                this["MS3Cesta"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3CisRadaPrijate {
            get {
                return ((string)(this["MS3CisRadaPrijate"]));
            }
            set {
                this["MS3CisRadaPrijate"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("[]")]
        public string MS3CisRadaPrijateHistorie {
            get {
                return ((string)(this["MS3CisRadaPrijateHistorie"]));
            }
            set {
                this["MS3CisRadaPrijateHistorie"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3CisRadaVydane {
            get {
                return ((string)(this["MS3CisRadaVydane"]));
            }
            set {
                this["MS3CisRadaVydane"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("[]")]
        public string MS3CisRadaVydaneHistorie {
            get {
                return ((string)(this["MS3CisRadaVydaneHistorie"]));
            }
            set {
                this["MS3CisRadaVydaneHistorie"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MS3KontrolaDuplicity {
            get {
                return ((bool)(this["MS3KontrolaDuplicity"]));
            }
            set {
                this["MS3KontrolaDuplicity"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3Pass {
            get {
                return ((string)(this["MS3Pass"]));
            }
            set {
                this["MS3Pass"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3PassSifr {
            get {
                return ((string)(this["MS3PassSifr"]));
            }
            set {
                this["MS3PassSifr"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3SeznamCleneniDPH {
            get {
                return ((string)(this["MS3SeznamCleneniDPH"]));
            }
            set {
                this["MS3SeznamCleneniDPH"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3SeznamCleneniDPHVybrana {
            get {
                return ((string)(this["MS3SeznamCleneniDPHVybrana"]));
            }
            set {
                this["MS3SeznamCleneniDPHVybrana"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3SeznamPredkontaci {
            get {
                return ((string)(this["MS3SeznamPredkontaci"]));
            }
            set {
                this["MS3SeznamPredkontaci"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3SeznamPredkontaciVybrana {
            get {
                return ((string)(this["MS3SeznamPredkontaciVybrana"]));
            }
            set {
                this["MS3SeznamPredkontaciVybrana"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3SeznamUcJednotek {
            get {
                return ((string)(this["MS3SeznamUcJednotek"]));
            }
            set {
                this["MS3SeznamUcJednotek"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3SeznamUcJednotekVybrana {
            get {
                return ((string)(this["MS3SeznamUcJednotekVybrana"]));
            }
            set {
                this["MS3SeznamUcJednotekVybrana"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3SeznamZkratekPDP {
            get {
                return ((string)(this["MS3SeznamZkratekPDP"]));
            }
            set {
                this["MS3SeznamZkratekPDP"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MS3SmazData {
            get {
                return ((bool)(this["MS3SmazData"]));
            }
            set {
                this["MS3SmazData"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MS3UcetZkratka {
            get {
                return ((string)(this["MS3UcetZkratka"]));
            }
            set {
                this["MS3UcetZkratka"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("[]")]
        public string MS3UcetZkratkaHistorie {
            get {
                return ((string)(this["MS3UcetZkratkaHistorie"]));
            }
            set {
                this["MS3UcetZkratkaHistorie"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MS3UkladatPrilohy {
            get {
                return ((bool)(this["MS3UkladatPrilohy"]));
            }
            set {
                this["MS3UkladatPrilohy"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PohodaCesta {
            get {
                return ((string)(this["PohodaCesta"]));
            }
            set {
                this["PohodaCesta"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PohodaHeslo {
            get {
                return ((string)(this["PohodaHeslo"]));
            }
            set {
                this["PohodaHeslo"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PohodaHesloSifr {
            get {
                return ((string)(this["PohodaHesloSifr"]));
            }
            set {
                this["PohodaHesloSifr"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PohodaJmeno {
            get {
                return ((string)(this["PohodaJmeno"]));
            }
            set {
                this["PohodaJmeno"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string QRCtecka {
            get {
                return ((string)(this["QRCtecka"]));
            }
            set {
                this["QRCtecka"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SelectedProgram {
            get {
                return ((int)(this["SelectedProgram"]));
            }
            set {
                this["SelectedProgram"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SeznamCleneniDPH {
            get {
                return ((string)(this["SeznamCleneniDPH"]));
            }
            set {
                this["SeznamCleneniDPH"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SeznamCleneniDPHVybrana {
            get {
                return ((string)(this["SeznamCleneniDPHVybrana"]));
            }
            set {
                this["SeznamCleneniDPHVybrana"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SeznamPredkontaci {
            get {
                return ((string)(this["SeznamPredkontaci"]));
            }
            set {
                this["SeznamPredkontaci"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SeznamPredkontaciVybrana {
            get {
                return ((string)(this["SeznamPredkontaciVybrana"]));
            }
            set {
                this["SeznamPredkontaciVybrana"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SeznamUcJednotek {
            get {
                return ((string)(this["SeznamUcJednotek"]));
            }
            set {
                this["SeznamUcJednotek"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SeznamUcJednotekVybrana {
            get {
                return ((string)(this["SeznamUcJednotekVybrana"]));
            }
            set {
                this["SeznamUcJednotekVybrana"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Stitky {
            get {
                return ((string)(this["Stitky"]));
            }
            set {
                this["Stitky"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string StitkyVybrany {
            get {
                return ((string)(this["StitkyVybrany"]));
            }
            set {
                this["StitkyVybrany"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("el")]
        public string TypFakturPapEl {
            get {
                return ((string)(this["TypFakturPapEl"]));
            }
            set {
                this["TypFakturPapEl"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PDF")]
        public string TypImportuPDFISDOC {
            get {
                return ((string)(this["TypImportuPDFISDOC"]));
            }
            set {
                this["TypImportuPDFISDOC"] = value;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://ares.gov.cz/")]
        public string AresURL {
            get {
                return ((string)(this["AresURL"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://app.idoklad.cz")]
        public string IdokladURL {
            get {
                return ((string)(this["IdokladURL"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.invoice-scanner.example/")]
        public string WebURL {
            get {
                return ((string)(this["WebURL"]));
            }
        }
    }
}
