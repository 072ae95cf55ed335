using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

using Alvovio.Installation.Logging;
using Alvovio.Installation.Properties;

namespace Alvovio.Installation.UI.Controls
{
	public class ExpandableListViewItem : ListViewItem, IListViewItem
	{
		private List<InformationLink> _infolinks = new List<InformationLink>();
		private Object _obj = null;
		private Color _defaultBackColor;
		private Color _selectedProductColor = SystemColors.Control;
		private int _expandedHeight;
		private int _collapsedHeight;
		private bool _expanded = false;
		private bool _resizeForNoCheckbox = false;
        public bool _resizeForNoImage = false;		
		private bool _checkBoxEnableOrDisable=false;
		private Guid itemGuid = Guid.NewGuid();
		WarningIconType _icontype = WarningIconType.Warning;
		private bool _button1Visible = true;
		private bool _button2Visible = true;
		private bool _button3Visible = true;
		private bool hideButtons = false;
		private bool showWarning = false;
        private bool _checkBoxVisibleAlways = false;
        private int nameColumnWidth;
		private int licenseColumnWidth;
		private int versionColumnWidth;
		private System.Drawing.Image itemImage;
		private bool showCheckBox = false;
		private int _itemId;
        private bool showExpanded = true;
        private bool isSelectAllLatestHotFixesCheckboxSelected = false;

        private Size _sizeName;
		private Size _sizeDescription;
		private int _buttonsWidth;

		public event EventHandler CheckChanged;
		public event EventHandler Button1Clicked;
		public event EventHandler Button2Clicked;
		public event EventHandler Button3Clicked;
		public event EventHandler Expanding;

		private System.ComponentModel.IContainer components;
		private CheckBox checkBoxSelect;
		private Label labelName;
		private Label labelDescription;
		private Label labelVersion;
		private PictureBox pictureBoxItemImage;
		private Label labelLicenses;
		private LinkLabel linkLabelUpdate;
        private PictureBox pictureBoxUpdate;
		private LinkLabel linkLabelMoreInfo;
		private Button winButton1;
		private Button winButton2;
		private Button winButton3;
		private PictureBox pictureBoxWarningIcon;
		private Label labelWarningTitle;
		private Label labelWarningText;
        private PictureBox headerWarning;
        private ToolTip toolTip1;

		public ExpandableListViewItem()
		{
			InitializeComponent();
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// Until Item is set, it refers to the row itself.
			this._obj = this;
			itemGuid = Guid.NewGuid();
		}

		public override string ToString()
		{
			string sExpanded = string.Empty;
			if (this.Expanded)
				sExpanded = " Expanded=True";

			string sVisible = string.Empty;
			if (this.Visible)
				sVisible = " (Visible=True";

			string sClose = string.Empty;
			if (this.Expanded || this.Visible)
				sClose = ")";
	
			// A visible expanded row gives "Name 1.0 Lic (Visible=True Expanded=True)".
			return ItemColumn1Text + " " + ItemColumn2Text + " " + ItemColumn3Text + sVisible + sExpanded + sClose;
		}

		#region Properties

		/// <summary>
		/// Tooltip
		/// </summary>
		public string ToolTip
		{
			get { return this.toolTip1.GetToolTip(this); }
			set { this.toolTip1.SetToolTip(this, value); }
		}

		/// <summary>
		/// This property holds the main default color of this list view item
		/// </summary>
		public Color DefaultBackgroundColor
		{
			get { return _defaultBackColor; }
			set { _defaultBackColor = value; }
		}

		/// <summary>
		/// This property holds the main selected color of this list view item
		/// </summary>
		public Color SelectedColor
		{
			get { return _selectedProductColor; }
			set { _selectedProductColor = value; }
		}
		
		/// <summary>
		/// Text color of the license label
		/// </summary>
		public Color ItemColumn3TextColor
		{
			get { return labelLicenses.ForeColor; }
			set { labelLicenses.ForeColor = value; }
		}

		/// <summary>
		/// Resize the listview item if the checkbox is not shown, e.g. if not selectable
		/// </summary>
		public bool ResizeForNoCheckBox
		{
			get { return _resizeForNoCheckbox; }
			set { _resizeForNoCheckbox = value; }
		}

        /// <summary>
        /// Resize the listview item if the image is not shown, 
        /// </summary>
        public bool ResizeForNoImage
        {
            get { return _resizeForNoImage; }
            set
            {
                _resizeForNoImage = value;
            }
        }

		/// <summary>
		/// Title of the first button
		/// </summary>
		public string Button1Text
		{
			get { return winButton1.Text; }
			set { winButton1.Text = value; }
		}

		/// <summary>
		/// Title of the second button
		/// </summary>
		public string Button2Text
		{
			get { return winButton2.Text; }
			set { winButton2.Text = value; }
		}

		/// <summary>
		/// Title of the third button
		/// </summary>
		public string Button3Text
		{
			get { return winButton3.Text; }
			set { winButton3.Text = value; }
		}

		/// <summary>
		/// Size of the third Button (delete)
		/// </summary>
		public Size Button3Size
		{
			get { return winButton3.Size;}
			set { winButton3.Size = value;}
		}
		
		/// <summary>
		/// Specifies if the first button has the Enabled status
		/// </summary>
		public bool Button1Enabled
		{
			get { return winButton1.Enabled; }
			set { winButton1.Enabled = value; }
		}

		/// <summary>
		/// Specifies if the second button has the Enabled status
		/// </summary>
		public bool Button2Enabled
		{
			get { return winButton2.Enabled; }
			set { winButton2.Enabled = value; }
		}

		/// <summary>
		/// Specifies if the third button has the Enabled status
		/// </summary>
		public bool Button3Enabled
		{
			get { return winButton3.Enabled; }
			set { winButton3.Enabled = value; }
		}

		/// <summary>
		/// Hides all buttons at ones
		/// </summary>
		public bool HideButtons
		{
			get { return hideButtons; }
			set { hideButtons = value;}
		}

		/// <summary>
		/// Specifies if a warning section should be shown
		/// </summary>
		public bool ShowWarning
		{
			get { return showWarning; }
			set {showWarning = value;}
		}

		/// <summary>
		/// Specifies the warning text
		/// </summary>
		public string WarningText
		{
			get { return labelWarningText.Text; }
			set { labelWarningText.Text = value; }
		}

		/// <summary>
		/// Specifies the warning title
		/// </summary>
		public string WarningTitleText
		{
			get { return labelWarningTitle.Text; }
			set { labelWarningTitle.Text = value; }
		}

		/// <summary>
		/// Specifies the warning part icon type
		/// </summary>
		public WarningIconType WarningIconType
		{
			get { return _icontype; }
			set { _icontype = value; } 
		}

		/// <summary>
		/// The list is returned directly. Added or removed links appear only after the next
		/// UpdateInfoWarnings.
		/// </summary>
		public IList<InformationLink> InformationLinks
		{
			get	{return this._infolinks; }
		}

		/// <summary>
		/// Specifies if to show the update link
		/// </summary>
		public bool ShowUpdateLink
		{
			get {return this.linkLabelUpdate.Visible;}

			set 
			{	
				linkLabelUpdate.Visible = value;
                pictureBoxUpdate.Visible = value;
			}
		}

		/// <summary>
		/// Gets or sets the related item
		/// </summary>
		public Object Item
		{
			get {return this._obj;}
			set	{this._obj = value;}
		}
		
		/// <summary>
		/// Gets or sets the auto check status of checkbox
		/// </summary>
		public bool CheckBoxEnableOrDisable
		{
			get{return _checkBoxEnableOrDisable;}
			set{_checkBoxEnableOrDisable=value;}
		}
				
        /// <summary>
        /// Gets or sets the visibility of checkbox
        /// </summary>
        public bool CheckBoxVisibleAlways
        {
            get { return _checkBoxVisibleAlways; }
            // Sets both the stored flag and the checkbox's current visibility.
            set { _checkBoxVisibleAlways = checkBoxSelect.Visible = value; }
        }

        /// <summary>
        /// Gets or sets the status of the item
        /// </summary>
        public bool ItemEnabled
        {
            get { return this.checkBoxSelect.Enabled; }
            set
            {
                // Setting ItemEnabled resets the displayed image, recolours the text and shows or
                // hides the checkbox. It also replaces WarningTitleText with one of two resource
                // strings, so set a custom title after this.
                ResourceManager resources = new ResourceManager(typeof(ExpandableListViewItem));
                this.checkBoxSelect.Enabled = value;
                this.pictureBoxItemImage.Image = itemImage;
                if (!value)
                {
                    Color colorDarkGray = Color.DarkGray;
                    this.labelName.ForeColor = colorDarkGray;
                    this.labelDescription.ForeColor = colorDarkGray;
                    this.labelVersion.ForeColor = colorDarkGray;
                    this.labelLicenses.ForeColor = colorDarkGray;
                    this.checkBoxSelect.ForeColor = colorDarkGray;
                    this.checkBoxSelect.Visible = false;
                    this.pictureBoxItemImage.Enabled = false;
                    this.labelWarningTitle.Text = resources.GetString("labelWarningTitle.Text");
                }
                else
                {
                    Color controlText = SystemColors.ControlText;
                    this.labelName.ForeColor = controlText;
                    this.labelDescription.ForeColor = controlText;
                    this.labelVersion.ForeColor = controlText;
                    this.labelLicenses.ForeColor = controlText;
                    this.checkBoxSelect.ForeColor = controlText;
                    this.checkBoxSelect.Visible = true;
                    this.pictureBoxItemImage.Enabled = true;
                    this.labelWarningTitle.Text = resources.GetString("labelWarningTitle2.Text");
                }
            }
        }

		/// <summary>
		/// Gets or sets the CheckBox enabled property
		/// </summary>
		public bool CheckBoxEnabled
		{
			get { return checkBoxSelect.Enabled; }
			set { checkBoxSelect.Enabled = value; }
		}

		/// <summary>
		/// Gets or sets the CheckBox AutoCheck property
		/// </summary>
		public bool CheckBoxAutoCheck
		{
			get { return checkBoxSelect.AutoCheck; }
			set { checkBoxSelect.AutoCheck = value; }
		}

		/// <summary>
		/// Gets or sets the Name column width value
		/// </summary>
		public int ItemColumn1Width
		{
			get {return nameColumnWidth;}
			set {nameColumnWidth = value;}
		}

		/// <summary>
		/// Gets or sets the DATA column width value
		/// </summary>
		public int ItemColumn3Width
		{
			get {return licenseColumnWidth;}
			set {licenseColumnWidth = value;}
		}

		/// <summary>
		/// Gets or sets the VERSION column width
		/// </summary>
		public int ItemColumn2Width
		{
			get {return versionColumnWidth;}
			set {versionColumnWidth = value;}
		}
		
		/// <summary>
		/// Gets or sets the item key
		/// </summary>
		public Guid ItemKey
		{
			get {return itemGuid;} 
			set {itemGuid = value;}
		}
		
		/// <summary>
		/// Gets or sets the Name text
		/// </summary>
		public string ItemColumn1Text
		{
			get	{return labelName.Text;}
			set	{labelName.Text = value;}
		}

		/// <summary>
		/// Gets or sets the description text
		/// </summary>
		public string ItemDescriptionText
		{
			get	{return labelDescription.Text; }
			set	{labelDescription.Text = value;	}
		}
		
		/// <summary>
		/// Gets or sets the data
		/// </summary>
		public string ItemColumn3Text
		{
			get {return labelLicenses.Text;}
			set {labelLicenses.Text = value;}
		}
		
		/// <summary>
		/// Gets or sets the version
		/// </summary>
		public string ItemColumn2Text
		{
			get {return this.labelVersion.Text;}
			set {labelVersion.Text = value;}
		}

		/// <summary>
		/// Gets or sets the item image
		/// </summary>
		public Image ItemImage
		{
			get {return itemImage;}
			set {itemImage = value;}
		}

		/// <summary>
		/// Gets or sets if to show CheckBox
		/// </summary>
		public bool ShowCheckBox
		{
			get {return showCheckBox;}
			set {showCheckBox = value;}
		}

        /// <summary>
        /// Checks if check box is manually checked
        /// </summary>
        public bool IsSelectAllLatestHotFixesCheckboxSelected
        {
            get { return isSelectAllLatestHotFixesCheckboxSelected; }
            set { isSelectAllLatestHotFixesCheckboxSelected = value; }
        }

		/// <summary>
		/// Get or sets if the button1 is visible
		/// </summary>
		public bool Button1Visible
		{
			set { _button1Visible = value;}
			get { return _button1Visible;}
		}
		
		/// <summary>
		/// Get or sets if the button2 is visible
		/// </summary>		
		public bool Button2Visible
		{
			set	{_button2Visible = value;}
			get	{return _button2Visible;}
		}

		/// <summary>
		/// Get or sets if the button3 is visible
		/// </summary>
		public bool Button3Visible
		{
			set {_button3Visible = value;}
			get {return _button3Visible;}
		}
		
		/// <summary>
		/// Gets or sets the item id
		/// </summary>
		public int ItemId
		{
			get {return _itemId;}
			set {_itemId = value;}
		}

		/// <summary>
		/// Return the expanded state
		/// </summary>
		public bool Expanded
		{get {return this._expanded;}}

        /// <summary>
        /// Enables the ability to put the red exclamation mark in the info area.
        /// The user may not want this as it does give the installation the appearance of having critical errors, while in actuality it only contains informative warnings.
        /// </summary>
        public bool EnableTitleWarning
        {
            get;
            set;
        }

		/// <summary>
		/// Gets or sets the checked status of the checkbox
		/// </summary>
		public bool CheckBoxSelectChecked
		{
			get	{return checkBoxSelect.Checked;}
			set	{checkBoxSelect.Checked = value;}
		}
			
		public bool ShowExpanded
		{
			get	{return this.showExpanded;}
			set	{this.showExpanded = value;}
		}
		
		#endregion


		#region Methods

		#region public methods

		/// <summary>
		/// Activates the item
		/// </summary>
		public void Activate()
		{
			if (ShowExpanded)
				this.Expand();
			else
				this.Collapse();
		}

		/// <summary>
		/// Deactivates the item
		/// </summary>
		public void Deactivate()
		{
			this.Collapse();
		}

		/// <summary>
		/// Collapses the item
		/// </summary>
		public void Collapse()
		{
			_expanded = false;
			this.BackColor = _defaultBackColor;
			// Falls back to the current height when no collapsed height has been computed yet.
			this.Height = (_collapsedHeight>0 ? _collapsedHeight: this.Height);
            this.TabStop = false;
		}
		
		/// <summary>
		/// Expands the item
		/// </summary>
		public void Expand()
		{
			// Raised before the state changes, so handlers still see this row as collapsed.
			if (Expanding != null)	
				Expanding(this, EventArgs.Empty);

			_expanded = true;
			this.BackColor = _selectedProductColor;
			// Falls back to the current height when no expanded height has been computed yet.
			this.Height = (_expandedHeight>0 ? _expandedHeight: this.Height);
            this.TabStop = true;
		}
		

		/// <summary>
		/// Override the object equals comparer to compare the item key
		/// </summary>
		public override bool Equals(object obj)
		{
			// Rows are equal when key, name, description and version all match; the licence text
			// is not compared.
			if (obj is ExpandableListViewItem)
			{
				ExpandableListViewItem leli = (ExpandableListViewItem)obj;
				return leli.ItemKey == this.ItemKey && 
					   leli.ItemColumn1Text == this.ItemColumn1Text &&
					   leli.ItemDescriptionText == this.ItemDescriptionText && 
					   leli.ItemColumn2Text == this.ItemColumn2Text;
			}
			else
				return base.Equals(obj);
		}

		/// <summary>
		/// The item must not be null, since its members are read directly.
		/// </summary>
		public bool Equals(ExpandableListViewItem item)
		{
			return item.ItemKey == this.ItemKey && 
				item.ItemColumn1Text == this.ItemColumn1Text &&
				item.ItemDescriptionText == this.ItemDescriptionText && 
				item.ItemColumn2Text == this.ItemColumn2Text;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

	
		#endregion

		#region private methods

		/// <summary>
		/// Set the bounds and sizes of the different elements
		/// </summary>
		public void LayoutControls()
		{
			// Lays out the row from the stored flags and column widths, then sizes the description
			// and calls UpdateInfoWarnings, which depends on _sizeDescription and _buttonsWidth
			// set here. HideButtons, ButtonNVisible, ShowCheckBox, ShowWarning and ResizeFor* only
			// store values; they take effect on the next call. HideButtons overrides the three
			// per-button flags.
			if (hideButtons)
			{
				winButton1.Visible = false;
				winButton2.Visible = false;
				winButton3.Visible = false;
			}
			else
			{
				winButton1.Visible = _button1Visible;
				winButton2.Visible = _button2Visible;
				winButton3.Visible = _button3Visible;
			}
	
			if (pictureBoxItemImage != null)
			{
				pictureBoxItemImage.Visible = true;
				pictureBoxItemImage.Image=itemImage;
				pictureBoxItemImage.Location = new Point(3, pictureBoxItemImage.Location.Y);				

				if (showCheckBox && ItemEnabled == true )
				{
					this.checkBoxSelect.Visible = true;
					pictureBoxItemImage.Location = new Point(32, pictureBoxItemImage.Location.Y);
					this.labelName.Location = new Point(58, labelName.Location.Y);
					labelName.Width = nameColumnWidth -(pictureBoxItemImage.Width + checkBoxSelect.Width + 8);

                    if (ResizeForNoImage)
                    {
                        this.pictureBoxItemImage.Visible = false; 
                        this.checkBoxSelect.Visible = true;
                        this.labelName.Location = new Point(20, labelName.Location.Y);
                        labelName.Width = nameColumnWidth - (checkBoxSelect.Width);
                    }
				}
                else
                {
                    // While the select-all flag is set, checkbox visibility is left as it is.
                    if (!isSelectAllLatestHotFixesCheckboxSelected)
                        this.checkBoxSelect.Visible = CheckBoxVisibleAlways;

                    if (ResizeForNoCheckBox)
                    {
                        this.labelName.Location = new Point(30, labelName.Location.Y);
                        labelName.Width = nameColumnWidth - (pictureBoxItemImage.Width + 8);
                    }
                    else
                    {
                        // Forces the checkbox visible in this branch even when ShowCheckBox is
                        // off.
                        if (CheckBoxEnableOrDisable)
                            this.checkBoxSelect.Visible = true;

                        this.pictureBoxItemImage.Location = new Point(32, pictureBoxItemImage.Location.Y);
                        this.labelName.Location = new Point(58, labelName.Location.Y);
                        labelName.Width = nameColumnWidth - (pictureBoxItemImage.Width + checkBoxSelect.Width + 8);
                    }
                }
			}
			else
			{
				if (showCheckBox && ItemEnabled == true)
				{
					this.checkBoxSelect.Visible = true;
					this.checkBoxSelect.Location = new Point(16, checkBoxSelect.Location.Y);
					this.labelName.Location = new Point(30, labelName.Location.Y);
					labelName.Width = nameColumnWidth -(checkBoxSelect.Width + 8);
				}
				else
				{
					this.checkBoxSelect.Visible = CheckBoxVisibleAlways;
					
					if (ResizeForNoCheckBox)
					{
						this.labelName.Location = new Point(16, labelName.Location.Y);
						labelName.Width = nameColumnWidth - 8;
					}
					else
					{
						this.labelName.Location = new Point(30, labelName.Location.Y);
						labelName.Width = nameColumnWidth - (checkBoxSelect.Width + 8);
					}
				}
			}
			
			// Licence column is flush with the right edge, and the version column sits directly
			// left of it.
			this.labelLicenses.Location = new Point(this.Width - licenseColumnWidth, labelLicenses.Location.Y);
			this.labelVersion.Location = new Point(this.Width - (versionColumnWidth + licenseColumnWidth), labelVersion.Location.Y);
			// Buttons chain leftwards from the right edge with 8 px gaps. Positions are set even
			// for hidden buttons, so button1 always sits left of where button2 would be.
			winButton3.Location = new Point(this.Width - (this.winButton3.Width + 8), winButton3.Location.Y);
			winButton2.Location= new Point(winButton3.Location.X - (winButton2.Width + 8), winButton2.Location.Y);
			winButton1.Location = new Point(winButton2.Location.X - (winButton1.Width + 8), winButton1.Location.Y);

            int width = (this.Width - (versionColumnWidth + licenseColumnWidth + 15));
			// Name wraps within the row width minus the version and licence columns and 15 px. The
			// measured size replaces the label widths set in the branches above.
			_sizeName = new Size(width, int.MaxValue);
			_sizeName = TextRenderer.MeasureText(labelName.Text, labelName.Font, _sizeName, TextFormatFlags.WordBreak );
			labelName.Size = _sizeName;
			
			if (linkLabelUpdate.Visible)
			{
				// The update link sits just left of the licence column on the version row, with
				// its icon 18 px to its left.
				linkLabelUpdate.Location = new Point(this.Width - (licenseColumnWidth + 4 + linkLabelUpdate.Width), labelVersion.Location.Y);
                pictureBoxUpdate.Location = new Point(linkLabelUpdate.Location.X-18, labelVersion.Location.Y);
			}

			labelDescription.Location = new Point(labelName.Location.X, labelName.Location.Y + labelName.Height + 10);
			// Width from button1's left edge to the row's right edge; treated as 0 when buttons
			// are hidden.
			_buttonsWidth = this.Width - winButton1.Location.X;
			
			if (hideButtons==true)
				_buttonsWidth = 0;
			
			Size maximumSize = new Size(this.Width - (labelDescription.Location.X + _buttonsWidth+16), int.MaxValue); 
			_sizeDescription = TextRenderer.MeasureText(labelDescription.Text, labelDescription.Font, maximumSize, TextFormatFlags.WordBreak);
			
			if (ResizeForNoImage)
			{
				// Measured without WordBreak, so the description is sized as a single line.
				_sizeDescription = TextRenderer.MeasureText(labelDescription.Text, labelDescription.Font, maximumSize, TextFormatFlags.RightToLeft);
			}
			
			// Do the calculation and alignment of the info warnings here
			UpdateInfoWarnings();
		}

		/// <summary>
		/// Wipe out all the tooltip links.
		/// </summary>
		public void UpdateInfoWarnings()
		{
			// Rebuilds the information links, aligns the buttons, places the warning block and
			// recomputes both heights. It must run after the description has been measured in
			// LayoutControls.
			int ypos;
			int totalStaticHeight; // Gets the height of the delivered elements, used as an offset check
			// The first link starts 6 px below the measured description height.
			int linksTop = labelDescription.Location.Y + _sizeDescription.Height + 6;
			ypos = linksTop;

			// Removes all the tooltips from the previous list of tooltips
			for (int index = this.Controls.Count - 1; index >= 0; index--)
			{
				Control childControl = this.Controls[index];
				if (childControl is LinkLabel && childControl.Tag is InformationLink)
				{
					this.Controls.Remove(childControl);
				}
			}

			// Create a link
			foreach (InformationLink link in InformationLinks)
			{
				int linkHeight;
				LinkLabel templink = new LinkLabel();
				templink.Text =link.LinkText;
				templink.Tag = link; // Associates the object with the link

				templink.Location = new Point(labelDescription.Location.X, ypos);
				// Links wrap within the same width as the description, leaving room for the button
				// column plus 16 px.
				Size maxsize = new Size(this.Width - (labelDescription.Location.X + _buttonsWidth + 16), int.MaxValue);
				maxsize = TextRenderer.MeasureText(templink.Text, templink.Font, maxsize, TextFormatFlags.WordBreak);
				templink.Height = maxsize.Height;
				templink.Width = maxsize.Width;
				linkHeight = maxsize.Height;
				ypos = ypos + linkHeight + 6; // 6 seems to be the padding between sections

				templink.LinkClicked += new LinkLabelLinkClickedEventHandler(link_LinkClicked);
				
				// Link colour reflects ItemEnabled only at the time of this call.
				if (!ItemEnabled)
					templink.LinkColor = Color.DarkGray;

				this.Controls.Add(templink);
            } // link label

			// Modify the description's height to accomadate the updated dynamic features. Ideally, the true height should be about 32px.
			totalStaticHeight = ypos - linksTop;
			// With buttons shown, description plus links is padded to at least 32 px so the
			// bottom-aligned buttons have room. A 20 px description with no links becomes 32.
			if (hideButtons == false && ((_sizeDescription.Height + totalStaticHeight) < 32))
				_sizeDescription.Height = 32 - totalStaticHeight;
			labelDescription.Size = _sizeDescription;
			// Align the other buttons:
			winButton1.Location = new Point(winButton1.Location.X, labelDescription.Location.Y + labelDescription.Size.Height + totalStaticHeight - winButton1.Height);
			winButton2.Location = new Point(winButton2.Location.X, winButton1.Location.Y);
			winButton3.Location = new Point(winButton3.Location.X, winButton1.Location.Y);

			// Apply the warning

			Size warningTitleSize = new Size(0, 0);
			Size warningTextSize = new Size(0, 0);

			int warningExtraHeightOffset = 0;

			// Updates the actual item warning text
			pictureBoxWarningIcon.Visible = showWarning;
			labelWarningTitle.Visible = showWarning;
			labelWarningText.Visible = showWarning;

			// Updates the title warning, which is in the top left
			headerWarning.Visible = EnableTitleWarning && showWarning;
			// Header icon sits 5 px left of the version column and shows only when both
			// EnableTitleWarning and ShowWarning are set.
			headerWarning.Location = new Point(labelVersion.Location.X - headerWarning.Width - 5, headerWarning.Location.Y);

			if (showWarning)
			{

				// The warning block starts 10 px below the last link. This is already below the
				// buttons, so its width below is not reduced by _buttonsWidth.
				pictureBoxWarningIcon.Location = new Point(labelDescription.Location.X, ypos + 10);                			
	
				//load icon
				if (this.WarningIconType == WarningIconType.Information)
					pictureBoxWarningIcon.Image = Properties.Resources.info16;
				else
					pictureBoxWarningIcon.Image = Properties.Resources.warning16; 


				warningTitleSize = new Size(this.Width - (labelDescription.Location.X + pictureBoxWarningIcon.Width + 16), int.MaxValue);
				warningTitleSize = TextRenderer.MeasureText(labelWarningTitle.Text, labelWarningTitle.Font, warningTitleSize, TextFormatFlags.WordBreak);
			
				warningTextSize = new Size(this.Width - (labelDescription.Location.X + pictureBoxWarningIcon.Width + 16), int.MaxValue);
				warningTextSize = TextRenderer.MeasureText(labelWarningText.Text, labelWarningText.Font, warningTextSize, TextFormatFlags.WordBreak);

				labelWarningTitle.Size = warningTitleSize;
				labelWarningTitle.Location = new Point(labelDescription.Location.X + pictureBoxWarningIcon.Width, ypos+10);
				
				labelWarningText.Size = warningTextSize;
				// The text sits 10 px under the title. Together with the 10 px above the block,
				// this is what warningExtraHeightOffset = 20 accounts for.
				labelWarningText.Location = new Point(labelDescription.Location.X + pictureBoxWarningIcon.Width, ypos+10+warningTitleSize.Height+10);

				warningExtraHeightOffset = 20;
			}

			// Calculate the expanded Height 
			_expandedHeight = _sizeName.Height + _sizeDescription.Height + totalStaticHeight + labelWarningTitle.Height + warningTitleSize.Height + warningTextSize.Height + warningExtraHeightOffset + 32;
			// The collapsed row shows only the name line plus 16 px, so a 15 px name gives 31.
			_collapsedHeight = _sizeName.Height + 16;
			
			// This is the only place the two heights are computed. Until LayoutControls has run
			// they are 0, and Expand, Collapse and OnPaint then keep the current Height.
			this.Height = (Expanded ? this._expandedHeight : this._collapsedHeight);
		}

		private void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Launches the url
			InformationLink link = (InformationLink)((LinkLabel)sender).Tag;

			// The url is opened through the shell. Only Win32Exception is caught and logged; other
			// exceptions propagate.
			try
			{
				Process p = new Process();
				p.StartInfo.FileName = link.Url;
				p.StartInfo.UseShellExecute = true;
				p.Start();
			}
			catch (System.ComponentModel.Win32Exception ex)
			{
				LogActivity.ReportException(String.Format("Failed to launch shell process for url '{0}'",link.Url),ex);
			}
		}

		/// <summary>
		/// Hack to use the keys:
		/// a method that processes a command key.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Space toggles the box unless CheckBoxEnableOrDisable is set. The key is still passed
			// on to the base handler.
			if (keyData == Keys.Space)
			{
				if (!CheckBoxEnableOrDisable)
					checkBoxSelect.Checked = !(checkBoxSelect.Checked);

			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// button one event handler
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			// The button events are re-raised with the row, not the button, as sender.
			if (Button1Clicked != null)	
				Button1Clicked(this, e);
		}
	
		/// <summary>
		/// button two event handler
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			if (Button2Clicked != null)	
				Button2Clicked(this, e);
		}

		/// <summary>
		/// button three event handler
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			if (Button3Clicked != null)	
				Button3Clicked(this, e);
		}

		protected override void OnClick(EventArgs e)
		{
			//Select this item in any case
			this.Focus();
		
			// Call the base OnClick to visually select this item
			base.OnClick(e);
		}

		/// <summary>
		/// calculate and set the control layout
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Reapplies the height on every paint, with the same fallback for uncomputed heights.
			this.Height = (Expanded ? (_expandedHeight>0 ? _expandedHeight: this.Height) : (_collapsedHeight>0 ? _collapsedHeight: this.Height));
			base.OnPaint(e);
		}

		private void checkBoxSelect_MouseDown(object sender, MouseEventArgs e)
		{
			// AutoCheck is false from InitializeComponent, so this handler is what toggles the box
			// on a mouse press, for any mouse button.
			checkBoxSelect.Checked = !(checkBoxSelect.Checked);
        }

		/// <summary>
		/// CheckChanged event for checkbox
		/// </summary>
		private void checkBoxSelect_CheckedChanged(object sender, EventArgs e)
		{
			// Re-raised with the row as sender. It also fires when Checked is set from code and
			// the value changes.
			if (CheckChanged!=null)
				CheckChanged(this, e);
		}

		/// <summary>
		/// a click on the name label item should switch the item to the expanded state  
		/// </summary>
		private void labelName_Click(object sender, System.EventArgs e)
		{
			// The label and picture click handlers only focus the row; none of them calls Expand.
			this.Focus();
		}

		/// <summary>
		/// a click on the version label item should switch the item to the expanded state  
		/// </summary>
		private void labelVersion_Click(object sender, System.EventArgs e)
		{
			this.Focus();
		}

		/// <summary>
		/// a click on the licence label item should switch the item to the expanded state  
		/// </summary>
		private void labelLicenses_Click(object sender, System.EventArgs e)
		{
			this.Focus();
		}

		/// <summary>
		/// a click on the picture should switch the item to the expanded state  
		/// </summary>
		private void pictureBoxItemImage_Click(object sender, System.EventArgs e)
		{
			this.Focus();
		}

		/// <summary>
		/// a click on the description label item should switch the item to the expanded state  
		/// </summary>
		private void labelDescription_Click(object sender, System.EventArgs e)
		{
			this.Focus();
		}

		/// <summary>
		/// a click on the warning label item should switch the item to the expanded state  
		/// </summary>
		private void labelWarningTitle_Click(object sender, System.EventArgs e)
		{
			this.Focus();
		}

		private void pictureBoxWarningIcon_Click(object sender, System.EventArgs e)
		{
			this.Focus();
		}

		/// <summary>
		/// a click on the warning text label item should switch the item to the expanded state  
		/// </summary>
		private void labelWarningText_Click(object sender, System.EventArgs e)
		{
			this.Focus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpandableListViewItem));
			this.checkBoxSelect = new System.Windows.Forms.CheckBox();
			this.labelName = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.pictureBoxItemImage = new System.Windows.Forms.PictureBox();
			this.labelLicenses = new System.Windows.Forms.Label();
			this.linkLabelUpdate = new System.Windows.Forms.LinkLabel();
            this.pictureBoxUpdate = new System.Windows.Forms.PictureBox();
			this.linkLabelMoreInfo = new System.Windows.Forms.LinkLabel();
			this.winButton1 = new System.Windows.Forms.Button();
			this.winButton2 = new System.Windows.Forms.Button();
			this.winButton3 = new System.Windows.Forms.Button();
			this.pictureBoxWarningIcon = new System.Windows.Forms.PictureBox();
			this.labelWarningTitle = new System.Windows.Forms.Label();
			this.labelWarningText = new System.Windows.Forms.Label();
			this.headerWarning = new System.Windows.Forms.PictureBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxItemImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxUpdate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarningIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.headerWarning)).BeginInit();
			this.SuspendLayout();
			// 
			// checkBoxSelect
			// 
			this.checkBoxSelect.AutoCheck = false;
			resources.ApplyResources(this.checkBoxSelect, "checkBoxSelect");
			this.checkBoxSelect.Name = "checkBoxSelect";
			this.checkBoxSelect.UseVisualStyleBackColor = true;
			this.checkBoxSelect.CheckedChanged += new System.EventHandler(this.checkBoxSelect_CheckedChanged);
			this.checkBoxSelect.MouseDown += new System.Windows.Forms.MouseEventHandler(this.checkBoxSelect_MouseDown);
			// 
			// labelName
			// 
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.Name = "labelName";
			this.labelName.Click += new System.EventHandler(this.labelName_Click);
			// 
			// labelVersion
			// 
			resources.ApplyResources(this.labelVersion, "labelVersion");
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Click += new System.EventHandler(this.labelVersion_Click);
			// 
			// labelDescription
			// 
			resources.ApplyResources(this.labelDescription, "labelDescription");
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Click += new System.EventHandler(this.labelDescription_Click);
			// 
			// pictureBoxItemImage
			// 
			resources.ApplyResources(this.pictureBoxItemImage, "pictureBoxItemImage");
			this.pictureBoxItemImage.Name = "pictureBoxItemImage";
			this.pictureBoxItemImage.TabStop = false;
			this.pictureBoxItemImage.Click += new System.EventHandler(this.pictureBoxItemImage_Click);
			// 
			// labelLicenses
			// 
			resources.ApplyResources(this.labelLicenses, "labelLicenses");
			this.labelLicenses.Name = "labelLicenses";
			this.labelLicenses.Click += new System.EventHandler(this.labelLicenses_Click);
			// 
			// linkLabelUpdate
			// 
			resources.ApplyResources(this.linkLabelUpdate, "linkLabelUpdate");
			this.linkLabelUpdate.Name = "linkLabelUpdate";
			this.linkLabelUpdate.TabStop = true;
			// 
			// pictureBoxUpdate
			// 
			resources.ApplyResources(this.pictureBoxUpdate, "pictureBoxUpdate");
			this.pictureBoxUpdate.Name = "pictureBoxUpdate";
			this.pictureBoxUpdate.TabStop = false;
			// 
			// linkLabelMoreInfo
			// 
			resources.ApplyResources(this.linkLabelMoreInfo, "linkLabelMoreInfo");
			this.linkLabelMoreInfo.Name = "linkLabelMoreInfo";
			this.linkLabelMoreInfo.TabStop = true;
			// 
			// winButton1
			// 
			this.winButton1.BackColor = System.Drawing.SystemColors.ButtonFace;
			resources.ApplyResources(this.winButton1, "winButton1");
			this.winButton1.Name = "winButton1";
			this.winButton1.Click += new System.EventHandler(this.button1_Click);
			// 
			// winButton2
			// 
			this.winButton2.BackColor = System.Drawing.SystemColors.ButtonFace;
			resources.ApplyResources(this.winButton2, "winButton2");
			this.winButton2.Name = "winButton2";
			this.winButton2.Click += new System.EventHandler(this.button2_Click);
			// 
			// winButton3
			// 
			this.winButton3.BackColor = System.Drawing.SystemColors.ButtonFace;
			resources.ApplyResources(this.winButton3, "winButton3");
			this.winButton3.Name = "winButton3";
			this.winButton3.Click += new System.EventHandler(this.button3_Click);
			// 
			// pictureBoxWarningIcon
			// 
			this.pictureBoxWarningIcon.Image = Properties.Resources.warning16;
			resources.ApplyResources(this.pictureBoxWarningIcon, "pictureBoxWarningIcon");
			this.pictureBoxWarningIcon.Name = "pictureBoxWarningIcon";
			this.pictureBoxWarningIcon.TabStop = false;
			this.pictureBoxWarningIcon.Click += new System.EventHandler(this.pictureBoxWarningIcon_Click);
			// 
			// labelWarningTitle
			// 
			resources.ApplyResources(this.labelWarningTitle, "labelWarningTitle");
			this.labelWarningTitle.Name = "labelWarningTitle";
			this.labelWarningTitle.Click += new System.EventHandler(this.labelWarningTitle_Click);
			// 
			// labelWarningText
			// 
			resources.ApplyResources(this.labelWarningText, "labelWarningText");
			this.labelWarningText.Name = "labelWarningText";
			this.labelWarningText.Click += new System.EventHandler(this.labelWarningText_Click);
			// 
			// headerWarning
			// 
			this.headerWarning.Image = Properties.Resources.warning16;
			resources.ApplyResources(this.headerWarning, "headerWarning");
			this.headerWarning.Name = "headerWarning";
			this.headerWarning.TabStop = false;
			this.headerWarning.Click += new System.EventHandler(this.pictureBoxWarningIcon_Click);
			// 
			// ExpandableListViewItem
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelWarningText);
			this.Controls.Add(this.labelWarningTitle);
			this.Controls.Add(this.headerWarning);
			this.Controls.Add(this.pictureBoxWarningIcon);
			this.Controls.Add(this.winButton3);
			this.Controls.Add(this.winButton2);
			this.Controls.Add(this.winButton1);
			this.Controls.Add(this.linkLabelMoreInfo);
			this.Controls.Add(this.pictureBoxUpdate);
			this.Controls.Add(this.linkLabelUpdate);
			this.Controls.Add(this.labelLicenses);
			this.Controls.Add(this.pictureBoxItemImage);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.checkBoxSelect);
			this.Name = "ExpandableListViewItem";
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxItemImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxUpdate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarningIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.headerWarning)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion
		#endregion


		#region IListViewItem Members

		/// <summary>
		/// Maps the interface's Visible to the control's own Visible.
		/// </summary>
		bool IListViewItem.Visible 
		{
			get { return this.Visible; }
			set { this.Visible = value; }
		}

		#endregion
	}
}
