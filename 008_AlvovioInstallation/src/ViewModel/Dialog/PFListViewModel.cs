/*
 * Backs a wizard page that lists installed PF entries and lets the user continue or cancel. A
 * caller fills the list through SetInstalledPFs, wrapping each entry in a PointFixItem for
 * display. Loaded sets the informational text and announces both bound properties. Init stores the
 * navigation callback that the OK and Cancel commands invoke, so it must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WPF.Dialog.PFList;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel.Dialog
{
    public class PFListViewModel : IViewModel<DefaultViewModelType>
    {
        #region Fields and Properties

        private Action<WizardStepEventArgs> _navigateWizard;
        /// <summary>
        /// Observable so the bound list updates as items are added; it is created once and never
        /// replaced, since the property has no setter.
        /// </summary>
        private readonly ObservableCollection<PointFixItem> _detectedPFs = new ObservableCollection<PointFixItem>(); 
        public ObservableCollection<PointFixItem> DetectedPFs
        {
            get { return _detectedPFs; }
        }

        public SIMCommand OKCommand { get; private set; }

        public SIMCommand CancelCommand { get; private set; }

        public string InformationalText { get; private set; }        

        #endregion

        #region Constructor

        public PFListViewModel()
        {
            OKCommand = new SIMCommand(OKButtonPressed);
            CancelCommand = new SIMCommand(CancelButtonPressed);            
        }

        #endregion

        #region LocalComponent must have method

        /// <summary>
        /// Appends without clearing, so calling it twice lists each entry twice; an empty list
        /// leaves the collection unchanged.
        /// </summary>
        internal void SetInstalledPFs(List<Utils.InstalledPF> pfs)
        {
            foreach (var p in pfs)
            {
                _detectedPFs.Add(new PointFixItem(p));
            }
        }

        #endregion

        #region Commands
        
        public async Task OKButtonPressed()
        {
            // OK and Cancel only navigate; this page has no input to save.
            _navigateWizard(WizardStepEventArgs.Next);
            await TaskExtensions.Completed();
        }

        public async Task CancelButtonPressed()
        {
            _navigateWizard(WizardStepEventArgs.Cancel);
            await TaskExtensions.Completed();
        }

        #endregion

        #region Interface IViewModel
        public async Task Loaded(DefaultViewModelType type)
        {            
            // The text comes from the page's resources and is set here rather than in the
            // constructor, so it appears only after Loaded runs.
            InformationalText = PFListViewResources.infoText;

            OnPropertyChanged(nameof(InformationalText));
            OnPropertyChanged(nameof(DetectedPFs));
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
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion        
    }
}
