/*
 * Gives the installer typed access to its text: each static property reads one named entry through
 * a single shared ResourceManager. Every read, GetString included, passes its key together with
 * the static Culture. Setting Culture once therefore changes the language of every later read in
 * the process, while leaving it null lets the manager use the calling thread's CurrentUICulture.
 * The class keeps no copies of any text, so each read is a fresh lookup. A key with no entry in
 * the chosen culture or any of its parents comes back as null rather than throwing. The properties
 * do not depend on one another and can be read in any order.
 */
using System.Globalization;
using System.Resources;

namespace Alvovio.Installation
{
    /// <summary>
    /// Typed access to the installer's strings (resource Alvovio.Installation.UI.Strings.UIStrings,
    /// the one the Resources wrapper loads), looked up in the current UI culture.
    /// </summary>
    internal static class UIStrings
    {
        /// <summary>
        /// All properties and GetString go through this getter, so the manager returned by
        /// Resources.UIStrings is the one source for every lookup. The getter keeps no field of its
        /// own and reads that member again on each access. Because it is public, callers in the
        /// assembly can also use the manager directly, for example GetObject or GetResourceSet with
        /// a culture of their choosing, and so bypass the shared Culture.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get { return Resources.UIStrings; }
        }

        /// <summary>
        /// Starts as null and is shared by every lookup in the class. With null,
        /// ResourceManager.GetString uses the current thread's CurrentUICulture, so two threads
        /// with different UI cultures can get different texts. Once it is set, say to fr-CA, every
        /// thread reads fr-CA first, then fr, then the neutral resources for any entry that is
        /// missing. It is static and unsynchronized, and text read before a change is not
        /// refreshed: only reads made after the assignment see the new culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// The string of the given name, or null when there is none.
        /// </summary>
        public static string GetString(string name)
        {
            // Does the same lookup as the typed properties, but with a key computed at run time.
            // The match is case-sensitive while the manager's IgnoreCase keeps its default of
            // false, so "cancel" finds nothing where "Cancel" succeeds. A null name makes
            // ResourceManager throw ArgumentNullException. An entry that exists but holds a
            // non-string object makes it throw InvalidOperationException.
            return ResourceManager.GetString(name, Culture);
        }

        /// <summary>
        /// Every property below follows one pattern: it passes a key spelled exactly like its own
        /// name, plus the shared Culture, and returns whatever the manager finds. Because the key
        /// is a separate string literal, renaming the property leaves the lookup intact. Changing
        /// the literal without renaming the resource entry turns the result into null, with no
        /// compile-time warning.
        /// </summary>
        public static string AccessDeniedError
        {
            get { return ResourceManager.GetString("AccessDeniedError", Culture); }
        }

        /// <summary>
        /// A null result, which a missing Account_Creds entry produces, vanishes silently in
        /// concatenation: null + "x" gives "x". Calling a member such as Length or Trim on it
        /// throws NullReferenceException. Callers that process the text therefore rely on the entry
        /// existing at least in the neutral resources.
        /// </summary>
        public static string Account_Creds
        {
            get { return ResourceManager.GetString("Account_Creds", Culture); }
        }

        public static string Acquiring_SQL_Server_List
        {
            get { return ResourceManager.GetString("Acquiring_SQL_Server_List", Culture); }
        }

        /// <summary>
        /// The properties are kept in ordinal key order, where uppercase letters (65 to 90) sort
        /// before the underscore (95) and the underscore sorts before lowercase letters (97 to
        /// 122). That is why Add_ProductListing, whose '_' beats the 'i' of Additional, comes first
        /// here, and why _No, _Yes and msgPasswordNotStrong close the list.
        /// </summary>
        public static string Add_ProductListing
        {
            get { return ResourceManager.GetString("Add_ProductListing", Culture); }
        }

        /// <summary>
        /// This _Help entry and its base entry are looked up independently, and ResourceManager
        /// falls back one key at a time. A culture can therefore supply a translation for
        /// Add_ProductListing while Add_ProductListing_Help falls back to the neutral text, or the
        /// reverse.
        /// </summary>
        public static string Add_ProductListing_Help
        {
            get { return ResourceManager.GetString("Add_ProductListing_Help", Culture); }
        }

        /// <summary>
        /// This entry, NonCritical_Explanation and Critical_Explanation are three separate keys.
        /// Editing the text of one changes neither of the others, and each can be missing from a
        /// culture on its own.
        /// </summary>
        public static string Additional_Noncritical_Explanation
        {
            get { return ResourceManager.GetString("Additional_Noncritical_Explanation", Culture); }
        }

        /// <summary>
        /// The four Adomd entries share only a prefix. Nothing in this class maps an exception type
        /// to one of them, so choosing the message that fits a failure happens wherever they are
        /// read.
        /// </summary>
        public static string AdomdCacheExpiredExceptionMsg
        {
            get { return ResourceManager.GetString("AdomdCacheExpiredExceptionMsg", Culture); }
        }

        public static string AdomdConnectionExceptionMsg
        {
            get { return ResourceManager.GetString("AdomdConnectionExceptionMsg", Culture); }
        }

        public static string AdomdErrorResponseExceptionMsg
        {
            get { return ResourceManager.GetString("AdomdErrorResponseExceptionMsg", Culture); }
        }

        public static string AdomdExceptionMsg
        {
            get { return ResourceManager.GetString("AdomdExceptionMsg", Culture); }
        }

        public static string Agent_Name
        {
            get { return ResourceManager.GetString("Agent_Name", Culture); }
        }

        public static string Already_Installed
        {
            get { return ResourceManager.GetString("Already_Installed", Culture); }
        }

        public static string AnalysisServer_DatabaseNameCriteriaError
        {
            get { return ResourceManager.GetString("AnalysisServer_DatabaseNameCriteriaError", Culture); }
        }

        public static string Analysis_Configuration
        {
            get { return ResourceManager.GetString("Analysis_Configuration", Culture); }
        }

        public static string Analysis_ReportServerVersionError
        {
            get { return ResourceManager.GetString("Analysis_ReportServerVersionError", Culture); }
        }

        public static string AnotherInstallationDetected
        {
            get { return ResourceManager.GetString("AnotherInstallationDetected", Culture); }
        }

        /// <summary>
        /// Answer_No, _No, Yes and _Yes are four separate entries. The leading underscore on _No
        /// and _Yes is part of both the property name and the key literal, so removing it on only
        /// one side makes the lookup return null.
        /// </summary>
        public static string Answer_No
        {
            get { return ResourceManager.GetString("Answer_No", Culture); }
        }

        public static string AppPoolStopped
        {
            get { return ResourceManager.GetString("AppPoolStopped", Culture); }
        }

        /// <summary>
        /// Read fresh on every access, so the name shown follows Culture. Code that stores the
        /// result at start-up keeps the text of whatever culture was active at that moment.
        /// </summary>
        public static string App_Name
        {
            get { return ResourceManager.GetString("App_Name", Culture); }
        }

        public static string Application_Server
        {
            get { return ResourceManager.GetString("Application_Server", Culture); }
        }

        public static string ApplyLicense_No_Applicable_Licenses
        {
            get { return ResourceManager.GetString("ApplyLicense_No_Applicable_Licenses", Culture); }
        }

        public static string ApplyLicensesServiceRestart
        {
            get { return ResourceManager.GetString("ApplyLicensesServiceRestart", Culture); }
        }

        /// <summary>
        /// The Apply_License and Apply_LicenseAttempt entries come in parallel wordings: Will
        /// versus Wont, and ApplyToCertStore versus IncludeInPackage. The class only returns text,
        /// so picking the member of each pair that matches the actual outcome is up to the caller.
        /// </summary>
        public static string Apply_LicenseAttempt_ApplyToCertStore
        {
            get { return ResourceManager.GetString("Apply_LicenseAttempt_ApplyToCertStore", Culture); }
        }

        public static string Apply_LicenseAttempt_IncludeInPackage
        {
            get { return ResourceManager.GetString("Apply_LicenseAttempt_IncludeInPackage", Culture); }
        }

        public static string Apply_License_None_Included
        {
            get { return ResourceManager.GetString("Apply_License_None_Included", Culture); }
        }

        public static string Apply_License_None_Installed
        {
            get { return ResourceManager.GetString("Apply_License_None_Installed", Culture); }
        }

        public static string Apply_License_ProceedApplyToCertStore
        {
            get { return ResourceManager.GetString("Apply_License_ProceedApplyToCertStore", Culture); }
        }

        public static string Apply_License_ProceedIncludeInPackage
        {
            get { return ResourceManager.GetString("Apply_License_ProceedIncludeInPackage", Culture); }
        }

        public static string Apply_License_Will_Apply
        {
            get { return ResourceManager.GetString("Apply_License_Will_Apply", Culture); }
        }

        public static string Apply_License_Will_Be_Added
        {
            get { return ResourceManager.GetString("Apply_License_Will_Be_Added", Culture); }
        }

        public static string Apply_License_Wont_Apply
        {
            get { return ResourceManager.GetString("Apply_License_Wont_Apply", Culture); }
        }

        public static string Apply_License_Wont_Be_Added
        {
            get { return ResourceManager.GetString("Apply_License_Wont_Be_Added", Culture); }
        }

        public static string AutoCreateCertificate
        {
            get { return ResourceManager.GetString("AutoCreateCertificate", Culture); }
        }

        /// <summary>
        /// AvailableDrive and AvailableDrives are separate entries for one and many. No count is
        /// passed here, so the caller chooses between them by the number of drives it has.
        /// </summary>
        public static string AvailableDrive
        {
            get { return ResourceManager.GetString("AvailableDrive", Culture); }
        }

        public static string AvailableDrives
        {
            get { return ResourceManager.GetString("AvailableDrives", Culture); }
        }

        public static string Back_Select_Additional_Updates
        {
            get { return ResourceManager.GetString("Back_Select_Additional_Updates", Culture); }
        }

        public static string BackupHelp
        {
            get { return ResourceManager.GetString("BackupHelp", Culture); }
        }

        public static string BackupRestore
        {
            get { return ResourceManager.GetString("BackupRestore", Culture); }
        }

        public static string BackupRestoreHelp
        {
            get { return ResourceManager.GetString("BackupRestoreHelp", Culture); }
        }

        public static string Backup_Complete
        {
            get { return ResourceManager.GetString("Backup_Complete", Culture); }
        }

        public static string Backup_Content
        {
            get { return ResourceManager.GetString("Backup_Content", Culture); }
        }

        public static string Backup_Summary
        {
            get { return ResourceManager.GetString("Backup_Summary", Culture); }
        }

        /// <summary>
        /// The key is matched character for character, so this spelling must be kept in both the
        /// literal and the resource entry. Changing only one side makes the property return null.
        /// </summary>
        public static string Backuping
        {
            get { return ResourceManager.GetString("Backuping", Culture); }
        }

        public static string Begin_Backup
        {
            get { return ResourceManager.GetString("Begin_Backup", Culture); }
        }

        public static string Begin_Build
        {
            get { return ResourceManager.GetString("Begin_Build", Culture); }
        }

        public static string Begin_Configuration
        {
            get { return ResourceManager.GetString("Begin_Configuration", Culture); }
        }

        public static string Begin_Install
        {
            get { return ResourceManager.GetString("Begin_Install", Culture); }
        }

        public static string Begin_Repair
        {
            get { return ResourceManager.GetString("Begin_Repair", Culture); }
        }

        public static string Begin_Restore
        {
            get { return ResourceManager.GetString("Begin_Restore", Culture); }
        }

        public static string Begin_Uninstall
        {
            get { return ResourceManager.GetString("Begin_Uninstall", Culture); }
        }

        /// <summary>
        /// The RU1, RU2 and RU3 keys sort ahead of BlackBirdSupported_Database because, after the
        /// shared prefix, 'R' (82) comes before '_' (95). New keys in this group follow the same
        /// character-by-character rule.
        /// </summary>
        public static string BlackBirdSupportedRU1_Database
        {
            get { return ResourceManager.GetString("BlackBirdSupportedRU1_Database", Culture); }
        }

        public static string BlackBirdSupportedRU2_Database
        {
            get { return ResourceManager.GetString("BlackBirdSupportedRU2_Database", Culture); }
        }

        public static string BlackBirdSupportedRU3_Database
        {
            get { return ResourceManager.GetString("BlackBirdSupportedRU3_Database", Culture); }
        }

        public static string BlackBirdSupported_Database
        {
            get { return ResourceManager.GetString("BlackBirdSupported_Database", Culture); }
        }

        public static string Brand_Name
        {
            get { return ResourceManager.GetString("Brand_Name", Culture); }
        }

        public static string Brareza_EULA
        {
            get { return ResourceManager.GetString("Brareza_EULA", Culture); }
        }

        public static string Brareza_Install_Readiness_Check
        {
            get { return ResourceManager.GetString("Brareza_Install_Readiness_Check", Culture); }
        }

        public static string Brareza_Product_Licensing
        {
            get { return ResourceManager.GetString("Brareza_Product_Licensing", Culture); }
        }

        public static string Building_Install_Package
        {
            get { return ResourceManager.GetString("Building_Install_Package", Culture); }
        }

        public static string BusyError
        {
            get { return ResourceManager.GetString("BusyError", Culture); }
        }

        /// <summary>
        /// Each read repeats the ResourceManager lookup. Code that needs this text many times, for
        /// example once per grid row, can keep it in a local, accepting that the local will not
        /// follow a later Culture change.
        /// </summary>
        public static string Cancel
        {
            get { return ResourceManager.GetString("Cancel", Culture); }
        }

        public static string CancelBackupRestore
        {
            get { return ResourceManager.GetString("CancelBackupRestore", Culture); }
        }

        public static string Cannot_Deselect
        {
            get { return ResourceManager.GetString("Cannot_Deselect", Culture); }
        }

        public static string Cannot_Find_Dependency
        {
            get { return ResourceManager.GetString("Cannot_Find_Dependency", Culture); }
        }

        public static string Cannot_Start_IIS
        {
            get { return ResourceManager.GetString("Cannot_Start_IIS", Culture); }
        }

        public static string CertificateDetailsCaption
        {
            get { return ResourceManager.GetString("CertificateDetailsCaption", Culture); }
        }

        /// <summary>
        /// The CertificateProblem entries are independent texts. No certificate is inspected in
        /// this class, so which message appears depends entirely on the checks made by the code
        /// that reads them.
        /// </summary>
        public static string CertificateProblem_Expired
        {
            get { return ResourceManager.GetString("CertificateProblem_Expired", Culture); }
        }

        public static string CertificateProblem_IncorrectCertificateName
        {
            get { return ResourceManager.GetString("CertificateProblem_IncorrectCertificateName", Culture); }
        }

        /// <summary>
        /// The key must match the resource entry exactly, including this spelling. Correcting the
        /// literal alone, without renaming the entry, makes the property return null.
        /// </summary>
        public static string CertificateProblem_KeySizeToSmall
        {
            get { return ResourceManager.GetString("CertificateProblem_KeySizeToSmall", Culture); }
        }

        public static string CertificateProblem_MissingClientAuthEKU
        {
            get { return ResourceManager.GetString("CertificateProblem_MissingClientAuthEKU", Culture); }
        }

        public static string CertificateProblem_MissingServerAuthEKU
        {
            get { return ResourceManager.GetString("CertificateProblem_MissingServerAuthEKU", Culture); }
        }

        public static string CertificateProblem_NotValid
        {
            get { return ResourceManager.GetString("CertificateProblem_NotValid", Culture); }
        }

        public static string CertificateProblem_UnsupportedKeyExchangeAlgorithm
        {
            get { return ResourceManager.GetString("CertificateProblem_UnsupportedKeyExchangeAlgorithm", Culture); }
        }

        public static string CertificateProblem_UnsupportedSignatureAlgorithm
        {
            get { return ResourceManager.GetString("CertificateProblem_UnsupportedSignatureAlgorithm", Culture); }
        }

        public static string Certificate_Requirements
        {
            get { return ResourceManager.GetString("Certificate_Requirements", Culture); }
        }

        public static string CheckITAConfigurations
        {
            get { return ResourceManager.GetString("CheckITAConfigurations", Culture); }
        }

        public static string Checking_For_New_Pl
        {
            get { return ResourceManager.GetString("Checking_For_New_Pl", Culture); }
        }

        public static string Choose_Products_For_Disconnected_Install
        {
            get { return ResourceManager.GetString("Choose_Products_For_Disconnected_Install", Culture); }
        }

        public static string Choose_Subcomponents
        {
            get { return ResourceManager.GetString("Choose_Subcomponents", Culture); }
        }

        public static string Close
        {
            get { return ResourceManager.GetString("Close", Culture); }
        }

        public static string CloseNsConsoleWarning
        {
            get { return ResourceManager.GetString("CloseNsConsoleWarning", Culture); }
        }

        /// <summary>
        /// Returned exactly as stored, with no string.Format applied. Any value meant to appear in
        /// it is inserted by the caller after reading. If that caller passes a null result to
        /// string.Format, the ArgumentNullException is raised there and not here.
        /// </summary>
        public static string CloseNsWarningItemTemplate
        {
            get { return ResourceManager.GetString("CloseNsWarningItemTemplate", Culture); }
        }

        public static string CollationMismatchError
        {
            get { return ResourceManager.GetString("CollationMismatchError", Culture); }
        }

        public static string Complete
        {
            get { return ResourceManager.GetString("Complete", Culture); }
        }

        /// <summary>
        /// ConfigAttemptFailed, ConfigurationFailed, ConfigurationHasFailed and
        /// Configuration_Failed are four distinct keys that differ only by wording or an
        /// underscore. Merging them means changing the resource entries and every reader together;
        /// otherwise some reads will return null.
        /// </summary>
        public static string ConfigAttemptFailed
        {
            get { return ResourceManager.GetString("ConfigAttemptFailed", Culture); }
        }

        public static string ConfigurationFailed
        {
            get { return ResourceManager.GetString("ConfigurationFailed", Culture); }
        }

        public static string ConfigurationHasFailed
        {
            get { return ResourceManager.GetString("ConfigurationHasFailed", Culture); }
        }

        public static string Configuration_Complete
        {
            get { return ResourceManager.GetString("Configuration_Complete", Culture); }
        }

        public static string Configuration_Failed
        {
            get { return ResourceManager.GetString("Configuration_Failed", Culture); }
        }

        public static string Configure
        {
            get { return ResourceManager.GetString("Configure", Culture); }
        }

        public static string Configure_Software
        {
            get { return ResourceManager.GetString("Configure_Software", Culture); }
        }

        public static string Configured_Components
        {
            get { return ResourceManager.GetString("Configured_Components", Culture); }
        }

        public static string ConfiguringDatabase
        {
            get { return ResourceManager.GetString("ConfiguringDatabase", Culture); }
        }

        public static string Confirm_Upgrade_AIM
        {
            get { return ResourceManager.GetString("Confirm_Upgrade_AIM", Culture); }
        }

        public static string Console_Name
        {
            get { return ResourceManager.GetString("Console_Name", Culture); }
        }

        public static string ContinueWithCreatePackage
        {
            get { return ResourceManager.GetString("ContinueWithCreatePackage", Culture); }
        }

        public static string ContinueWithInstallation
        {
            get { return ResourceManager.GetString("ContinueWithInstallation", Culture); }
        }

        public static string CorrectCertificate_Solution
        {
            get { return ResourceManager.GetString("CorrectCertificate_Solution", Culture); }
        }

        public static string CreateAndSetCert
        {
            get { return ResourceManager.GetString("CreateAndSetCert", Culture); }
        }

        public static string Create_List
        {
            get { return ResourceManager.GetString("Create_List", Culture); }
        }

        public static string CredentialsNonSQL
        {
            get { return ResourceManager.GetString("CredentialsNonSQL", Culture); }
        }

        public static string CredentialsNotAdmin
        {
            get { return ResourceManager.GetString("CredentialsNotAdmin", Culture); }
        }

        public static string CredentialsNotValid
        {
            get { return ResourceManager.GetString("CredentialsNotValid", Culture); }
        }

        /// <summary>
        /// CriticalError and Critical_Explanation differ only in their suffix and are still
        /// separate entries. A missing translation for one does not affect the other.
        /// </summary>
        public static string CriticalError
        {
            get { return ResourceManager.GetString("CriticalError", Culture); }
        }

        public static string Critical_Explanation
        {
            get { return ResourceManager.GetString("Critical_Explanation", Culture); }
        }

        public static string DBAlreadyExistsOnAS
        {
            get { return ResourceManager.GetString("DBAlreadyExistsOnAS", Culture); }
        }

        public static string DB_Authentication_Type
        {
            get { return ResourceManager.GetString("DB_Authentication_Type", Culture); }
        }

        public static string DB_Configuration
        {
            get { return ResourceManager.GetString("DB_Configuration", Culture); }
        }

        public static string DB_Creating_New
        {
            get { return ResourceManager.GetString("DB_Creating_New", Culture); }
        }

        public static string DB_Insufficient_Privileges_Database
        {
            get { return ResourceManager.GetString("DB_Insufficient_Privileges_Database", Culture); }
        }

        public static string DB_Insufficient_Privileges_Server
        {
            get { return ResourceManager.GetString("DB_Insufficient_Privileges_Server", Culture); }
        }

        public static string DB_Name
        {
            get { return ResourceManager.GetString("DB_Name", Culture); }
        }

        public static string DB_SQLServerLogin
        {
            get { return ResourceManager.GetString("DB_SQLServerLogin", Culture); }
        }

        public static string DB_Server_Name
        {
            get { return ResourceManager.GetString("DB_Server_Name", Culture); }
        }

        public static string DB_Timeout
        {
            get { return ResourceManager.GetString("DB_Timeout", Culture); }
        }

        public static string DB_Use_Existing
        {
            get { return ResourceManager.GetString("DB_Use_Existing", Culture); }
        }

        public static string DB_WindowsAuth
        {
            get { return ResourceManager.GetString("DB_WindowsAuth", Culture); }
        }

        public static string DatabaseNameIsNullorEmpty
        {
            get { return ResourceManager.GetString("DatabaseNameIsNullorEmpty", Culture); }
        }

        /// <summary>
        /// The lowercase f is part of the key. With IgnoreCase left false, a literal of
        /// DatabaseNotFound would find nothing and return null.
        /// </summary>
        public static string DatabaseNotfound
        {
            get { return ResourceManager.GetString("DatabaseNotfound", Culture); }
        }

        public static string DatabaseServerIsNullorEmpty
        {
            get { return ResourceManager.GetString("DatabaseServerIsNullorEmpty", Culture); }
        }

        public static string Database_Configuration
        {
            get { return ResourceManager.GetString("Database_Configuration", Culture); }
        }

        public static string Database_Existing_6x
        {
            get { return ResourceManager.GetString("Database_Existing_6x", Culture); }
        }

        public static string Database_Existing_Non_Brareza
        {
            get { return ResourceManager.GetString("Database_Existing_Non_Brareza", Culture); }
        }

        public static string Database_Existing_Non_Supported
        {
            get { return ResourceManager.GetString("Database_Existing_Non_Supported", Culture); }
        }

        public static string Database_Name_Already_Exists
        {
            get { return ResourceManager.GetString("Database_Name_Already_Exists", Culture); }
        }

        public static string Database_Summary
        {
            get { return ResourceManager.GetString("Database_Summary", Culture); }
        }

        /// <summary>
        /// This key is looked up exactly as written. Renaming the property is harmless, but the
        /// literal has to stay in step with the resource entry's own name.
        /// </summary>
        public static string DatabseEmpty
        {
            get { return ResourceManager.GetString("DatabseEmpty", Culture); }
        }

        /// <summary>
        /// Day, Week, Hour, Hours, Minutes and Seconds are single words with no number logic
        /// attached. Combining a count with a unit, and choosing Hour or Hours, is done by whoever
        /// reads them.
        /// </summary>
        public static string Day
        {
            get { return ResourceManager.GetString("Day", Culture); }
        }

        /// <summary>
        /// Default is a legal property name because C# keywords are case-sensitive and only
        /// lowercase default is reserved.
        /// </summary>
        public static string Default
        {
            get { return ResourceManager.GetString("Default", Culture); }
        }

        public static string Default_Billboard_Text
        {
            get { return ResourceManager.GetString("Default_Billboard_Text", Culture); }
        }

        /// <summary>
        /// Comes back in the active Culture, so a default value taken from here can differ from one
        /// culture to another. Code that compares it with a stored name needs both reads made under
        /// the same Culture.
        /// </summary>
        public static string Default_Database_Name
        {
            get { return ResourceManager.GetString("Default_Database_Name", Culture); }
        }

        public static string Default_ITADatabase_Name
        {
            get { return ResourceManager.GetString("Default_ITADatabase_Name", Culture); }
        }

        public static string Default_NS_FromEmailAddress
        {
            get { return ResourceManager.GetString("Default_NS_FromEmailAddress", Culture); }
        }

        public static string Default_Pl
        {
            get { return ResourceManager.GetString("Default_Pl", Culture); }
        }

        public static string Delete_Pl_Confirmation
        {
            get { return ResourceManager.GetString("Delete_Pl_Confirmation", Culture); }
        }

        public static string Disk
        {
            get { return ResourceManager.GetString("Disk", Culture); }
        }

        public static string DiskFull_FileError_Message
        {
            get { return ResourceManager.GetString("DiskFull_FileError_Message", Culture); }
        }

        public static string DiskFull_Message
        {
            get { return ResourceManager.GetString("DiskFull_Message", Culture); }
        }

        public static string Diskspace_Warning
        {
            get { return ResourceManager.GetString("Diskspace_Warning", Culture); }
        }

        public static string Done
        {
            get { return ResourceManager.GetString("Done", Culture); }
        }

        /// <summary>
        /// EULA_Begin, EULA_End, EULA_Header and the glue-text entries are separate pieces.
        /// Assembling them into one agreement is left to the reader. A null from any piece drops
        /// out of a concatenation without an error, which can shorten the result unnoticed.
        /// </summary>
        public static string EULA_Begin
        {
            get { return ResourceManager.GetString("EULA_Begin", Culture); }
        }

        public static string EULA_End
        {
            get { return ResourceManager.GetString("EULA_End", Culture); }
        }

        public static string EULA_Header
        {
            get { return ResourceManager.GetString("EULA_Header", Culture); }
        }

        public static string EULA_HelpText
        {
            get { return ResourceManager.GetString("EULA_HelpText", Culture); }
        }

        public static string EULA_LicenseAgreement
        {
            get { return ResourceManager.GetString("EULA_LicenseAgreement", Culture); }
        }

        public static string EULA_Product_Addendum_GlueText
        {
            get { return ResourceManager.GetString("EULA_Product_Addendum_GlueText", Culture); }
        }

        public static string EULA_Products_BaseEula_GlueText
        {
            get { return ResourceManager.GetString("EULA_Products_BaseEula_GlueText", Culture); }
        }

        public static string Edit
        {
            get { return ResourceManager.GetString("Edit", Culture); }
        }

        public static string Edit_ProductListing
        {
            get { return ResourceManager.GetString("Edit_ProductListing", Culture); }
        }

        public static string Edit_ProductListing_Help
        {
            get { return ResourceManager.GetString("Edit_ProductListing_Help", Culture); }
        }

        public static string Effective_License_Descriptor
        {
            get { return ResourceManager.GetString("Effective_License_Descriptor", Culture); }
        }

        public static string Effective_Licensing_For_Products_In_Package
        {
            get { return ResourceManager.GetString("Effective_Licensing_For_Products_In_Package", Culture); }
        }

        public static string EmailSettings
        {
            get { return ResourceManager.GetString("EmailSettings", Culture); }
        }

        public static string EmailSettingsHelp
        {
            get { return ResourceManager.GetString("EmailSettingsHelp", Culture); }
        }

        public static string Evaluate_Or_Apply_Licenses_Package
        {
            get { return ResourceManager.GetString("Evaluate_Or_Apply_Licenses_Package", Culture); }
        }

        public static string Evaluate_Or_Install_LicensesForInstalled
        {
            get { return ResourceManager.GetString("Evaluate_Or_Install_LicensesForInstalled", Culture); }
        }

        public static string Exception_Running_Upgrade_Wizard
        {
            get { return ResourceManager.GetString("Exception_Running_Upgrade_Wizard", Culture); }
        }

        public static string Existing_Databases_Not_Found
        {
            get { return ResourceManager.GetString("Existing_Databases_Not_Found", Culture); }
        }

        public static string FIPSDBValidationMessage
        {
            get { return ResourceManager.GetString("FIPSDBValidationMessage", Culture); }
        }

        public static string FIPSWarningMessageForOldProducts
        {
            get { return ResourceManager.GetString("FIPSWarningMessageForOldProducts", Culture); }
        }

        public static string FailInstall
        {
            get { return ResourceManager.GetString("FailInstall", Culture); }
        }

        public static string Failed
        {
            get { return ResourceManager.GetString("Failed", Culture); }
        }

        public static string FailedToConnectRSServer
        {
            get { return ResourceManager.GetString("FailedToConnectRSServer", Culture); }
        }

        public static string FailedToRestartIIS
        {
            get { return ResourceManager.GetString("FailedToRestartIIS", Culture); }
        }

        /// <summary>
        /// The four Feature_Not_Available variants are independent keys. The class applies no
        /// condition, so the variant shown depends on which property the caller reads.
        /// </summary>
        public static string Feature_Not_Available
        {
            get { return ResourceManager.GetString("Feature_Not_Available", Culture); }
        }

        public static string Feature_Not_Available_No_Installed_Or_Already_Installed
        {
            get { return ResourceManager.GetString("Feature_Not_Available_No_Installed_Or_Already_Installed", Culture); }
        }

        public static string Feature_Not_Available_No_Selected
        {
            get { return ResourceManager.GetString("Feature_Not_Available_No_Selected", Culture); }
        }

        public static string Feature_Not_Available_No_SelectedInstalled_Or_Already_Installed
        {
            get { return ResourceManager.GetString("Feature_Not_Available_No_SelectedInstalled_Or_Already_Installed", Culture); }
        }

        /// <summary>
        /// Supplies message text only; no field is validated in this class. The same holds for the
        /// Invalid and Maximum entries further down.
        /// </summary>
        public static string FieldIsRequired
        {
            get { return ResourceManager.GetString("FieldIsRequired", Culture); }
        }

        public static string FileNotFoundError
        {
            get { return ResourceManager.GetString("FileNotFoundError", Culture); }
        }

        public static string FileValidationFailure
        {
            get { return ResourceManager.GetString("FileValidationFailure", Culture); }
        }

        public static string Filename_Not_Included
        {
            get { return ResourceManager.GetString("Filename_Not_Included", Culture); }
        }

        public static string Filter
        {
            get { return ResourceManager.GetString("Filter", Culture); }
        }

        public static string FilterBy
        {
            get { return ResourceManager.GetString("FilterBy", Culture); }
        }

        public static string FolderExistsOnReportServer
        {
            get { return ResourceManager.GetString("FolderExistsOnReportServer", Culture); }
        }

        public static string FqdnRequirements
        {
            get { return ResourceManager.GetString("FqdnRequirements", Culture); }
        }

        public static string Free_Space
        {
            get { return ResourceManager.GetString("Free_Space", Culture); }
        }

        public static string GettingDatabaseFromTheAS
        {
            get { return ResourceManager.GetString("GettingDatabaseFromTheAS", Culture); }
        }

        public static string GettingFoldersFromRS
        {
            get { return ResourceManager.GetString("GettingFoldersFromRS", Culture); }
        }

        public static string Getting_Databases
        {
            get { return ResourceManager.GetString("Getting_Databases", Culture); }
        }

        public static string Help_For_Incompatible_Products
        {
            get { return ResourceManager.GetString("Help_For_Incompatible_Products", Culture); }
        }

        public static string Help_For_Upgraded_Products
        {
            get { return ResourceManager.GetString("Help_For_Upgraded_Products", Culture); }
        }

        /// <summary>
        /// Hour and Hours are a one-or-many pair chosen by the caller. As an example, a count of 1
        /// needs the caller to pick Hour, because nothing here receives the count.
        /// </summary>
        public static string Hour
        {
            get { return ResourceManager.GetString("Hour", Culture); }
        }

        public static string Hours
        {
            get { return ResourceManager.GetString("Hours", Culture); }
        }

        public static string ITAAnalysisServerConfiguration
        {
            get { return ResourceManager.GetString("ITAAnalysisServerConfiguration", Culture); }
        }

        public static string ITAAnalysisServerDBName
        {
            get { return ResourceManager.GetString("ITAAnalysisServerDBName", Culture); }
        }

        public static string ITAAnalysisServerName
        {
            get { return ResourceManager.GetString("ITAAnalysisServerName", Culture); }
        }

        public static string ITAConfigWarningMessage
        {
            get { return ResourceManager.GetString("ITAConfigWarningMessage", Culture); }
        }

        public static string ITALocalizeReportParameters
        {
            get { return ResourceManager.GetString("ITALocalizeReportParameters", Culture); }
        }

        public static string ITAReportFolderName
        {
            get { return ResourceManager.GetString("ITAReportFolderName", Culture); }
        }

        public static string ITAReportServerAuthenticationType
        {
            get { return ResourceManager.GetString("ITAReportServerAuthenticationType", Culture); }
        }

        public static string ITAReportServerConfiguration
        {
            get { return ResourceManager.GetString("ITAReportServerConfiguration", Culture); }
        }

        public static string ITAReportServerURL
        {
            get { return ResourceManager.GetString("ITAReportServerURL", Culture); }
        }

        public static string ImportInstalledHistoryXml
        {
            get { return ResourceManager.GetString("ImportInstalledHistoryXml", Culture); }
        }

        public static string Include_Documentation
        {
            get { return ResourceManager.GetString("Include_Documentation", Culture); }
        }

        public static string Include_Documentation_Help
        {
            get { return ResourceManager.GetString("Include_Documentation_Help", Culture); }
        }

        public static string Include_Language_Support
        {
            get { return ResourceManager.GetString("Include_Language_Support", Culture); }
        }

        public static string Include_Language_Support_Help
        {
            get { return ResourceManager.GetString("Include_Language_Support_Help", Culture); }
        }

        public static string Include_Migration
        {
            get { return ResourceManager.GetString("Include_Migration", Culture); }
        }

        public static string Include_Migration_Wizard_Help
        {
            get { return ResourceManager.GetString("Include_Migration_Wizard_Help", Culture); }
        }

        public static string Included_In_Product
        {
            get { return ResourceManager.GetString("Included_In_Product", Culture); }
        }

        public static string InfoFailedToConnectReportServer
        {
            get { return ResourceManager.GetString("InfoFailedToConnectReportServer", Culture); }
        }

        public static string InfoToConfigureITAFromNS
        {
            get { return ResourceManager.GetString("InfoToConfigureITAFromNS", Culture); }
        }

        public static string Initializing
        {
            get { return ResourceManager.GetString("Initializing", Culture); }
        }

        /// <summary>
        /// Matched character for character against the resource entry, so this spelling has to be
        /// kept unless the entry is renamed with it.
        /// </summary>
        public static string InstallReadinessCheck_DependancyFailure
        {
            get { return ResourceManager.GetString("InstallReadinessCheck_DependancyFailure", Culture); }
        }

        public static string InstallReadinessCheck_ExceptionTest
        {
            get { return ResourceManager.GetString("InstallReadinessCheck_ExceptionTest", Culture); }
        }

        public static string InstallReadinessCheck_FixFailed
        {
            get { return ResourceManager.GetString("InstallReadinessCheck_FixFailed", Culture); }
        }

        public static string InstallReadinessCheck_Status_Complete
        {
            get { return ResourceManager.GetString("InstallReadinessCheck_Status_Complete", Culture); }
        }

        public static string InstallReadinessCheck_Status_Running
        {
            get { return ResourceManager.GetString("InstallReadinessCheck_Status_Running", Culture); }
        }

        public static string InstallReadinessFix_Status_Running
        {
            get { return ResourceManager.GetString("InstallReadinessFix_Status_Running", Culture); }
        }

        public static string Install_Destination
        {
            get { return ResourceManager.GetString("Install_Destination", Culture); }
        }

        /// <summary>
        /// Include_Documentation and Install_Documentation are parallel keys, and so are
        /// Include_Language_Support with Install_Language_Support and Include_Migration with
        /// Install_Migration. Each has its own _Help entry. A wording change therefore has to be
        /// made in every entry meant to change.
        /// </summary>
        public static string Install_Documentation
        {
            get { return ResourceManager.GetString("Install_Documentation", Culture); }
        }

        public static string Install_Documentation_Help
        {
            get { return ResourceManager.GetString("Install_Documentation_Help", Culture); }
        }

        public static string Install_Failed_No_IIS
        {
            get { return ResourceManager.GetString("Install_Failed_No_IIS", Culture); }
        }

        public static string Install_Language_Support
        {
            get { return ResourceManager.GetString("Install_Language_Support", Culture); }
        }

        public static string Install_Language_Support_Help
        {
            get { return ResourceManager.GetString("Install_Language_Support_Help", Culture); }
        }

        public static string Install_Location_HelpText
        {
            get { return ResourceManager.GetString("Install_Location_HelpText", Culture); }
        }

        public static string Install_Location_View
        {
            get { return ResourceManager.GetString("Install_Location_View", Culture); }
        }

        public static string Install_Migration
        {
            get { return ResourceManager.GetString("Install_Migration", Culture); }
        }

        public static string Install_Migration_Wizard_Help
        {
            get { return ResourceManager.GetString("Install_Migration_Wizard_Help", Culture); }
        }

        public static string Install_New_Products
        {
            get { return ResourceManager.GetString("Install_New_Products", Culture); }
        }

        public static string Install_Packages_For_Install
        {
            get { return ResourceManager.GetString("Install_Packages_For_Install", Culture); }
        }

        public static string Install_Packages_For_Package
        {
            get { return ResourceManager.GetString("Install_Packages_For_Package", Culture); }
        }

        public static string Install_Path_Invalid
        {
            get { return ResourceManager.GetString("Install_Path_Invalid", Culture); }
        }

        public static string Install_Summary
        {
            get { return ResourceManager.GetString("Install_Summary", Culture); }
        }

        /// <summary>
        /// Installation_Complete comes after Install_Summary because, after the common "Install",
        /// '_' (95) sorts before 'a' (97). New keys in this area keep to that order.
        /// </summary>
        public static string Installation_Complete
        {
            get { return ResourceManager.GetString("Installation_Complete", Culture); }
        }

        public static string Installed
        {
            get { return ResourceManager.GetString("Installed", Culture); }
        }

        public static string Installing_Hotfix
        {
            get { return ResourceManager.GetString("Installing_Hotfix", Culture); }
        }

        public static string Installing_Software
        {
            get { return ResourceManager.GetString("Installing_Software", Culture); }
        }

        public static string Installing_Updates
        {
            get { return ResourceManager.GetString("Installing_Updates", Culture); }
        }

        public static string InstanceNameLength
        {
            get { return ResourceManager.GetString("InstanceNameLength", Culture); }
        }

        /// <summary>
        /// The Invalid entries only carry text. Each is fetched independently, so a culture may
        /// translate some and fall back to neutral for others, and the property cannot tell which
        /// happened.
        /// </summary>
        public static string InvalidADBStore
        {
            get { return ResourceManager.GetString("InvalidADBStore", Culture); }
        }

        public static string InvalidAppPool
        {
            get { return ResourceManager.GetString("InvalidAppPool", Culture); }
        }

        public static string InvalidDomainUsername
        {
            get { return ResourceManager.GetString("InvalidDomainUsername", Culture); }
        }

        public static string InvalidInstanceName
        {
            get { return ResourceManager.GetString("InvalidInstanceName", Culture); }
        }

        public static string InvalidKMSStore
        {
            get { return ResourceManager.GetString("InvalidKMSStore", Culture); }
        }

        public static string InvalidKMSfile
        {
            get { return ResourceManager.GetString("InvalidKMSfile", Culture); }
        }

        public static string InvalidPassword
        {
            get { return ResourceManager.GetString("InvalidPassword", Culture); }
        }

        public static string InvalidPortNumber
        {
            get { return ResourceManager.GetString("InvalidPortNumber", Culture); }
        }

        public static string InvalidServerName
        {
            get { return ResourceManager.GetString("InvalidServerName", Culture); }
        }

        public static string InvalidUserName
        {
            get { return ResourceManager.GetString("InvalidUserName", Culture); }
        }

        public static string InvalidValue
        {
            get { return ResourceManager.GetString("InvalidValue", Culture); }
        }

        public static string InvalidZipFile
        {
            get { return ResourceManager.GetString("InvalidZipFile", Culture); }
        }

        public static string KMSCompletedSuccessfully
        {
            get { return ResourceManager.GetString("KMSCompletedSuccessfully", Culture); }
        }

        public static string KMSData
        {
            get { return ResourceManager.GetString("KMSData", Culture); }
        }

        public static string KMSKeyBackup
        {
            get { return ResourceManager.GetString("KMSKeyBackup", Culture); }
        }

        public static string KMSKeyBackupRestore
        {
            get { return ResourceManager.GetString("KMSKeyBackupRestore", Culture); }
        }

        public static string KMSKeyRestore
        {
            get { return ResourceManager.GetString("KMSKeyRestore", Culture); }
        }

        public static string KMSKeyRestoreHelp
        {
            get { return ResourceManager.GetString("KMSKeyRestoreHelp", Culture); }
        }

        public static string KMSKeyRestoreMessage
        {
            get { return ResourceManager.GetString("KMSKeyRestoreMessage", Culture); }
        }

        public static string KMSRestoreCompleted
        {
            get { return ResourceManager.GetString("KMSRestoreCompleted", Culture); }
        }

        /// <summary>
        /// The key must stay spelled exactly as the resource entry is. Altering the literal on its
        /// own turns every read of this property into null.
        /// </summary>
        public static string KMS_BacupError
        {
            get { return ResourceManager.GetString("KMS_BacupError", Culture); }
        }

        public static string KMS_Help
        {
            get { return ResourceManager.GetString("KMS_Help", Culture); }
        }

        public static string KMS_HelpBR
        {
            get { return ResourceManager.GetString("KMS_HelpBR", Culture); }
        }

        public static string LicenseActiveAfter
        {
            get { return ResourceManager.GetString("LicenseActiveAfter", Culture); }
        }

        public static string LicenseCheck_Status_Running
        {
            get { return ResourceManager.GetString("LicenseCheck_Status_Running", Culture); }
        }

        public static string LicenseInstall_Status_Complete
        {
            get { return ResourceManager.GetString("LicenseInstall_Status_Complete", Culture); }
        }

        public static string LicenseInstall_Status_Running
        {
            get { return ResourceManager.GetString("LicenseInstall_Status_Running", Culture); }
        }

        /// <summary>
        /// The License_AUP entries, including the OffboxUpgrade and OffboxUpgradeNoTime pair,
        /// differ only by suffix. This class decides nothing about which one applies; that choice
        /// rests with the reader.
        /// </summary>
        public static string License_AUP_Wont_Cover_Any_Product
        {
            get { return ResourceManager.GetString("License_AUP_Wont_Cover_Any_Product", Culture); }
        }

        public static string License_AUP_Wont_Cover_OffboxUpgrade
        {
            get { return ResourceManager.GetString("License_AUP_Wont_Cover_OffboxUpgrade", Culture); }
        }

        public static string License_AUP_Wont_Cover_OffboxUpgradeNoTime
        {
            get { return ResourceManager.GetString("License_AUP_Wont_Cover_OffboxUpgradeNoTime", Culture); }
        }

        public static string License_AUP_Wont_Cover_Product
        {
            get { return ResourceManager.GetString("License_AUP_Wont_Cover_Product", Culture); }
        }

        public static string License_Applicable_ByAup
        {
            get { return ResourceManager.GetString("License_Applicable_ByAup", Culture); }
        }

        public static string License_File_Not_Valid
        {
            get { return ResourceManager.GetString("License_File_Not_Valid", Culture); }
        }

        public static string License_Not_Applicable_Aup
        {
            get { return ResourceManager.GetString("License_Not_Applicable_Aup", Culture); }
        }

        public static string License_Not_Applicable_Help
        {
            get { return ResourceManager.GetString("License_Not_Applicable_Help", Culture); }
        }

        public static string License_Wont_Apply_Help
        {
            get { return ResourceManager.GetString("License_Wont_Apply_Help", Culture); }
        }

        public static string License_Wont_Apply_Help_Extended_Trial
        {
            get { return ResourceManager.GetString("License_Wont_Apply_Help_Extended_Trial", Culture); }
        }

        public static string Licenses_Included_In_Package
        {
            get { return ResourceManager.GetString("Licenses_Included_In_Package", Culture); }
        }

        public static string Licensing_Apply_Licenses
        {
            get { return ResourceManager.GetString("Licensing_Apply_Licenses", Culture); }
        }

        public static string Licensing_Desc
        {
            get { return ResourceManager.GetString("Licensing_Desc", Culture); }
        }

        public static string Licensing_Desc_AddedApplicable
        {
            get { return ResourceManager.GetString("Licensing_Desc_AddedApplicable", Culture); }
        }

        public static string Licensing_Desc_InstalledApplied
        {
            get { return ResourceManager.GetString("Licensing_Desc_InstalledApplied", Culture); }
        }

        /// <summary>
        /// Licensing_Desc_Trial and Licensing_Desc_Trials are a singular and plural pair. The
        /// reader picks between them by its own count.
        /// </summary>
        public static string Licensing_Desc_Trial
        {
            get { return ResourceManager.GetString("Licensing_Desc_Trial", Culture); }
        }

        public static string Licensing_Desc_Trials
        {
            get { return ResourceManager.GetString("Licensing_Desc_Trials", Culture); }
        }

        public static string Licensing_Load_Licenses
        {
            get { return ResourceManager.GetString("Licensing_Load_Licenses", Culture); }
        }

        public static string Load_LicensesForOffBoxUpgrade
        {
            get { return ResourceManager.GetString("Load_LicensesForOffBoxUpgrade", Culture); }
        }

        public static string Load_Refresh_PL
        {
            get { return ResourceManager.GetString("Load_Refresh_PL", Culture); }
        }

        public static string LoadingBackups
        {
            get { return ResourceManager.GetString("LoadingBackups", Culture); }
        }

        public static string Manage_Product_Listings
        {
            get { return ResourceManager.GetString("Manage_Product_Listings", Culture); }
        }

        public static string Manage_Product_Listings_Help
        {
            get { return ResourceManager.GetString("Manage_Product_Listings_Help", Culture); }
        }

        public static string Many_Packages
        {
            get { return ResourceManager.GetString("Many_Packages", Culture); }
        }

        public static string Many_Products
        {
            get { return ResourceManager.GetString("Many_Products", Culture); }
        }

        /// <summary>
        /// Returns message text only; no length is measured or enforced in this class. Changing a
        /// limit therefore means changing the check that uses it and, if the text states the limit,
        /// the resource entry as well.
        /// </summary>
        public static string MaximumDBNameLength
        {
            get { return ResourceManager.GetString("MaximumDBNameLength", Culture); }
        }

        public static string MaximumPasswordLength
        {
            get { return ResourceManager.GetString("MaximumPasswordLength", Culture); }
        }

        public static string MaximumReportFolderNameLength
        {
            get { return ResourceManager.GetString("MaximumReportFolderNameLength", Culture); }
        }

        public static string MaximumReportServerURLLength
        {
            get { return ResourceManager.GetString("MaximumReportServerURLLength", Culture); }
        }

        public static string MaximumServerNameLength
        {
            get { return ResourceManager.GetString("MaximumServerNameLength", Culture); }
        }

        public static string MaximumUserNameLength
        {
            get { return ResourceManager.GetString("MaximumUserNameLength", Culture); }
        }

        public static string Migration_Wizard_Launching
        {
            get { return ResourceManager.GetString("Migration_Wizard_Launching", Culture); }
        }

        public static string Migration_Wizard_Running
        {
            get { return ResourceManager.GetString("Migration_Wizard_Running", Culture); }
        }

        public static string Minimum_Disk_required
        {
            get { return ResourceManager.GetString("Minimum_Disk_required", Culture); }
        }

        public static string Minutes
        {
            get { return ResourceManager.GetString("Minutes", Culture); }
        }

        public static string Modify_Installed_Features
        {
            get { return ResourceManager.GetString("Modify_Installed_Features", Culture); }
        }

        public static string Modifying_Software
        {
            get { return ResourceManager.GetString("Modifying_Software", Culture); }
        }

        public static string Must_Select_Product_Listing
        {
            get { return ResourceManager.GetString("Must_Select_Product_Listing", Culture); }
        }

        public static string MustangSupported_Database
        {
            get { return ResourceManager.GetString("MustangSupported_Database", Culture); }
        }

        public static string MustangSupported_DatabaseRU4
        {
            get { return ResourceManager.GetString("MustangSupported_DatabaseRU4", Culture); }
        }

        public static string NSBackupCompletedSuccessfully
        {
            get { return ResourceManager.GetString("NSBackupCompletedSuccessfully", Culture); }
        }

        public static string NSSettingsBackup
        {
            get { return ResourceManager.GetString("NSSettingsBackup", Culture); }
        }

        public static string NSSettings_Summary
        {
            get { return ResourceManager.GetString("NSSettings_Summary", Culture); }
        }

        /// <summary>
        /// NS_6x sorts before NS_7 because '6' (54) comes before '7' (55). The order compares
        /// characters, not numeric values, so a key with "10" in that position would land ahead of
        /// both.
        /// </summary>
        public static string NS_6x
        {
            get { return ResourceManager.GetString("NS_6x", Culture); }
        }

        public static string NS_7
        {
            get { return ResourceManager.GetString("NS_7", Culture); }
        }

        public static string NS_AppIdentity
        {
            get { return ResourceManager.GetString("NS_AppIdentity", Culture); }
        }

        public static string NS_AppIdentity_HelpText
        {
            get { return ResourceManager.GetString("NS_AppIdentity_HelpText", Culture); }
        }

        public static string NS_App_Identity_Name
        {
            get { return ResourceManager.GetString("NS_App_Identity_Name", Culture); }
        }

        public static string NS_BackupError
        {
            get { return ResourceManager.GetString("NS_BackupError", Culture); }
        }

        public static string NS_Configuration
        {
            get { return ResourceManager.GetString("NS_Configuration", Culture); }
        }

        public static string NS_Email_Configuration
        {
            get { return ResourceManager.GetString("NS_Email_Configuration", Culture); }
        }

        public static string NS_Email_FromAddress
        {
            get { return ResourceManager.GetString("NS_Email_FromAddress", Culture); }
        }

        public static string NS_Email_ToAddress
        {
            get { return ResourceManager.GetString("NS_Email_ToAddress", Culture); }
        }

        public static string NS_Fully_Qualified_Domain_Name
        {
            get { return ResourceManager.GetString("NS_Fully_Qualified_Domain_Name", Culture); }
        }

        public static string NS_SMTP_Credentials
        {
            get { return ResourceManager.GetString("NS_SMTP_Credentials", Culture); }
        }

        public static string NS_SMTP_Server
        {
            get { return ResourceManager.GetString("NS_SMTP_Server", Culture); }
        }

        public static string NS_Website
        {
            get { return ResourceManager.GetString("NS_Website", Culture); }
        }

        /// <summary>
        /// Inside this class the simple name Name now binds to this string property. Any code added
        /// here that means a different member called Name has to qualify it.
        /// </summary>
        public static string Name
        {
            get { return ResourceManager.GetString("Name", Culture); }
        }

        public static string NetworkConnectError
        {
            get { return ResourceManager.GetString("NetworkConnectError", Culture); }
        }

        public static string NoCredentialError
        {
            get { return ResourceManager.GetString("NoCredentialError", Culture); }
        }

        public static string NoFolderExistsOnRS
        {
            get { return ResourceManager.GetString("NoFolderExistsOnRS", Culture); }
        }

        public static string NoTooltip
        {
            get { return ResourceManager.GetString("NoTooltip", Culture); }
        }

        public static string No_Optional_Installs_Available
        {
            get { return ResourceManager.GetString("No_Optional_Installs_Available", Culture); }
        }

        public static string No_Refresh
        {
            get { return ResourceManager.GetString("No_Refresh", Culture); }
        }

        public static string NonCritical_Explanation
        {
            get { return ResourceManager.GetString("NonCritical_Explanation", Culture); }
        }

        public static string None
        {
            get { return ResourceManager.GetString("None", Culture); }
        }

        public static string NotForInstallUpgrade
        {
            get { return ResourceManager.GetString("NotForInstallUpgrade", Culture); }
        }

        public static string Obtaining_Product_Info
        {
            get { return ResourceManager.GetString("Obtaining_Product_Info", Culture); }
        }

        public static string OnBoxUpdateDatabase_Existing_Non_Supported
        {
            get { return ResourceManager.GetString("OnBoxUpdateDatabase_Existing_Non_Supported", Culture); }
        }

        /// <summary>
        /// One_Package and Many_Packages, like One_Product and Many_Products, split one phrase by
        /// count. The class holds no count, so the caller picks the entry that fits.
        /// </summary>
        public static string One_Package
        {
            get { return ResourceManager.GetString("One_Package", Culture); }
        }

        public static string One_Product
        {
            get { return ResourceManager.GetString("One_Product", Culture); }
        }

        public static string One_of_the_Following_Products
        {
            get { return ResourceManager.GetString("One_of_the_Following_Products", Culture); }
        }

        public static string OpenKMSPackageFolder
        {
            get { return ResourceManager.GetString("OpenKMSPackageFolder", Culture); }
        }

        public static string OptionalInstallsUnavailable
        {
            get { return ResourceManager.GetString("OptionalInstallsUnavailable", Culture); }
        }

        public static string Optional_Installs
        {
            get { return ResourceManager.GetString("Optional_Installs", Culture); }
        }

        public static string Optional_Installs_Help
        {
            get { return ResourceManager.GetString("Optional_Installs_Help", Culture); }
        }

        public static string Optional_Installs_Include_Help
        {
            get { return ResourceManager.GetString("Optional_Installs_Include_Help", Culture); }
        }

        public static string Output_Certificate_Delete_Error_Message
        {
            get { return ResourceManager.GetString("Output_Certificate_Delete_Error_Message", Culture); }
        }

        public static string PCANotSupportedWarning
        {
            get { return ResourceManager.GetString("PCANotSupportedWarning", Culture); }
        }

        public static string PLSigning
        {
            get { return ResourceManager.GetString("PLSigning", Culture); }
        }

        public static string PLSigning_Help
        {
            get { return ResourceManager.GetString("PLSigning_Help", Culture); }
        }

        /// <summary>
        /// The key is compared exactly, so this spelling has to stay in the literal as long as the
        /// resource entry keeps it.
        /// </summary>
        public static string Package_Build_Errror_Message
        {
            get { return ResourceManager.GetString("Package_Build_Errror_Message", Culture); }
        }

        public static string Package_Build_Failed
        {
            get { return ResourceManager.GetString("Package_Build_Failed", Culture); }
        }

        public static string Package_Install_Build_MissingAIM
        {
            get { return ResourceManager.GetString("Package_Install_Build_MissingAIM", Culture); }
        }

        public static string Package_Output
        {
            get { return ResourceManager.GetString("Package_Output", Culture); }
        }

        public static string Package_Summary
        {
            get { return ResourceManager.GetString("Package_Summary", Culture); }
        }

        public static string Paren_Critical
        {
            get { return ResourceManager.GetString("Paren_Critical", Culture); }
        }

        public static string ParkCitySupported_Database
        {
            get { return ResourceManager.GetString("ParkCitySupported_Database", Culture); }
        }

        public static string PasswordForKMSStore
        {
            get { return ResourceManager.GetString("PasswordForKMSStore", Culture); }
        }

        public static string Password_Mismatch_Error
        {
            get { return ResourceManager.GetString("Password_Mismatch_Error", Culture); }
        }

        public static string Path_Is_Invalid
        {
            get { return ResourceManager.GetString("Path_Is_Invalid", Culture); }
        }

        public static string Path_Must_Be_Specified
        {
            get { return ResourceManager.GetString("Path_Must_Be_Specified", Culture); }
        }

        public static string PendingReboot
        {
            get { return ResourceManager.GetString("PendingReboot", Culture); }
        }

        public static string Pl_Name_Already_Exists
        {
            get { return ResourceManager.GetString("Pl_Name_Already_Exists", Culture); }
        }

        public static string PointFixesDetected
        {
            get { return ResourceManager.GetString("PointFixesDetected", Culture); }
        }

        public static string PointFixesDetectedHelp
        {
            get { return ResourceManager.GetString("PointFixesDetectedHelp", Culture); }
        }

        public static string PostConfigure
        {
            get { return ResourceManager.GetString("PostConfigure", Culture); }
        }

        public static string PreConfigure
        {
            get { return ResourceManager.GetString("PreConfigure", Culture); }
        }

        public static string Preparing_To_Launch
        {
            get { return ResourceManager.GetString("Preparing_To_Launch", Culture); }
        }

        public static string Preparing_Upgrade_AIM
        {
            get { return ResourceManager.GetString("Preparing_Upgrade_AIM", Culture); }
        }

        public static string ProductLicense_Descriptor_Full
        {
            get { return ResourceManager.GetString("ProductLicense_Descriptor_Full", Culture); }
        }

        public static string ProductLicense_Descriptor_Full_Short
        {
            get { return ResourceManager.GetString("ProductLicense_Descriptor_Full_Short", Culture); }
        }

        public static string ProductLicense_Descriptor_None
        {
            get { return ResourceManager.GetString("ProductLicense_Descriptor_None", Culture); }
        }

        public static string ProductListing
        {
            get { return ResourceManager.GetString("ProductListing", Culture); }
        }

        public static string ProductListing_Help
        {
            get { return ResourceManager.GetString("ProductListing_Help", Culture); }
        }

        public static string Product_Failed_To_Uninstall
        {
            get { return ResourceManager.GetString("Product_Failed_To_Uninstall", Culture); }
        }

        public static string Product_HotFix
        {
            get { return ResourceManager.GetString("Product_HotFix", Culture); }
        }

        public static string Product_IncompatibleWith
        {
            get { return ResourceManager.GetString("Product_IncompatibleWith", Culture); }
        }

        public static string Product_Listing_Invalid
        {
            get { return ResourceManager.GetString("Product_Listing_Invalid", Culture); }
        }

        public static string Product_Listing_Xml
        {
            get { return ResourceManager.GetString("Product_Listing_Xml", Culture); }
        }

        public static string Product_Requires
        {
            get { return ResourceManager.GetString("Product_Requires", Culture); }
        }

        public static string Product_Selection_Required
        {
            get { return ResourceManager.GetString("Product_Selection_Required", Culture); }
        }

        public static string Product_Type
        {
            get { return ResourceManager.GetString("Product_Type", Culture); }
        }

        public static string Product_Unavailable
        {
            get { return ResourceManager.GetString("Product_Unavailable", Culture); }
        }

        public static string Product_Updates
        {
            get { return ResourceManager.GetString("Product_Updates", Culture); }
        }

        /// <summary>
        /// Product_to_Uninstall and Products_to_Uninstall differ by one letter and are separate
        /// keys. The lowercase "to" here contrasts with "To" in Products_To_Be_Installed and
        /// Products_To_Package, and with IgnoreCase false, writing the other casing returns null.
        /// </summary>
        public static string Product_to_Uninstall
        {
            get { return ResourceManager.GetString("Product_to_Uninstall", Culture); }
        }

        public static string Product_to_Upgrade
        {
            get { return ResourceManager.GetString("Product_to_Upgrade", Culture); }
        }

        public static string Product_to_Upgrade_License_Required
        {
            get { return ResourceManager.GetString("Product_to_Upgrade_License_Required", Culture); }
        }

        public static string Product_to_Upgrade_License_RequiredMsg
        {
            get { return ResourceManager.GetString("Product_to_Upgrade_License_RequiredMsg", Culture); }
        }

        public static string Product_to_Upgrade_License_RequiredMsgNoTime
        {
            get { return ResourceManager.GetString("Product_to_Upgrade_License_RequiredMsgNoTime", Culture); }
        }

        public static string Products
        {
            get { return ResourceManager.GetString("Products", Culture); }
        }

        public static string Products_And_Packages
        {
            get { return ResourceManager.GetString("Products_And_Packages", Culture); }
        }

        public static string Products_Included_In_Package
        {
            get { return ResourceManager.GetString("Products_Included_In_Package", Culture); }
        }

        public static string Products_Not_Installed
        {
            get { return ResourceManager.GetString("Products_Not_Installed", Culture); }
        }

        public static string Products_To_Be_Installed
        {
            get { return ResourceManager.GetString("Products_To_Be_Installed", Culture); }
        }

        public static string Products_To_Package
        {
            get { return ResourceManager.GetString("Products_To_Package", Culture); }
        }

        public static string Products_to_Uninstall
        {
            get { return ResourceManager.GetString("Products_to_Uninstall", Culture); }
        }

        public static string Products_to_Upgrade
        {
            get { return ResourceManager.GetString("Products_to_Upgrade", Culture); }
        }

        public static string RSBrowserRole
        {
            get { return ResourceManager.GetString("RSBrowserRole", Culture); }
        }

        public static string RaptorSupported_Database
        {
            get { return ResourceManager.GetString("RaptorSupported_Database", Culture); }
        }

        /// <summary>
        /// The capital C in ReConfigured makes this key sort before Recommended_drive ('C' is 67,
        /// 'c' is 99). It also means a literal spelled Reconfigured_Components would not find the
        /// entry.
        /// </summary>
        public static string ReConfigured_Components
        {
            get { return ResourceManager.GetString("ReConfigured_Components", Culture); }
        }

        public static string Recommended_drive
        {
            get { return ResourceManager.GetString("Recommended_drive", Culture); }
        }

        public static string ReconfigureNS
        {
            get { return ResourceManager.GetString("ReconfigureNS", Culture); }
        }

        public static string Reconfigure_NS_Description
        {
            get { return ResourceManager.GetString("Reconfigure_NS_Description", Culture); }
        }

        public static string Reconfigure_Summary
        {
            get { return ResourceManager.GetString("Reconfigure_Summary", Culture); }
        }

        public static string RecyclingAppPool
        {
            get { return ResourceManager.GetString("RecyclingAppPool", Culture); }
        }

        public static string RefreshEvery
        {
            get { return ResourceManager.GetString("RefreshEvery", Culture); }
        }

        public static string Refresh_View
        {
            get { return ResourceManager.GetString("Refresh_View", Culture); }
        }

        public static string RegisteringNSAgent
        {
            get { return ResourceManager.GetString("RegisteringNSAgent", Culture); }
        }

        public static string Remove
        {
            get { return ResourceManager.GetString("Remove", Culture); }
        }

        /// <summary>
        /// RepairFailed and Repair_Failed differ only by an underscore, yet each reads its own
        /// entry. Updating the text of one leaves the other unchanged.
        /// </summary>
        public static string RepairFailed
        {
            get { return ResourceManager.GetString("RepairFailed", Culture); }
        }

        public static string Repair_Complete
        {
            get { return ResourceManager.GetString("Repair_Complete", Culture); }
        }

        public static string Repair_Components
        {
            get { return ResourceManager.GetString("Repair_Components", Culture); }
        }

        public static string Repair_Configured_Components
        {
            get { return ResourceManager.GetString("Repair_Configured_Components", Culture); }
        }

        public static string Repair_Failed
        {
            get { return ResourceManager.GetString("Repair_Failed", Culture); }
        }

        public static string Repair_Products
        {
            get { return ResourceManager.GetString("Repair_Products", Culture); }
        }

        public static string Repair_Products_Description
        {
            get { return ResourceManager.GetString("Repair_Products_Description", Culture); }
        }

        public static string Repair_Summary
        {
            get { return ResourceManager.GetString("Repair_Summary", Culture); }
        }

        public static string Repairing
        {
            get { return ResourceManager.GetString("Repairing", Culture); }
        }

        public static string Repairing_Software
        {
            get { return ResourceManager.GetString("Repairing_Software", Culture); }
        }

        public static string ReportFolderDoesNotExists
        {
            get { return ResourceManager.GetString("ReportFolderDoesNotExists", Culture); }
        }

        public static string ReportServerFolderNameCriteriaError
        {
            get { return ResourceManager.GetString("ReportServerFolderNameCriteriaError", Culture); }
        }

        public static string ReportServerURLFormatError
        {
            get { return ResourceManager.GetString("ReportServerURLFormatError", Culture); }
        }

        public static string ReportServerURL_EndWithError
        {
            get { return ResourceManager.GetString("ReportServerURL_EndWithError", Culture); }
        }

        public static string ReportingServer_Configuration
        {
            get { return ResourceManager.GetString("ReportingServer_Configuration", Culture); }
        }

        public static string RequestingLicenses
        {
            get { return ResourceManager.GetString("RequestingLicenses", Culture); }
        }

        /// <summary>
        /// RequestingLicenses and RequestingLicensesHelp are fetched one at a time. A culture that
        /// lacks only the Help entry still shows a translated heading with neutral help text.
        /// </summary>
        public static string RequestingLicensesHelp
        {
            get { return ResourceManager.GetString("RequestingLicensesHelp", Culture); }
        }

        public static string Require_Alvovio_AppIdentity
        {
            get { return ResourceManager.GetString("Require_Alvovio_AppIdentity", Culture); }
        }

        public static string Restart_Services_Failed
        {
            get { return ResourceManager.GetString("Restart_Services_Failed", Culture); }
        }

        public static string RestartingServices
        {
            get { return ResourceManager.GetString("RestartingServices", Culture); }
        }

        public static string Restarting_Core_Services
        {
            get { return ResourceManager.GetString("Restarting_Core_Services", Culture); }
        }

        public static string Restarting_IIS
        {
            get { return ResourceManager.GetString("Restarting_IIS", Culture); }
        }

        public static string Restarting_Services_For_Licensing
        {
            get { return ResourceManager.GetString("Restarting_Services_For_Licensing", Culture); }
        }

        public static string RestoreKMS
        {
            get { return ResourceManager.GetString("RestoreKMS", Culture); }
        }

        public static string RestoreWarning
        {
            get { return ResourceManager.GetString("RestoreWarning", Culture); }
        }

        public static string Restore_Complete
        {
            get { return ResourceManager.GetString("Restore_Complete", Culture); }
        }

        public static string Restore_Content
        {
            get { return ResourceManager.GetString("Restore_Content", Culture); }
        }

        public static string Restore_Summary
        {
            get { return ResourceManager.GetString("Restore_Summary", Culture); }
        }

        public static string Review_Backup_Help
        {
            get { return ResourceManager.GetString("Review_Backup_Help", Culture); }
        }

        public static string Review_Database_Settings
        {
            get { return ResourceManager.GetString("Review_Database_Settings", Culture); }
        }

        public static string Review_Database_Settings_Help
        {
            get { return ResourceManager.GetString("Review_Database_Settings_Help", Culture); }
        }

        public static string Review_For_Backup
        {
            get { return ResourceManager.GetString("Review_For_Backup", Culture); }
        }

        public static string Review_For_Restore
        {
            get { return ResourceManager.GetString("Review_For_Restore", Culture); }
        }

        public static string Review_Install_Help
        {
            get { return ResourceManager.GetString("Review_Install_Help", Culture); }
        }

        public static string Review_Install_Package
        {
            get { return ResourceManager.GetString("Review_Install_Package", Culture); }
        }

        public static string Review_Install_Package_Help
        {
            get { return ResourceManager.GetString("Review_Install_Package_Help", Culture); }
        }

        public static string Review_NS_RecoverySettings_Help
        {
            get { return ResourceManager.GetString("Review_NS_RecoverySettings_Help", Culture); }
        }

        public static string Review_NS_Settings
        {
            get { return ResourceManager.GetString("Review_NS_Settings", Culture); }
        }

        public static string Review_NS_Settings_Help
        {
            get { return ResourceManager.GetString("Review_NS_Settings_Help", Culture); }
        }

        public static string Review_Products_To_FullRepair
        {
            get { return ResourceManager.GetString("Review_Products_To_FullRepair", Culture); }
        }

        public static string Review_Products_To_Install
        {
            get { return ResourceManager.GetString("Review_Products_To_Install", Culture); }
        }

        public static string Review_Products_To_Reconfigure
        {
            get { return ResourceManager.GetString("Review_Products_To_Reconfigure", Culture); }
        }

        public static string Review_Products_To_Repair
        {
            get { return ResourceManager.GetString("Review_Products_To_Repair", Culture); }
        }

        public static string Review_Reconfigure_Help
        {
            get { return ResourceManager.GetString("Review_Reconfigure_Help", Culture); }
        }

        public static string Review_Repair_Help
        {
            get { return ResourceManager.GetString("Review_Repair_Help", Culture); }
        }

        public static string Review_Repair_Reconfigure_Help
        {
            get { return ResourceManager.GetString("Review_Repair_Reconfigure_Help", Culture); }
        }

        public static string Review_Restore_Help
        {
            get { return ResourceManager.GetString("Review_Restore_Help", Culture); }
        }

        public static string Review_UnInstall_Help
        {
            get { return ResourceManager.GetString("Review_UnInstall_Help", Culture); }
        }

        public static string SQLAuth_Connect_Error
        {
            get { return ResourceManager.GetString("SQLAuth_Connect_Error", Culture); }
        }

        public static string SQLAuth_Schema_Must_Be_Dbo
        {
            get { return ResourceManager.GetString("SQLAuth_Schema_Must_Be_Dbo", Culture); }
        }

        public static string SQLEditionInvalidError
        {
            get { return ResourceManager.GetString("SQLEditionInvalidError", Culture); }
        }

        public static string SQLExpress_NS_Warning
        {
            get { return ResourceManager.GetString("SQLExpress_NS_Warning", Culture); }
        }

        public static string SQLUnsupported_NS_Error
        {
            get { return ResourceManager.GetString("SQLUnsupported_NS_Error", Culture); }
        }

        public static string SQLUnsupported_for_Below_Platform_7_5
        {
            get { return ResourceManager.GetString("SQLUnsupported_for_Below_Platform_7_5", Culture); }
        }

        public static string SQLUser_Impersonation_Exception
        {
            get { return ResourceManager.GetString("SQLUser_Impersonation_Exception", Culture); }
        }

        public static string Search
        {
            get { return ResourceManager.GetString("Search", Culture); }
        }

        public static string Seconds
        {
            get { return ResourceManager.GetString("Seconds", Culture); }
        }

        public static string SelectExistingCertificate
        {
            get { return ResourceManager.GetString("SelectExistingCertificate", Culture); }
        }

        public static string Select_Components_To_Modify
        {
            get { return ResourceManager.GetString("Select_Components_To_Modify", Culture); }
        }

        public static string Select_Folder
        {
            get { return ResourceManager.GetString("Select_Folder", Culture); }
        }

        public static string Select_HotFix_Products
        {
            get { return ResourceManager.GetString("Select_HotFix_Products", Culture); }
        }

        public static string Select_Update_Products
        {
            get { return ResourceManager.GetString("Select_Update_Products", Culture); }
        }

        public static string Select_Web_Location
        {
            get { return ResourceManager.GetString("Select_Web_Location", Culture); }
        }

        public static string Selected
        {
            get { return ResourceManager.GetString("Selected", Culture); }
        }

        public static string Selected_Products
        {
            get { return ResourceManager.GetString("Selected_Products", Culture); }
        }

        public static string ServiceNotAvailable
        {
            get { return ResourceManager.GetString("ServiceNotAvailable", Culture); }
        }

        public static string Settings
        {
            get { return ResourceManager.GetString("Settings", Culture); }
        }

        public static string Settings_Help
        {
            get { return ResourceManager.GetString("Settings_Help", Culture); }
        }

        public static string SkipKMSConfig
        {
            get { return ResourceManager.GetString("SkipKMSConfig", Culture); }
        }

        public static string SnowbirdSupported_Database
        {
            get { return ResourceManager.GetString("SnowbirdSupported_Database", Culture); }
        }

        public static string SolitudeSupported_Database
        {
            get { return ResourceManager.GetString("SolitudeSupported_Database", Culture); }
        }

        public static string Specify_Analysis_Server
        {
            get { return ResourceManager.GetString("Specify_Analysis_Server", Culture); }
        }

        public static string Specify_Report_Server
        {
            get { return ResourceManager.GetString("Specify_Report_Server", Culture); }
        }

        public static string Specify_SQL_Server
        {
            get { return ResourceManager.GetString("Specify_SQL_Server", Culture); }
        }

        public static string Starting
        {
            get { return ResourceManager.GetString("Starting", Culture); }
        }

        public static string StartingServices
        {
            get { return ResourceManager.GetString("StartingServices", Culture); }
        }

        public static string Stopping
        {
            get { return ResourceManager.GetString("Stopping", Culture); }
        }

        public static string StoppingServices
        {
            get { return ResourceManager.GetString("StoppingServices", Culture); }
        }

        public static string Suites
        {
            get { return ResourceManager.GetString("Suites", Culture); }
        }

        /// <summary>
        /// Supported87_Database comes before Supported_Database because '8' (56) sorts ahead of '_'
        /// (95).
        /// </summary>
        public static string Supported87_Database
        {
            get { return ResourceManager.GetString("Supported87_Database", Culture); }
        }

        public static string Supported_Database
        {
            get { return ResourceManager.GetString("Supported_Database", Culture); }
        }

        public static string Test_Email_Body
        {
            get { return ResourceManager.GetString("Test_Email_Body", Culture); }
        }

        public static string Test_Email_Failed
        {
            get { return ResourceManager.GetString("Test_Email_Failed", Culture); }
        }

        public static string Test_Email_Header
        {
            get { return ResourceManager.GetString("Test_Email_Header", Culture); }
        }

        public static string Test_Email_Sent
        {
            get { return ResourceManager.GetString("Test_Email_Sent", Culture); }
        }

        public static string ThirdPartyLegalNotice
        {
            get { return ResourceManager.GetString("ThirdPartyLegalNotice", Culture); }
        }

        public static string TooltipDisk
        {
            get { return ResourceManager.GetString("TooltipDisk", Culture); }
        }

        public static string TooltipFeature
        {
            get { return ResourceManager.GetString("TooltipFeature", Culture); }
        }

        public static string TooltipFreeSpace
        {
            get { return ResourceManager.GetString("TooltipFreeSpace", Culture); }
        }

        public static string TooltipPlName
        {
            get { return ResourceManager.GetString("TooltipPlName", Culture); }
        }

        public static string TooltipProduct
        {
            get { return ResourceManager.GetString("TooltipProduct", Culture); }
        }

        public static string TooltipRefresh
        {
            get { return ResourceManager.GetString("TooltipRefresh", Culture); }
        }

        public static string TooltipType
        {
            get { return ResourceManager.GetString("TooltipType", Culture); }
        }

        public static string TooltipUpdatePriority
        {
            get { return ResourceManager.GetString("TooltipUpdatePriority", Culture); }
        }

        public static string TooltipUsedSpace
        {
            get { return ResourceManager.GetString("TooltipUsedSpace", Culture); }
        }

        public static string TooltipVersion
        {
            get { return ResourceManager.GetString("TooltipVersion", Culture); }
        }

        public static string TotalPermittedServerNameLength
        {
            get { return ResourceManager.GetString("TotalPermittedServerNameLength", Culture); }
        }

        /// <summary>
        /// Inside UIStrings the simple name Type binds to this string property. Any code added to
        /// the class that needs System.Type must therefore write it fully qualified.
        /// </summary>
        public static string Type
        {
            get { return ResourceManager.GetString("Type", Culture); }
        }

        public static string UHSFieldRequired
        {
            get { return ResourceManager.GetString("UHSFieldRequired", Culture); }
        }

        public static string UHSPortInUse
        {
            get { return ResourceManager.GetString("UHSPortInUse", Culture); }
        }

        public static string UHSTooltip
        {
            get { return ResourceManager.GetString("UHSTooltip", Culture); }
        }

        public static string US
        {
            get { return ResourceManager.GetString("US", Culture); }
        }

        public static string UnSupportedSQL2005For76SMP
        {
            get { return ResourceManager.GetString("UnSupportedSQL2005For76SMP", Culture); }
        }

        public static string UnSupportedSQLCompatibilityLevel
        {
            get { return ResourceManager.GetString("UnSupportedSQLCompatibilityLevel", Culture); }
        }

        public static string UnSupportedSQLCompatibilityLevel85
        {
            get { return ResourceManager.GetString("UnSupportedSQLCompatibilityLevel85", Culture); }
        }

        public static string UnableToAccessService
        {
            get { return ResourceManager.GetString("UnableToAccessService", Culture); }
        }

        public static string Unavailable
        {
            get { return ResourceManager.GetString("Unavailable", Culture); }
        }

        public static string Unconfigure_Failed
        {
            get { return ResourceManager.GetString("Unconfigure_Failed", Culture); }
        }

        public static string Unconfiguring_Components
        {
            get { return ResourceManager.GetString("Unconfiguring_Components", Culture); }
        }

        public static string UndefinedCellValue
        {
            get { return ResourceManager.GetString("UndefinedCellValue", Culture); }
        }

        public static string UnexpectedError
        {
            get { return ResourceManager.GetString("UnexpectedError", Culture); }
        }

        public static string Uninstall
        {
            get { return ResourceManager.GetString("Uninstall", Culture); }
        }

        public static string Uninstall_Components
        {
            get { return ResourceManager.GetString("Uninstall_Components", Culture); }
        }

        public static string Uninstall_Failed
        {
            get { return ResourceManager.GetString("Uninstall_Failed", Culture); }
        }

        /// <summary>
        /// Uninstall_IncompatibleProduct_Confirmation and
        /// Uninstall_IncompatibleProducts_Confirmation are the one and many forms of the same
        /// prompt. The caller chooses between them by how many products are involved.
        /// </summary>
        public static string Uninstall_IncompatibleProduct_Confirmation
        {
            get { return ResourceManager.GetString("Uninstall_IncompatibleProduct_Confirmation", Culture); }
        }

        public static string Uninstall_IncompatibleProducts_Confirmation
        {
            get { return ResourceManager.GetString("Uninstall_IncompatibleProducts_Confirmation", Culture); }
        }

        public static string Uninstall_Package_Failed
        {
            get { return ResourceManager.GetString("Uninstall_Package_Failed", Culture); }
        }

        public static string Uninstall_Summary
        {
            get { return ResourceManager.GetString("Uninstall_Summary", Culture); }
        }

        /// <summary>
        /// Uninstall_Failed, Uninstallation_Failed and Uninstall_Package_Failed are three separate
        /// keys. A missing translation falls back for each on its own.
        /// </summary>
        public static string Uninstallation_Failed
        {
            get { return ResourceManager.GetString("Uninstallation_Failed", Culture); }
        }

        public static string Uninstalling
        {
            get { return ResourceManager.GetString("Uninstalling", Culture); }
        }

        public static string UninstallingWait
        {
            get { return ResourceManager.GetString("UninstallingWait", Culture); }
        }

        public static string Uninstalling_Software
        {
            get { return ResourceManager.GetString("Uninstalling_Software", Culture); }
        }

        public static string Unit
        {
            get { return ResourceManager.GetString("Unit", Culture); }
        }

        public static string UpdateDatabase_ExistingHF_Non_Supported
        {
            get { return ResourceManager.GetString("UpdateDatabase_ExistingHF_Non_Supported", Culture); }
        }

        public static string UpdateDatabase_Existing_Non_Supported
        {
            get { return ResourceManager.GetString("UpdateDatabase_Existing_Non_Supported", Culture); }
        }

        public static string Update_Critical
        {
            get { return ResourceManager.GetString("Update_Critical", Culture); }
        }

        public static string Update_Priority
        {
            get { return ResourceManager.GetString("Update_Priority", Culture); }
        }

        public static string Update_Recommended
        {
            get { return ResourceManager.GetString("Update_Recommended", Culture); }
        }

        /// <summary>
        /// Updating_Pl and Updating_To_New_PL spell the final letters with different case. Each
        /// literal must keep its own casing, since lookup is case-sensitive by default.
        /// </summary>
        public static string Updating_Pl
        {
            get { return ResourceManager.GetString("Updating_Pl", Culture); }
        }

        public static string Updating_To_New_PL
        {
            get { return ResourceManager.GetString("Updating_To_New_PL", Culture); }
        }

        public static string UpgradeFromUpgradePagePopup
        {
            get { return ResourceManager.GetString("UpgradeFromUpgradePagePopup", Culture); }
        }

        public static string UpgradeWarningQuestion
        {
            get { return ResourceManager.GetString("UpgradeWarningQuestion", Culture); }
        }

        public static string Upgrade_AIM
        {
            get { return ResourceManager.GetString("Upgrade_AIM", Culture); }
        }

        public static string UseStoredCredentials
        {
            get { return ResourceManager.GetString("UseStoredCredentials", Culture); }
        }

        public static string UseWindowsAuthentication
        {
            get { return ResourceManager.GetString("UseWindowsAuthentication", Culture); }
        }

        public static string Used_Space
        {
            get { return ResourceManager.GetString("Used_Space", Culture); }
        }

        public static string User_Name
        {
            get { return ResourceManager.GetString("User_Name", Culture); }
        }

        public static string Using_SSL
        {
            get { return ResourceManager.GetString("Using_SSL", Culture); }
        }

        public static string ValidateLicenses
        {
            get { return ResourceManager.GetString("ValidateLicenses", Culture); }
        }

        public static string VerifyAndSetCert
        {
            get { return ResourceManager.GetString("VerifyAndSetCert", Culture); }
        }

        public static string VerifyAppPool
        {
            get { return ResourceManager.GetString("VerifyAppPool", Culture); }
        }

        /// <summary>
        /// Looked up exactly as spelled, so the literal and the resource entry have to change
        /// together or not at all.
        /// </summary>
        public static string VerifyingConnectionToAnlysisServer
        {
            get { return ResourceManager.GetString("VerifyingConnectionToAnlysisServer", Culture); }
        }

        public static string VerifyingReportServerConnection
        {
            get { return ResourceManager.GetString("VerifyingReportServerConnection", Culture); }
        }

        public static string Verifying_DB_Connection
        {
            get { return ResourceManager.GetString("Verifying_DB_Connection", Culture); }
        }

        public static string Verifying_ProductListing
        {
            get { return ResourceManager.GetString("Verifying_ProductListing", Culture); }
        }

        public static string Verifying_Upgrade_Env
        {
            get { return ResourceManager.GetString("Verifying_Upgrade_Env", Culture); }
        }

        public static string Verifying_User
        {
            get { return ResourceManager.GetString("Verifying_User", Culture); }
        }

        /// <summary>
        /// Inside this class the simple name Version binds to this property, so code added here
        /// that means System.Version has to spell out the namespace.
        /// </summary>
        public static string Version
        {
            get { return ResourceManager.GetString("Version", Culture); }
        }

        public static string Waiting
        {
            get { return ResourceManager.GetString("Waiting", Culture); }
        }

        public static string WarnOfflineHelpNotSupported
        {
            get { return ResourceManager.GetString("WarnOfflineHelpNotSupported", Culture); }
        }

        public static string WebExceptionMsg
        {
            get { return ResourceManager.GetString("WebExceptionMsg", Culture); }
        }

        public static string WebSite_Binding_SSLPort_And_Certificate
        {
            get { return ResourceManager.GetString("WebSite_Binding_SSLPort_And_Certificate", Culture); }
        }

        public static string WebsiteNotFoundInIIS
        {
            get { return ResourceManager.GetString("WebsiteNotFoundInIIS", Culture); }
        }

        public static string Week
        {
            get { return ResourceManager.GetString("Week", Culture); }
        }

        public static string Wizard_BackupCancel_Confirmation
        {
            get { return ResourceManager.GetString("Wizard_BackupCancel_Confirmation", Culture); }
        }

        public static string Wizard_RestoreCancel_Confirmation
        {
            get { return ResourceManager.GetString("Wizard_RestoreCancel_Confirmation", Culture); }
        }

        /// <summary>
        /// X_Hours and X_Minutes are returned unformatted. Any number the text should carry is
        /// inserted by the caller. A null result handed to string.Format as the format throws
        /// ArgumentNullException at that call.
        /// </summary>
        public static string X_Hours
        {
            get { return ResourceManager.GetString("X_Hours", Culture); }
        }

        public static string X_Minutes
        {
            get { return ResourceManager.GetString("X_Minutes", Culture); }
        }

        /// <summary>
        /// Yes sorts just before _No and _Yes because 'Y' (89) comes ahead of '_' (95). The
        /// underscore keys are separate entries, not variants of this one.
        /// </summary>
        public static string Yes
        {
            get { return ResourceManager.GetString("Yes", Culture); }
        }

        public static string _No
        {
            get { return ResourceManager.GetString("_No", Culture); }
        }

        public static string _Yes
        {
            get { return ResourceManager.GetString("_Yes", Culture); }
        }

        /// <summary>
        /// Its lowercase first letter (109) places it after every uppercase and underscore key. In
        /// ordinal order, any new key that starts with a lowercase letter belongs at the end of the
        /// list.
        /// </summary>
        public static string msgPasswordNotStrong
        {
            get { return ResourceManager.GetString("msgPasswordNotStrong", Culture); }
        }
    }
}
