#region using statements

using System.Windows.Forms;

#endregion

using Alvovio.Installation.UI.Controls;

namespace Alvovio.Installation.UI.Controls
{
	/// <summary>
	/// Defines extra information about an <i>information
	/// link</i>-clicked action.
	/// </summary>
	public class InfoLinkClickedEventArgs : LinkLabelLinkClickedEventArgs
	{
		/// <summary>
		/// The information link that was clicked, alongside the base class's link.
		/// </summary>
		private InformationLink _infolink;

		/// <summary>
		/// Creates a new instance of the
		/// <see cref="InfoLinkClickedEventArgs" /> class.
		/// </summary>
		public InfoLinkClickedEventArgs(LinkLabel.Link link,
			InformationLink infolink) : base(link)
		{
			_infolink = infolink;
		}

		/// <summary>
		/// Gets the shipped link information.
		/// </summary>
		public InformationLink InformationLink
		{
			get
			{
				return _infolink;
			}
		}
	}
}
