using System.Collections.Generic;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.ViewModel.Dialog;
using Alvovio.Installation.WPF;
using Xunit;

namespace Alvovio.Tests.InstallationWpf
{
    /// <summary>
    /// The point-fix list dialog (WPF view model, no WPF type at run time): it shows its text from
    /// its .resx, OK lets the wizard go on and Cancel stops it.
    /// </summary>
    public class PFListViewModelTests
    {
        [Fact]
        public void OkContinuesAndCancelStopsTheWizard()
        {
            var actions = new List<WizardStepAction>();
            var viewModel = new PFListViewModel();
            viewModel.Init(e => actions.Add(e.Action)).Wait();
            viewModel.Loaded(DefaultViewModelType.Undefined).Wait();

            viewModel.OKButtonPressed().Wait();
            viewModel.CancelButtonPressed().Wait();

            Assert.False(string.IsNullOrEmpty(viewModel.InformationalText));
            Assert.Equal("Next,Cancel", string.Join(",", actions));
        }
    }
}
