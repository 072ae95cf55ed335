/*
 * Holds one catalog entry as the report server's ListChildren and FindItems return it.
 * XmlSerializer fills the three properties from the answer's elements in the report server
 * namespace.
 */
namespace Alvovio.Installation.ITAConfiguration {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// An item of the report server catalog (folder, report, data source ...).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public class CatalogItem {
        
        private string nameField;
        
        private string pathField;
        
        /// <summary>
        /// XmlSerializer matches the enum member name against the element text, so a kind the enum
        /// lacks makes reading the answer fail. A new item starts as Unknown.
        /// </summary>
        private ItemTypeEnum typeField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        public ItemTypeEnum Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }
}
