/*
 * Lets the user choose one of eight output formats and a destination folder. Export hands both
 * back through export_mode and destinationPath with CancelProcess set to false; Cancel sets
 * CancelProcess to true instead. All eight radio buttons sit in groupBox1, so checking one
 * unchecks the others, and rbPST starts checked. The caller must set pd before Export is pressed,
 * because the missing-folder message uses its title as the caption. The caller reads the
 * properties after the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Welbelix;

namespace AlviVik
{
    public class ExportOption : Form
    {
        private IContainer components;
        private GroupBox groupBox1;
        private RadioButton rbPST;
        private RadioButton rbMSG;
        private RadioButton rbVCF;
        private RadioButton rbICS;
        private RadioButton rbEML;
        private RadioButton rbMBOX;
        private RadioButton rbEMLX;
        private RadioButton rbHTML;
        private Label label1;
        private TextBox txtDestination;
        private Button btnBrowse;
        private Button btnExport;
        private Button btnCancel;

        #region Class Variable

        public Product pd { get; set; }
        public bool CancelProcess { get; set; }
        public string export_mode { get; set; }
        public string destinationPath { get; set; }

        #endregion

        #region Constructor

        public ExportOption()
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbPST = new System.Windows.Forms.RadioButton();
            this.rbMSG = new System.Windows.Forms.RadioButton();
            this.rbVCF = new System.Windows.Forms.RadioButton();
            this.rbICS = new System.Windows.Forms.RadioButton();
            this.rbEML = new System.Windows.Forms.RadioButton();
            this.rbMBOX = new System.Windows.Forms.RadioButton();
            this.rbEMLX = new System.Windows.Forms.RadioButton();
            this.rbHTML = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDestination = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbPST);
            this.groupBox1.Controls.Add(this.rbMSG);
            this.groupBox1.Controls.Add(this.rbVCF);
            this.groupBox1.Controls.Add(this.rbICS);
            this.groupBox1.Controls.Add(this.rbEML);
            this.groupBox1.Controls.Add(this.rbMBOX);
            this.groupBox1.Controls.Add(this.rbEMLX);
            this.groupBox1.Controls.Add(this.rbHTML);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(484, 100);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Save As";
            // 
            // rbPST
            // 
            this.rbPST.AutoSize = true;
            this.rbPST.Checked = true;
            this.rbPST.Location = new System.Drawing.Point(12, 22);
            this.rbPST.Name = "rbPST";
            this.rbPST.Size = new System.Drawing.Size(46, 17);
            this.rbPST.TabIndex = 0;
            this.rbPST.TabStop = true;
            this.rbPST.Text = "PST";
            this.rbPST.UseVisualStyleBackColor = true;
            // 
            // rbMSG
            // 
            this.rbMSG.AutoSize = true;
            this.rbMSG.Location = new System.Drawing.Point(132, 22);
            this.rbMSG.Name = "rbMSG";
            this.rbMSG.Size = new System.Drawing.Size(49, 17);
            this.rbMSG.TabIndex = 1;
            this.rbMSG.Text = "MSG";
            this.rbMSG.UseVisualStyleBackColor = true;
            // 
            // rbVCF
            // 
            this.rbVCF.AutoSize = true;
            this.rbVCF.Location = new System.Drawing.Point(252, 22);
            this.rbVCF.Name = "rbVCF";
            this.rbVCF.Size = new System.Drawing.Size(97, 17);
            this.rbVCF.TabIndex = 2;
            this.rbVCF.Text = "VCF (contacts)";
            this.rbVCF.UseVisualStyleBackColor = true;
            // 
            // rbICS
            // 
            this.rbICS.AutoSize = true;
            this.rbICS.Location = new System.Drawing.Point(372, 22);
            this.rbICS.Name = "rbICS";
            this.rbICS.Size = new System.Drawing.Size(97, 17);
            this.rbICS.TabIndex = 3;
            this.rbICS.Text = "ICS (calendar)";
            this.rbICS.UseVisualStyleBackColor = true;
            // 
            // rbEML
            // 
            this.rbEML.AutoSize = true;
            this.rbEML.Location = new System.Drawing.Point(12, 60);
            this.rbEML.Name = "rbEML";
            this.rbEML.Size = new System.Drawing.Size(47, 17);
            this.rbEML.TabIndex = 4;
            this.rbEML.Text = "EML";
            this.rbEML.UseVisualStyleBackColor = true;
            // 
            // rbMBOX
            // 
            this.rbMBOX.AutoSize = true;
            this.rbMBOX.Location = new System.Drawing.Point(132, 60);
            this.rbMBOX.Name = "rbMBOX";
            this.rbMBOX.Size = new System.Drawing.Size(56, 17);
            this.rbMBOX.TabIndex = 5;
            this.rbMBOX.Text = "MBOX";
            this.rbMBOX.UseVisualStyleBackColor = true;
            // 
            // rbEMLX
            // 
            this.rbEMLX.AutoSize = true;
            this.rbEMLX.Location = new System.Drawing.Point(252, 60);
            this.rbEMLX.Name = "rbEMLX";
            this.rbEMLX.Size = new System.Drawing.Size(54, 17);
            this.rbEMLX.TabIndex = 6;
            this.rbEMLX.Text = "EMLX";
            this.rbEMLX.UseVisualStyleBackColor = true;
            // 
            // rbHTML
            // 
            this.rbHTML.AutoSize = true;
            this.rbHTML.Location = new System.Drawing.Point(372, 60);
            this.rbHTML.Name = "rbHTML";
            this.rbHTML.Size = new System.Drawing.Size(55, 17);
            this.rbHTML.TabIndex = 7;
            this.rbHTML.Text = "HTML";
            this.rbHTML.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 124);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Destination Folder :";
            // 
            // txtDestination
            // 
            this.txtDestination.Location = new System.Drawing.Point(12, 143);
            this.txtDestination.Name = "txtDestination";
            this.txtDestination.Size = new System.Drawing.Size(393, 20);
            this.txtDestination.TabIndex = 2;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(411, 141);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(85, 24);
            this.btnBrowse.TabIndex = 3;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(320, 180);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(85, 28);
            this.btnExport.TabIndex = 4;
            this.btnExport.Text = "Export";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(411, 180);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(85, 28);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ExportOption
            // 
            this.AcceptButton = this.btnExport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ClientSize = new System.Drawing.Size(508, 230);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtDestination);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ExportOption";
            this.Text = "Export Options";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Buttons

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = "Select the destination folder";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    txtDestination.Text = dlg.SelectedPath;
                }
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            // A blank-only entry counts as empty; any other text is stored below as typed,
            // including surrounding spaces, and the folder's existence is not tested.
            if (string.IsNullOrEmpty(txtDestination.Text.Trim()))
            {
                MessageBox.Show("Select the destination folder.", pd.pd_title);
                txtDestination.Focus();
                return;
            }

            export_mode = SelectedMode();
            destinationPath = txtDestination.Text;
            CancelProcess = false;
            // As in the other dialogs, the caller learns the result only from CancelProcess and
            // the two strings.
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Tells the caller not to start the export.
            CancelProcess = true;
            Close();
        }

        #endregion

        #region Private Method

        // The mode names are the ones bw_DoWorkOSTANDPSTSaveMailbox compares against.
        private string SelectedMode()
        {
            // Tests run in a fixed order with "pst" as the fallback: with EML checked, the MSG,
            // VCF and ICS tests fail and "eml" is returned. Since PST has no test of its own,
            // having no button checked also yields "pst".
            if (rbMSG.Checked)
            {
                return "msg";
            }
            if (rbVCF.Checked)
            {
                return "vcf";
            }
            if (rbICS.Checked)
            {
                return "ics";
            }
            if (rbEML.Checked)
            {
                return "eml";
            }
            if (rbMBOX.Checked)
            {
                return "mbox";
            }
            if (rbEMLX.Checked)
            {
                return "emlx";
            }
            if (rbHTML.Checked)
            {
                return "html";
            }
            return "pst";
        }

        #endregion
    }
}
