/*
 * Adds a comparison to the inherited Name and Value so FindItems can test a catalog item property,
 * such as Name Contains a given text.
 */
namespace Alvovio.Installation.ITAConfiguration {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A condition of FindItems on a catalog item property.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public class SearchCondition : Property {
        
        private ConditionEnum conditionField;
        
        private bool conditionSpecifiedField;
        
        public ConditionEnum Condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
            }
        }
        
        /// <summary>
        /// Condition is written only while this is true. Left false, the request carries no
        /// comparison for this condition even if Condition was set.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConditionSpecified {
            get {
                return this.conditionSpecifiedField;
            }
            set {
                this.conditionSpecifiedField = value;
            }
        }
    }
}
