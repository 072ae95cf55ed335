using Alvovio.Installation.Model;
using Alvovio.Installation.WPF.View;

namespace Alvovio.Installation.WPF.Dialog.PLSigningProblem
{
    /// <summary>
    /// Tells that the product listing's signature is missing or not trusted
    /// (PLSigningProblemViewModel); OK continues with the listing, Cancel refuses it.
    /// </summary>
    public partial class PLSigningProblemView : SIMView<XMLSignatureProblem>
    {
        public PLSigningProblemView(XMLSignatureProblem problem, string helpText, string pageTitle) : base(problem, helpText, pageTitle)
        {
            InitializeComponent();
        }
    }
}
