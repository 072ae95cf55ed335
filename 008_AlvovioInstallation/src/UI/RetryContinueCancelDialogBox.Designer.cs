namespace Alvovio.Installation.UI
{
    partial class RetryContinueCancelDialogBox
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RetryContinueCancelDialogBox));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelInfo = new System.Windows.Forms.Label();
            this.winButtonContinue = new System.Windows.Forms.Button();
            this.winButtonRetry = new System.Windows.Forms.Button();
            this.winButtonCancel = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelInfo, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.winButtonContinue, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.winButtonRetry, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.winButtonCancel, 4, 2);
            this.tableLayoutPanel1.Controls.Add(this.checkBox1, 1, 1);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(200, 100);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Alvovio.Installation.Properties.Resources.warning32;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // labelInfo
            // 
            resources.ApplyResources(this.labelInfo, "labelInfo");
            this.tableLayoutPanel1.SetColumnSpan(this.labelInfo, 4);
            this.labelInfo.MaximumSize = new System.Drawing.Size(740, 2800);
            this.labelInfo.MinimumSize = new System.Drawing.Size(300, 30);
            this.labelInfo.Name = "labelInfo";
            // 
            // winButtonContinue
            // 
            resources.ApplyResources(this.winButtonContinue, "winButtonContinue");
            this.winButtonContinue.Name = "winButtonContinue";
            this.winButtonContinue.Click += new System.EventHandler(this.winButtonContinue_Click);
            // 
            // winButtonRetry
            // 
            resources.ApplyResources(this.winButtonRetry, "winButtonRetry");
            this.winButtonRetry.Name = "winButtonRetry";
            this.winButtonRetry.Click += new System.EventHandler(this.winButtonRetry_Click);
            // 
            // winButtonCancel
            // 
            resources.ApplyResources(this.winButtonCancel, "winButtonCancel");
            this.winButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.winButtonCancel.Name = "winButtonCancel";
            this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.tableLayoutPanel1.SetColumnSpan(this.checkBox1, 4);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // RetryContinueCancelDialogBox
            // 
            this.AcceptButton = this.winButtonRetry;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.winButtonCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RetryContinueCancelDialogBox";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button winButtonCancel;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Button winButtonContinue;
        private System.Windows.Forms.Button winButtonRetry;
        private System.Windows.Forms.CheckBox checkBox1;
    }
}
