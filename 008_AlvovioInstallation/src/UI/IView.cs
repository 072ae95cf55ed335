/*
 * Contract for a wizard page exposing help text and title, init, cleanup and navigation-reset
 * calls, and a WizardNavigate event.
 */
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.UI
{
    public interface IView
    {
        string HelpText { get; }
        string PageTitle { get; }

        void InitializeView();

        void CleanupView();

        void ResetNavigation();

        // Events

        event WizardStepEventHandler WizardNavigate;
    }
}
