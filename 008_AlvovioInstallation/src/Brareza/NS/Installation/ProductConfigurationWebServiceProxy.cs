namespace Brareza.NS.Installation {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// Client of the NS ProductConfigurationWebService: configure, upgrade or unconfigure a product
    /// from its configuration file as a job on the server, and read the job's status by the handle
    /// the start returned.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ProductConfigurationWebServiceSoap", Namespace="http://www.brareza.com/XmlWebServices")]
    public class ProductConfigurationWebServiceProxy : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public ProductConfigurationWebServiceProxy() {
            this.Url = "http://localhost/Brareza/NS/Services/ProductConfigurationWebService.asmx";
        }
        
        /// <summary>
        /// Starts configuring the product of the file; sqlInstalled tells that its SQL has already
        /// been installed by the installer. Returns the job handle.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/ConfigureProduct", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConfigureProduct(string configFile, bool sqlInstalled) {
            object[] results = this.Invoke("ConfigureProduct", new object[] {
                        configFile,
                        sqlInstalled});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts upgrading the configuration of the product of the file; returns the job handle.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/UpgradeProduct", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpgradeProduct(string configFile, bool sqlInstalled) {
            object[] results = this.Invoke("UpgradeProduct", new object[] {
                        configFile,
                        sqlInstalled});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts removing the configuration of the product of the file; returns the job handle.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/UnconfigureProduct", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UnconfigureProduct(string configFile) {
            object[] results = this.Invoke("UnconfigureProduct", new object[] {
                        configFile});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/GetConfigurationStatus", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ProductConfigurationStatus GetConfigurationStatus(string handle) {
            object[] results = this.Invoke("GetConfigurationStatus", new object[] {
                        handle});
            return ((ProductConfigurationStatus)(results[0]));
        }
    }
}
