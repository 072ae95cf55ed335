using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
namespace Alvovio.Installation.UI.Controls
{
    partial class ListItem
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private PictureBox pictureBoxResultIcon;
        private Label labelRequirementRecommended;
        private Label labelRequirementRecommendedNotMet;
        private Label labelResult;
        private LinkLabel linkLabelHelpLinkText;
        private LinkLabel linkLabelFixLinkText;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListItem));
            this.labelRequirementRecommended = new System.Windows.Forms.Label();
            this.labelRequirementRecommendedNotMet = new System.Windows.Forms.Label();
            this.labelResult = new System.Windows.Forms.Label();
            this.linkLabelHelpLinkText = new System.Windows.Forms.LinkLabel();
            this.pictureBoxResultIcon = new System.Windows.Forms.PictureBox();
            this.linkLabelFixLinkText = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxResultIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // labelRequirementRecommended
            // 
            this.labelRequirementRecommended.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRequirementRecommended.Location = new System.Drawing.Point(48, 8);
            this.labelRequirementRecommended.Name = "labelRequirementRecommended";
            this.labelRequirementRecommended.Size = new System.Drawing.Size(340, 13);
            this.labelRequirementRecommended.TabIndex = 1;
            this.labelRequirementRecommended.Text = "> 512 MB Memory";
            // 
            // labelRequirementRecommendedNotMet
            // 
            this.labelRequirementRecommendedNotMet.Location = new System.Drawing.Point(48, 33);
            this.labelRequirementRecommendedNotMet.Name = "labelRequirementRecommendedNotMet";
            this.labelRequirementRecommendedNotMet.Size = new System.Drawing.Size(363, 34);
            this.labelRequirementRecommendedNotMet.TabIndex = 2;
            this.labelRequirementRecommendedNotMet.Text = "A minimum of 512 MB Memory is needed to run Notification Server. You may want to h" +
    "ave some big long drawn out explanation here to provide detailed information abo" +
    "ut this requirement.\\\\r\\\\n";
            // 
            // labelResult
            // 
            this.labelResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelResult.Location = new System.Drawing.Point(450, 8);
            this.labelResult.Name = "labelResult";
            this.labelResult.Size = new System.Drawing.Size(84, 13);
            this.labelResult.TabIndex = 3;
            this.labelResult.Text = "384 MB Memory";
            // 
            // linkLabelHelpLinkText
            // 
            this.linkLabelHelpLinkText.AutoSize = true;
            this.linkLabelHelpLinkText.Location = new System.Drawing.Point(48, 83);
            this.linkLabelHelpLinkText.Name = "linkLabelHelpLinkText";
            this.linkLabelHelpLinkText.Size = new System.Drawing.Size(158, 13);
            this.linkLabelHelpLinkText.TabIndex = 5;
            this.linkLabelHelpLinkText.TabStop = true;
            this.linkLabelHelpLinkText.Text = "Add more memory to your server";
            this.linkLabelHelpLinkText.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelHelpLinkText_LinkClicked);
            // 
            // pictureBoxResultIcon
            // 
            this.pictureBoxResultIcon.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxResultIcon.Image")));
            this.pictureBoxResultIcon.Location = new System.Drawing.Point(18, 3);
            this.pictureBoxResultIcon.Name = "pictureBoxResultIcon";
            this.pictureBoxResultIcon.Size = new System.Drawing.Size(24, 24);
            this.pictureBoxResultIcon.TabIndex = 0;
            this.pictureBoxResultIcon.TabStop = false;
            // 
            // linkLabelFixLinkText
            // 
            this.linkLabelFixLinkText.AutoSize = true;
            this.linkLabelFixLinkText.Location = new System.Drawing.Point(48, 67);
            this.linkLabelFixLinkText.Name = "linkLabelFixLinkText";
            this.linkLabelFixLinkText.Size = new System.Drawing.Size(192, 13);
            this.linkLabelFixLinkText.TabIndex = 4;
            this.linkLabelFixLinkText.TabStop = true;
            this.linkLabelFixLinkText.Text = "Resolve this problem now automatically";
            this.linkLabelFixLinkText.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelFixLinkText_LinkClicked);
            // 
            // ListItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.linkLabelFixLinkText);
            this.Controls.Add(this.linkLabelHelpLinkText);
            this.Controls.Add(this.labelRequirementRecommendedNotMet);
            this.Controls.Add(this.labelResult);
            this.Controls.Add(this.pictureBoxResultIcon);
            this.Controls.Add(this.labelRequirementRecommended);
            this.Name = "ListItem";
            this.Size = new System.Drawing.Size(769, 103);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxResultIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
