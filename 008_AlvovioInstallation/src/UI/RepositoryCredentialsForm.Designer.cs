namespace Alvovio.Installation.UI
{
    partial class RepositoryCredentialsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryCredentialsForm));
            this.winTextBoxUserName = new Alvovio.Installation.UI.Controls.SimTextBox();
            this.winTextBoxPassword = new Alvovio.Installation.UI.Controls.SimTextBox();
            this.winButtonCancel = new System.Windows.Forms.Button();
            this.winButtonOk = new System.Windows.Forms.Button();
            this.labelUserName = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.winCheckBoxRemember = new System.Windows.Forms.CheckBox();
            this.labelPrompt = new System.Windows.Forms.Label();
            this.labelRepositoryPath = new System.Windows.Forms.Label();
            this.labelRepository = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // winTextBoxUserName
            // 
            resources.ApplyResources(this.winTextBoxUserName, "winTextBoxUserName");
            this.winTextBoxUserName.Name = "winTextBoxUserName";
            this.winTextBoxUserName.TabStop = true;
            this.winTextBoxUserName.MaxLength = ((int)(resources.GetObject("winTextBoxUserName.TextBoxArea.MaxLength")));
            this.winTextBoxUserName.SelectOnFocus = true;
            this.winTextBoxUserName.TabIndex = ((int)(resources.GetObject("winTextBoxUserName.TextBoxArea.TabIndex")));
            // 
            // winTextBoxPassword
            // 
            resources.ApplyResources(this.winTextBoxPassword, "winTextBoxPassword");
            this.winTextBoxPassword.Name = "winTextBoxPassword";
            this.winTextBoxPassword.TabStop = true;
            this.winTextBoxPassword.MaxLength = ((int)(resources.GetObject("winTextBoxPassword.TextBoxArea.MaxLength")));
            this.winTextBoxPassword.PasswordChar = ((char)(resources.GetObject("winTextBoxPassword.TextBoxArea.PasswordChar")));
            this.winTextBoxPassword.SelectOnFocus = true;
            this.winTextBoxPassword.TabIndex = ((int)(resources.GetObject("winTextBoxPassword.TextBoxArea.TabIndex")));
            // 
            // winButtonCancel
            // 
            resources.ApplyResources(this.winButtonCancel, "winButtonCancel");
            this.winButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.winButtonCancel.Name = "winButtonCancel";
            this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
            // 
            // winButtonOk
            // 
            resources.ApplyResources(this.winButtonOk, "winButtonOk");
            this.winButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.winButtonOk.Name = "winButtonOk";
            this.winButtonOk.Click += new System.EventHandler(this.winButtonOk_Click);
            // 
            // labelUserName
            // 
            resources.ApplyResources(this.labelUserName, "labelUserName");
            this.tableLayoutPanel1.SetColumnSpan(this.labelUserName, 2);
            this.labelUserName.Name = "labelUserName";
            // 
            // labelPassword
            // 
            resources.ApplyResources(this.labelPassword, "labelPassword");
            this.tableLayoutPanel1.SetColumnSpan(this.labelPassword, 2);
            this.labelPassword.Name = "labelPassword";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.winTextBoxUserName, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.winTextBoxPassword, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.winCheckBoxRemember, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.labelPrompt, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelUserName, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelPassword, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelRepositoryPath, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelRepository, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // winCheckBoxRemember
            // 
            this.winCheckBoxRemember.Checked = true;
            this.winCheckBoxRemember.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.winCheckBoxRemember, "winCheckBoxRemember");
            this.winCheckBoxRemember.Name = "winCheckBoxRemember";
            // 
            // labelPrompt
            // 
            resources.ApplyResources(this.labelPrompt, "labelPrompt");
            this.tableLayoutPanel1.SetColumnSpan(this.labelPrompt, 3);
            this.labelPrompt.Name = "labelPrompt";
            // 
            // labelRepositoryPath
            // 
            resources.ApplyResources(this.labelRepositoryPath, "labelRepositoryPath");
            this.tableLayoutPanel1.SetColumnSpan(this.labelRepositoryPath, 2);
            this.labelRepositoryPath.Name = "labelRepositoryPath";
            // 
            // labelRepository
            // 
            resources.ApplyResources(this.labelRepository, "labelRepository");
            this.labelRepository.Name = "labelRepository";
            // 
            // RepositoryCredentialsForm
            // 
            this.AcceptButton = this.winButtonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.winButtonCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.winButtonOk);
            this.Controls.Add(this.winButtonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RepositoryCredentialsForm";
            this.TopMost = true;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Alvovio.Installation.UI.Controls.SimTextBox winTextBoxUserName;
        private Alvovio.Installation.UI.Controls.SimTextBox winTextBoxPassword;
        private System.Windows.Forms.Button winButtonCancel;
        private System.Windows.Forms.Button winButtonOk;
        private System.Windows.Forms.Label labelUserName;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelPrompt;
        private System.Windows.Forms.Label labelRepository;
        private System.Windows.Forms.Label labelRepositoryPath;
        private System.Windows.Forms.CheckBox winCheckBoxRemember;
    }
}
