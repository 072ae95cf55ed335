/*
 * Imports class definitions and SQL scripts from product XML into the admin database, and reads
 * items back by class. For each class element, ImportClassNodes calls RegisterClass. RegisterClass
 * writes the class row, the product replication flag and the hierarchy direction through
 * ItemDataAccessLayer, then rebuilds the class's [ClassInterface] and [ClassBaseClass] rows,
 * either by reflection or from the element's children, and commits. SQL import runs each CDATA
 * script, or for a named SQL object only the statements that match whether the object already
 * exists. During install or upgrade with suppression on, SQL failures are collected and logged
 * instead of thrown. GetGuidsByClassAsSet and GetItemsByClass read through [ClassBaseClass], so
 * they depend on the rows written at registration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Collections;
using Brareza.Diagnostics.Logging;
using Brareza.Diagnostics.Utility;
using Brareza.NS;
using Brareza.NS.ContextManagement;
using Brareza.NS.Exceptions;
using Brareza.NS.ItemManagement.DataAccessLayer;
using Brareza.NS.Utilities;
using Brareza.NS.Serialization;
using Brareza.NS.DataAccessLayer;
using Brareza.Database;
using Brareza.Common.Collections.Generic;
using Brareza.Profiling.CodeProfiling;
using Brareza.NS.Installation;
using Brareza.NS.Installation.Bulk.Installers.Core;

namespace Brareza.NS.ItemManagement
{
	public class ItemHelper
	{
		/// <summary>
		/// A product guid passed in wins; otherwise it is read from the item's productGuid or
		/// solutionGuid child. If neither source gives a guid, the classes are not installed and
		/// nothing is logged.
		/// </summary>
		internal static void ImportClasses(XmlNode itemNode, Guid? prodGuid = null)
		{
				XmlNodeList classNodes = itemNode.SelectNodes("classes/class");
				if (classNodes != null && classNodes.Count > 0)
				{
					if (!prodGuid.HasValue)
					{
						// Get the product guid from the item node. Support "productGuid" to replace "solutionGuid".
						XmlNode guidNode = GetProductGuidNode(itemNode);
						if (guidNode != null)
						{
							// new Guid throws FormatException if the text is not a guid; nothing
							// in this method catches it.
							prodGuid = new Guid(guidNode.InnerText);
						}
					}

					if (prodGuid.HasValue)
					{
						CoreInstaller.InstallClassNodes(classNodes, prodGuid.Value);
					}
				}
		}

		// Support "productGuid" to replace "solutionGuid".
		internal static XmlNode GetProductGuidNode( XmlNode itemNode )
		{
			// productGuid is tried first, so when both children exist, solutionGuid is ignored.
			XmlNode guidNode	= itemNode.SelectSingleNode( "productGuid" );
			if ( guidNode == null )
				guidNode		= itemNode.SelectSingleNode( "solutionGuid" );
			return guidNode;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static void ImportClassNodes(XmlNodeList nodes)
		{
			// Guid.Empty as the product means RegisterClass writes no product replication row.
			ImportClassNodes(nodes, Guid.Empty);
		}


		public static void ImportClassNodes(XmlNodeList nodes, Guid productGuid)
		{
			// A null list is logged and thrown; an empty list simply does nothing.
			if (nodes == null)
			{
				EventLog.ReportError("The specified nodes parameter is null",LogCategory);
				throw new ArgumentNullException("nodes", "The specified nodes parameter is null");
			}

			foreach (XmlNode node in nodes)
			{
				XmlAttributeCollection attrs = node.Attributes;
				// XmlNode.Attributes is null for non-element nodes such as text or comments, so
				// those are skipped without a warning.
				if (attrs != null)
				{
					// Every failure for one element is caught below and logged, including a guid
					// string that will not parse or a replicable value that bool.Parse rejects.
					// The remaining elements still register.
					try
					{
						string strClassGuid = "";
						string strClassAssembly = "";
						string strClassType = "";
						string strAutoConfigure = "";
						string strReplicable = "";
						int hierarchyDirection = 0;
						// Unknown attribute names are ignored; if a name repeats, the last value
						// wins.
						foreach (XmlAttribute attr in attrs)
						{
							switch (attr.Name)
							{
								case "guid":
									{
										strClassGuid = attr.Value;
										break;
									}
								case "assembly":
									{
										strClassAssembly = attr.Value;
										break;
									}
								case "type":
									{
										strClassType = attr.Value;
										break;
									}
								case "autoConfigure":
									{
										strAutoConfigure = attr.Value;
										break;
									}
								case "replicable":
									{
										strReplicable = attr.Value;
										break;
									}
								case "hierarchyDirection":
									{
										// Matching is case-insensitive: "Both" gives 3 and
										// "NotSupported" gives 128. Any other text leaves 0, for
										// which RegisterClass writes no direction row.
										switch (attr.Value.ToLower())
										{
											case "notsupported": hierarchyDirection = 128; break;
											case "up": hierarchyDirection = 1; break;
											case "down": hierarchyDirection = 2; break;
											case "both": hierarchyDirection = 3; break;
										}
										break;
									}
							}
						}
						// guid, assembly and type are all required; an element missing any of them
						// is warned about and skipped.
						if (strClassGuid.Length == 0 || strClassAssembly.Length == 0 || strClassType.Length == 0)
						{
							EventLog.ReportWarning("The specified class element is invalid:\n" + node.OuterXml, "ImportHelper");
							continue;
						}

						// Replicable defaults to true if not specified
						if( strReplicable == "" )
							strReplicable = "true";
						
						Guid guidClass = new Guid(strClassGuid);

						// autoConfigure is false only for the text "false", in any case. In that
						// case the element itself is passed, so interfaces and base classes are
						// read from its child nodes. Empty or any other text reflects over the
						// loaded type instead.
						if (strAutoConfigure == "")
							RegisterClass(guidClass, strClassAssembly,strClassType,true, null, productGuid, bool.Parse(strReplicable), hierarchyDirection);
						else if (strAutoConfigure.ToLower() == "false")
							RegisterClass(guidClass, strClassAssembly, strClassType, false, node, productGuid, bool.Parse(strReplicable), hierarchyDirection);
						else
							RegisterClass(guidClass, strClassAssembly, strClassType, true, null, productGuid, bool.Parse(strReplicable), hierarchyDirection);
					}
					catch (Exception e)
					{
						EventLog.ReportException(EventLog.SEVERITY_ERROR, "Failed to register item class:\n" + node.OuterXml, LogCategory, e);
					}
				}
			}
		}

		/// <summary>
		/// The shorter overloads fill in these defaults: configure from reflection, no XML node, no
		/// product, replicable true, and direction 0 (none recorded).
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static void RegisterClass(Guid classGuid, string assembly, string type)
		{
			RegisterClass(classGuid, assembly, type, true, null, Guid.Empty, true, 0);
		}


		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static void RegisterClass(Guid classGuid, string assembly, string type, Guid productGuid, bool replicable)
		{
			RegisterClass(classGuid, assembly, type, true, null, productGuid, replicable, 0);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static void RegisterClass(Guid classGuid, string assembly, string type, bool autoConfigure, XmlNode parentNode)
		{
			RegisterClass(classGuid, assembly, type, autoConfigure, parentNode, Guid.Empty, true, 0);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static void RegisterClass(Guid classGuid, string assembly, string type, bool autoConfigure, XmlNode parentNode, Guid productGuid, bool replicable)
		{
			RegisterClass(classGuid, assembly, type, autoConfigure, parentNode, productGuid, replicable, 0);
		}

		/// <summary>
		/// Runs the whole registration in one context opened with GetContext(true). Any exception,
		/// from validation through the nested interface and base-class imports, is caught at the
		/// end and logged with the class, assembly and type, not passed to the caller.
		/// </summary>
		public static void RegisterClass(Guid classGuid, string assembly, string type, bool autoConfigure, XmlNode parentNode, Guid productGuid, bool replicable, int hierarchyDirection)
		{
			try
			{
				if (assembly.Length == 0 || type.Length == 0 || classGuid == Guid.Empty)
				{
					throw new AeXException(string.Format("Invalid class definition : {0} , {1} {2}", classGuid, assembly, type));
				}

				if (autoConfigure)
				{
					// This check runs only when configuring from reflection. The runtime GUID must
					// equal classGuid because ImportClassInterfaces and ImportClassBaseClasses key
					// their rows by that runtime GUID, not by the classGuid argument.
					System.Reflection.Assembly a = System.Reflection.Assembly.Load(assembly);
					if (a.GetType(type).GUID != classGuid)
					{
						throw new AeXException(string.Format("The item's GetType().GUID is different from the specified GUID for registration. Assembly:{0} Type:{1}", assembly, type));
					}
				}

				using (AdminDatabaseContext context = DatabaseContext<AdminDatabaseContext>.GetContext(true))
				{
					ItemDataAccessLayer accessLayer = ItemDataAccessLayer.Instance;
					accessLayer.spClassInsUpd(classGuid, type, assembly);
					if (EventLog.IsProfile)
					{
						EventLog.ReportProfile("Class registered: "
							+ "classGuid[" + classGuid + "], "
							+ "assembly[" + assembly + "], "
							+ "type[" + type + "], "
							+ "replicable[" + replicable.ToString() + "], "
							+ "hierarchyDirection[" + hierarchyDirection + "]"
							);
					}
					// Replication is recorded only for a real product, and the product's cached
					// item is invalidated after its flag is written.
					if (productGuid != Guid.Empty)
					{
						accessLayer.spClassProductReplicationInsUpd(classGuid, productGuid, replicable);
						Item.InvalidateCachedItem(productGuid);
					}

					// Register the HierarchyDirection of each class.
					// Direction: 1=Up, 2=Down, 3=Both, 128=Not supported (stored as 0)
					if (hierarchyDirection == 1 ||
						hierarchyDirection == 2 ||
						hierarchyDirection == 3 ||
						hierarchyDirection == 128)
					{
						// Any other value, including the default 0, makes no call here, so an
						// existing direction row is left as it was.
						accessLayer.spHierarchyClassDirectionInsUpd(classGuid, hierarchyDirection == 128 ? 0 : hierarchyDirection);
					}

					// Both imports receive the same autoConfigure and parentNode. With
					// autoConfigure false, parentNode must have interfaces and baseClasses
					// children; otherwise SelectSingleNode returns null and the import fails into
					// the catch below.
					ImportClassInterfaces(assembly, type, autoConfigure, parentNode);
					ImportClassBaseClasses(assembly, type, autoConfigure, parentNode);
					// Commit is reached only if every step above succeeded; an exception skips it
					// and goes straight to the log.
					context.Commit();
				}
			}
			catch (Exception e)
			{
				string msg = "Failed to register item class:\n class=" + classGuid + ", assembly=" + assembly + ", type=" + type;
				EventLog.ReportException(EventLog.SEVERITY_ERROR, msg, LogCategory, e);
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static void RegisterClass(Type type)
		{
			// Passes the type's own GUID, assembly full name and full name; the auto-configure
			// check then compares that GUID with the GUID of the type it loads back by name.
			RegisterClass(type.GUID, type.Assembly.FullName, type.FullName, true, null, Guid.Empty, true, 0);
		}


		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static void RegisterClass(Type type, bool autoConfigure, XmlNode parentNode)
		{
			RegisterClass(type.GUID, type.Assembly.FullName, type.FullName, autoConfigure, parentNode);
		}


		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static void ImportClassBaseClasses(string strClassAssembly, string strClassType)
		{
				ImportClassBaseClasses(strClassAssembly,strClassType,true,null);
		}


		/// <summary>
		/// Replaces the class's [ClassBaseClass] rows in one batch: a delete followed by one insert
		/// per base class, built into a single command text with numbered parameters and executed
		/// once. Any failure is rethrown wrapped in AeXException.
		/// </summary>
		public static void ImportClassBaseClasses(string strClassAssembly, string strClassType, bool autoConfigure, XmlNode parentNode)
		{
			try
			{
				StringBuilder strSQL = new StringBuilder(2048);
				strSQL.Append("delete from [ClassBaseClass] where [ClassGuid]=@ClassGuid ");
				
				Guid classGuid;
				if (autoConfigure )
				{
					System.Type baseType = System.Reflection.Assembly.Load(strClassAssembly).GetType(strClassType);
					classGuid = baseType.GUID;
					Type t = baseType;

					// Walks from the class itself at depth 0 up through BaseType until null. For
					// class C : B this inserts C at depth 0, B at 1 and Object at 2, so every
					// class lists itself and each of its ancestors.
					int i = 0;
					using (AdminDatabaseContext context = DatabaseContext<AdminDatabaseContext>.GetContext())
					{
						using (SqlCommand m_baseClassInsert = (SqlCommand)context.CreateCommand())
						{
							while (t != null)
							{
								// Warns for types outside System namespaces that do not declare
								// GuidAttribute themselves.
								if (!t.Namespace.StartsWith("System") && !IsGuidCustomAttribute(t))
									EventLog.ReportWarning(String.Format("{0} class definition does not have the custom Guid attribute defined. It must be defined!", t.FullName));

								string sParam = String.Format("@BaseClassGuid{0}", i);
								strSQL.Append(String.Format("insert into [ClassBaseClass] ([ClassGuid], [BaseClassGuid], [Depth]) " +
									"values (@ClassGuid, {0}, {1}) ", sParam, i));

								m_baseClassInsert.Parameters.Add(sParam, SqlDbType.UniqueIdentifier).Value = t.GUID;
								t = t.BaseType;
								i++;
							}
							// @ClassGuid is added after the loop, but the delete and every insert
							// reference it, so it must be in place before ExecuteNonQuery.
							m_baseClassInsert.Parameters.Add("@ClassGuid", SqlDbType.UniqueIdentifier).Value = classGuid;
							m_baseClassInsert.CommandText = strSQL.ToString();
							m_baseClassInsert.ExecuteNonQuery();
						}
					}
				}
				else
				{
					// On the XML path, the depth and guid come from each baseClass child, and the
					// depth also names the parameter: depth 1 becomes @BaseClassGuid1. The class
					// guid comes from the element's guid attribute.
					XmlNodeList baseClassNodes = parentNode.SelectSingleNode("baseClasses").SelectNodes("./baseClass");
					classGuid = new Guid(parentNode.Attributes["guid"].Value);

					using (AdminDatabaseContext context = DatabaseContext<AdminDatabaseContext>.GetContext())
					{
						using (SqlCommand m_baseClassInsert = (SqlCommand)context.CreateCommand())
						{
							foreach (XmlNode aBaseClassNode in baseClassNodes)
							{
								int depth = Int32.Parse(aBaseClassNode.Attributes["depth"].Value);
								Guid baseClassGuid = new Guid(aBaseClassNode.Attributes["guid"].Value);
									
								string sParam = String.Format("@BaseClassGuid{0}", depth);
								strSQL.Append(String.Format("insert into [ClassBaseClass] ([ClassGuid], [BaseClassGuid], [Depth]) " +
									"values (@ClassGuid, {0}, {1}) ", sParam, depth));
								m_baseClassInsert.Parameters.Add(sParam, SqlDbType.UniqueIdentifier).Value = baseClassGuid;
							}

							m_baseClassInsert.Parameters.Add("@ClassGuid", SqlDbType.UniqueIdentifier).Value = classGuid;
							m_baseClassInsert.CommandText = strSQL.ToString();
							m_baseClassInsert.ExecuteNonQuery();
						}
					}
				}
			}
			catch (Exception e)
			{
				throw new AeXException("Unable to update entries into the ClassBaseClass table", e);
			}
		}

		/// <summary>
		/// True when the type itself, not an inherited declaration, carries GuidAttribute.
		/// </summary>
		private static bool IsGuidCustomAttribute(Type baseType)
		{
			try
			{
				Object[] o = baseType.GetCustomAttributes(typeof(GuidAttribute), false);
				return o.Length == 0 ? false : true;
			}
			catch(AeXException axe)
			{
				EventLog.ReportException("Failed to get Base Type attribute for: " + baseType, axe);
			}
			return true;
		}


		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static void ImportClassInterfaces(string strClassAssembly, string strClassType)
		{
			ImportClassInterfaces(strClassAssembly,strClassType,true,null);
		}


		/// <summary>
		/// Replaces the class's [ClassInterface] rows: it deletes all rows for the class, then
		/// inserts one row per interface. Reflection uses Type.GetInterfaces, which also returns
		/// interfaces inherited from base classes. The XML path takes the guid of each
		/// interfaces/interface child. Any failure is rethrown wrapped in AeXException.
		/// </summary>
		public static void ImportClassInterfaces(string strClassAssembly, string strClassType, bool autoConfigure, XmlNode parentNode)
		{
			try
			{
				System.Type[] interfaceTypes = null;
				Guid classGuid;
				ArrayList interfaces = null;

				if (autoConfigure)
				{
					System.Reflection.Assembly a = System.Reflection.Assembly.Load(strClassAssembly);
					Type classType = a.GetType(strClassType);
					classGuid = classType.GUID;
					interfaceTypes = classType.GetInterfaces();
				}
				else
				{
					XmlNodeList interfaceNodes = parentNode.SelectSingleNode("interfaces").SelectNodes("./interface");
					classGuid = new Guid(parentNode.Attributes["guid"].Value);
					interfaces = new ArrayList();
					foreach (XmlNode interfaceNode in interfaceNodes)
					{
						interfaces.Add(new Guid(interfaceNode.Attributes["guid"].Value));
					}

				}

				using (AdminDatabaseContext context = DatabaseContext<AdminDatabaseContext>.GetContext())
				{
					SqlCommand deleteCommand = (SqlCommand)context.CreateCommand("delete from [ClassInterface] where [ClassGuid]=@ClassGuid");
					deleteCommand.Parameters.Add("@ClassGuid", SqlDbType.UniqueIdentifier).Value = classGuid;
					deleteCommand.ExecuteNonQuery();

					SqlCommand insertCommand = (SqlCommand)context.CreateCommand(@"
							insert into [ClassInterface] ([ClassGuid], [InterfaceGuid])
								values (@ClassGuid, @InterfaceGuid) ");

					SqlParameter aClassGuidParameter = insertCommand.Parameters.Add("@ClassGuid", SqlDbType.UniqueIdentifier);
					SqlParameter aInterfaceGuidParameter = insertCommand.Parameters.Add("@InterfaceGuid", SqlDbType.UniqueIdentifier);
					// Prepared once, then executed per interface with only @InterfaceGuid changed.
					// A class with no interfaces ends up with just the delete.
					insertCommand.Prepare();

					aClassGuidParameter.Value = classGuid;
					if (autoConfigure)
					{
						foreach (Type interfaceType in interfaceTypes)
						{
							aInterfaceGuidParameter.Value = interfaceType.GUID;
							insertCommand.ExecuteNonQuery();
						}
					}
					else
					{
						foreach (Guid interfaceGuid in interfaces)
						{
							aInterfaceGuidParameter.Value = interfaceGuid;
							insertCommand.ExecuteNonQuery();
						}
					}
				}
			}
			catch (Exception e)
			{
				throw new AeXException("Unable to update entries into the ClassInterface table", e);
			}
		}

		/// <summary>
		/// Logs only when profiling is on, passing the SQL through SafeMax with a limit of 1024.
		/// </summary>
		private static void LogSqlExecute(string sql)
		{
			if (!EventLog.IsProfile)
				return;

			EventLog.ReportProfile("Executing SQL: \n" + NsResponseOps.SafeMax(sql, 1024, true), "ItemHelper");
		}

		/// <summary>
		/// Run before each script when the SqlObjectResetConnectionSettings parameter is present,
		/// so every script starts from these session options instead of whatever an earlier script
		/// set.
		/// </summary>
		private static readonly string ResetConnectionSettingsSql = @"SET QUOTED_IDENTIFIER ON
SET ARITHABORT ON
SET NUMERIC_ROUNDABORT OFF
SET ANSI_WARNINGS ON
SET ANSI_PADDING ON
SET ANSI_NULLS ON
SET CONCAT_NULL_YIELDS_NULL ON
";
		private static void ResetConnectionSettings()
		{
			DatabaseAbilities.ExecuteNonQuery(ResetConnectionSettingsSql);
		}

		/// <summary>
		/// Holds a deferred failure and the text reported with it: either the failed SQL, or
		/// "Invalid node: " followed by the node's name.
		/// </summary>
		private class ExceptionData
		{
			public readonly Exception Ex;
			public readonly string Data;

			public ExceptionData(Exception ex, string data)
			{
				this.Ex = ex;
				this.Data = data;
			}
		}

		/// <summary>
		/// Builds an AeXItemImportException from the node type plus any current install operations.
		/// With forceException, or when SQL exceptions are suppressed, the exception is queued in
		/// delayedFailures (created on first use) for ImportSqlNodes to report after its loop;
		/// otherwise it is only logged as a warning. The name comes from the node's name attribute,
		/// falling back to the element name.
		/// </summary>
		private static void LogInvalidSqlNode(XmlNode node, string prefix, bool forceException, ref List<ExceptionData> delayedFailures)
		{
			string msg = prefix + ": [" + node.NodeType + "]";

			string currentOps = InstallOperationContext.CurrentOperations("\n ");
			if (!String.IsNullOrEmpty(currentOps))
				msg += currentOps;

			AeXItemImportException ex = new AeXItemImportException(msg);
			if (forceException || ProductConfigurationWorker.SuppressSqlExceptions)
			{
				if (delayedFailures == null)
					delayedFailures = new List<ExceptionData>(4);
				delayedFailures.Add(new ExceptionData(ex, "Invalid node: " + XmlHelper.GetAttr(node, "name", node.Name)));
				return;
			}

			EventLog.ReportException(EventLog.SEVERITY_WARNING, msg, ex);
		}

		/// <summary>
		/// Install and Upgrade modes count as installing, which is the condition that lets SQL
		/// failures be suppressed. With no serialization context, both flags are false.
		/// </summary>
		public static void ImportSqlNodes(XmlNodeList nodes)
		{
			if (nodes != null && nodes.Count <= 0)
				return;

			SerializationContext context = SerializationContext.GetContext();
			bool installing = context != null &&
				(context.Mode == SerializationMode.Install || context.Mode == SerializationMode.Upgrade);
			bool resetConnection = context != null && context.Parameters.ContainsKey("SqlObjectResetConnectionSettings");

			ImportSqlNodes(nodes, installing, resetConnection);
		}

		internal static void ImportSqlNodes(XmlNodeList nodes, bool installing, bool resetConnection)
		{
			using (CodeProfiler profile = CodeProfiler.StartProfiling(LogCategory, "ImportSqlNodes"))
			{
				if (profile != null)
				{
					CodeProfiler.AttachCount(profile, "nodes", nodes);
					CodeProfiler.AttachTrue(profile, "installing", installing);
					CodeProfiler.AttachTrue(profile, "resetConnection", resetConnection);
				}
				if (nodes != null && nodes.Count <= 0)
					return;

				using (DatabaseContext<AdminDatabaseContext>.GetContext())
				{
					List<ExceptionData> delayedFailures = null;

					foreach (XmlNode node in nodes)
					{
						// Non-applicable nodes are warned about and skipped; they never count as
						// failures.
						if (!DatabaseAbilities.IsApplicable(node))
						{
							EventLog.ReportWarning("Non-applicable node passed for SQL node import: \n" + NsResponseOps.SafeMax(node.OuterXml, 1024, true), LogCategory + ".ImportSqlNodes");
							continue;
						}

						// Only the first child is read, and it must be CDATA. This defect is
						// always deferred (forceException is true), so the remaining nodes still
						// run before it is thrown or logged.
						if (node.FirstChild == null || node.FirstChild.NodeType != XmlNodeType.CDATA)
						{
							LogInvalidSqlNode(node, "Invalid node type passed for SQL node import", true, ref delayedFailures);
							continue;
						}

						XmlCDataSection sqlSection = node.FirstChild as XmlCDataSection;
						string sql = (sqlSection == null || sqlSection.Data == null) ? null : sqlSection.Data.Trim();
						// A blank script only produces a warning, unless suppression is on, in
						// which case it joins the deferred failures.
						if (String.IsNullOrEmpty(sql))
						{
							LogInvalidSqlNode(node, "Empty node passed for SQL node import", false, ref delayedFailures);
							continue;
						}

						// Execution errors are rethrown at once unless installing with suppression
						// on. In that case they are collected with their SQL, and later nodes
						// still run.
						try
						{
							if (resetConnection)
								ResetConnectionSettings();
							LogSqlExecute(sql);

							// Use transactions to ensure retry on transactedDeadlock errors
							AdminDatabaseContext.PerformTransactedDeadlockRetry(ctx => DatabaseAbilities.ExecuteNonQuery(sql), "Importing SQL node.", "ItemHelper.ImportSqlNodes");
						}
						catch (Exception e)
						{
							if (!installing || !ProductConfigurationWorker.SuppressSqlExceptions)
							{
								throw;
							}
							else
							{
								if (delayedFailures == null)
									delayedFailures = new List<ExceptionData>(1);
								delayedFailures.Add(new ExceptionData(e, sql));
							}
						}
					}

					if (delayedFailures == null || delayedFailures.Count <= 0)
						return;

					// Installing with suppression: each deferred failure is logged and nothing is
					// thrown.
					if (installing && ProductConfigurationWorker.SuppressSqlExceptions)
					{
						foreach (ExceptionData data in delayedFailures)
						{
							EventLog.ReportException("*** SQL Failure Suppressed ***", data.Ex);
						}
						return;
					}

					// A single failure is thrown with its data and inner exception. Several
					// failures are combined into one message with numbered "Failure 1:", "Failure
					// 2:" blocks, each holding its data text and exception.
					if (delayedFailures.Count == 1)
					{
						throw new AeXItemImportException("A failure occurred while importing SQL nodes. Failed sql:" + delayedFailures[0].Data, delayedFailures[0].Ex);
					}

					StringBuilder sb = new StringBuilder("Multiple failures occurred while importing SQL nodes: \n");
					int i = 0;
					foreach (ExceptionData data in delayedFailures)
					{
						sb.AppendLine("Failure " + (++i) + ":");
						sb.AppendLine("Failed sql:" + data.Data);
						sb.AppendLine(data.Ex.ToString());
						sb.AppendLine();
					}

					throw new AeXItemImportException(sb.ToString());
				}
			}
		}

		/// <summary>
		/// Runs sqlObject nodes not marked postImport='true' first, then the plain database/sql
		/// scripts, both through CoreInstaller.
		/// </summary>
		internal static void ImportSql(XmlNode itemNode)
		{
			CoreInstaller.InstallSqlObjectNodes(itemNode.SelectNodes("sqlObjects/sqlObject[@postImport != 'true' or not(@postImport)]"));
			CoreInstaller.InstallSqlNodes(itemNode.SelectNodes("database/sql"));
		}

		private static bool IsExistingSqlObjectImpl(XmlNode node, string name)
		{
			// The table to search comes from the systable attribute, defaulting to sysobjects.
			// Because the value is concatenated into the query, anything other than letters,
			// digits, underscore, dot or square brackets falls back to sysobjects. The object name
			// goes in as a parameter, and any count above zero means the object exists.
			string systable = XmlHelper.GetAttr(node, "systable", "sysobjects");
			if (systable == null || !Regex.IsMatch(systable, @"^[A-Za-z0-9_\.\[\]]+$"))
				systable = "sysobjects";
			int count = DatabaseAbilities.ExecuteScalarInt("select count(*) from " + systable + " where name = @name", "@name", name, 0);
			return count > 0;
		}

		public static bool IsExistingSqlObject(XmlNode node, string name)
		{
			// The lambda is the unit of work the deadlock-retry helper repeats.
			return AdminDatabaseContext.PerformWithDeadlockRetry(
				ctx => IsExistingSqlObjectImpl(node, name),
				"Checking SQL object existense",
				LogCategory + ".IsExistingSqlObject");
		}

		/// <summary>
		/// For each applicable, named SQL object, picks the sqlStatement children that fit whether
		/// the object exists and runs them through ImportSqlNodes. Each object's errors are caught
		/// and logged, so the next object still runs.
		/// </summary>
		public static void ImportSqlObjectNodes(XmlNodeList nodes)
		{
			using (CodeProfiler profile = CodeProfiler.StartProfiling(LogCategory, "ImportSqlObjectNodes"))
			{
				if (profile != null)
				{
					CodeProfiler.AttachCount(profile, "nodes", nodes);
				}

				SerializationContext context = SerializationContext.GetContext();
				bool installing = context != null &&
					(context.Mode == SerializationMode.Install || context.Mode == SerializationMode.Upgrade);
				bool resetConnection = context != null && context.Parameters.ContainsKey("SqlObjectResetConnectionSettings");

				using (DatabaseContext<AdminDatabaseContext>.GetContext())
				{
					foreach (XmlNode node in nodes)
					{
						if (!DatabaseAbilities.IsApplicable(node))
						{
							EventLog.ReportWarning("Non-applicable node passed fow SQL node import: \n" + NsResponseOps.SafeMax(node.OuterXml, 1024, true), LogCategory + ".ImportSqlNodes");
							continue;
						}

						// Nameless nodes are skipped because the existence check looks objects up
						// by name.
						string name = XmlHelper.GetAttr(node, "name", String.Empty);
						if (String.IsNullOrEmpty(name))
						{
							EventLog.ReportWarning("The SQL node does not have name and will be skipped: \n" + NsResponseOps.SafeMax(node.OuterXml, 1024, true), LogCategory + ".ImportSqlObjectNodes");
							continue;
						}

						try
						{
							if (resetConnection)
								ResetConnectionSettings();

							string path;
							// exists="both" runs every statement without a lookup. Otherwise, if
							// the object exists, statements marked true or both are run; if it
							// does not, those marked false or both.
							if (XmlHelper.GetAttr(node, "exists", String.Empty) == "both")
								path = "./sqlStatement";
							else
								path = IsExistingSqlObject(node, name) ? "./sqlStatement[@exists='true' or @exists='both']" : "./sqlStatement[@exists='false' or @exists='both']";
							XmlNodeList subNodes = node.SelectNodes(path);
							// When nothing matches, a warning is logged only if the node has no
							// sqlStatement at all. If statements exist but none fit the current
							// state, the object is skipped silently.
							if (subNodes == null || subNodes.Count <= 0)
							{
								if (node.SelectSingleNode("./sqlStatement") == null)
									EventLog.ReportWarning("Xml node with no sqlStatement(s) passed for the import: \n" + NsResponseOps.SafeMax(node.OuterXml, 1024, true), LogCategory + ".ImportSqlObjectNodes");	
								continue;
							}
							// The selected statements must be CDATA scripts like any other SQL
							// node, and the same suppression rules apply to them.
							ImportSqlNodes(subNodes, installing, resetConnection);
						}
						catch (Exception e)
						{
							EventLog.ReportException(EventLog.SEVERITY_ERROR, "Error while importing SQL object: " + name, e);
						}
					}
				}
			}
		}

		/// <summary>
		/// The items of class T and of the classes derived from it, as registered in
		/// [ClassBaseClass]; items that do not load are left out.
		/// </summary>
		public static IList<T> GetItemsByClass<T>() where T : Item
		{
			// Uses typeof(T).GUID, the same runtime GUID that registration checks. Guids that
			// GetItem cannot return as a T are dropped, so the list can be shorter than the set.
			Set<Guid> guids = GetGuidsByClassAsSet(typeof(T).GUID);
			List<T> items = new List<T>(guids.Count);
			foreach (Guid guid in guids)
			{
				T item = Item.GetItem<T>(guid);
				if (item != null)
					items.Add(item);
			}
			return items;
		}

		/// <summary>
		/// The guids of the items whose class is classGuid or derives from it.
		/// </summary>
		public static Set<Guid> GetGuidsByClassAsSet(Guid classGuid)
		{
			// When base-class rows come from reflection, they include the class itself at depth 0,
			// so items whose class is exactly classGuid are returned along with those of derived
			// classes.
			Set<Guid> guids = new Set<Guid>(16);
			using (AdminDatabaseContext context = DatabaseContext<AdminDatabaseContext>.GetContext())
			{
				using (SqlCommand command = (SqlCommand)context.CreateCommand(@"
						select i.[Guid] from [Item] i
							join [ClassBaseClass] cb on cb.[ClassGuid] = i.[ClassGuid]
							where cb.[BaseClassGuid] = @ClassGuid "))
				{
					command.Parameters.Add("@ClassGuid", SqlDbType.UniqueIdentifier).Value = classGuid;
					using (SqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
							guids.Add(reader.GetGuid(0));
					}
				}
			}
			return guids;
		}

		#region Static Properties
		/// <summary>
		/// Category passed to the profiler and to most of this class's log calls.
		/// </summary>
		private static string LogCategory = "PlatformInterface.ItemHelper";
		#endregion
	}
}
