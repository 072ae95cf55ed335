/*
 * Carries a name and value pair for calls such as CreateFolder and CreateDataSource. XmlInclude
 * lets the serializer write a SearchCondition wherever a Property is declared, marking it with its
 * derived type.
 */
namespace Alvovio.Installation.ITAConfiguration {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A named property of a catalog item.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchCondition))]
    public class Property {
        
        private string nameField;
        
        private string valueField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <summary>
        /// Value is a string on the wire, whatever the property means to the server.
        /// </summary>
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
