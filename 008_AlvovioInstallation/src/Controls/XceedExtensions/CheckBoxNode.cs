/*
 * Holds a designer-style component container, which the private InitializeComponent method fills
 * with a new, empty Container.
 */
namespace Alvovio.Installation.Controls.XceedExtensions
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using Xceed.SmartUI.Controls.OptionList;

    class CheckBoxNode
    {
        private System.ComponentModel.IContainer components = null;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
