using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using Brareza.Database;
using Brareza.NS.ContextManagement;

namespace Brareza.NS.ItemManagement
{
	/// <summary>
	/// An item stored in the admin database: a row of [Item] with its guid, its class (a row of
	/// [Class], which RegisterClass writes) and its state as XML.
	/// </summary>
	public class Item
	{
		private ItemLoadFlags _loadFlags;

		public Guid Guid { get; private set; }

		public static T GetItem<T>(Guid itemGuid) where T : Item
		{
			return GetItem<T>(itemGuid, ItemLoadFlags.None);
		}

		/// <summary>
		/// Creates the item as its registered class and reads its state. Null when there is no
		/// such item or it is not a T.
		/// </summary>
		public static T GetItem<T>(Guid itemGuid, ItemLoadFlags flags) where T : Item
		{
			string typeName, assemblyName, state;
			using (AdminDatabaseContext context = DatabaseContext<AdminDatabaseContext>.GetContext())
			{
				using (SqlCommand command = (SqlCommand)context.CreateCommand(
					"select c.[Type], c.[Assembly], i.[State] from [Item] i join [Class] c on c.[Guid] = i.[ClassGuid] where i.[Guid] = @Guid"))
				{
					command.Parameters.Add("@Guid", SqlDbType.UniqueIdentifier).Value = itemGuid;
					using (SqlDataReader reader = command.ExecuteReader())
					{
						if (!reader.Read())
							return null;
						typeName = reader.GetString(0);
						assemblyName = reader.GetString(1);
						state = reader.IsDBNull(2) ? null : reader.GetString(2);
					}
				}
			}

			Type type = System.Reflection.Assembly.Load(assemblyName).GetType(typeName, true);
			if (!typeof(T).IsAssignableFrom(type))
				return null;

			T item = (T)Activator.CreateInstance(type, true);
			item.Guid = itemGuid;
			item._loadFlags = flags;
			if (!String.IsNullOrEmpty(state))
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(state);
				item.OnFromXml(doc.DocumentElement);
			}
			return item;
		}

		/// <summary>
		/// Writes the item's state back; only an item loaded Writeable can be saved.
		/// </summary>
		public void Save()
		{
			if ((_loadFlags & ItemLoadFlags.Writeable) == 0)
				throw new InvalidOperationException("The item " + Guid + " was not loaded writeable and cannot be saved.");

			StringWriter text = new StringWriter();
			using (XmlTextWriter writer = new XmlTextWriter(text))
			{
				writer.WriteStartElement("item");
				writer.WriteAttributeString("guid", Guid.ToString());
				OnToXml(writer);
				writer.WriteEndElement();
			}

			using (AdminDatabaseContext context = DatabaseContext<AdminDatabaseContext>.GetContext(true))
			{
				using (SqlCommand command = (SqlCommand)context.CreateCommand("update [Item] set [State] = @State where [Guid] = @Guid"))
				{
					command.Parameters.Add("@State", SqlDbType.NText).Value = text.ToString();
					command.Parameters.Add("@Guid", SqlDbType.UniqueIdentifier).Value = Guid;
					command.ExecuteNonQuery();
				}
				context.Commit();
			}
		}

		/// <summary>
		/// Reads the item's state from its XML element; the base item keeps none.
		/// </summary>
		protected virtual void OnFromXml(XmlNode itemNode)
		{
		}

		/// <summary>
		/// Writes the item's state into its XML element; the base item keeps none.
		/// </summary>
		protected virtual void OnToXml(XmlTextWriter xmlBuilder)
		{
		}

		/// <summary>
		/// Runs the item's scheduled work; the base item has none.
		/// </summary>
		public virtual void OnSchedule(string identifier)
		{
		}

		/// <summary>
		/// Has no effect here. RegisterClass calls it after writing a product link.
		/// </summary>
		public static void InvalidateCachedItem(Guid itemGuid)
		{
		}
	}
}
