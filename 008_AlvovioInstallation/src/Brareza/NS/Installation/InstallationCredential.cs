namespace Brareza.NS.Installation {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// An account the NS configuration runs with (NS application identity, SMTP or SQL login).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.brareza.com/XmlWebServices")]
    public class InstallationCredential {
        
        private string domainField;
        
        private string userNameField;
        
        private string passwordField;
        
        public string Domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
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
    }
}
