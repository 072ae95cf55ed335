// Stands in for Brareza.NS.StandardItems.Backup.Common.SerializationHelper, which reads the
// description of backup providers and their content that the NS gives (the providers it can back
// up, or those saved in a backup):
// <providersGroups><providersGroup guid="" created="2024-01-31T10:00:00Z"><provider guid="" name=""
// description=""><content guid="" description="" shortDescription=""><summary title=""><value>
// </value></summary></content></provider></providersGroup></providersGroups>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Brareza.NS.StandardItems.Backup.Common
{
	public static class SerializationHelper
	{
		public static List<ProvidersGroupDescription> FromXMLProvidersContent(XmlDocument document)
		{
			List<ProvidersGroupDescription> groups = new List<ProvidersGroupDescription>();
			foreach (XmlNode groupNode in document.SelectNodes("//providersGroup"))
			{
				ProvidersGroupDescription group = new ProvidersGroupDescription
				{
					GroupGuid = Validator.GetInnerTextType<Guid>(Validator.GetRequiredAttribute(groupNode, "guid"), true, Guid.Empty),
					CreationTime = Validator.GetInnerTextType(groupNode.Attributes["created"], false, DateTime.MinValue)
				};
				foreach (XmlNode providerNode in groupNode.SelectNodes("provider"))
				{
					ProviderDataDescription provider = new ProviderDataDescription
					{
						Provider = Validator.GetInnerTextType<Guid>(Validator.GetRequiredAttribute(providerNode, "guid"), true, Guid.Empty),
						Name = Validator.GetInnerTextType(providerNode.Attributes["name"], false, string.Empty),
						Description = Validator.GetInnerTextType(providerNode.Attributes["description"], false, string.Empty)
					};
					foreach (XmlNode contentNode in providerNode.SelectNodes("content"))
					{
						ProviderContent content = new ProviderContent
						{
							ContentId = Validator.GetInnerTextType<Guid>(Validator.GetRequiredAttribute(contentNode, "guid"), true, Guid.Empty),
							ContentDescription = Validator.GetInnerTextType(contentNode.Attributes["description"], false, string.Empty),
							ContentDescriptionShort = Validator.GetInnerTextType(contentNode.Attributes["shortDescription"], false, string.Empty)
						};
						foreach (XmlNode summaryNode in contentNode.SelectNodes("summary"))
						{
							ProviderContent.Summary summary = new ProviderContent.Summary
							{
								Title = Validator.GetInnerTextType(summaryNode.Attributes["title"], false, string.Empty)
							};
							summary.Values.AddRange(summaryNode.SelectNodes("value").Cast<XmlNode>().Select(v => v.InnerText));
							content.ContentSummary.Add(summary);
						}
						provider.ProviderContentList.Add(content);
					}
					group.ProviderDataDescriptions.Add(provider);
				}
				groups.Add(group);
			}
			return groups;
		}
	}
}
