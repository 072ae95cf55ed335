/*
 * Mirrors a shared data source so it can be read with GetDataSourceContents and written with
 * CreateDataSource or SetDataSourceContents. XmlSerializer maps each property to an element of the
 * same name.
 */
namespace Alvovio.Installation.ITAConfiguration {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The contents of a shared data source: data extension, connection string and credentials.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public class DataSourceDefinition {
        
        private string extensionField;
        
        private string connectStringField;
        
        private CredentialRetrievalEnum credentialRetrievalField;
        
        /// <summary>
        /// A plain bool without a Specified partner, so it is always written, as false when never
        /// set.
        /// </summary>
        private bool windowsCredentialsField;
        
        private bool impersonateUserField;
        
        /// <summary>
        /// XmlSerializer pairs a bool named after a member plus the suffix Specified with that
        /// member. ImpersonateUser is written only while this is true, and reading an answer sets
        /// it when the element is present.
        /// </summary>
        private bool impersonateUserSpecifiedField;
        
        private string userNameField;
        
        /// <summary>
        /// Held as plain text and sent as set; UserName and Password go together with
        /// CredentialRetrieval Store.
        /// </summary>
        private string passwordField;
        
        private bool enabledField;
        
        /// <summary>
        /// The same rule applies to Enabled: while this stays false, Enabled is left out of the
        /// request, so set both to send it.
        /// </summary>
        private bool enabledSpecifiedField;
        
        public string Extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        /// <summary>
        /// ConnectString and Extension are passed through unchanged; nothing here checks them.
        /// </summary>
        public string ConnectString {
            get {
                return this.connectStringField;
            }
            set {
                this.connectStringField = value;
            }
        }
        
        public CredentialRetrievalEnum CredentialRetrieval {
            get {
                return this.credentialRetrievalField;
            }
            set {
                this.credentialRetrievalField = value;
            }
        }
        
        public bool WindowsCredentials {
            get {
                return this.windowsCredentialsField;
            }
            set {
                this.windowsCredentialsField = value;
            }
        }
        
        public bool ImpersonateUser {
            get {
                return this.impersonateUserField;
            }
            set {
                this.impersonateUserField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ImpersonateUserSpecified {
            get {
                return this.impersonateUserSpecifiedField;
            }
            set {
                this.impersonateUserSpecifiedField = value;
            }
        }
        
        public string UserName {
            get {
                return this.userNameField;
            }
            set {
                this.userNameField = value;
            }
        }
        
        public string Password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
        
        public bool Enabled {
            get {
                return this.enabledField;
            }
            set {
                this.enabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnabledSpecified {
            get {
                return this.enabledSpecifiedField;
            }
            set {
                this.enabledSpecifiedField = value;
            }
        }
    }
}
