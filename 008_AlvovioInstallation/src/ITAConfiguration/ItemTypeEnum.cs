/*
 * Names the kinds of entries CatalogItem.Type can report. Unknown is the first member, value 0, so
 * a CatalogItem holds it until its type is set.
 */
namespace Alvovio.Installation.ITAConfiguration {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Kinds of catalog items.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public enum ItemTypeEnum {
        
        Unknown,
        
        Folder,
        
        Report,
        
        Resource,
        
        LinkedReport,
        
        DataSource,
        
        Model,
    }
}
