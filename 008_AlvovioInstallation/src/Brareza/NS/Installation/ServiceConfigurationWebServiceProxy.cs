namespace Brareza.NS.Installation {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// Client of the NS ServiceConfigurationWebService; the installer only checks that it answers.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceConfigurationWebServiceSoap", Namespace="http://www.brareza.com/XmlWebServices")]
    public class ServiceConfigurationWebServiceProxy : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public ServiceConfigurationWebServiceProxy() {
            this.Url = "http://localhost/Brareza/NS/Services/ServiceConfigurationWebService.asmx";
        }
    }
}
