using System;

namespace Alvovio.Installation.WizardSteps
{
	/// <summary>
	/// Declare metadata attributes to aide in WizardForm creation.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class)]
	public class WizardStepAttribute : Attribute
	{
		#region Public Members

        /// <summary>
        /// Optional control that shows or hides the Cancel button
        /// </summary>
		public bool AllowCancel = true;

		#endregion
 
		#region Constructors
		/// <summary>
		/// AllowCancel keeps its default of true unless it is set as a named argument on the
		/// attribute.
		/// </summary>
		public WizardStepAttribute()
		{
		}
		#endregion
	}
}
