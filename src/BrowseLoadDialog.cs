/*
 * Asks the user for an OST or PST file path, either typed or picked with Browse. On OK it checks
 * the path, creates a scratch folder under the system temp directory and returns the path and
 * folder through public properties, with CancelProcess false, for the caller to read after the
 * dialog closes. Cancel sets CancelProcess to true instead. The caller must set pd before OK is
 * pressed, because the validation messages use pd.pd_title as their caption.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Welbelix;

namespace AlviVik
{
    public class BrowseLoadDialog : Form
    {
        private IContainer components;
        private Label label1;
        private TextBox txtFilePath;
        private Button btnBrowse;
        private Button btnOK;
        private Button btnCancel;

        #region Class Variable

        public Product pd { get; set; }
        public bool CancelProcess { get; set; }
        public string OSTFilePath { get; set; }
        public string tempPath { get; set; }

        #endregion

        #region Constructor

        public BrowseLoadDialog()
        {
            InitializeComponent();
        }

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtFilePath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(146, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Select the OST or PST file :";
            // 
            // txtFilePath
            // 
            this.txtFilePath.Location = new System.Drawing.Point(15, 36);
            this.txtFilePath.Name = "txtFilePath";
            this.txtFilePath.Size = new System.Drawing.Size(330, 20);
            this.txtFilePath.TabIndex = 1;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(351, 34);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(85, 24);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(260, 72);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(85, 28);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(351, 72);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(85, 28);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // BrowseLoadDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ClientSize = new System.Drawing.Size(448, 112);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtFilePath);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "BrowseLoadDialog";
            this.Text = "Open OST / PST File";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Buttons

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Outlook data files (*.ost;*.pst)|*.ost;*.pst|All files (*.*)|*.*";
                // The picker refuses names of files that are not there; a typed path is checked
                // separately in btnOK_Click.
                dlg.CheckFileExists = true;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    txtFilePath.Text = dlg.FileName;
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Trim makes a path of only blanks fail the empty test below.
            string path = txtFilePath.Text.Trim();
            if (string.IsNullOrEmpty(path))
            {
                MessageBox.Show("Select an OST or PST file.", pd.pd_title);
                txtFilePath.Focus();
                return;
            }

            if (!File.Exists(path))
            {
                MessageBox.Show("The selected file does not exist.", pd.pd_title);
                txtFilePath.Focus();
                return;
            }

            // The scan writes message bodies and attachments under this folder; the callers append
            // file names to it directly, so it ends in a separator.
            string folder = Path.Combine(Path.GetTempPath(), "AlviVik");
            // CreateDirectory does nothing when the folder already exists, so later opens reuse
            // the same folder.
            Directory.CreateDirectory(folder);

            OSTFilePath = path;
            // With a temp directory of C:\Temp\, for example, this stores C:\Temp\AlviVik\ ending
            // in the separator.
            tempPath = folder + Path.DirectorySeparatorChar;
            CancelProcess = false;
            // The outcome is carried by CancelProcess, not by a dialog result, which this form
            // never sets.
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Tells the caller not to start the scan.
            CancelProcess = true;
            Close();
        }

        #endregion
    }
}
