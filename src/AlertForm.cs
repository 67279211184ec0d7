/*
 * A progress window for a background task. The owner writes the message, percent text, status,
 * trial notice and the bar's style, range and value through properties that go straight into the
 * controls. The owner subscribes to Canceled to learn when Cancel is pressed. ControlBox is false,
 * so the title bar offers no close button and Cancel is the form's only button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlviVik
{
    public class AlertForm : Form
    {
        private IContainer components;
        private Label labelMessage;
        private Label labelPercent;
        private Label labelStatus;
        private Label labelTrial;
        private ProgressBar progressBar1;
        private Button buttonCancel;

        #region Class Variable

        public event EventHandler<EventArgs> Canceled;

        public string Message
        {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }

        public string ProgressPercent
        {
            get { return labelPercent.Text; }
            set { labelPercent.Text = value; }
        }

        public ProgressBarStyle ProgressStyle
        {
            get { return progressBar1.Style; }
            set { progressBar1.Style = value; }
        }

        public string prStatus
        {
            get { return labelStatus.Text; }
            set { labelStatus.Text = value; }
        }

        public int ProgressMaximumValue
        {
            get { return progressBar1.Maximum; }
            // Math.Max keeps Maximum from going below Minimum: with Minimum 0, setting -5 makes
            // Maximum 0.
            set { progressBar1.Maximum = Math.Max(progressBar1.Minimum, value); }
        }

        public int ProgressValue
        {
            // Returns the raw stored number, which can differ from the bar's position: with range
            // 0 to 100, setting 150 keeps 150 here while the bar shows 100.
            get { return progressValue; }
            set
            {
                // A value outside the bar's range is clamped rather than thrown.
                progressValue = value;
                progressBar1.Value = Math.Min(progressBar1.Maximum, Math.Max(progressBar1.Minimum, value));
            }
        }

        public string trialMessage
        {
            get { return labelTrial.Text; }
            set { labelTrial.Text = value; }
        }

        #endregion

        #region Private Variable

        /// <summary>
        /// Backing field for ProgressValue, holding the value before clamping.
        /// </summary>
        int progressValue;

        #endregion

        #region Constructor

        public AlertForm()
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
            this.labelMessage = new System.Windows.Forms.Label();
            this.labelPercent = new System.Windows.Forms.Label();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelTrial = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.AutoSize = true;
            this.labelMessage.Location = new System.Drawing.Point(12, 9);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(0, 13);
            this.labelMessage.TabIndex = 0;
            this.labelMessage.Text = "";
            // 
            // labelPercent
            // 
            this.labelPercent.Location = new System.Drawing.Point(372, 9);
            this.labelPercent.Name = "labelPercent";
            this.labelPercent.Size = new System.Drawing.Size(60, 13);
            this.labelPercent.TabIndex = 1;
            this.labelPercent.Text = "";
            this.labelPercent.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 30);
            this.progressBar1.MarqueeAnimationSpeed = 30;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(420, 23);
            this.progressBar1.TabIndex = 2;
            // 
            // labelStatus
            // 
            this.labelStatus.AutoEllipsis = true;
            this.labelStatus.Location = new System.Drawing.Point(12, 60);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(420, 30);
            this.labelStatus.TabIndex = 3;
            this.labelStatus.Text = "";
            // 
            // labelTrial
            // 
            this.labelTrial.ForeColor = System.Drawing.Color.DarkRed;
            this.labelTrial.Location = new System.Drawing.Point(12, 94);
            this.labelTrial.Name = "labelTrial";
            this.labelTrial.Size = new System.Drawing.Size(320, 30);
            this.labelTrial.TabIndex = 4;
            this.labelTrial.Text = "";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(347, 96);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(85, 28);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // AlertForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ClientSize = new System.Drawing.Size(444, 134);
            this.ControlBox = false;
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.labelPercent);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelTrial);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AlertForm";
            this.ShowInTaskbar = false;
            this.Text = "Please wait...";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Buttons

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The owner stops its worker and closes this window.
            EventHandler<EventArgs> handler = Canceled;
            // The delegate is copied to a local before the null test, so a handler removed between
            // the test and the call cannot cause a null reference.
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
