using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// Adds the XmlComment texts of a serialized type's members to its XML: each text becomes a
    /// comment in front of the element the member was written to, at every depth.
    /// </summary>
    public class XmlCommentSerializer
    {
        private readonly Type _rootType;

        public XmlCommentSerializer(Type rootType)
        {
            _rootType = rootType;
        }

        /// <summary>
        /// Reads the XML that XmlSerializer wrote for the root type and returns it with comments.
        /// </summary>
        public XmlDocument InsertXmlComments(Stream serialized)
        {
            XmlDocument document = new XmlDocument();
            document.Load(serialized);
            if (document.DocumentElement != null)
                InsertComments(document.DocumentElement, _rootType);
            return document;
        }

        private static void InsertComments(XmlElement element, Type type)
        {
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>().ToList())
            {
                MemberInfo member = FindMember(type, child.LocalName);
                if (member == null)
                    continue;
                foreach (XmlCommentAttribute comment in member.GetCustomAttributes(typeof(XmlCommentAttribute), false))
                {
                    element.InsertBefore(element.OwnerDocument.CreateComment(" " + comment.Text + " "), child);
                }
                Type memberType = MemberType(member);
                Type itemType = ItemType(memberType);
                if (itemType != null && member.IsDefined(typeof(XmlArrayAttribute), false))
                {
                    foreach (XmlElement item in child.ChildNodes.OfType<XmlElement>())
                        InsertComments(item, itemType);
                }
                else
                {
                    InsertComments(child, itemType ?? memberType);
                }
            }
        }

        /// <summary>
        /// The public field or property written under the element name (its XmlElement or XmlArray
        /// name, or its own name).
        /// </summary>
        private static MemberInfo FindMember(Type type, string elementName)
        {
            foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!(member is FieldInfo) && !(member is PropertyInfo))
                    continue;
                if (member.IsDefined(typeof(XmlIgnoreAttribute), false))
                    continue;
                string name = member.Name;
                XmlElementAttribute element = (XmlElementAttribute)Attribute.GetCustomAttribute(member, typeof(XmlElementAttribute));
                XmlArrayAttribute array = (XmlArrayAttribute)Attribute.GetCustomAttribute(member, typeof(XmlArrayAttribute));
                if (element != null && !string.IsNullOrEmpty(element.ElementName))
                    name = element.ElementName;
                else if (array != null && !string.IsNullOrEmpty(array.ElementName))
                    name = array.ElementName;
                if (name == elementName)
                    return member;
            }
            return null;
        }

        private static Type MemberType(MemberInfo member)
        {
            FieldInfo field = member as FieldInfo;
            return field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        /// <summary>
        /// The element type of an array or list, null for other types.
        /// </summary>
        private static Type ItemType(Type type)
        {
            if (type == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(type))
                return null;
            if (type.IsArray)
                return type.GetElementType();
            return type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
        }
    }
}
