/*
 * Shows a modal prompt for a repository user name, password and remember choice. It fills the
 * fields from the RepositorySettings given to the constructor and writes them back into that same
 * object only when OK succeeds. The user name box shows domain and user joined by a backslash, and
 * OK splits them apart again. The password moves from a SecureString into the text box and back
 * into a fresh or cleared SecureString, which is then made read-only.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace Alvovio.Installation.UI
{
    /// <summary>
    /// Dialog that prompts for repository credentials.
    /// </summary>
    public partial class RepositoryCredentialsForm : SkinnedFormBase, IPromptDialog
    {
        /// <summary>
        /// OnClosing checks this gate. Only the OK path with a valid name and the Cancel handler
        /// set it, so any other close request, such as the title bar close box, is cancelled.
        /// </summary>
        bool _okayToClose = false;
        
        public RepositorySettings Settings { get; }

        public string Message
        {
            get { return labelPrompt.Text; }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!this._okayToClose)
                e.Cancel = true;
        }

        public RepositoryCredentialsForm(RepositorySettings settings)
        {
            InitializeComponent();
            // PopulateForm reads Settings directly, so a null settings object is rejected before
            // it runs.
            if (settings == null)
                throw new System.NullReferenceException("RepositorySettings cannot be null");
            this.Settings = settings;
            PopulateForm();
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void PopulateForm()
        {
            this.AcceptButton = winButtonOk;
            this.CancelButton = winButtonCancel;

            this.labelRepositoryPath.Text = Settings.Host;
            // Example: Domain "corp" and UserName "bob" show as corp\bob, and an empty Domain
            // shows just bob.
            this.winTextBoxUserName.Text =
                !String.IsNullOrEmpty(Settings.Domain) ? Settings.Domain + "\\" : string.Empty;
            this.winTextBoxUserName.Text += Settings.UserName;
            if (Settings.Password != null)
            {
                // Handle secure string and managed conversions
                IntPtr pUnsecure = Marshal.SecureStringToBSTR(Settings.Password);
                // The BSTR holds the plain text in unmanaged memory, so the finally block zeroes
                // and frees it even if the text assignment throws.
                try
                {
                    this.winTextBoxPassword.Text = Marshal.PtrToStringUni(pUnsecure);
                }
                finally
                {
                    Marshal.ZeroFreeBSTR(pUnsecure); //free SSTR
                }
            }
            else
            {
                this.winTextBoxPassword.Text = null;
            }
            this.winCheckBoxRemember.Checked = Settings.Persist;
            // Gives the user name box focus when the dialog opens.
            this.winTextBoxUserName.Select();
        }

        /// <summary>
        /// Copies the fields into Settings only when the user name splits into a domain and a name.
        /// Otherwise the warning shown by ExtractDomainComputerName leaves the dialog open, with
        /// focus back on the user name box.
        /// </summary>
        private void winButtonOk_Click(object sender, EventArgs e)
        {
            // doing this extraction makes sure the domain is available during actions.
            
            if (ExtractDomainComputerName(labelRepositoryPath.Text, winTextBoxUserName.Text, out string inDomain, out string inUserName))
            {
                Settings.Host = labelRepositoryPath.Text;
                Settings.Domain = inDomain;
                Settings.UserName = inUserName;
                // A read-only SecureString cannot be appended to, so a fresh one is made;
                // a writable one is cleared first so the typed characters replace the existing ones.
                if (Settings.Password == null || Settings.Password.IsReadOnly())
                    Settings.Password = new System.Security.SecureString();
                else
                    Settings.Password.Clear();
                foreach (char c in winTextBoxPassword.Text)
                {
                    Settings.Password.AppendChar(c);
                }
                // Because the string is locked, the next OK on the same Settings takes the replace
                // branch above rather than Clear.
                Settings.Password.MakeReadOnly();
                Settings.Persist = winCheckBoxRemember.Checked;
                _okayToClose = true;

                this.Close();
            }
            else
            {
                winTextBoxUserName.Select();
            }
        }

        /// <summary>
        /// Accepts only two backslash-separated parts with a non-empty first part. A lone name gets
        /// the host's first segment as prefix, also written back to the box: host \\srv\share with
        /// alice gives domain srv and username alice. The inputs \bob, a\b\c and empty text warn
        /// and return false with empty outputs.
        /// </summary>
        private bool ExtractDomainComputerName(string host, string domainUsername, out string domain, out string username)
        {
            domain = string.Empty;
            username = string.Empty;
            string[] DU = domainUsername.Split(new char[] { '\\' });
            if ((DU.Length == 1) && (!string.IsNullOrEmpty(DU[0])))
            {
                try
                {
                    // if just a username sent (no domain/hostname) add hostname to make it domain\username
                    if (!DU[0].Contains("\\"))
                    {
                        domainUsername = host.TrimStart('\\').Split('\\')[0] + "\\" + domainUsername;
                        winTextBoxUserName.Text = domainUsername;
                        DU = domainUsername.Split(new char[] { '\\' });
                    }
                }
                catch
                { }
            }
            if (((DU.Length != 2)) || ((DU.Length == 2) && (DU[0] == string.Empty)))
            {
                var dialog = MessageBoxSIM.Create(UIStrings.InvalidDomainUsername, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                dialog.ShowDialog(this);
                return false;
            }
            else
            {
                domain = DU[0];
                username = DU[1];
                return true;
            }

        }

        private void winButtonCancel_Click(object sender, EventArgs e)
        {
            _okayToClose = true;
            this.Close();
        }

        #region IPromptDialog Members

        DialogResult IPromptDialog.DialogResult
        {
            get { return DialogResult; }
        }

        DialogResult IPromptDialog.ShowDialog(IWin32Window win32Parent)
        {
            return ShowDialog(win32Parent);
        }
        #endregion
    } // RepositoryCredentialsForm
} // Alvovio.Installation.UI
