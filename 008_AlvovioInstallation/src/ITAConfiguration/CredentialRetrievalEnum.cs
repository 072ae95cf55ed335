/*
 * Tells the report server whether a data source prompts the user, uses a stored user name and
 * password, runs as the caller's Windows identity, or uses no credentials.
 */
namespace Alvovio.Installation.ITAConfiguration {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// How a data source gets its credentials.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public enum CredentialRetrievalEnum {
        
        Prompt,
        
        Store,
        
        Integrated,
        
        None,
    }
}
