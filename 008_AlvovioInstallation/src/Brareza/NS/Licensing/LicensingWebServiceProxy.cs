namespace Brareza.NS.Licensing {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using Alvovio.Installation;
    
    
    /// <summary>
    /// SOAP client of the NS licensing web service, on the NS web site the configuration
    /// parameters name (host, port, SSL).
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LicensingWebServiceSoap", Namespace="http://www.brareza.com/XmlWebServices")]
    public class LicensingWebServiceProxy : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public LicensingWebServiceProxy(NsConfigureParameters parameters) {
            this.Url = string.Format("{0}://{1}:{2}/Brareza/NS/Services/LicensingWebService.asmx",
                parameters.NsWebSiteSSL ? "https" : "http", parameters.NsWebSiteHost, parameters.NsWebSitePort);
        }
        
        /// <summary>
        /// The licence state of every product, as productLicenseInfo elements.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.brareza.com/XmlWebServices/GetLicenseStatus", RequestNamespace="http://www.brareza.com/XmlWebServices", ResponseNamespace="http://www.brareza.com/XmlWebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLicenseStatus() {
            object[] results = this.Invoke("GetLicenseStatus", new object[0]);
            return ((string)(results[0]));
        }
    }
}
