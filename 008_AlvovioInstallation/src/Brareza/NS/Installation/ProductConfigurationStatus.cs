namespace Brareza.NS.Installation {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Progress of a product configuration job: its state, the parts of the task it is running
    /// and the percentage done.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.brareza.com/XmlWebServices")]
    public class ProductConfigurationStatus {
        
        private ProductConfigurationState stateField;
        
        private string[] currentTaskField;
        
        private int percentCompleteField;
        
        public ProductConfigurationState State {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
        
        public string[] CurrentTask {
            get {
                return this.currentTaskField;
            }
            set {
                this.currentTaskField = value;
            }
        }
        
        public int PercentComplete {
            get {
                return this.percentCompleteField;
            }
            set {
                this.percentCompleteField = value;
            }
        }
    }
}
