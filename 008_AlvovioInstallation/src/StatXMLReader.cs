/*
 * Parses a statistics XML file, nested as statistics, collector, statistic, value and instance
 * elements, into one IStatisticValue per statistic. Each level reads its element's attributes and
 * hands the children to the next reader. It passes them either as a subtree or as a fresh reader
 * over the element's outer XML, and logs a warning for any element it does not expect. Each
 * instance becomes a NamedValue, and each statistic's list is wrapped in a StatisticValue carrying
 * its collector GUID and the default product. ReadStatisticsXML is the file entry point: any parse
 * failure empties the result, flags it invalid and leaves a timestamped copy of the bad file.
 */
#region .Net Directives

using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Schema;

#endregion

#region Alvovio Directives
using Alvovio.Installation.Xml;
using Alvovio.Installation.Logging;
using Alvovio.Telemetry.Interfaces;
#endregion

namespace Alvovio.Installation
{
    /// <summary>
    /// Class for reading statistics xml files
    /// </summary>
    public sealed class StatXMLReader
    {
        public const string ELEMENT_STATISTICS = "statistics";
        public const string ELEMENT_COLLECTOR = "collector";
        public const string ELEMENT_STATISTIC = "statistic";
        public const string ELEMENT_VALUE = "value";
        public const string ELEMENT_INSTANCE = "instance";

        public const string ATTRIBUTE_STATISTICS_VERSION = "version";
        public const string ATTRIBUTE_COLLECTOR_GUID = "guid";
        public const string ATTRIBUTE_STATISTIC_NAME = "name";
        public const string ATTRIBUTE_STATISTIC_STATE = "state";
        public const string ATTRIBUTE_VALUE_INSTANCES = "instances";
        public const string ATTRIBUTE_INSTANCE_NAME = "name";
        public const string ATTRIBUTE_INSTANCE_VALUE = "value";

        /// <summary>
        /// basic marker for statistics xml parsing
        /// </summary>
        /// <param name="path">path of the statistics xml file</param>
        /// <returns>list of statistic values, or empty list of errors have been detected</returns>
        public List<IStatisticValue> ReadStatisticsXML(string path, out bool isValid)
        {
            // isValid stays true unless reading throws.
            isValid = true;
            List<IStatisticValue> list = new List<IStatisticValue>();
            try
            {
                using (XmlTextReader reader = new XmlTextReader(path))
                {
                    // With no resolver, external entities and DTDs are not fetched.
                    reader.XmlResolver = null;
                    list = ReadStatXml(reader);
                }

            }
            catch (System.Exception)
            {
                LogActivity.ReportWarning("Xml file is invalid, view logs for more details");
                // The copy goes to "<name>_<MMddyyyyHHmmss>_invalid.xml" beside the original,
                // which is left in place.
                File.Copy(path, string.Format(Path.GetDirectoryName(path) + @"\{0}",
                 String.Format(Path.GetFileNameWithoutExtension(path) + "_{0}_invalid.xml",
                 DateTime.UtcNow.ToString("MMddyyyyHHmmss"))));
                //clear list of invalid values
                list.Clear();
                isValid = false;
            }

            return list;
        }

        // SEQUENCE STATISTICS -> COLLECTOR -> STATISTIC -> VALUE
        public List<IStatisticValue> ReadStatXml(XmlReader xmlReader)
        {
            // throw error if stream is null
            if (xmlReader == null)
            {
                throw new System.ArgumentNullException("xmlReader");
            }

            // If several statistics elements appear, each replaces the list built from the one
            // before, so only the last is returned.
            List<IStatisticValue> statisticValueList = new List<IStatisticValue>();

            while (xmlReader.Read())
            {
                // MoveToContent skips whitespace, comments and processing instructions, so the
                // name test sees the next element or text.
                xmlReader.MoveToContent();

                // process nodes differently dependent on type
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlReader.Name == ELEMENT_STATISTICS)
                    {
                        if (xmlReader.HasAttributes == false)
                        {
                            XmlValidationException.ElementHasNoAttributes(ELEMENT_STATISTICS);
                        }
                        else
                        {
                            // ReadOuterXml copies the whole element and moves the outer reader
                            // past it, so this loop does not see its children again.
                            statisticValueList = ReadCollector(XmlReader.Create(new StringReader(xmlReader.ReadOuterXml())));
                        }
                    }
                    else
                    {
                        LogActivity.ReportWarning(string.Format("unexpected element <{0}> occured", xmlReader.Name));
                    }
                }
            }

            return statisticValueList;
        }

        /// <summary>
        /// The first Read positions the reader on the statistics element. Each collector's
        /// statistics become values tagged with that collector's GUID and a null product, so
        /// StatisticValue supplies its default product.
        /// </summary>
        private List<IStatisticValue> ReadCollector(XmlReader xmlReader)
        {
            List<IStatisticValue> statistValueList = new List<IStatisticValue>();

            // move pointer forward to first child node
            xmlReader.Read();

            // parse statistics version
            string statisticsVersion = (string)Reader.GetAttributeValue(ATTRIBUTE_STATISTICS_VERSION, xmlReader, typeof(string), true);

            // ReadStatistic fills this through ref before each collector's values are built.
            System.Guid statisticCollectorId = System.Guid.Empty;

            while (xmlReader.Read())
            {
                // continue the loop until we find an element of 'this' type
                xmlReader.MoveToContent();

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlReader.Name == ELEMENT_COLLECTOR)
                    {
                        if (xmlReader.HasAttributes == false)
                        {
                            XmlValidationException.ElementHasNoAttributes(ELEMENT_COLLECTOR);
                        }
                        else
                        {
                            Dictionary<string, List<NamedValue>> dictionary = new Dictionary<string, List<NamedValue>>();
                            // ReadSubtree limits ReadStatistic to this collector's element.
                            dictionary = ReadStatistic(xmlReader.ReadSubtree(), ref statisticCollectorId);

                            // add the collection of statistics to the controller
                            foreach (string statisticName in dictionary.Keys)
                            {
                                // pass to controller
                                statistValueList.Add(new StatisticValue(statisticName, null, statisticCollectorId, dictionary[statisticName]));
                            }
                        }
                    }
                    else
                    {
                        LogActivity.ReportWarning(string.Format("unexpected element <{0}> occured", xmlReader.Name));
                    }
                }
            }

            return statistValueList;
        }

        /// <summary>
        /// Reads the collector GUID and maps each statistic name, with spaces removed, to its
        /// instance list; for example, "Disk Free" becomes the key "DiskFree". When two statistics
        /// map to the same key, the first is kept.
        /// </summary>
        private Dictionary<string,List<NamedValue>> ReadStatistic(XmlReader xmlReader, ref System.Guid collectorGuid) 
        {
            Dictionary<string, List<NamedValue>> statisticNamedValues = new Dictionary<string, List<NamedValue>>();

            // move pointer forward to first child node
            xmlReader.Read();

            // throw error if guid does not exist
            collectorGuid = (System.Guid)Reader.GetAttributeValue(ATTRIBUTE_COLLECTOR_GUID, xmlReader, typeof(System.Guid), true);

            while (xmlReader.Read())
            {
                // continue the loop until we find an element of 'this' type
                xmlReader.MoveToContent();

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlReader.Name == ELEMENT_STATISTIC)
                    {
                        if (xmlReader.HasAttributes == false)
                        {
                            XmlValidationException.ElementHasNoAttributes(ELEMENT_STATISTIC);
                        }
                        else
                        {
                            // get name
                            string name = (string)Reader.GetAttributeValue(ATTRIBUTE_STATISTIC_NAME, xmlReader, typeof(string), true);

                            //read state
                            string state = (string)Reader.GetAttributeValue(ATTRIBUTE_STATISTIC_STATE, xmlReader, typeof(string), true);
                            try
                            {
                                // The case-insensitive parse only checks that state names a
                                // ValueStatus; a failing value goes to
                                // XmlValidationException.AttributeHasInvalidValue.
                                ValueStatus status = (ValueStatus)System.Enum.Parse(typeof(ValueStatus), state, true); // throws exception and doesn't get out of this class if not right
                                
                            }
                            catch (System.Exception e)
                            {
                                XmlValidationException.AttributeHasInvalidValue(ATTRIBUTE_STATISTIC_STATE, state, "Value is not in range", e);
                            }

                            // move pointer to read value children
                            xmlReader.Read();
                            // After one Read and MoveToContent, the reader sits on the statistic's
                            // first child content, whose outer XML goes to ReadValue.
                            xmlReader.MoveToContent();
                            // read values
                            List<NamedValue> values = ReadValue(XmlReader.Create(new StringReader(xmlReader.ReadOuterXml())));
                            //add named values to this sattistics list
                            if (statisticNamedValues.ContainsKey(name.Replace(" ",""))== false)
                            {
                                statisticNamedValues.Add(name.Replace(" ",""), values);
                            }
                        }
                    }
                    else
                    {
                        LogActivity.ReportWarning(string.Format("unexpected element <{0}> occured", xmlReader.Name));
                    }
                }
            }
            return statisticNamedValues;
        }

        /// <summary>
        /// Returns the instances of the value element. ReadInstance is given this same reader and
        /// reads it to the end, so after one value element this loop has nothing left. A value with
        /// no instance children gives an empty list, which StatisticValue reports as Unavailable.
        /// </summary>
        private List<NamedValue> ReadValue(XmlReader xmlReader)
        {
            List<NamedValue> instance = new List<NamedValue>();
          
            while(xmlReader.Read()){
                // continue the loop until we find an element of 'this' type
                xmlReader.MoveToContent();

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlReader.Name == ELEMENT_VALUE)
                    {
                        if (xmlReader.HasAttributes == false)
                        {
                            XmlValidationException.ElementHasNoAttributes(ELEMENT_VALUE);
                        }
                        else
                        {
                            string instances = (string)Reader.GetAttributeValue(ATTRIBUTE_VALUE_INSTANCES, xmlReader, typeof(string), true);

                            // read every value
                            instance = ReadInstance(xmlReader);
                        }
                    }
                    else
                    {
                        LogActivity.ReportWarning(string.Format("unexpected element <{0}> occured", xmlReader.Name));
                    }
                }
            }

            return instance;
        }

        /// <summary>
        /// Builds a NamedValue from the name and value attributes of each instance element, up to
        /// the end of the reader.
        /// </summary>
        List<NamedValue> ReadInstance(XmlReader xmlReader)
        {
            List<NamedValue> namedValues = new List<NamedValue>();
          
            while (xmlReader.Read())
            {
                // continue the loop until we find an element of 'this' type
                xmlReader.MoveToContent();

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlReader.Name == ELEMENT_INSTANCE)
                    {
                        if (xmlReader.HasAttributes == false)
                        {
                            XmlValidationException.ElementHasNoAttributes(ELEMENT_INSTANCE);
                        }
                        else
                        {
                            // read name and value
                            string name = (string)Reader.GetAttributeValue(ATTRIBUTE_INSTANCE_NAME, xmlReader, typeof(string), true);
                            string value = (string)Reader.GetAttributeValue(ATTRIBUTE_INSTANCE_VALUE, xmlReader, typeof(string), true);

                            // pass to controller
                            NamedValue nValue = new NamedValue
                                {
                                    Name = name,
                                    Value = value
                                };

                            namedValues.Add(nValue);
                        }
                    }
                    else
                    {
                        LogActivity.ReportWarning(string.Format("Unexpected element <{0}> occured", xmlReader.Name));
                    }
                }
            }
            return namedValues;
        }
    }
}
