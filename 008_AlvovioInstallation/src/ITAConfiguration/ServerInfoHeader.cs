/*
 * Receives the edition and version the report server puts in the header of its answers. As a
 * SoapHeader subclass it is filled by the SOAP client, and ReportingService2005 exposes the latest
 * one through ServerInfoHeaderValue.
 */
namespace Alvovio.Installation.ITAConfiguration {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// SOAP header with which the report server tells its edition and version in every answer.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices", IsNullable=false)]
    public class ServerInfoHeader : System.Web.Services.Protocols.SoapHeader {
        
        private string reportServerEditionField;
        
        private string reportServerVersionField;
        
        /// <summary>
        /// Both values are strings as sent and stay null when the answer leaves them out; any
        /// version comparison must parse them first.
        /// </summary>
        public string ReportServerEdition {
            get {
                return this.reportServerEditionField;
            }
            set {
                this.reportServerEditionField = value;
            }
        }
        
        public string ReportServerVersion {
            get {
                return this.reportServerVersionField;
            }
            set {
                this.reportServerVersionField = value;
            }
        }
    }
}
