/*
 * Exposes the bitmaps and the icon held in the assembly's embedded resources under the base name
 * Brareza.LogViewer.Properties.Resources. Each getter looks its object up by name on every call.
 * The ResourceManager is built on first use and then reused. Culture, when set, selects a
 * localized resource set; when it is null the manager uses the current UI culture. A name found in
 * no resource set yields null, and an object of another type makes the getter's cast throw.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Brareza.LogViewer.Properties
{
	/// <summary>
	/// The viewer's images and icons (Resources.resx); the images are blank placeholders.
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// Stays null until ResourceManager is first read.
		/// </summary>
		private static ResourceManager _resourceManager;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				// Built lazily from the base name and this class's assembly, then shared by every
				// getter below.
				if (_resourceManager == null)
					_resourceManager = new ResourceManager("Brareza.LogViewer.Properties.Resources", typeof(Resources).Assembly);
				return _resourceManager;
			}
		}

		/// <summary>
		/// Null by default. Setting it affects every getter, because each one passes it to
		/// GetObject.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// The getters cache nothing: every read runs a GetObject lookup. Callers that read one
		/// image often can keep the result themselves.
		/// </summary>
		internal static Bitmap FilteredText_16
		{
			get { return (Bitmap)ResourceManager.GetObject("FilteredText_16", Culture); }
		}

		internal static Bitmap SearchByExpression_16
		{
			get { return (Bitmap)ResourceManager.GetObject("SearchByExpression_16", Culture); }
		}

		internal static Bitmap Search_16
		{
			get { return (Bitmap)ResourceManager.GetObject("Search_16", Culture); }
		}

		internal static Bitmap SubfolderMonitoring_16
		{
			get { return (Bitmap)ResourceManager.GetObject("SubfolderMonitoring_16", Culture); }
		}

		internal static Bitmap SubsecondPrecision_16
		{
			get { return (Bitmap)ResourceManager.GetObject("SubsecondPrecision_16", Culture); }
		}

		/// <summary>
		/// The key string must match the stored resource name exactly, underscore included.
		/// ResourceManager matches names case-sensitively unless IgnoreCase is set, so renaming the
		/// resource without changing this string makes the getter return null.
		/// </summary>
		internal static Bitmap _case
		{
			get { return (Bitmap)ResourceManager.GetObject("_case", Culture); }
		}

		internal static Bitmap add_thread
		{
			get { return (Bitmap)ResourceManager.GetObject("add_thread", Culture); }
		}

		internal static Bitmap autoscroll
		{
			get { return (Bitmap)ResourceManager.GetObject("autoscroll", Culture); }
		}

		internal static Bitmap back
		{
			get { return (Bitmap)ResourceManager.GetObject("back", Culture); }
		}

		internal static Bitmap bookmark2
		{
			get { return (Bitmap)ResourceManager.GetObject("bookmark2", Culture); }
		}

		internal static Bitmap clear
		{
			get { return (Bitmap)ResourceManager.GetObject("clear", Culture); }
		}

		internal static Bitmap clock
		{
			get { return (Bitmap)ResourceManager.GetObject("clock", Culture); }
		}

		internal static Bitmap color
		{
			get { return (Bitmap)ResourceManager.GetObject("color", Culture); }
		}

		internal static Bitmap column
		{
			get { return (Bitmap)ResourceManager.GetObject("column", Culture); }
		}

		internal static Bitmap edit_copy
		{
			get { return (Bitmap)ResourceManager.GetObject("edit_copy", Culture); }
		}

		internal static Bitmap error
		{
			get { return (Bitmap)ResourceManager.GetObject("error", Culture); }
		}

		internal static Bitmap export
		{
			get { return (Bitmap)ResourceManager.GetObject("export", Culture); }
		}

		internal static Bitmap feed
		{
			get { return (Bitmap)ResourceManager.GetObject("feed", Culture); }
		}

		internal static Bitmap filters
		{
			get { return (Bitmap)ResourceManager.GetObject("filters", Culture); }
		}

		internal static Bitmap find_next
		{
			get { return (Bitmap)ResourceManager.GetObject("find_next", Culture); }
		}

		/// <summary>
		/// A separate key from find_next; the two names resolve independently of each other.
		/// </summary>
		internal static Bitmap find_next1
		{
			get { return (Bitmap)ResourceManager.GetObject("find_next1", Culture); }
		}

		internal static Bitmap google
		{
			get { return (Bitmap)ResourceManager.GetObject("google", Culture); }
		}

		internal static Bitmap help
		{
			get { return (Bitmap)ResourceManager.GetObject("help", Culture); }
		}

		internal static Bitmap html1
		{
			get { return (Bitmap)ResourceManager.GetObject("html1", Culture); }
		}

		internal static Bitmap icn20Package
		{
			get { return (Bitmap)ResourceManager.GetObject("icn20Package", Culture); }
		}

		internal static Bitmap icnCompile
		{
			get { return (Bitmap)ResourceManager.GetObject("icnCompile", Culture); }
		}

		internal static Bitmap icnView
		{
			get { return (Bitmap)ResourceManager.GetObject("icnView", Culture); }
		}

		internal static Bitmap import
		{
			get { return (Bitmap)ResourceManager.GetObject("import", Culture); }
		}

		internal static Bitmap level_filter
		{
			get { return (Bitmap)ResourceManager.GetObject("level_filter", Culture); }
		}

		internal static Bitmap metadata
		{
			get { return (Bitmap)ResourceManager.GetObject("metadata", Culture); }
		}

		internal static Bitmap newfeed
		{
			get { return (Bitmap)ResourceManager.GetObject("newfeed", Culture); }
		}

		internal static Bitmap next
		{
			get { return (Bitmap)ResourceManager.GetObject("next", Culture); }
		}

		internal static Bitmap open
		{
			get { return (Bitmap)ResourceManager.GetObject("open", Culture); }
		}

		internal static Bitmap process
		{
			get { return (Bitmap)ResourceManager.GetObject("process", Culture); }
		}

		internal static Bitmap recent
		{
			get { return (Bitmap)ResourceManager.GetObject("recent", Culture); }
		}

		internal static Bitmap search_member
		{
			get { return (Bitmap)ResourceManager.GetObject("search_member", Culture); }
		}

		internal static Bitmap start
		{
			get { return (Bitmap)ResourceManager.GetObject("start", Culture); }
		}

		internal static Bitmap stop
		{
			get { return (Bitmap)ResourceManager.GetObject("stop", Culture); }
		}

		internal static Bitmap syvenor
		{
			get { return (Bitmap)ResourceManager.GetObject("syvenor", Culture); }
		}

		internal static Bitmap syvenor2
		{
			get { return (Bitmap)ResourceManager.GetObject("syvenor2", Culture); }
		}

		internal static Bitmap tape
		{
			get { return (Bitmap)ResourceManager.GetObject("tape", Culture); }
		}

		internal static Bitmap terminal
		{
			get { return (Bitmap)ResourceManager.GetObject("terminal", Culture); }
		}

		internal static Bitmap xml
		{
			get { return (Bitmap)ResourceManager.GetObject("xml", Culture); }
		}

		internal static Bitmap zoom
		{
			get { return (Bitmap)ResourceManager.GetObject("zoom", Culture); }
		}

		/// <summary>
		/// The only getter typed as Icon. If the stored object under this name became a Bitmap,
		/// this cast would throw.
		/// </summary>
		internal static Icon logview1
		{
			get { return (Icon)ResourceManager.GetObject("logview1", Culture); }
		}
	}
}
