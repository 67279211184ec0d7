/*
 * Shows a fixed-size About dialog. On Load, its labels are filled from the product record in pd
 * and the licence text in SoftwareAs, which the caller assigns after constructing the form and
 * before showing it. okButton is both AcceptButton and CancelButton, so Enter and Escape close the
 * dialog just as clicking OK does.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Welbelix;

namespace AlviVik
{
    public class AboutBox1 : Form
    {
        private IContainer components;
        private Label labelProductName;
        private Label labelVersion;
        private Label labelSales;
        private Label labelSupport;
        private Label labelLicense;
        private Button okButton;

        #region Class Variable

        /// <summary>
        /// May be left null; Load then keeps the designer's placeholder texts in the window title
        /// and the product, version, sales and support labels.
        /// </summary>
        public Product pd { get; set; }
        public Lisense lc { get; set; }
        public string SoftwareAs { get; set; }

        #endregion

        #region Constructor

        public AboutBox1()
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
            this.labelProductName = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelSales = new System.Windows.Forms.Label();
            this.labelSupport = new System.Windows.Forms.Label();
            this.labelLicense = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelProductName
            // 
            this.labelProductName.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.labelProductName.Location = new System.Drawing.Point(12, 12);
            this.labelProductName.Name = "labelProductName";
            this.labelProductName.Size = new System.Drawing.Size(340, 20);
            this.labelProductName.TabIndex = 0;
            this.labelProductName.Text = "Product Name";
            // 
            // labelVersion
            // 
            this.labelVersion.Location = new System.Drawing.Point(12, 40);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(340, 17);
            this.labelVersion.TabIndex = 1;
            this.labelVersion.Text = "Version";
            // 
            // labelSales
            // 
            this.labelSales.Location = new System.Drawing.Point(12, 62);
            this.labelSales.Name = "labelSales";
            this.labelSales.Size = new System.Drawing.Size(340, 17);
            this.labelSales.TabIndex = 2;
            this.labelSales.Text = "Sales";
            // 
            // labelSupport
            // 
            this.labelSupport.Location = new System.Drawing.Point(12, 84);
            this.labelSupport.Name = "labelSupport";
            this.labelSupport.Size = new System.Drawing.Size(340, 17);
            this.labelSupport.TabIndex = 3;
            this.labelSupport.Text = "Support";
            // 
            // labelLicense
            // 
            this.labelLicense.Location = new System.Drawing.Point(12, 106);
            this.labelLicense.Name = "labelLicense";
            this.labelLicense.Size = new System.Drawing.Size(340, 17);
            this.labelLicense.TabIndex = 4;
            this.labelLicense.Text = "Licence";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(267, 134);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(85, 28);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // AboutBox1
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(364, 174);
            this.Controls.Add(this.labelProductName);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelSales);
            this.Controls.Add(this.labelSupport);
            this.Controls.Add(this.labelLicense);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox1";
            this.ShowInTaskbar = false;
            this.Text = "About";
            this.Load += new System.EventHandler(this.AboutBox1_Load);
            this.ResumeLayout(false);
        }

        #endregion

        #region Form Events

        private void AboutBox1_Load(object sender, EventArgs e)
        {
            // pd and SoftwareAs are set by the caller after construction, so the labels are filled here.
            if (pd != null)
            {
                this.Text = "About " + pd.pd_title;
                labelProductName.Text = pd.pd_title;
                labelVersion.Text = "Version " + pd.pd_version;
                labelSales.Text = "Sales: " + pd.pd_sales;
                labelSupport.Text = "Support: " + pd.pd_support;
            }
            // Runs whether or not pd is set; a null SoftwareAs leaves only the "Licence: " prefix,
            // because string concatenation treats null as empty.
            labelLicense.Text = "Licence: " + SoftwareAs;
        }

        #endregion

        #region Buttons

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion
    }
}
