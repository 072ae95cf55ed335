#pragma warning disable 0419
using System.Windows.Controls;
using System.Windows;

namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     Defines the Summary page mode to display.
	/// </summary>
	public enum SummaryViewModelType
	{
		/// <summary>
		/// No special view mode required.
		/// </summary>
		Default
	}
}
