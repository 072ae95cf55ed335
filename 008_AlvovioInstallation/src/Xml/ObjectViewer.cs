/*
 * Shows objects as a tree that is built on demand. Each node's text names a member and describes
 * its value, its Tag holds the value, and a placeholder child marks values that can be opened.
 * When such a node is first expanded, the placeholder is replaced by one child per item of an
 * enumerable value, or per readable public property of any other value.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.Xml
{
	/// <summary>
	/// Support window (Ctrl+Shift+X in the main window): the application context and the current
	/// wizard context as a tree of their public properties; a node opens into the properties (or the
	/// items) of its value when expanded.
	/// </summary>
	public class ObjectViewer : Form
	{
		private const string Placeholder = "...";
		private readonly TreeView _tree;

		public ObjectViewer(SimApplicationContext applicationContext, SimWizardContext wizardContext)
		{
			Text = "Object Viewer";
			Size = new Size(700, 550);
			StartPosition = FormStartPosition.CenterParent;
			_tree = new TreeView { Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9F) };
			_tree.BeforeExpand += Tree_BeforeExpand;
			Controls.Add(_tree);

			_tree.Nodes.Add(CreateNode("SimApplicationContext", applicationContext));
			_tree.Nodes.Add(CreateNode("SimWizardContext", wizardContext));
		}

		private static TreeNode CreateNode(string name, object value)
		{
			TreeNode node = new TreeNode(string.Format("{0} = {1}", name, Describe(value))) { Tag = value };
			// Simple values and null get no placeholder, so they show no expand button.
			if (value != null && !IsSimple(value.GetType()))
				node.Nodes.Add(Placeholder);
			return node;
		}

		private static string Describe(object value)
		{
			if (value == null)
				return "null";
			if (value is string)
				return "\"" + value + "\"";
			ICollection collection = value as ICollection;
			if (collection != null)
				return string.Format("{0} (Count = {1})", value.GetType().Name, collection.Count);
			// A complex value shows only its type name, and its content appears when the node is
			// opened.
			return IsSimple(value.GetType()) ? value.ToString() : "{" + value.GetType().FullName + "}";
		}

		private static bool IsSimple(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
				|| type == typeof(DateTime) || type == typeof(Guid) || type == typeof(Version) || type == typeof(TimeSpan);
		}

		/// <summary>Fills a node with its value's items or properties the first time it opens.</summary>
		private void Tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			TreeNode node = e.Node;
			// Only the untouched placeholder state triggers a fill, so a node is read once and
			// later expansions keep its children.
			if (node.Nodes.Count != 1 || node.Nodes[0].Text != Placeholder)
				return;
			node.Nodes.Clear();
			object value = node.Tag;
			IEnumerable items = value as IEnumerable;
			// Enumerable values list their items instead of their properties, so a dictionary
			// shows KeyValuePair entries.
			if (items != null)
			{
				int index = 0;
				foreach (object item in items)
					node.Nodes.Add(CreateNode("[" + index++ + "]", item));
				return;
			}
			foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				// Indexers are skipped because GetValue without index arguments cannot read them.
				if (property.GetIndexParameters().Length > 0)
					continue;
				object propertyValue;
				try
				{
					propertyValue = property.GetValue(value, null);
				}
				catch (Exception ex)
				{
					// A throwing getter becomes a text node. Reflection wraps the getter's
					// exception in TargetInvocationException, so the inner exception is shown.
					propertyValue = (ex.InnerException ?? ex).GetType().Name + ": " + (ex.InnerException ?? ex).Message;
				}
				node.Nodes.Add(CreateNode(property.Name, propertyValue));
			}
		}
	}
}
