// Stands in for Brareza.NS.Configuration.ConfigurationSettings, the NS core settings, kept in an
// XML file: <coreSettings><setting key="..." value="..." /></coreSettings>.
using System.IO;
using System.Xml;

namespace Brareza.NS.Configuration
{
	public class ConfigurationSettings
	{
		private readonly string _file;

		public ConfigurationSettings(string file)
		{
			_file = file;
		}

		/// <summary>
		/// The value of the setting as text, or null when it is not set. Setting a value saves the
		/// file.
		/// </summary>
		public object this[string name]
		{
			get
			{
				XmlElement setting = Find(Load(), name);
				return setting == null ? null : setting.GetAttribute("value");
			}
			set
			{
				XmlDocument document = Load();
				XmlElement setting = Find(document, name);
				if (setting == null)
				{
					setting = document.CreateElement("setting");
					setting.SetAttribute("key", name);
					document.DocumentElement.AppendChild(setting);
				}
				setting.SetAttribute("value", value == null ? string.Empty : value.ToString());
				document.Save(_file);
			}
		}

		public string GetString(string name, string defaultValue)
		{
			object value = this[name];
			return value == null ? defaultValue : (string)value;
		}

		private XmlDocument Load()
		{
			XmlDocument document = new XmlDocument();
			if (File.Exists(_file))
			{
				document.Load(_file);
			}
			else
			{
				document.AppendChild(document.CreateElement("coreSettings"));
			}
			return document;
		}

		private static XmlElement Find(XmlDocument document, string name)
		{
			foreach (XmlElement setting in document.DocumentElement.SelectNodes("setting"))
			{
				if (setting.GetAttribute("key") == name)
				{
					return setting;
				}
			}
			return null;
		}
	}
}
