/*
 * Scope argument of ListRoles: roles for the whole server, for catalog items, for models, or all
 * of them. It is written as the member name.
 */
namespace Alvovio.Installation.ITAConfiguration {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Which roles ListRoles returns.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public enum SecurityScopeEnum {
        
        System,
        
        Catalog,
        
        Model,
        
        All,
    }
}
