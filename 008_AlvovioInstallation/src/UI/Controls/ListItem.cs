/*
 * Shows one readiness-check result as a resizable row. On Load the Condition picks the icon and
 * copies the chosen texts into the labels, then LayoutControls sizes the requirement labels,
 * places the fix and help links and the result column, and sets the row's own height. Resize runs
 * only the layout again, so text properties must be set before the control loads to appear. Link
 * clicks are passed on as HelpLinkClicked and FixLinkClicked events carrying the check name and
 * either the help content or the runner and condition.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using AIM_InstallReadinessCheck;

namespace Alvovio.Installation.UI.Controls
{
    /// <summary>
    /// Renders a result of a given InstallReadinessCheck.
    ///
    /// The Condition determines the icon that is displayed and which texts are shown:
    /// Information and Warning show the recommended texts, Okay shows only the
    /// recommended text, and Critical (the default) shows the requirement texts.
    /// The help and fix links are hidden when their text is empty.
    /// </summary>
    public partial class ListItem : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Share of the control width given to the right-hand result column. At a width of 500, the
        /// column starts at round(500 - 500 × 0.32) = 340 and is 500 - 340 - 20 = 140 pixels wide.
        /// </summary>
        private const int _resultWidthPercentage = 32;

        private string _recommended;
        private string _requirement;

        private string _recommendedNotMet;
        private string _requirementNotMet;

        private string _helpContent;

        private InstallReadinessCheckRunner _runner;

        private string _result;
        private string _name;

        /// <summary>
        /// Both link texts start empty. LayoutControls compares them with string.Empty and hides a
        /// link whose text is empty.
        /// </summary>
        private string _helpLinkText = string.Empty;
        private string _fixLinkText = string.Empty;

        /// <summary>
        /// Load treats any value it has no case for as Critical.
        /// </summary>
        private ReadinessCondition _condition;

        /// <summary>
        /// Raised only from the link-click handlers, and only when a handler is attached.
        /// </summary>
        public event EventHandler<HelpLinkClickedEventArgs> HelpLinkClicked;
        public event EventHandler<FixLinkClickedEventArgs> FixLinkClicked;

        /// <summary>
        /// Creates the ListItem
        /// </summary>
        public ListItem()
        {
            this.InitializeComponent();

            // With user painting, full painting in WM_PAINT and double buffering, each row draws
            // in one pass, and ResizeRedraw repaints the whole control on every size change.
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint
                | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint
                | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer,
                true);
            this.SetStyle(System.Windows.Forms.ControlStyles.UserMouse, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);

            // Load fills the labels once. Resize then only reflows what is already in them.
            this.Load += new System.EventHandler(this.ListItem_Load);
            this.Resize += new EventHandler(ListItem_Resize);
        }

        void ListItem_Resize(object sender, EventArgs e)
        {
            this.LayoutControls();
        }

        private void ListItem_Load(object sender, EventArgs e)
        {
            // Information and Warning set the same texts and differ only in their icon. Okay
            // clears the second label, so LayoutControls takes its single-line branch.
            switch(Condition)
            {
                case ReadinessCondition.Information:
                    labelRequirementRecommended.Text = this.RecommendedText;
                    labelRequirementRecommendedNotMet.Text = RecommendedNotMetText;
                    pictureBoxResultIcon.Image = global::Alvovio.Installation.Properties.Resources.info24;
                    break;

                case ReadinessCondition.Warning:
                    labelRequirementRecommended.Text = this.RecommendedText;
                    labelRequirementRecommendedNotMet.Text = RecommendedNotMetText;
                    pictureBoxResultIcon.Image = global::Alvovio.Installation.Properties.Resources.warning24;
                    break;

                case ReadinessCondition.Okay:
                    labelRequirementRecommended.Text = this.RecommendedText;
                    labelRequirementRecommendedNotMet.Text = string.Empty;                    
                    pictureBoxResultIcon.Image = global::Alvovio.Installation.Properties.Resources.ok24;
                    break;

                case ReadinessCondition.Critical:
                // Any unlisted enum value also shows the requirement texts and the critical icon.
                default:  //Critical should be the default
                    labelRequirementRecommended.Text = this.RequirementText;
                    labelRequirementRecommendedNotMet.Text = this.RequirementNotMetText;                    
                    pictureBoxResultIcon.Image = global::Alvovio.Installation.Properties.Resources.critical24;
                    break;
            }

            // The link labels get their text here, but LayoutControls decides visibility from the
            // HelpLinkText and FixLinkText properties, not from the labels.
            labelResult.Text = this.ResultText;
            linkLabelHelpLinkText.Text = this.HelpLinkText;
            linkLabelFixLinkText.Text = this.FixLinkText;

            LayoutControls();
        }

        /// <summary>
        /// Used only to decide whether the fix link is shown and to pass along with FixLinkClicked.
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("The InstallReadinessCheckRunner that is responsible for the current InstallReadinessCheck")]
        public InstallReadinessCheckRunner Runner
        {
            get { return _runner; }
            set { _runner = value; }
        }

        [Category("Appearance")]
        [Description("Condition that determines the icon to be displayed and corresponding rendering behavior")]
        public ReadinessCondition Condition
        {
            get { return _condition; }
            set { _condition = value; }
        }

        [Category("Appearance")]
        [DefaultValue("[Recommended]")]
        [Description("Text for the Recommended Field")]
        public string RecommendedText
        {
            get { return _recommended; }
            set { _recommended = value; }
        }

        [Category("Appearance")]
        [DefaultValue("[Requirement]")]
        [Description("Text for the Requirement Field")]
        public string RequirementText
        {
            get { return _requirement; }
            set { _requirement = value; }
        }

        [Category("Appearance")]
        [DefaultValue("[Result]")]
        [Description("Text for the Result Field")]
        public string ResultText
        {
            get { return _result; }
            set { _result = value; }
        }

        [Category("Appearance")]
        [DefaultValue("[RequirementNotMet]")]
        [Description("Text for RequirementNotMet Field")]
        public string RequirementNotMetText
        {
            get { return _requirementNotMet; }
            set { _requirementNotMet = value; }
        }

        [Category("Appearance")]
        [DefaultValue("[RecommendedNotMet]")]
        [Description("Text for the RecommendedNotMet Field")]
        public string RecommendedNotMetText
        {
            get { return _recommendedNotMet; }
            set { _recommendedNotMet = value; }
        }

        [Category("Appearance")]
        [DefaultValue("[Name]")]
        [Description("Text ID/Name of the Readiness Check")]
        public string ReadinessCheckName
        {
            get { return _name; }
            set { _name = value; }
        }

        [Category("Appearance")]
        [DefaultValue("[HelpLinkText]")]
        [Description("Text for the HelpLinkText Field")]
        public string HelpLinkText
        {
            get { return _helpLinkText; }
            set { _helpLinkText = value; }
        }

        [Category("Appearance")]
        [DefaultValue("[FixLinkText]")]
        [Description("Text for the FixLinkText Field")]
        public string FixLinkText
        {
            get { return _fixLinkText; }
            set { _fixLinkText = value; }
        }

        [Category("Appearance")]
        [DefaultValue("[HelpContent]")]
        [Description("Text Content for the HelpLink")]
        public string HelpContent
        {
            get { return _helpContent; }
            set { _helpContent = value; }
        }

        /// <summary>
        /// Reads the texts already in the labels, so it gives the intended layout only after Load
        /// has filled them. It computes column widths from the current width, measures the wrapped
        /// text heights, places each visible link below the text, and finally sets this.Height.
        /// </summary>
        private void LayoutControls()
        {
            int buttonOffset = 50;
            // Left edge of the result column, for example 340 when the width is 500.
            int resultColumnStart = (int)System.Math.Round((this.Width - this.Width * (_resultWidthPercentage * .01)), 0);
            // Keeps a 20-pixel gap before the result column. With the label at X 12 and a column
            // start of 340, the labels are 308 wide.
            int labelWidth = resultColumnStart - 20 - labelRequirementRecommended.Location.X;
            int resultWidth = this.Width - resultColumnStart - 20;

            // The widths are set before measuring because MeasureText below uses each label's Size
            // as the bounds for word wrapping.
            labelRequirementRecommended.Width = labelWidth;
            labelRequirementRecommendedNotMet.Width = labelWidth;

            //sets the height of the 2 requirement labels to fit the text
            System.Drawing.Size labelSize = TextRenderer.MeasureText(labelRequirementRecommended.Text, labelRequirementRecommended.Font, labelRequirementRecommended.Size, TextFormatFlags.WordBreak);
            labelRequirementRecommended.Height = labelSize.Height;

            int fixLinkBuffer = 25; // offset below the requirements label
            // The help link's gap below the text: 40 by default, 10 when there is one text line,
            // and 58 once the fix link is shown.
            int helpLinkBuffer = 40;
            System.Drawing.Size secondLineSize;

            //Only use the second line if it exists
            if (string.IsNullOrEmpty(labelRequirementRecommendedNotMet.Text) == false)
            {                
                secondLineSize = TextRenderer.MeasureText(labelRequirementRecommendedNotMet.Text, labelRequirementRecommendedNotMet.Font, labelRequirementRecommendedNotMet.Size, TextFormatFlags.WordBreak);
                labelRequirementRecommendedNotMet.Height = secondLineSize.Height;
                // Makes secondLineSize.Height the offset from the top to the bottom of the second
                // label, by adding how far the first label grew past one line. A second line of 30
                // and a first label wrapped to 45 (15 for one line) give 30 + 45 - 15 = 60.
                secondLineSize.Height += labelSize.Height - TextRenderer.MeasureText(labelRequirementRecommended.Text, labelRequirementRecommended.Font).Height;
                // The second label sits 25 pixels below the wrapped first label.
                labelRequirementRecommendedNotMet.Location = new System.Drawing.Point(labelRequirementRecommendedNotMet.Location.X, labelSize.Height + fixLinkBuffer);                         
            }
            else
            {
                //This is used in the calculations later as a placeholder, but set the actual value to 0 so
                //that it doesn't render in the UI
                secondLineSize = TextRenderer.MeasureText(labelRequirementRecommended.Text, labelRequirementRecommended.Font, labelRequirementRecommended.Size, TextFormatFlags.WordBreak);
                // In this branch secondLineSize holds the first label's size, so the links are
                // placed below the first label.
                labelRequirementRecommendedNotMet.Height = 0;
                labelRequirementRecommendedNotMet.Visible = false;
                helpLinkBuffer = 10;
                buttonOffset = 25; // make control smaller when only one solution		
            }

            linkLabelHelpLinkText.Width = labelWidth;
            linkLabelHelpLinkText.AutoEllipsis = true;
            linkLabelHelpLinkText.AutoSize = false;
            linkLabelFixLinkText.AutoEllipsis = true;
            linkLabelFixLinkText.AutoSize = false;
            linkLabelFixLinkText.Width = labelWidth;

            // The fix link needs text and a runner offering a fix for the current level. Because
            // it checks only Warning and Critical, Information and Okay rows never show it.
            if (FixLinkText != string.Empty)
            {
                if ((Runner != null && Runner.HasWarningFix && Condition == ReadinessCondition.Warning)
                    || (Runner != null && Runner.HasCriticalFix && Condition == ReadinessCondition.Critical))
                {
                    linkLabelFixLinkText.Visible = true;
                    // Placed helpLinkBuffer below the text (40, or 10 with one line), then the
                    // buffer is raised to 58 so the help link lands below the fix link.
                    linkLabelFixLinkText.Location = new System.Drawing.Point(linkLabelFixLinkText.Location.X, secondLineSize.Height + helpLinkBuffer);
                    helpLinkBuffer = 58;
                }
                else
                {
                    linkLabelFixLinkText.Visible = false;
                }
            }
            else
            {
                linkLabelFixLinkText.Visible = false;
            }

            if (HelpLinkText != string.Empty)
            {
                linkLabelHelpLinkText.Visible = true;
                // Uses the same offset base as the fix link: secondLineSize.Height plus 40, 10 or
                // 58 depending on the branches above.
                linkLabelHelpLinkText.Location = new System.Drawing.Point(linkLabelHelpLinkText.Location.X, secondLineSize.Height + helpLinkBuffer);
            }
            else
            {
                linkLabelHelpLinkText.Visible = false;
            }

            //sets the result column width to screen width - our fixed label width - 20 for padding
            labelSize = TextRenderer.MeasureText(labelResult.Text, labelResult.Font, labelResult.Size, TextFormatFlags.WordBreak);
            labelResult.Width = resultWidth;
            // The 100 extra pixels keep wrapped result text from being clipped. The label keeps
            // its Y and moves only horizontally, to the result column.
            labelResult.Height = labelSize.Height + 100;
            labelResult.Location = new System.Drawing.Point(resultColumnStart, labelResult.Location.Y);

            //set the control height to bigger than the 2 requirement labels (
            //note: Resulting Label is pretty flexible, will move around also)
            if (Condition == ReadinessCondition.Okay)
            {
                // Okay rows drop the help link even when HelpLinkText is set, and they use a
                // 30-pixel bottom margin in every case.
                this.linkLabelHelpLinkText.Height = 0;
                this.linkLabelHelpLinkText.Visible = false;
                buttonOffset = 30; // make control smaller when only one solution
            }

            // Only visible links add to the left column's height.
            int linkHeights = 0;
            
            if (this.linkLabelFixLinkText.Visible == true)
            {
                linkHeights += this.linkLabelFixLinkText.Height;
            }

            if (this.linkLabelHelpLinkText.Visible == true)
            {
                linkHeights += this.linkLabelHelpLinkText.Height;
            }

            // The row height is the larger of the result text and the left column (text lines
            // plus visible links), plus buttonOffset. For Okay, buttonOffset is 30 in both
            // branches.
            if (labelSize.Height > (secondLineSize.Height + linkHeights))
            {
                this.Height = labelSize.Height + buttonOffset;
            }
            else
            {
                // For example, a result height of 80 against 60 + 40 for text and links gives 100
                // + 50 = 150 with two text lines.
                this.Height = secondLineSize.Height + linkHeights + buttonOffset;
            }
           
        }


        private void linkLabelHelpLinkText_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Sends the check name and HelpContent so the handler can show help for this row.
            if (HelpLinkClicked != null)
                HelpLinkClicked(this, new HelpLinkClickedEventArgs(e.Link, e.Button, this.ReadinessCheckName, HelpContent));                
        }

        private void linkLabelFixLinkText_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Passes the runner and condition so the handler knows which check and which fix level
            // the click refers to.
            if (FixLinkClicked != null)
                FixLinkClicked(this, new FixLinkClickedEventArgs(e.Link, e.Button, this.ReadinessCheckName, Runner, Condition));
        }
    }
}
