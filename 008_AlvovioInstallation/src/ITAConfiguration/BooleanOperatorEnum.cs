namespace Alvovio.Installation.ITAConfiguration {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// How the conditions of a search combine.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public enum BooleanOperatorEnum {
        
        And,
        
        Or,
    }
}
