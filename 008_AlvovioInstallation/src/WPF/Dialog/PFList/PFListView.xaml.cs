using Alvovio.Installation.WPF.View;

namespace Alvovio.Installation.WPF.Dialog.PFList
{
    /// <summary>
    /// Lists the installed point fixes (PFListViewModel); OK continues, Cancel stops.
    /// </summary>
    public partial class PFListView : SIMView<DefaultViewModelType>
    {
        public PFListView(DefaultViewModelType type, string helpText, string pageTitle) : base(type, helpText, pageTitle)
        {
            InitializeComponent();
        }
    }
}
