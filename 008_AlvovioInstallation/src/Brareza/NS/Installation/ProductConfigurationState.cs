namespace Brareza.NS.Installation {
    
    
    /// <summary>
    /// The state of a product configuration job on the NS. The order matters: a job is running
    /// while it is not past Acquired, and it has ended once it is Error or Complete.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.brareza.com/XmlWebServices")]
    public enum ProductConfigurationState {
        
        Unknown,
        
        Acquired,
        
        Error,
        
        Complete,
    }
}
