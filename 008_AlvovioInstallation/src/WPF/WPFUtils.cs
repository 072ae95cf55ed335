/*
 * Static helpers that build WPF dialogs, fill their view models and hand them to
 * SimApplicationContext.Current.PromptUser for modal display. The signature-error and
 * point-fix-list helpers wrap a page view in the skinned template through ShowSkinnedDialog. The
 * package and password helpers create their own dialog windows directly. Every helper titles its
 * dialog with SimSkin.Current.AppName when no title is given.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel.Design;
using Alvovio.Installation.UI;
using Alvovio.Installation.ViewModel.Dialog;
using Alvovio.Installation.Context;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF.Dialog.SkinnedTemplate;
using Alvovio.Installation.InstallClasses.Utils;
using System.Drawing;
using Alvovio.Installation.WPF.Dialog.PLSigningProblem;
using Alvovio.Installation.WPF.Dialog.PFList;
using Alvovio.Installation.WPF.Dialog.CreatedPackage;
using Alvovio.Installation.WPF.Dialog.DecryptionPassword;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.Properties;

namespace Alvovio.Installation.WPF
{
    class WPFUtils
    {
        /// <summary>
        /// Wraps any page view in a SkinnedTemplateDlg and forwards both parent kinds unchanged to
        /// PromptUser, with Cancel as its second argument.
        /// </summary>
        internal static DialogResult ShowSkinnedDialog(SIMBaseView view, string title = null, IWin32Window parent = null, Window wpfParent = null, Bitmap image = null)
        {
            SkinnedTemplateDlg dlg = new SkinnedTemplateDlg()
            {
                Title = title ?? SimSkin.Current.AppName
            };

            // A null image leaves MainImage as the template view model already has it. The cast
            // assumes the dialog's DataContext is a SkinnedTemplateViewModel.
            if(image != null)
            {
                ((SkinnedTemplateViewModel)dlg.DataContext).MainImage = image;
            }

            dlg.SetView(view);

            return SimApplicationContext.Current.PromptUser(dlg, DialogResult.Cancel, parent, wpfParent);
        }

        /// <summary>
        /// Shows signature error message box
        /// </summary>
        /// <param name="problem">Signature problem</param>
        /// <returns>MessageBox result</returns>
        internal static DialogResult ShowPLSignatureErrorDlg(XMLSignatureProblem problem, X509Certificate2 cert, string xmlName, object parentUI = null)
        {
            // The certificate and file name are set on the view model after construction, so both
            // are in place before the dialog is shown.
            PLSigningProblemView view = new PLSigningProblemView(problem,/* Help text */UIStrings.PLSigning_Help, UIStrings.PLSigning);
            ((PLSigningProblemViewModel)view.DataContext).Certificate = cert;
            ((PLSigningProblemViewModel)view.DataContext).PLFile = xmlName;
            if(parentUI == null)
            {
                parentUI = MainForm.Instance;
            }

            // The image depends on the problem: kNoSignature gives Task_42e, and any other value
            // gives Task_42w. The 'as' casts pass parentUI on as whichever parent kind it is, and
            // an object of neither type gives null for both.
            return ShowSkinnedDialog(view, parent: parentUI as IWin32Window, wpfParent: parentUI as Window,image: problem == XMLSignatureProblem.kNoSignature ? Properties.Resources.Task_42e : Properties.Resources.Task_42w);
        }


        internal static DialogResult ShowPFsListDlg(List<Utils.InstalledPF> pfs, object parentUI = null)
        {
            // DefaultViewModelType.Undefined is passed as the view type, and the pfs list is
            // loaded into the view model before display.
            PFListView view = new PFListView(DefaultViewModelType.Undefined,/*HelpText*/UIStrings.PointFixesDetectedHelp, /*Title*/UIStrings.PointFixesDetected);
            ((PFListViewModel)view.DataContext).SetInstalledPFs(pfs);

            if (parentUI == null)
            {
                parentUI = MainForm.Instance;
            }

            return ShowSkinnedDialog(view, parent: parentUI as IWin32Window, wpfParent: parentUI as Window);
        }


        internal static DialogResult ShowCreatedPackageDlg(string infoText, string checkBoxText, string package,  string title = null, IWin32Window parent = null, Window wpfParent = null)
        {
            CreatedPackageDlg dlg = new CreatedPackageDlg()
            {
                Title = title ?? SimSkin.Current.AppName
            };
            ((CreatedPackageViewModel)dlg.DataContext).InfoText = infoText;
            ((CreatedPackageViewModel)dlg.DataContext).OpenLocationLabel = checkBoxText;
            ((CreatedPackageViewModel)dlg.DataContext).Package = package;

            // The owner here is always MainForm.Instance, with Cancel as PromptUser's second
            // argument.
            return SimApplicationContext.Current.PromptUser(dlg, DialogResult.Cancel, MainForm.Instance, wpfParent);
        }

        /// <summary>
        /// setPass is stored on the view model as SetSelectedPass, and this method itself never
        /// invokes it.
        /// </summary>
        internal static DialogResult ShowPasswordDlg(DecryptionPasswordDlgViewModelType type, string infoText, Action<SecureString> setPass, string title = null, IWin32Window parent = null, Window wpfParent = null)
        {
            DecryptionPasswordDlg dlg = new DecryptionPasswordDlg()
            {
                Title = title ?? SimSkin.Current.AppName
            };

            ((DecryptionPasswordViewModel)dlg.DataContext).ErrorMessage = infoText;
            ((DecryptionPasswordViewModel)dlg.DataContext).SetSelectedPass = setPass;

            ((DecryptionPasswordViewModel)dlg.DataContext).Type = type;

            // Unlike the other helpers, this one passes DialogResult.Ignore as PromptUser's second
            // argument. MainForm.Instance is the owner only when parent is null.
            return SimApplicationContext.Current.PromptUser(dlg, DialogResult.Ignore, parent ?? MainForm.Instance, wpfParent);
        }
    }
}
