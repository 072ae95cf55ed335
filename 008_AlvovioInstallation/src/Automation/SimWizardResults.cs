/*
 * Holds the outcome of a wizard run (its status, error text, and the products and packages it
 * handled) and writes it out as an XML report. Save serializes the object with XmlSerializer into
 * memory. It then passes that stream to XmlCommentSerializer, which adds comments from each
 * property's XmlCommentAttribute before the document is written to the file. InstallComponent
 * describes one product or package, with its GUID as element text and its state, type, comment and
 * product GUID as attributes.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Security.Permissions;
using Alvovio.Installation.Logging;
namespace Alvovio.Installation.Automation
{
    [Serializable]
    [XmlRoot("simResults")]
    public class SimWizardResults
    {
        string _result;
        string _error;

        public bool Save(string file)
        {
            try
            {
                LogActivity.ReportInfo(string.Format("Saving report to '{0}'", file));
                // Any exception in serializing, commenting or writing is caught below, so Save
                // reports failure through its false return instead of throwing.
                XmlSerializer serializer = new XmlSerializer(typeof(SimWizardResults));
                
                using (var stream = new MemoryStream())
                {
                    serializer.Serialize(stream, this);
                    // Rewinds the stream so the comment pass reads the XML from its start;
                    // otherwise the reader would begin at the end of the data just written.
                    stream.Seek(0, SeekOrigin.Begin);
                    // Add descriptive comments to the output xml to help
                    // the user to understand its elements
                    XmlCommentSerializer serializerComment = new XmlCommentSerializer(typeof(SimWizardResults));
                    serializerComment.InsertXmlComments(stream).Save(file);

                    Output.ReportInfo(string.Format("Saved report '{0}'", file));

                    LogActivity.ReportInfo("Report Saved Successfully");
                }

                return true;
            }
            catch (Exception ex)
            {
                Output.ReportInfo(string.Format("Failed to save report '{0}'", file));
                LogActivity.ReportException("Report failed to save", ex);
                return false;
            }
        }

        [XmlCommentAttribute("Resulting wizard process status")]
        [XmlElement("result")]
        public string WizardStatus
        {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// With no XmlElement attribute, the element takes the property's own name,
        /// WizardErrorMessage.
        /// </summary>
        [XmlCommentAttribute("Error description")]
        public string WizardErrorMessage
        {
            get { return _error; }
            set { _error = value; }
        }

        /// <summary>
        /// Backing list for Packages, created up front so callers can add entries without assigning
        /// a list first.
        /// </summary>
        List<InstallComponent> _packagesPackagedOrInstalled = new List<InstallComponent>();

        [XmlCommentAttribute("Status of products")]
        [XmlArray("products")]
        [XmlArrayItem("productInstallGuid")]
        public List<InstallComponent> Products
        {
            get { return _productsPackagedOrInstalled; }
            set { _productsPackagedOrInstalled = value; }
        }

        List<InstallComponent> _productsPackagedOrInstalled = new List<InstallComponent>();

        [XmlCommentAttribute("Status of the MSI or exe installation packages that the product(s) above are composed of")]
        [XmlArray("packages")]
        [XmlArrayItem("packageCode")]
        public List<InstallComponent> Packages
        {
            get { return _packagesPackagedOrInstalled; }
            set { _packagesPackagedOrInstalled = value; }
        }
    }

    [Serializable]
    public class InstallComponent
    {
        /// <summary>
        /// Needed by XmlSerializer when a report is read back.
        /// </summary>
        public InstallComponent() { }

        public InstallComponent(string guid, string comment, string state)
        {
            // The guid string must parse as a GUID, otherwise the constructor throws before state
            // and comment are set.
            _productGuid = new Guid(guid);
            _comment = comment;
            _state = state;
        }

        string _state;
        string _comment;

        Guid _productGuid;
        /// <summary>
        /// Kept as the raw string passed to the setter rather than as a Guid, so it is written back
        /// exactly as given.
        /// </summary>
        string _nsProductGuid;
        string _type;

        [XmlText]
        public Guid Value
        {
            get { return _productGuid; }
            set { _productGuid = value; }
        }

        [XmlAttribute("state")]
        public string State
        {
            get { return _state; }
            set { _state = value; }
        }

        [XmlAttribute("type")]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }


        [XmlAttribute("comment")]
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        [XmlAttribute("productGuid")]
        public string ProductGuid
        {
            get { return _nsProductGuid; }
            set
            {
                // The value is parsed only to test it. Null or malformed text throws, a value
                // equal to Guid.Empty is ignored and leaves the earlier value in place, and any
                // other value is stored unchanged.
                if (new Guid(value) != Guid.Empty)
                {
                    _nsProductGuid = value;
                }
            }
        }



    }



}
