#region using statements


#endregion

namespace Alvovio.Installation.UI.Controls
{
	/// <summary>
	/// Represents an item in a list of information-link items.
	/// </summary>
	public class InformationLink
	{
		/// <summary>
		/// Both values are stored as given; null or empty text and address are not rejected.
		/// </summary>
		private string _linkText;
		private string _url;

		/// <summary>
		/// Creates a new instance of the <see
		/// cref="InformationLink" /> class with the specified link
		/// text.
		/// </summary>
		public InformationLink(string linktext, string url)
		{
			_linkText = linktext;
			_url = url;
		}

		/// <summary>
		/// Gets or sets the link text.
		/// </summary>
		public string LinkText
		{
			get
			{
				return _linkText;
			}
			set
			{
				_linkText = value;
			}
		}

		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		public string Url
		{
			get
			{
				return _url;
			}
			set
			{
				_url = value;
			}
		}
	}
}
