/*
 * Backs a wizard page that warns about a PL file's XML signature. It shows the file name, a
 * message chosen by the kind of signature problem and, when one is available, the signing
 * certificate's subject with a button to view its details. The caller sets Certificate and PLFile
 * before Loaded, which derives all displayed text from them and the problem kind. Init stores the
 * navigation callback used by OK and Cancel.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WPF.Dialog.PLSigningProblem;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel.Dialog
{
    public class PLSigningProblemViewModel : IViewModel<XMLSignatureProblem>
    {
        #region Fields and Properties

        private Action<WizardStepEventArgs> _navigateWizard;
        public SIMCommand OKCommand { get; private set; }

        public SIMCommand CancelCommand { get; private set; }

        public SIMCommand ViewCommand { get; private set; }

        public Visibility CertificateSectionVisible { get; private set; }

        public string CertificateSubjectToolTip { get; set; }

        public string CertificateSubject { get; set; }

        public string CertificateFile { get; set; }

        public string CertificateNotification { get; set; }

        public string CertificateNotificationToolTip { get; set; }

        /// <summary>
        /// Optional; when null the certificate section stays collapsed and View does nothing.
        /// </summary>
        internal X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// Full path of the file; Loaded shows only its file name and puts the full path in the
        /// tooltip.
        /// </summary>
        internal string PLFile { get; set; }        

        #endregion

        #region Constructor

        public PLSigningProblemViewModel()
        {
            OKCommand = new SIMCommand(OKButtonPressed);
            CancelCommand = new SIMCommand(CancelButtonPressed);
            ViewCommand = new SIMCommand(ViewButtonPressed);
        }

        #endregion
        
        #region Commands

        /// <summary>
        /// OK only moves the wizard on and Cancel only cancels; neither touches the certificate or
        /// the file.
        /// </summary>
        public async Task OKButtonPressed()
        {            
            _navigateWizard(WizardStepEventArgs.Next);
            await TaskExtensions.Completed();
        }

        public async Task CancelButtonPressed()
        {
            _navigateWizard(WizardStepEventArgs.Cancel);
            await TaskExtensions.Completed();
        }

        public async Task ViewButtonPressed()
        {
            if (Certificate != null)
                XMLSigningManager.ShowCertificateDetailsDialog(Certificate);
            await TaskExtensions.Completed();
        }

        #endregion

        #region Interface IViewModel

        public async Task Loaded(XMLSignatureProblem type)
        {
            // Reset to collapsed on each load, so a certificate from an earlier load cannot leave
            // the section visible when Certificate is now null.
            CertificateSectionVisible = Visibility.Collapsed;

            CertificateNotificationToolTip = PLFile;

            CertificateFile = Path.GetFileName(PLFile);

            switch (type)
            {
                case XMLSignatureProblem.kNoSignature:
                    // Each resource message gets Environment.NewLine as its format argument, so
                    // any line break in the text uses the platform's newline.
                    CertificateNotification = string.Format(PLSigningProblemViewResources.labelPLNotSigned, Environment.NewLine);
                    break;
                case XMLSignatureProblem.kSignedInvalidCert:
                    CertificateNotification = string.Format(PLSigningProblemViewResources.labelPLSignedInvalid, Environment.NewLine);
                    break;
                // kSignedValidCert uses the labelPLSignedUnknown text; any problem value that
                // matches no case leaves CertificateNotification as it was.
                case XMLSignatureProblem.kSignedValidCert:
                    CertificateNotification = string.Format(PLSigningProblemViewResources.labelPLSignedUnknown, Environment.NewLine);
                    break;
            }

            if (Certificate != null)
            {
                // The subject doubles as its own tooltip, so it can be read in full on hover.
                CertificateSubject = Certificate.Subject;
                CertificateSubjectToolTip = CertificateSubject;
                CertificateSectionVisible = Visibility.Visible;
            }            

            // None of these properties notify on set, so every value derived above is announced
            // here.
            OnPropertyChanged(nameof(CertificateFile));

            OnPropertyChanged(nameof(CertificateSectionVisible));

            OnPropertyChanged(nameof(CertificateSubject));
            OnPropertyChanged(nameof(CertificateSubjectToolTip));

            OnPropertyChanged(nameof(CertificateNotification));
            OnPropertyChanged(nameof(CertificateNotificationToolTip));

            await TaskExtensions.Completed();
        }

        public async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        #endregion

        #region Private Methods
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion        
    }
}
