namespace MeltaVex.Text {
    /// <summary>
    ///   Klasa zasobu wymagająca wyszukiwania języka itp.
    /// </summary>
    // Ta klasa została automatycznie wygenerowana przez klasę StronglyTypedResourceBuilder
    // za pomocą narzędzia takiego jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć składową, edytuj plik ResX, a następnie ponownie uruchom program ResGen
    // z opcją /str lub ponownie utwórz projekt VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie ResourceManager używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MeltaVex.Text.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania właściwość CurrentUICulture bieżącego wątku, wykonując przy użyciu tej
        ///   właściwości przeszukiwanie zasobów wyliczonych z tej klasy.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Access code is incorrectc..
        /// </summary>
        public static string AuthCodeIsIncorrect {
            get {
                return ResourceManager.GetString("AuthCodeIsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Project is not active.
        /// </summary>
        public static string AuthProjectIsNotActive {
            get {
                return ResourceManager.GetString("AuthProjectIsNotActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Bad export target.
        /// </summary>
        public static string BadExportTarget {
            get {
                return ResourceManager.GetString("BadExportTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Kopi.
        /// </summary>
        public static string BTCopy {
            get {
                return ResourceManager.GetString("BTCopy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Inne.
        /// </summary>
        public static string BTOther {
            get {
                return ResourceManager.GetString("BTOther", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wydruki.
        /// </summary>
        public static string BTPrint {
            get {
                return ResourceManager.GetString("BTPrint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wydruki inne.
        /// </summary>
        public static string BTPrintEx {
            get {
                return ResourceManager.GetString("BTPrintEx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Skanowanie.
        /// </summary>
        public static string BTScan {
            get {
                return ResourceManager.GetString("BTScan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do skasuj.
        /// </summary>
        public static string DeleteHeldJob {
            get {
                return ResourceManager.GetString("DeleteHeldJob", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Urządzenie.
        /// </summary>
        public static string Device {
            get {
                return ResourceManager.GetString("Device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Device is not in the system.
        /// </summary>
        public static string DeviceIsNotInSystem {
            get {
                return ResourceManager.GetString("DeviceIsNotInSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do System powiadamiania.
        /// </summary>
        public static string DeviceNotificationSystem {
            get {
                return ResourceManager.GetString("DeviceNotificationSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Urządzenia.
        /// </summary>
        public static string Devices {
            get {
                return ResourceManager.GetString("Devices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Grupy urządzeń.
        /// </summary>
        public static string DevicesGroups {
            get {
                return ResourceManager.GetString("DevicesGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Powiadomienie.
        /// </summary>
        public static string Display {
            get {
                return ResourceManager.GetString("Display", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Do you want to log in?.
        /// </summary>
        public static string DoLoginDespite {
            get {
                return ResourceManager.GetString("DoLoginDespite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Do you want to print new jobs?.
        /// </summary>
        public static string DoPrintNewJobs {
            get {
                return ResourceManager.GetString("DoPrintNewJobs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Enter username.
        /// </summary>
        public static string EnterLogin {
            get {
                return ResourceManager.GetString("EnterLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Enter password.
        /// </summary>
        public static string EnterPassword {
            get {
                return ResourceManager.GetString("EnterPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Enter PIN.
        /// </summary>
        public static string EnterPIN {
            get {
                return ResourceManager.GetString("EnterPIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Enter project.
        /// </summary>
        public static string EnterProject {
            get {
                return ResourceManager.GetString("EnterProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Enter PUK.
        /// </summary>
        public static string EnterPUK {
            get {
                return ResourceManager.GetString("EnterPUK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błędy.
        /// </summary>
        public static string Errors {
            get {
                return ResourceManager.GetString("Errors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do System is printing your next job....
        /// </summary>
        public static string ExecutingPrintJob {
            get {
                return ResourceManager.GetString("ExecutingPrintJob", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do wszystkich.
        /// </summary>
        public static string JLAAll {
            get {
                return ResourceManager.GetString("JLAAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do for black&amp;white only.
        /// </summary>
        public static string JLABackAndWhiteOnly {
            get {
                return ResourceManager.GetString("JLABackAndWhiteOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do with costlimit.
        /// </summary>
        public static string JLACostLimit {
            get {
                return ResourceManager.GetString("JLACostLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do for black&amp;white and color printing both.
        /// </summary>
        public static string JLACustomBlackAndWhite {
            get {
                return ResourceManager.GetString("JLACustomBlackAndWhite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do for color printing.
        /// </summary>
        public static string JLACustomColor {
            get {
                return ResourceManager.GetString("JLACustomColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do for color and black&amp;white printing both.
        /// </summary>
        public static string JLACustomPageLimit {
            get {
                return ResourceManager.GetString("JLACustomPageLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do for device.
        /// </summary>
        public static string JLADevice {
            get {
                return ResourceManager.GetString("JLADevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do for device group.
        /// </summary>
        public static string JLADeviceGroup {
            get {
                return ResourceManager.GetString("JLADeviceGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do for duplex only.
        /// </summary>
        public static string JLADuplexOnly {
            get {
                return ResourceManager.GetString("JLADuplexOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do {0} containing.
        /// </summary>
        public static string JLAForFilename {
            get {
                return ResourceManager.GetString("JLAForFilename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do with pagelimit.
        /// </summary>
        public static string JLAPageLimit {
            get {
                return ResourceManager.GetString("JLAPageLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do with scanlimit.
        /// </summary>
        public static string JLAScanLimit {
            get {
                return ResourceManager.GetString("JLAScanLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do for simplex only.
        /// </summary>
        public static string JLASiplexOnly {
            get {
                return ResourceManager.GetString("JLASiplexOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do excluding A3 and larger.
        /// </summary>
        public static string JLASmallerThanA3 {
            get {
                return ResourceManager.GetString("JLASmallerThanA3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do for user.
        /// </summary>
        public static string JLAUser {
            get {
                return ResourceManager.GetString("JLAUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do for user group.
        /// </summary>
        public static string JLAUserGroup {
            get {
                return ResourceManager.GetString("JLAUserGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wartość.
        /// </summary>
        public static string LastValue {
            get {
                return ResourceManager.GetString("LastValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Poziom.
        /// </summary>
        public static string Level {
            get {
                return ResourceManager.GetString("Level", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wylogowany!.
        /// </summary>
        public static string LoggedOut {
            get {
                return ResourceManager.GetString("LoggedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Login cancelled.
        /// </summary>
        public static string LoginCancelledByUser {
            get {
                return ResourceManager.GetString("LoginCancelledByUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Login error. Contact with administrator.
        /// </summary>
        public static string LoginErrorContactAdmin {
            get {
                return ResourceManager.GetString("LoginErrorContactAdmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Login or password is incorrect.
        /// </summary>
        public static string LoginOrPasswordIsIncorrect {
            get {
                return ResourceManager.GetString("LoginOrPasswordIsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Materiały eksploatacyjne.
        /// </summary>
        public static string Materials {
            get {
                return ResourceManager.GetString("Materials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Name.
        /// </summary>
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do No license.
        /// </summary>
        public static string NoLicense {
            get {
                return ResourceManager.GetString("NoLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak.
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak uprawnień.
        /// </summary>
        public static string NoPermissions {
            get {
                return ResourceManager.GetString("NoPermissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Drukowanie jobów: {0}.
        /// </summary>
        public static string PrintingJobs {
            get {
                return ResourceManager.GetString("PrintingJobs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Printing not supported.
        /// </summary>
        public static string PrintingNotSupported {
            get {
                return ResourceManager.GetString("PrintingNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Job approved {0}.
        /// </summary>
        public static string PrintJobApproved {
            get {
                return ResourceManager.GetString("PrintJobApproved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Job rejected {0}.
        /// </summary>
        public static string PrintJobRejected {
            get {
                return ResourceManager.GetString("PrintJobRejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Job rejected.
        /// </summary>
        public static string PrintJobRejectedDesc {
            get {
                return ResourceManager.GetString("PrintJobRejectedDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do No jobs found.
        /// </summary>
        public static string PrintJobsNotFound {
            get {
                return ResourceManager.GetString("PrintJobsNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do {0} jobs rejected.
        /// </summary>
        public static string PrintJobsRejected {
            get {
                return ResourceManager.GetString("PrintJobsRejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Printing has been disturbed by the admin..
        /// </summary>
        public static string PrintJobsRejectedReason {
            get {
                return ResourceManager.GetString("PrintJobsRejectedReason", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Job unsupported.
        /// </summary>
        public static string PrintJobUnsupportedDesc {
            get {
                return ResourceManager.GetString("PrintJobUnsupportedDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Projekt.
        /// </summary>
        public static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Project number is incorrect.
        /// </summary>
        public static string ProjectIncorrect {
            get {
                return ResourceManager.GetString("ProjectIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Project is not active.
        /// </summary>
        public static string ProjectIsNotActive {
            get {
                return ResourceManager.GetString("ProjectIsNotActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Projekty.
        /// </summary>
        public static string Projects {
            get {
                return ResourceManager.GetString("Projects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wydruki A3 (BW).
        /// </summary>
        public static string RColA3Bw {
            get {
                return ResourceManager.GetString("RColA3Bw", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wydruki A3 (Color).
        /// </summary>
        public static string RColA3c {
            get {
                return ResourceManager.GetString("RColA3c", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wydruki A4 (BW).
        /// </summary>
        public static string RColA4bw {
            get {
                return ResourceManager.GetString("RColA4bw", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wydruki A4 (Color).
        /// </summary>
        public static string RColA4c {
            get {
                return ResourceManager.GetString("RColA4c", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wydruki czarno-białe.
        /// </summary>
        public static string RColBW {
            get {
                return ResourceManager.GetString("RColBW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wydruki czarno-białe A3.
        /// </summary>
        public static string RColBWA3 {
            get {
                return ResourceManager.GetString("RColBWA3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wydruki kolorowe.
        /// </summary>
        public static string RColColor {
            get {
                return ResourceManager.GetString("RColColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wydruki kolorowe A3.
        /// </summary>
        public static string RColColorA3 {
            get {
                return ResourceManager.GetString("RColColorA3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Data.
        /// </summary>
        public static string RColDate {
            get {
                return ResourceManager.GetString("RColDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do E-mail.
        /// </summary>
        public static string RColEmail {
            get {
                return ResourceManager.GetString("RColEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Faksy.
        /// </summary>
        public static string RColFax {
            get {
                return ResourceManager.GetString("RColFax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Imię.
        /// </summary>
        public static string RColFirstname {
            get {
                return ResourceManager.GetString("RColFirstname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Grupa.
        /// </summary>
        public static string RColGrname {
            get {
                return ResourceManager.GetString("RColGrname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Adres IP.
        /// </summary>
        public static string RColIpAddress {
            get {
                return ResourceManager.GetString("RColIpAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Typ zadania.
        /// </summary>
        public static string RColJobType {
            get {
                return ResourceManager.GetString("RColJobType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Jobs {0} KA3.
        /// </summary>
        public static string RColKa3 {
            get {
                return ResourceManager.GetString("RColKa3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Jobs {0} KA4.
        /// </summary>
        public static string RColKa4 {
            get {
                return ResourceManager.GetString("RColKa4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nazwisko.
        /// </summary>
        public static string RColLastname {
            get {
                return ResourceManager.GetString("RColLastname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Login.
        /// </summary>
        public static string RColLogin {
            get {
                return ResourceManager.GetString("RColLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Materiały eksploatacyjne.
        /// </summary>
        public static string RColMaterial {
            get {
                return ResourceManager.GetString("RColMaterial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nazwa.
        /// </summary>
        public static string RColName {
            get {
                return ResourceManager.GetString("RColName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Procent.
        /// </summary>
        public static string RColPercent {
            get {
                return ResourceManager.GetString("RColPercent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Skanowanie.
        /// </summary>
        public static string RColScan {
            get {
                return ResourceManager.GetString("RColScan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Inne.
        /// </summary>
        public static string RColSerial {
            get {
                return ResourceManager.GetString("RColSerial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Suma.
        /// </summary>
        public static string RColSum {
            get {
                return ResourceManager.GetString("RColSum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do W załączeniu raport z systemu MeltaVex..
        /// </summary>
        public static string ReportMailBody {
            get {
                return ResourceManager.GetString("ReportMailBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak danych do utworzenia raportu. Treść wiadomości jest następująca: {0}.
        /// </summary>
        public static string ReportMissingMailBody {
            get {
                return ResourceManager.GetString("ReportMissingMailBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Select.
        /// </summary>
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Suma.
        /// </summary>
        public static string Summary {
            get {
                return ResourceManager.GetString("Summary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Materiały.
        /// </summary>
        public static string Supplies {
            get {
                return ResourceManager.GetString("Supplies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Kasety.
        /// </summary>
        public static string Trays {
            get {
                return ResourceManager.GetString("Trays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nieznana karta.
        /// </summary>
        public static string UnknownCard {
            get {
                return ResourceManager.GetString("UnknownCard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Drukowanie zakończone niepowodzeniem.
        /// </summary>
        public static string UnsuccessfulPrinting {
            get {
                return ResourceManager.GetString("UnsuccessfulPrinting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Drukowanie zakończone niepowodzeniem..
        /// </summary>
        public static string UnsuccessfulPrintingDesc {
            get {
                return ResourceManager.GetString("UnsuccessfulPrintingDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do PIN has been changed..
        /// </summary>
        public static string UserCodeUpdated {
            get {
                return ResourceManager.GetString("UserCodeUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do User is not in the system.
        /// </summary>
        public static string UserIsNotInSystem {
            get {
                return ResourceManager.GetString("UserIsNotInSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Password has been changed..
        /// </summary>
        public static string UserPasswordUpdated {
            get {
                return ResourceManager.GetString("UserPasswordUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do User profile has been updated..
        /// </summary>
        public static string UserProfileUpdated {
            get {
                return ResourceManager.GetString("UserProfileUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Użytkownicy.
        /// </summary>
        public static string Users {
            get {
                return ResourceManager.GetString("Users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Grupy użytkowników.
        /// </summary>
        public static string UsersGroups {
            get {
                return ResourceManager.GetString("UsersGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wartość.
        /// </summary>
        public static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
    }
}
