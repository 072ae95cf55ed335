/*
 * A dialog where the user enters a product listing location (a local, UNC or http path), optional
 * repository credentials and a refresh interval. Pressing OK validates the form, checks that the
 * file name is a .pl.xml or .pl.xml.zip listing, and rejects a path already registered under
 * another item. It then stores the credentials in the product listing manager's collection and
 * starts an asynchronous verification while a WorkingDialog is shown modally. The constructor
 * subscribes to the manager's completion event and OnClosed unsubscribes. The handler closes the
 * working dialog on the UI thread and, on success, fills in the name and version and closes the
 * form with OK. RefreshInterval and NextPlUpdateTime both decode the combo's selected index, so
 * the item order built in the constructor must match their switch statements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using System.Reflection;
using Alvovio.Installation.PlatformInterface;
using System.IO;
using Xceed.Validation;
using Xceed.Editors;

namespace Alvovio.Installation.UI
{
    public class NewProductListingForm : SkinnedFormBase
    {
        /// <summary>
        /// Created just before verification starts, and closed by the completion handler once the
        /// manager reports back.
        /// </summary>
        WorkingDialog _wrk = null;

        /// <summary>
        /// Written by both accessors of RefreshInterval; the getter recomputes it from the combo
        /// selection each time, so it never feeds a result on its own.
        /// </summary>
        private int refreshInterval;

        private System.ComponentModel.IContainer components;
    
        public NewProductListingForm()
            : base(SkinnedFormMode.ApplyFormCaptionPageTitleAndHelpText)
        {
            // Must run first, because every control touched below is created here.
            InitializeComponent();
            labelProductListingName.Text = string.Empty;
            PageTitle = UIStrings.ProductListing;
            HelpText = UIStrings.ProductListing_Help;
            // Replaces the validation provider's default messages with localized text for the
            // required path and interval fields.
            validationProvider1.DefaultValidationMessages.RequiredField = UIStrings.FieldIsRequired;
            validationProvider1.DefaultValidationMessages.DataType = UIStrings.InvalidValue;
            validationProvider1.DefaultValidationMessages.RegularExpression = UIStrings.InvalidValue;

            // Separator between the number and the unit, e.g. "15 Minutes"; it is dropped when the
            // culture name begins with "ko", giving "15" + unit with no space.
            string None = " ";
            if (EnvironmentInfo.Culture.Name.ToLower().StartsWith("ko")) { None = ""; }
            // Item positions 0 to 9 are the indices decoded by RefreshInterval and
            // NextPlUpdateTime: 15, 30 and 45 minutes, 1, 4, 8 and 12 hours, one day, one week,
            // then none.
            winComboBoxRefreshInterval.Items.Add(new ComboBoxItem(@"15" + None + UIStrings.Minutes));
            winComboBoxRefreshInterval.Items.Add(new ComboBoxItem("30" + None + UIStrings.Minutes));
            winComboBoxRefreshInterval.Items.Add(new ComboBoxItem("45" + None + UIStrings.Minutes));
            // The single-hour, day and week entries carry no number, only the unit text.
            winComboBoxRefreshInterval.Items.Add(new ComboBoxItem(@"" + UIStrings.Hour));
            winComboBoxRefreshInterval.Items.Add(new ComboBoxItem("4" + None + UIStrings.Hours));
            winComboBoxRefreshInterval.Items.Add(new ComboBoxItem("8" + None + UIStrings.Hours));
            winComboBoxRefreshInterval.Items.Add(new ComboBoxItem("12" + None + UIStrings.Hours));
            winComboBoxRefreshInterval.Items.Add(new ComboBoxItem(@"" + UIStrings.Day));
            winComboBoxRefreshInterval.Items.Add(new ComboBoxItem(@"" + UIStrings.Week));
            winComboBoxRefreshInterval.Items.Add(new ComboBoxItem(string.Format(UIStrings.None)));

            // Default selection is index 7, which RefreshInterval reads back as 1440 minutes (one
            // day).
            winComboBoxRefreshInterval.SelectedItem = winComboBoxRefreshInterval.Items[7];

            if (EnvironmentInfo.IsUserCultureSpecialCharLanguage) { winComboBoxRefreshInterval.DropDownControl.Font = new System.Drawing.Font("Courier New", float.Parse("8.25")); }   //Ch and Jp both can't handle the italicized font 

            // null this out.. this dialog never could have a watermark..
            Watermark = null;

            // Hookup event to refresh PL when complete
            SimApplicationContext.Current.ProductListingManager.VerifyProductListingCompleteEvent += new EventHandler<CompleteEventArgs>(AppInstance_VerifyProductListingCompleteEvent);

            // solves the cut off dropdown item problem

            int theWidth = -1;  // it will get set to something good next
            // The drop-down is widened to the widest measured item so that longer localized
            // entries are not cut off; the -1 start value is overwritten by the measurement.
            GetLargestTextExtent(winComboBoxRefreshInterval, ref theWidth);
            winComboBoxRefreshInterval.DropDownControl.Width = theWidth;
        }

        /// <summary>
        /// Measures every item's text with the combo's font and returns the largest width in pixels
        /// through largestWidth. If the list holds more items than MaxDropDownItems, a scroll bar
        /// will appear, so its width is added to each measurement. With no items the result is -1.
        /// Any exception is logged and leaves largestWidth as it was passed in.
        /// </summary>
        public void GetLargestTextExtent(WinComboBox cbox, ref int largestWidth)
        {
            try
            {
                int maxWidth = -1;

                if (cbox.Items.Count >= 1)
                {
                    Graphics g = cbox.CreateGraphics();

                    int vertScrollBarWidth = 0;

                    if (cbox.Items.Count > cbox.MaxDropDownItems)
                    {
                        vertScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
                    }

                    for (int i = 0; i < cbox.Items.Count; i++)
                    {

                        // MeasureString returns a float width, which the cast truncates to whole
                        // pixels before the scroll bar width is added.
                        int newWidth = (int)g.MeasureString(cbox.Items[i].ToString(), cbox.Font).Width + vertScrollBarWidth;

                        if (newWidth > maxWidth)
                        {
                            maxWidth = newWidth;
                        }
                    }
                    // The Graphics object came from CreateGraphics, so it is released here once
                    // measuring ends.
                    g.Dispose();
                }
                largestWidth = maxWidth;
            }
            catch (Exception e)
            {
                Logging.LogActivity.ReportException("Error occured at GetLargestTextExtent()", e);
            }

        }


        /// <summary>
        /// Detaches the handler from the long-lived manager so it no longer holds this form or
        /// calls into it after closing; a new delegate still removes the earlier one because
        /// delegates compare by target and method.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            SimApplicationContext.Current.ProductListingManager.VerifyProductListingCompleteEvent -= new EventHandler<CompleteEventArgs>(AppInstance_VerifyProductListingCompleteEvent);
            base.OnClosed(e);
        }

        private void winButtonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checks run in a fixed order: field validation, non-empty path, file-name pattern,
        /// duplicate path, then credential storage. Each failure shows a message and returns with
        /// the form still open, and verification starts only after all of them pass.
        /// </summary>
        private void winButtonOK_Click(object sender, EventArgs e)
        {
            if (ValidateData())
            {
                if (Path.Length < 1)
                {
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.Path_Must_Be_Specified, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                    return;
                }
                
                string fileName;
                try
                {
                    // Throws when the Uri constructor rejects the text or the file name does not
                    // match a listing pattern; the exception message is put into the error prompt.
                    ValidPath(Path);
                }
                catch (Exception ex)
                {
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(CultureInfo.CurrentCulture, UIStrings.Path_Is_Invalid, ex.Message + Environment.NewLine + Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                    return;
                }
                
                // The form's own ItemId is excluded, so re-saving an existing listing does not
                // match its own entry.
                if (PlWithNameAlreadyExists(ItemId, out fileName))
                {
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(CultureInfo.CurrentCulture, UIStrings.Pl_Name_Already_Exists, fileName, Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                    return;
                }



                try
                {

                    string PL_URI = Path;

                    // The prefix test ignores case, so both http and https addresses get their
                    // backslashes turned into forward slashes.
                    if (PL_URI.ToLower().StartsWith("http"))
                    {
                        // Convert backslashes to normal slashes in HTTP URL
                        PL_URI = PL_URI.Replace("\\", "/");
                    }
                    else if (PL_URI.StartsWith("."))
                    {
                        // Support for converion to full path if a path like "..\SIMPackages" is provided by the user
                        PL_URI = System.IO.Path.GetFullPath(PL_URI);
                    }

                    // The source address built from the adjusted path is used only to key the
                    // stored credentials; verification below is started with the raw Path.
                    Uri source = new Uri(PL_URI);

                    // Start Credential information gathering ========================
                    if (!String.IsNullOrEmpty(winTextBoxUsername.TextBoxArea.Text) &&
                        !String.IsNullOrEmpty(winTextBoxPassword.TextBoxArea.Text))
                    {
                        string domain;
                        string username;
                        // Reduces the source to a directory for file or UNC paths, or to the host
                        // for web addresses, so a domain can be derived from it when the user
                        // typed a bare username.
                        string CanonicalizePath = CanonicalizeRepositoryCredentialPath(source);
                        if (!ExtractDomainComputerName(CanonicalizePath, winTextBoxUsername.TextBoxArea.Text, out domain, out username))
                        {
                            return; // abort the WorkingDialog.. and page..
                        }
                        // The password is copied into a fresh SecureString one character at a time
                        // and then locked with MakeReadOnly; the replacement guards against a
                        // settings object that already made its initial string read-only.
                        RepositorySettings settings = new RepositorySettings(source, domain, username, new System.Security.SecureString());

                        if (settings.Password.IsReadOnly())
                        {
                            settings.Password = new System.Security.SecureString();
                        }
                        foreach (char c in winTextBoxPassword.TextBoxArea.Text)
                        {
                            settings.Password.AppendChar(c);
                        }
                        settings.Password.MakeReadOnly();
                     
                        // With this we can implment Don't remember unless User checked the Remember me Checkbox
                        if (!winCheckBoxRemember.Checked)
                            settings.Persist = false;
                        
                        // Credential information gathering End ========================

                        // Check for old credential and remove first so we don't store duplicates for the same [host]
                        RepositorySettings oldSettings = FindRepositoryCredentials(source);
                        // Any entry whose host matches is replaced, so the collection holds at
                        // most one entry per host for credentials added here.
                        if (oldSettings != null)
                        {
                            SimApplicationContext.Current.ProductListingManager.RepositoryCredentials.Remove(oldSettings); 
                            SimApplicationContext.Current.ProductListingManager.RepositoryCredentials.Add(settings);
                        }
                        else
                        {
                            SimApplicationContext.Current.ProductListingManager.RepositoryCredentials.Add(settings);
                        } 
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while building or storing credentials is shown and logged, and
                    // aborts before verification begins.
                    string errormessage = @"Error while saving repository credentials.";
                    MessageBox.Show(string.Format(errormessage, ex.Message), UIStrings.App_Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Logging.LogActivity.ReportException(errormessage, ex);
                    return;
                }
                // Eof Save Repository Credential ==========================

                _wrk = new WorkingDialog(UIStrings.Verifying_ProductListing);
                SimApplicationContext.Current.ProductListingManager.BeginVerifyProductListing(Path, this);
                _wrk.ShowDialog(this);
            }
        }

        /// <summary>
        /// Returns the first stored entry whose host matches the repository, or null when none
        /// does.
        /// </summary>
        private RepositorySettings FindRepositoryCredentials(Uri repository)
        {

            foreach (RepositorySettings Settings in SimApplicationContext.Current.ProductListingManager.RepositoryCredentials)
            {
                if (Settings.IsMatchingHost(repository))
                {
                    return Settings;
                }
            }
            return null;
        }

        /// <summary>
        /// Splits the typed name on backslashes into a domain and a user name. "CORP\jdoe" gives
        /// domain "CORP" and user "jdoe". A bare "jdoe" takes the first segment of the canonical
        /// path as its domain: "\\srv\share\pkgs" trims to "srv\share\pkgs", so the domain is
        /// "srv". For a web address the whole host becomes the domain.
        /// </summary>
        private bool ExtractDomainComputerName(string host, string domainUsername, out string domain, out string username)
        {
            domain = string.Empty;
            username = string.Empty;
            string[] tokens;
            tokens = domainUsername.Split('\\');

            // if there is one item because no backslash is in the 
            // test to see if what exists is a valid username
            if (1 == tokens.Length && !string.IsNullOrEmpty(tokens[0]))
            {
                try
                {

                    if (!tokens[0].Contains("\\")) // use hostname if domain is not specififed
                    {
                        tokens = new string[] { host.TrimStart('\\').Split('\\')[0], domainUsername };
                    }

                }
                catch
                {
                }
                
            }


            // Anything other than exactly two parts, such as "a\b\c", or an empty domain, such as
            // "\jdoe", shows a warning modally and returns false, so the caller stops before
            // storing credentials.
            if ((tokens.Length != 2) ||
                ((2 == tokens.Length) && (tokens[0] == String.Empty)))
            {
                MessageBoxSIM.Create(UIStrings.InvalidDomainUsername,
                    SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning).ShowDialog(this);
                return false;
            }
            domain = tokens[0];
            username = tokens[1];
            return true;
        }


        /// <summary>
        /// For file or UNC sources, returns the local path up to but not including the last
        /// backslash; "\\srv\share\pkgs\a.pl.xml" gives "\\srv\share\pkgs". For any other scheme it
        /// returns just the host name.
        /// </summary>
        private static string CanonicalizeRepositoryCredentialPath(Uri source)
        {
            if (source.IsFile || source.IsUnc)
            {
                return source.LocalPath.Remove(source.LocalPath.LastIndexOf('\\'));
            }
            else
            {
                return source.Host;
            }
        }

        #region Event Handlers

        /// <summary>
        /// Can be raised off the UI thread, so the work is posted with BeginInvoke, which requires
        /// a window handle; hence the Created check. On success the state data is read as a
        /// ProductListingInfo, its name and version are shown, and the form closes with OK. On
        /// failure the manager's message, or a generic one, is shown and the form stays open for
        /// correction.
        /// </summary>
        void AppInstance_VerifyProductListingCompleteEvent(object sender, CompleteEventArgs e)
        {
            if (this.Created)
            {
                this.BeginInvoke((MethodInvoker)delegate()
                {
                    _wrk.CloseDialog();
                    if (e.Result == ManagerTaskState.CompletedSuccess)
                    {
                        ProductListingInfo plInfo = (ProductListingInfo)e.StateData;
                        ProductListingName = plInfo.Name;
                        Version = plInfo.Version;
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                    else if (!string.IsNullOrEmpty(e.Message))
                    {
                        SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(e.Message, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                    }
                    else
                    {
                        SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.Product_Listing_Invalid, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                    }
                });

            }
        }
        #endregion
        #region Helper Functions
        /// <summary>
        /// Validates every control with a criterion attached: the path and interval fields are
        /// required, while username and password are optional but still checked when filled.
        /// </summary>
        private bool ValidateData()
        {
            return this.validationProvider1.Validate(this, true, false);
        }

        /// <summary>
        /// The getter trims surrounding whitespace, so every check and the verification call see
        /// the trimmed text; the setter stores the value as given.
        /// </summary>
        public string Path
        {
            get
            {
                return this.winTextBoxPath.TextBoxArea.Text.Trim();
            }
            set
            {
                this.winTextBoxPath.TextBoxArea.Text = value;
            }
        }

        /// <summary>
        /// The setter switches the path, username and password boxes between editable and
        /// read-only, and enables or disables the browse button and the remember check box to
        /// match.
        /// </summary>
        public bool Editable
        {
            get
            {
                return winTextBoxPath.Enabled;
            }
            set
            {
                this.winTextBoxPath.TextBoxArea.ReadOnly = !value;
                this.winButtonBrowse.Enabled = value;

                this.winTextBoxUsername.TextBoxArea.ReadOnly = !value;
                this.winTextBoxPassword.TextBoxArea.ReadOnly = !value;
                this.winCheckBoxRemember.Enabled = value;

            }
        }

        /// <summary>
        /// Key of this listing in the registry; the default of -1 is compared against registry keys
        /// in the duplicate-path check.
        /// </summary>
        public int ItemId
        {
            get
            {
                return _itemid;
            }
            set
            {
                _itemid = value;
            }
        }

        /// <summary>
        /// The getter maps the selected index to minutes, and no selection (-1) falls back to 1440.
        /// The setter maps minutes back to an index, so 240 selects index 4, the four-hour entry,
        /// and any value not in the list selects index 7, one day.
        /// </summary>
        public int RefreshInterval
        {
            get
            {
                // Translate the indices into a minute value. 
                // 15 = 0.25 hours
                // 30 = 0.5  hours
                // 45 = 0.75 hours
                // 60 = 1    hours
                // 240 = 4  hours
                // 480 = 8  hours
                // 720 = 12 hours
                // 1440 = 24 hours
                // 10080 = 7  days
                // 0 = Never

                switch (winComboBoxRefreshInterval.SelectedIndex)
                {
                    case 0:
                        refreshInterval = 15;
                        break;
                    case 1:
                        refreshInterval = 30;
                        break;
                    case 2:
                        refreshInterval = 45;
                        break;
                    case 3:
                        refreshInterval = 60;
                        break;
                    case 4:
                        refreshInterval = 240;
                        break;
                    case 5:
                        refreshInterval = 480;
                        break;
                    case 6:
                        refreshInterval = 720;
                        break;
                    case 7:
                        refreshInterval = 1440;
                        break;
                    case 8:
                        refreshInterval = 7 * 24 * 60;
                        break;
                    case 9:
                        refreshInterval = 0;
                        break;
                    default:
                        refreshInterval = 1440;
                        break;
                }
                return refreshInterval;
            }
            set
            {
                int index = 3;
                refreshInterval = value;
                switch (refreshInterval)
                {
                    case 15:
                        index = 0;
                        break;
                    case 30:
                        index = 1;
                        break;
                    case 45:
                        index = 2;
                        break;
                    case 60:
                        index = 3;
                        break;
                    case 240:
                        index = 4;
                        break;
                    case 480:
                        index = 5;
                        break;
                    case 720:
                        index = 6;
                        break;
                    case 1440:
                        index = 7;
                        break;
                    case 7 * 24 * 60:
                        index = 8;
                        break;
                    case 0:
                        index = 9;
                        break;
                    default:
                        index = 7;
                        break;
                }
                this.winComboBoxRefreshInterval.SelectedItem = winComboBoxRefreshInterval.Items[index];
            }
        }

        /// <summary>
        /// The next time to check for a change
        /// </summary>
        public DateTime NextPlUpdateTime
        {
            // Adds the selected interval to the current local time; at index 4 that is now plus
            // four hours. The "none" entry (index 9) returns the current time unchanged, and an
            // unrecognized index falls back to one day ahead.
            get
            {
                DateTime dt = DateTime.Now;

                // Translate the indices into a minute value. 
                // 15 = 0.25 hours
                // 30 = 0.5  hours
                // 45 = 0.75 hours
                // 60 = 1    hours
                // 240 = 4  hours
                // 480 = 8  hours
                // 720 = 12 hours
                // 1440 = 24 hours
                // 10080 = 7  days
                // 0 = Never
                switch (winComboBoxRefreshInterval.SelectedIndex)
                {
                    case 0: // 15
                        dt = DateTime.Now.AddMinutes(15);
                        break;
                    case 1: // 30
                        dt = DateTime.Now.AddMinutes(30);
                        break;
                    case 2: // 45
                        dt = DateTime.Now.AddMinutes(45);
                        break;
                    case 3: // 60
                        dt = DateTime.Now.AddHours(1);
                        break;
                    case 4: // 240
                        dt = DateTime.Now.AddHours(4);
                        break;
                    case 5: // 480
                        dt = DateTime.Now.AddHours(8);
                        break;
                    case 6: // 720
                        dt = DateTime.Now.AddHours(12);
                        break;
                    case 7: // 1440
                        dt = DateTime.Now.AddDays(1);
                        break;
                    case 8: // 10080
                        dt = DateTime.Now.AddDays(7);
                        break;
                    case 9: // Never
                        break;
                    default:
                        dt = DateTime.Now.AddDays(1);
                        break;
                }
                return dt;

            }
        }

        /// <summary>
        /// Filled from the verified listing's name when verification succeeds; the constructor
        /// starts it empty.
        /// </summary>
        public string ProductListingName
        {
            get
            {
                return labelProductListingName.Text;
            }
            set
            {
                labelProductListingName.Text = value;
            }
        }

        public string Version
        {
            get
            {
                return labelVersion.Text;
            }
            set
            {
                labelVersion.Text = value;
            }
        }

        public string UserName
        {
            get
            {
                return winTextBoxUsername.TextBoxArea.Text;
            }
            set
            {
                winTextBoxUsername.TextBoxArea.Text = value;
            }
        }

        /// <summary>
        /// The getter builds a new read-only SecureString from the box on each call, and the caller
        /// owns the result. The setter copies the secure value into an unmanaged BSTR, reads it
        /// into the text box, then zeroes and frees the BSTR in finally even if the copy fails.
        /// Null clears the box.
        /// </summary>
        public System.Security.SecureString Password
        {
            get
            {
                System.Security.SecureString secure = new System.Security.SecureString();
                foreach (char c in winTextBoxPassword.TextBoxArea.Text)
                {
                    secure.AppendChar(c);
                }
                secure.MakeReadOnly();

                return secure;
            }
            set
            {
                if (value != null)
                {
                    IntPtr bstr = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(value);
                    try
                    {
                        this.winTextBoxPassword.TextBoxArea.Text = System.Runtime.InteropServices.Marshal.PtrToStringUni(bstr);
                    }
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(bstr);
                    }
                }
                else
                {
                    this.winTextBoxPassword.TextBoxArea.Text = null;
                }
            }
        }
        #endregion
        #region Private Helper Functions
        /// <summary>
        /// Backs ItemId and starts at -1.
        /// </summary>
        private int _itemid = -1;
        /// <summary>
        /// This method checks to see if a product listing with the same path as the one trying to be added has already been added.
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        bool PlWithNameAlreadyExists(int itemId, out string fileName)
        {
            // Compares the full path, ignoring case, with the Source of every registered listing
            // except the one whose key equals itemId. The first match is reported through
            // fileName; when nothing matches, fileName is empty and the result is false.
            IList<DictionaryEntry> packageItems = SimRegistry.SimProductListings.GetAllItems();

            foreach (DictionaryEntry item in packageItems)
            {
                if (itemId != Convert.ToInt32(item.Key))
                {
                    ProductListingInfo info = (ProductListingInfo)item.Value;
                    if (Path.ToLower().Equals(info.Source.ToLower()))
                    {
                        fileName = info.Source;
                        return true;
                    }
                }
            }
            fileName = string.Empty;
            return false;
        }
        bool ValidEmails(string emailsString)
        {
            bool retVal = true;
            System.Text.RegularExpressions.Regex isValidIP = new System.Text.RegularExpressions.Regex(@"^([a-zA-Z0-9_\-])([a-zA-Z0-9_\-\.]*)@(\[((25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9][0-9]|[0-9])\.){3}|((([a-zA-Z0-9\-]+)\.)+))([a-zA-Z]{2,}|(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9][0-9]|[0-9])\])$");
            string[] emails = emailsString.Split(';');
            for (int i = 0; i < emails.Length; i++)
            {
                if ((i != emails.Length - 1) || (emails[i] != string.Empty))
                    retVal &= isValidIP.IsMatch(emails[i]);
            }
            return retVal;
        }
        /// <summary>
        /// Throws, rather than returning a flag, when the path is not a listing file. The Uri
        /// constructor rejects malformed text first. Then the file name is taken after the last
        /// backslash.
        /// </summary>
        void ValidPath(string path)
        {
            string configPattern = @"^[\w \.\-]+\.pl.xml$";
            string packagePattern = @"^[\w \.\-]+\.pl.xml.zip$";

            var uriPath = new Uri(path);

            string fileName = path.Substring(Path.LastIndexOf('\\') + 1);

            // in case the PL comes from a non DOS system
            // this is for network shares
            if ((fileName.Length < 1) || (fileName.Length == path.Length))
            {
                fileName = path.Substring(Path.LastIndexOf('/') + 1);
            }

            // Both patterns ignore case and allow only letters, digits, underscores, spaces, dots
            // and hyphens before the listing suffix, so a name with any other character is
            // rejected.
            Regex configRegex = new Regex(configPattern, RegexOptions.IgnoreCase);
            Match configMatch = configRegex.Match(fileName);

            Regex packageRegex = new Regex(packagePattern, RegexOptions.IgnoreCase);
            Match packageMatch = packageRegex.Match(fileName);

            if (!configMatch.Success && !packageMatch.Success)
            {
                throw new InvalidProductListingPathException(UIStrings.Filename_Not_Included);
            }
        }
        #endregion

        /// <summary>
        /// Opens the file picker. If the current path is an existing folder the picker starts there
        /// with no name. If it is an existing file, its folder is used and its name is preselected.
        /// Otherwise the picker starts from the default folder with a blank name.
        /// </summary>
        private void winButtonBrowse_Click(object sender, EventArgs e)
        {
            // Set defaults
            openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);

            // Try to use the asset location
            try
            {
                FileInfo file;
                file = new FileInfo(Path);

                // if a directory in specified
                if (Directory.Exists(file.FullName))
                {
                    openFileDialog1.InitialDirectory = file.FullName;
                    openFileDialog1.FileName = string.Empty;
                }
                else if (Directory.Exists(file.Directory.FullName) && File.Exists(file.FullName))
                {
                    openFileDialog1.InitialDirectory = file.Directory.FullName;
                    openFileDialog1.FileName = file.Name;
                }
                else
                {
                    openFileDialog1.FileName = string.Empty;
                }

            }
            catch (Exception)
            {
                openFileDialog1.FileName = "";
            }

            // Set the dialog properties
            openFileDialog1.Filter = string.Format("{0} (*.pl.xml,*.pl.xml.zip)|*.pl.xml;*.pl.xml.zip", UIStrings.Product_Listing_Xml);
            // Show the dialog and get the result
            try
            {
                // A chosen file replaces the path box; cancelling leaves it untouched, and any
                // exception from the dialog is ignored.
                if (DialogResult.OK == openFileDialog1.ShowDialog(this))
                {
                    this.Path = openFileDialog1.FileName;
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Alvovio.Installation.UI.NewProductListingForm));
            Xceed.Validation.CustomValidationMessages customValidationMessages1 = new Xceed.Validation.CustomValidationMessages();
            Xceed.Validation.CustomValidationMessages customValidationMessages2 = new Xceed.Validation.CustomValidationMessages();
            Xceed.Validation.CustomValidationMessages customValidationMessages3 = new Xceed.Validation.CustomValidationMessages();
            Xceed.Validation.CustomValidationMessages customValidationMessages4 = new Xceed.Validation.CustomValidationMessages();
            this.label1 = new System.Windows.Forms.Label();
            this.winTextBoxPath = new Xceed.Editors.WinTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.winComboBoxRefreshInterval = new Xceed.Editors.WinComboBox();
            this.dropDownButton1 = new Xceed.Editors.WinButton();
            this.winButtonOK = new System.Windows.Forms.Button();
            this.winButtonCancel = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.winTextBoxUsername = new Xceed.Editors.WinTextBox();
            this.winTextBoxPassword = new Xceed.Editors.WinTextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.validationProvider1 = new Xceed.Validation.ValidationProvider();
            this.dataTypeCriterion1 = new Xceed.Validation.DataTypeCriterion("winTextBoxPath Criterion", Xceed.Validation.ValidationLevel.Required, Xceed.Validation.ValidationDataType.String, true, false, true, customValidationMessages1);
            this.dataTypeCriterion2 = new Xceed.Validation.DataTypeCriterion("winComboBoxRefreshInterval Criterion", Xceed.Validation.ValidationLevel.Required, Xceed.Validation.ValidationDataType.String, true, false, true, customValidationMessages2);
            this.dataTypeCriterion3 = new Xceed.Validation.DataTypeCriterion("winTextBoxUsername Criterion", Xceed.Validation.ValidationLevel.Required, Xceed.Validation.ValidationDataType.String, false, false, true, customValidationMessages3);
            this.dataTypeCriterion4 = new Xceed.Validation.DataTypeCriterion("winTextBoxPassword Criterion", Xceed.Validation.ValidationLevel.Required, Xceed.Validation.ValidationDataType.String, false, false, true, customValidationMessages4);
            this.labelProductListingName = new System.Windows.Forms.Label();
            this.winButtonBrowse = new Xceed.Editors.WinButton();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.labelVersion = new System.Windows.Forms.Label();
            this.winCheckBoxRemember = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxPath)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.winComboBoxRefreshInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.winComboBoxRefreshInterval.DropDownControl)).BeginInit();
            this.winComboBoxRefreshInterval.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxUsername)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // winTextBoxPath
            // 
            this.winTextBoxPath.BorderStyle = Xceed.Editors.EnhancedBorderStyle.FixedSingle;
            this.winTextBoxPath.DropDownButton = null;
            resources.ApplyResources(this.winTextBoxPath, "winTextBoxPath");
            this.winTextBoxPath.Name = "winTextBoxPath";
            this.winTextBoxPath.TextBoxArea.Name = "";
            this.winTextBoxPath.TextBoxArea.TabIndex = ((int)(resources.GetObject("winTextBoxPath.TextBoxArea.TabIndex")));
            this.validationProvider1.SetValidationExpression(this.winTextBoxPath, this.dataTypeCriterion1);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // winComboBoxRefreshInterval
            // 
            this.winComboBoxRefreshInterval.BorderStyle = Xceed.Editors.EnhancedBorderStyle.FixedSingle;
            this.winComboBoxRefreshInterval.Columns.AddRange(new Xceed.Editors.ColumnInfo[] {
            new Xceed.Editors.ColumnInfo("Column1", typeof(string), 100, -1, Xceed.Editors.ColumnSortDirection.Ascending, true),
            });
            this.winComboBoxRefreshInterval.Controls.Add(this.dropDownButton1);
            this.winComboBoxRefreshInterval.DropDownButton = this.dropDownButton1;
            // 
            // winComboBoxRefreshInterval.DropDownControl
            // 
            this.winComboBoxRefreshInterval.DropDownControl.Size = ((System.Drawing.Size)(resources.GetObject("winComboBoxRefreshInterval.DropDownControl.Size")));
            this.winComboBoxRefreshInterval.DropDownControl.TabIndex = ((int)(resources.GetObject("winComboBoxRefreshInterval.DropDownControl.TabIndex")));
            resources.ApplyResources(this.winComboBoxRefreshInterval, "winComboBoxRefreshInterval");
            this.winComboBoxRefreshInterval.Name = "winComboBoxRefreshInterval";
            this.winComboBoxRefreshInterval.TextBoxArea.Name = "";
            this.winComboBoxRefreshInterval.TextBoxArea.TabIndex = ((int)(resources.GetObject("winComboBoxRefreshInterval.TextBoxArea.TabIndex")));
            this.validationProvider1.SetValidationExpression(this.winComboBoxRefreshInterval, this.dataTypeCriterion2);
            // 
            // dropDownButton1
            // 
            this.dropDownButton1.BackColor = System.Drawing.SystemColors.Control;
            this.dropDownButton1.ButtonType = new Xceed.Editors.ButtonType(Xceed.Editors.ButtonBackgroundImageType.Flat, Xceed.Editors.ButtonImageType.DoubleArrowDown);
            this.dropDownButton1.CanSelect = false;
            this.dropDownButton1.CausesValidation = false;
            resources.ApplyResources(this.dropDownButton1, "dropDownButton1");
            this.dropDownButton1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.dropDownButton1.Name = "dropDownButton1";
            // 
            // winButtonOK
            // 
            this.winButtonOK.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.winButtonOK, "winButtonOK");
            this.winButtonOK.Name = "winButtonOK";
            this.winButtonOK.Click += new System.EventHandler(this.winButtonOK_Click);
            // 
            // winButtonCancel
            // 
            this.winButtonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.winButtonCancel, "winButtonCancel");
            this.winButtonCancel.Name = "winButtonCancel";
            this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // winTextBoxUsername
            // 
            this.winTextBoxUsername.BorderStyle = Xceed.Editors.EnhancedBorderStyle.FixedSingle;
            this.winTextBoxUsername.DropDownButton = null;
            resources.ApplyResources(this.winTextBoxUsername, "winTextBoxUsername");
            this.winTextBoxUsername.Name = "winTextBoxUsername";
            this.winTextBoxUsername.TextBoxArea.Name = "";
            this.winTextBoxUsername.TextBoxArea.TabIndex = ((int)(resources.GetObject("winTextBoxUsername.TextBoxArea.TabIndex")));
            this.validationProvider1.SetValidationExpression(this.winTextBoxUsername, this.dataTypeCriterion3);
            // 
            // winTextBoxPassword
            // 
            this.winTextBoxPassword.BorderStyle = Xceed.Editors.EnhancedBorderStyle.FixedSingle;
            this.winTextBoxPassword.DropDownButton = null;
            resources.ApplyResources(this.winTextBoxPassword, "winTextBoxPassword");
            this.winTextBoxPassword.Name = "winTextBoxPassword";
            this.winTextBoxPassword.TextBoxArea.Name = "";
            ((System.Windows.Forms.TextBox)(this.winTextBoxPassword.TextBoxArea)).PasswordChar = ((char)(resources.GetObject("winTextBoxPassword.TextBoxArea.PasswordChar")));
            this.winTextBoxPassword.TextBoxArea.TabIndex = ((int)(resources.GetObject("winTextBoxPassword.TextBoxArea.TabIndex")));
            this.validationProvider1.SetValidationExpression(this.winTextBoxPassword, this.dataTypeCriterion4);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // validationProvider1
            // 
            this.validationProvider1.Icon = ((System.Drawing.Icon)(resources.GetObject("validationProvider1.Icon")));
            this.dataTypeCriterion1.CaseSensitive = false;
            this.dataTypeCriterion1.CriterionName = "winTextBoxPath Criterion";
            this.dataTypeCriterion1.DataType = Xceed.Validation.ValidationDataType.String;
            this.dataTypeCriterion1.RequiredField = true;
            this.dataTypeCriterion1.Trim = true;
            this.dataTypeCriterion1.ValidationLevel = Xceed.Validation.ValidationLevel.Required;
            this.dataTypeCriterion2.CaseSensitive = false;
            this.dataTypeCriterion2.CriterionName = "winComboBoxRefreshInterval Criterion";
            this.dataTypeCriterion2.DataType = Xceed.Validation.ValidationDataType.String;
            this.dataTypeCriterion2.RequiredField = true;
            this.dataTypeCriterion2.Trim = true;
            this.dataTypeCriterion2.ValidationLevel = Xceed.Validation.ValidationLevel.Required;
            this.dataTypeCriterion3.CaseSensitive = false;
            this.dataTypeCriterion3.CriterionName = "winTextBoxUsername Criterion";
            this.dataTypeCriterion3.DataType = Xceed.Validation.ValidationDataType.String;
            this.dataTypeCriterion3.RequiredField = false;
            this.dataTypeCriterion3.Trim = true;
            this.dataTypeCriterion3.ValidationLevel = Xceed.Validation.ValidationLevel.Required;
            this.dataTypeCriterion4.CaseSensitive = false;
            this.dataTypeCriterion4.CriterionName = "winTextBoxPassword Criterion";
            this.dataTypeCriterion4.DataType = Xceed.Validation.ValidationDataType.String;
            this.dataTypeCriterion4.RequiredField = false;
            this.dataTypeCriterion4.Trim = true;
            this.dataTypeCriterion4.ValidationLevel = Xceed.Validation.ValidationLevel.Required;
            // 
            // labelProductListingName
            // 
            resources.ApplyResources(this.labelProductListingName, "labelProductListingName");
            this.labelProductListingName.Name = "labelProductListingName";
            // 
            // winButtonBrowse
            // 
            this.winButtonBrowse.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.winButtonBrowse, "winButtonBrowse");
            this.winButtonBrowse.Name = "winButtonBrowse";
            this.winButtonBrowse.Click += new System.EventHandler(this.winButtonBrowse_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // labelVersion
            // 
            resources.ApplyResources(this.labelVersion, "labelVersion");
            this.labelVersion.Name = "labelVersion";
            // 
            // winCheckBoxRemember
            // 
            resources.ApplyResources(this.winCheckBoxRemember, "winCheckBoxRemember");
            this.winCheckBoxRemember.Name = "winCheckBoxRemember";
            this.winCheckBoxRemember.UseVisualStyleBackColor = true;
            // 
            // NewProductListingForm
            // 
            this.AcceptButton = this.winButtonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.winButtonCancel;
            this.Controls.Add(this.winCheckBoxRemember);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.winButtonBrowse);
            this.Controls.Add(this.labelProductListingName);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.winTextBoxPassword);
            this.Controls.Add(this.winTextBoxUsername);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.winButtonCancel);
            this.Controls.Add(this.winButtonOK);
            this.Controls.Add(this.winComboBoxRefreshInterval);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.winTextBoxPath);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewProductListingForm";
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxPath)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.winComboBoxRefreshInterval.DropDownControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.winComboBoxRefreshInterval)).EndInit();
            this.winComboBoxRefreshInterval.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxUsername)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private System.Windows.Forms.Label label1;
        private Xceed.Editors.WinTextBox winTextBoxPath;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Items are added in the constructor rather than here, and their order is what
        /// RefreshInterval and NextPlUpdateTime decode.
        /// </summary>
        private Xceed.Editors.WinComboBox winComboBoxRefreshInterval;
        private Xceed.Editors.WinButton dropDownButton1;
        private System.Windows.Forms.Button winButtonOK;
        private System.Windows.Forms.Button winButtonCancel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private Xceed.Editors.WinTextBox winTextBoxUsername;
        private Xceed.Editors.WinTextBox winTextBoxPassword;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        /// <summary>
        /// Drives ValidateData; criteria 1 and 2, for the path and interval, are required, while 3
        /// and 4, for username and password, are not.
        /// </summary>
        private Xceed.Validation.ValidationProvider validationProvider1;
        private Xceed.Validation.DataTypeCriterion dataTypeCriterion1;
        private Xceed.Validation.DataTypeCriterion dataTypeCriterion2;
        private Xceed.Validation.DataTypeCriterion dataTypeCriterion3;
        private Xceed.Validation.DataTypeCriterion dataTypeCriterion4;
        private System.Windows.Forms.Label labelProductListingName;
        private Xceed.Editors.WinButton winButtonBrowse;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.CheckBox winCheckBoxRemember;
    }
}
