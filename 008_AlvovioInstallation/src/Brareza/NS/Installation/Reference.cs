namespace Brareza.NS.Installation {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="NSConfigurationWebServiceSoap", Namespace="http://www.brareza.com/XmlWebServices")]
    public class NSConfigurationWebServiceProxy : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ConfigureServicesOperationCompleted;

        private System.Threading.SendOrPostCallback ConfigureEmailOperationCompleted;

        private System.Threading.SendOrPostCallback ConfigureDatabaseOperationCompleted;

        private System.Threading.SendOrPostCallback ConfigureDatabaseReportingOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConfigureAgentSiteSettingsOperationCompleted;

        private System.Threading.SendOrPostCallback PreConfigureOperationCompleted;

        private System.Threading.SendOrPostCallback PostConfigureOperationCompleted;

        public NSConfigurationWebServiceProxy() {
            this.Url = "http://localhost/Brareza/NS/Services/NSConfigurationWebService.asmx";
        }

        public event ConfigureServicesCompletedEventHandler ConfigureServicesCompleted;
        public event ConfigureEmailCompletedEventHandler ConfigureEmailCompleted;

        public event ConfigureDatabaseCompletedEventHandler ConfigureDatabaseCompleted;

        public event ConfigureDatabaseReportingCompletedEventHandler ConfigureDatabaseReportingCompleted;
        
        public event ConfigureAgentSiteSettingsCompletedEventHandler ConfigureAgentSiteSettingsCompleted;

        public event PreConfigureCompletedEventHandler PreConfigureCompleted;

        public event PostConfigureCompletedEventHandler PostConfigureCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/ConfigureServices", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ConfigureServices(InstallationCredential credentials, StringPair[] parameters) {
            this.Invoke("ConfigureServices", new object[] {
                        credentials,
                        parameters});
        }
        
        public System.IAsyncResult BeginConfigureServices(InstallationCredential credentials, StringPair[] parameters, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConfigureServices", new object[] {
                        credentials,
                        parameters}, callback, asyncState);
        }
        
        public void EndConfigureServices(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void ConfigureServicesAsync(InstallationCredential credentials, StringPair[] parameters) {
            this.ConfigureServicesAsync(credentials, parameters, null);
        }
        
        public void ConfigureServicesAsync(InstallationCredential credentials, StringPair[] parameters, object userState) {
            if ((this.ConfigureServicesOperationCompleted == null)) {
                this.ConfigureServicesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfigureServicesOperationCompleted);
            }
            this.InvokeAsync("ConfigureServices", new object[] {
                        credentials,
                        parameters}, this.ConfigureServicesOperationCompleted, userState);
        }
        
        private void OnConfigureServicesOperationCompleted(object arg) {
            if ((this.ConfigureServicesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConfigureServicesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/ConfigureEmail", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ConfigureEmail(string server, int port, InstallationCredential credentials, string senderEmail, string adminEmail, StringPair[] parameters) {
            this.Invoke("ConfigureEmail", new object[] {
                        server,
                        port,
                        credentials,
                        senderEmail,
                        adminEmail,
                        parameters});
        }

        public System.IAsyncResult BeginConfigureEmail(string server, int port, InstallationCredential credentials, string senderEmail, string adminEmail, StringPair[] parameters, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConfigureEmail", new object[] {
                        server,
                        port,
                        credentials,
                        senderEmail,
                        adminEmail,
                        parameters}, callback, asyncState);
        }

        public void EndConfigureEmail(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        public void ConfigureEmailAsync(string server, int port, InstallationCredential credentials, string senderEmail, string adminEmail, StringPair[] parameters) {
            this.ConfigureEmailAsync(server, port, credentials, senderEmail, adminEmail, parameters, null);
        }

        public void ConfigureEmailAsync(string server, int port, InstallationCredential credentials, string senderEmail, string adminEmail, StringPair[] parameters, object userState) {
            if ((this.ConfigureEmailOperationCompleted == null)) {
                this.ConfigureEmailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfigureEmailOperationCompleted);
            }
            this.InvokeAsync("ConfigureEmail", new object[] {
                        server,
                        port,
                        credentials,
                        senderEmail,
                        adminEmail,
                        parameters}, this.ConfigureEmailOperationCompleted, userState);
        }

        private void OnConfigureEmailOperationCompleted(object arg) {
            if ((this.ConfigureEmailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConfigureEmailCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/ConfigureDatabase", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ConfigureDatabase(string server, string catalog, InstallationCredential credentials, int timeout, StringPair[] parameters) {
            this.Invoke("ConfigureDatabase", new object[] {
                        server,
                        catalog,
                        credentials,
                        timeout,
                        parameters});
        }
        
        public System.IAsyncResult BeginConfigureDatabase(string server, string catalog, InstallationCredential credentials, int timeout, StringPair[] parameters, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConfigureDatabase", new object[] {
                        server,
                        catalog,
                        credentials,
                        timeout,
                        parameters}, callback, asyncState);
        }

        public void EndConfigureDatabase(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void ConfigureDatabaseAsync(string server, string catalog, InstallationCredential credentials, int timeout, StringPair[] parameters) {
            this.ConfigureDatabaseAsync(server, catalog, credentials, timeout, parameters, null);
        }
        
        public void ConfigureDatabaseAsync(string server, string catalog, InstallationCredential credentials, int timeout, StringPair[] parameters, object userState) {
            if ((this.ConfigureDatabaseOperationCompleted == null)) {
                this.ConfigureDatabaseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfigureDatabaseOperationCompleted);
            }

            this.InvokeAsync("ConfigureDatabase", new object[] {
                        server,
                        catalog,
                        credentials,
                        timeout,
                        parameters}, this.ConfigureDatabaseOperationCompleted, userState);
        }
        
        private void OnConfigureDatabaseOperationCompleted(object arg) {
            if ((this.ConfigureDatabaseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConfigureDatabaseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/ConfigureDatabaseReporting", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ConfigureDatabaseReporting(InstallationCredential credentials, StringPair[] parameters) {
            this.Invoke("ConfigureDatabaseReporting", new object[] {
                        credentials,
                        parameters});
        }
        
        public System.IAsyncResult BeginConfigureDatabaseReporting(InstallationCredential credentials, StringPair[] parameters, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConfigureDatabaseReporting", new object[] {
                        credentials,
                        parameters}, callback, asyncState);
        }
        
        public void EndConfigureDatabaseReporting(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void ConfigureDatabaseReportingAsync(InstallationCredential credentials, StringPair[] parameters) {
            this.ConfigureDatabaseReportingAsync(credentials, parameters, null);
        }
        
        public void ConfigureDatabaseReportingAsync(InstallationCredential credentials, StringPair[] parameters, object userState) {
            if ((this.ConfigureDatabaseReportingOperationCompleted == null)) {
                this.ConfigureDatabaseReportingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfigureDatabaseReportingOperationCompleted);
            }
            this.InvokeAsync("ConfigureDatabaseReporting", new object[] {
                        credentials,
                        parameters}, this.ConfigureDatabaseReportingOperationCompleted, userState);
        }
        
        private void OnConfigureDatabaseReportingOperationCompleted(object arg) {
            if ((this.ConfigureDatabaseReportingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConfigureDatabaseReportingCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/ConfigureAgentSiteSettings", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ConfigureAgentSiteSettings(string agentSiteName, int sitePort, string certificateThumbprint) {
            this.Invoke("ConfigureAgentSiteSettings", new object[] {
                        agentSiteName,
                        sitePort,
                        certificateThumbprint});
        }
        
        public System.IAsyncResult BeginConfigureAgentSiteSettings(string agentSiteName, int sitePort, string certificateThumbprint, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConfigureAgentSiteSettings", new object[] {
                        agentSiteName,
                        sitePort,
                        certificateThumbprint}, callback, asyncState);
        }
        
        public void EndConfigureAgentSiteSettings(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void ConfigureAgentSiteSettingsAsync(string agentSiteName, int sitePort, string certificateThumbprint) {
            this.ConfigureAgentSiteSettingsAsync(agentSiteName, sitePort, certificateThumbprint, null);
        }
        
        public void ConfigureAgentSiteSettingsAsync(string agentSiteName, int sitePort, string certificateThumbprint, object userState) {
            if ((this.ConfigureAgentSiteSettingsOperationCompleted == null)) {
                this.ConfigureAgentSiteSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfigureAgentSiteSettingsOperationCompleted);
            }
            this.InvokeAsync("ConfigureAgentSiteSettings", new object[] {
                        agentSiteName,
                        sitePort,
                        certificateThumbprint}, this.ConfigureAgentSiteSettingsOperationCompleted, userState);
        }
        
        private void OnConfigureAgentSiteSettingsOperationCompleted(object arg) {
            if ((this.ConfigureAgentSiteSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConfigureAgentSiteSettingsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/PreConfigure", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PreConfigure() {
            this.Invoke("PreConfigure", new object[0]);
        }

        public System.IAsyncResult BeginPreConfigure(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("PreConfigure", new object[0], callback, asyncState);
        }

        public void EndPreConfigure(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        public void PreConfigureAsync() {
            this.PreConfigureAsync(null);
        }

        public void PreConfigureAsync(object userState) {
            if ((this.PreConfigureOperationCompleted == null)) {
                this.PreConfigureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPreConfigureOperationCompleted);
            }
            this.InvokeAsync("PreConfigure", new object[0], this.PreConfigureOperationCompleted, userState);
        }
        
        private void OnPreConfigureOperationCompleted(object arg) {
            if ((this.PreConfigureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PreConfigureCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/PostConfigure", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PostConfigure() {
            this.Invoke("PostConfigure", new object[0]);
        }

        public System.IAsyncResult BeginPostConfigure(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("PostConfigure", new object[0], callback, asyncState);
        }
        
        public void EndPostConfigure(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void PostConfigureAsync() {
            this.PostConfigureAsync(null);
        }
        
        public void PostConfigureAsync(object userState) {
            if ((this.PostConfigureOperationCompleted == null)) {
                this.PostConfigureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostConfigureOperationCompleted);
            }
            this.InvokeAsync("PostConfigure", new object[0], this.PostConfigureOperationCompleted, userState);
        }
        
        private void OnPostConfigureOperationCompleted(object arg) {
            if ((this.PostConfigureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostConfigureCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
         new public void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.brareza.com/XmlWebServices")]
    public class StringPair {
        
        private string firstField;
        
        private string secondField;
        
        public string First {
            get {
                return this.firstField;
            }
            set {
                this.firstField = value;
            }
        }
        
        public string Second {
            get {
                return this.secondField;
            }
            set {
                this.secondField = value;
            }
        }
    }
}
