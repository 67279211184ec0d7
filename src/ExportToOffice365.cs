/*
 * A modal dialog that signs a user in to Exchange Web Services, either on the hosted Office 365
 * endpoint or on an on-premises Exchange server, and hands the connected ExchangeService back
 * through Return_OFFICE365_SERVICE. OFFICE365_LIVEEXCHANGE chooses the mode: Load shows or hides
 * the domain and version controls from it, and the Connect click checks the inputs for that mode.
 * ExchangeConnect then copies the inputs into private fields and runs ConnectOffice365 on a worker
 * thread while the UI thread pumps messages. The worker first proves the credentials with a folder
 * search, then lists mailboxes through EWS name resolution and through remote PowerShell. It
 * reports the outcome through sOffice365ErrorDesc, where an empty string means success.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using Welbelix;

namespace AlviVik
{
    public class ExportToOffice365 : Form 
    {
        private IContainer components;
        private Label labelExchangeVersion;
        private ComboBox cmbExchangeVersion;
        private TextBox txtDomainName;
        private Label labelDomainName;
        private TextBox txtoffice365password;
        private TextBox office365username;
        private Label labelPassword;
        private Label labelUserName;
        private Button buttonCancel;
        private Button buttonConnect;
        private Label lbl365Connect;

        
        
        #region Class Variable

        public string SoftwareAs { get; set; }
        /// <summary>
        /// Mode switch read by Load, Connect and the worker: "365" targets the hosted endpoint and
        /// "LIVE" an on-premises server. The non-365 Connect path sets "LIVE" itself and clears it
        /// again after a failed attempt.
        /// </summary>
        public string OFFICE365_LIVEEXCHANGE { get; set; }
        /// <summary>
        /// Set to true by Cancel and to false only after a successful connect, so callers can tell
        /// which of the two closed the dialog.
        /// </summary>
        public bool CancelProcess { get; set; }
        public Product pd { get; set; }
        public TreeView treeView { get; set; }
        public string tempPath { get; set; }
        public string DestinationStoreName { get; set; }
        public string SourceOSTPath { get; set; }
        /// <summary>
        /// Assigned only on a successful connect, from OFFICE365_SERVICE.
        /// </summary>
        public ExchangeService Return_OFFICE365_SERVICE { get; set; }

        #endregion

        #region Private Variable
                    
        /// <summary>
        /// Error text from the last attempt. Empty means connected. It is written by the worker
        /// thread and read by the Connect click once the wait loop ends.
        /// </summary>
        string sOffice365ErrorDesc = "";
        
        /// <summary>
        /// Emptied at the start of each attempt.
        /// </summary>
        List<string> LST_365_EXCH_MAILBOX = new List<string>();
        
        /// <summary>
        /// ConnectOffice365 takes no parameters, so ExchangeConnect stores the inputs in these
        /// fields before the worker starts.
        /// </summary>
        string OFFICE365_USER_NAME = "";
        string OFFICE365_PASSWORD = "";
        string OFFICE365_EXCH_VER = "";
        string OFFICE365_EXCH_DOMAIN = "";
        string OFFICE365_LISTING_METHOD = "";
        string SelectedMailBox = "";
        Hashtable FolderHash = new Hashtable();

        /// <summary>
        /// Completion flag shared between threads. The worker sets it and the UI wait loop in
        /// ExchangeConnect polls it.
        /// </summary>
        bool OFFICE365_THREAD;
        Aspose.Email.Storage.Pst.PersonalStorage personalStorage;
        Aspose.Email.Storage.Pst.PersonalStorage pst;
        Aspose.Email.Storage.Pst.FolderInfo currentFolder;
        /// <summary>
        /// Set to null at the start of each attempt and then replaced through a ref argument by
        /// ConnectExchangeServer.
        /// </summary>
        public ExchangeService OFFICE365_SERVICE = new ExchangeService();
        /// <summary>
        /// Static, so every instance of this form shares it.
        /// </summary>
        static Mailbox OFFICE365_GPMAILBOX;

        #endregion
       
        #region Constructor
            
        public ExportToOffice365()
        {
            InitializeComponent();
        }

        #endregion

        #region Designer

        /// <summary>
        /// Disposes the designer container's components before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The combo box item strings are the exact names that GetExchangeVersion
        /// matches, except "Exchange2016", which has no case there.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportToOffice365));
            this.labelExchangeVersion = new System.Windows.Forms.Label();
            this.cmbExchangeVersion = new System.Windows.Forms.ComboBox();
            this.txtDomainName = new System.Windows.Forms.TextBox();
            this.labelDomainName = new System.Windows.Forms.Label();
            this.txtoffice365password = new System.Windows.Forms.TextBox();
            this.office365username = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.labelUserName = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.lbl365Connect = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelExchangeVersion
            // 
            this.labelExchangeVersion.AutoSize = true;
            this.labelExchangeVersion.Location = new System.Drawing.Point(7, 62);
            this.labelExchangeVersion.Name = "labelExchangeVersion";
            this.labelExchangeVersion.Size = new System.Drawing.Size(93, 13);
            this.labelExchangeVersion.TabIndex = 12;
            this.labelExchangeVersion.Text = "Exchange Version";
            // 
            // cmbExchangeVersion
            // 
            this.cmbExchangeVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbExchangeVersion.FormattingEnabled = true;
            this.cmbExchangeVersion.Items.AddRange(new object[] {
            "Exchange2007_SP1",
            "Exchange2010",
            "Exchange2010_SP1",
            "Exchange2010_SP2",
            "Exchange2013",
            "Exchange2016"});
            this.cmbExchangeVersion.Location = new System.Drawing.Point(127, 59);
            this.cmbExchangeVersion.Name = "cmbExchangeVersion";
            this.cmbExchangeVersion.Size = new System.Drawing.Size(254, 21);
            this.cmbExchangeVersion.TabIndex = 11;
            // 
            // txtDomainName
            // 
            this.txtDomainName.Location = new System.Drawing.Point(127, 33);
            this.txtDomainName.Name = "txtDomainName";
            this.txtDomainName.Size = new System.Drawing.Size(254, 20);
            this.txtDomainName.TabIndex = 10;
            // 
            // labelDomainName
            // 
            this.labelDomainName.AutoSize = true;
            this.labelDomainName.Location = new System.Drawing.Point(7, 36);
            this.labelDomainName.Name = "labelDomainName";
            this.labelDomainName.Size = new System.Drawing.Size(98, 13);
            this.labelDomainName.TabIndex = 9;
            this.labelDomainName.Text = "Domain Name/IP : ";
            // 
            // txtoffice365password
            // 
            this.txtoffice365password.Location = new System.Drawing.Point(127, 111);
            this.txtoffice365password.Name = "txtoffice365password";
            this.txtoffice365password.PasswordChar = '*';
            this.txtoffice365password.Size = new System.Drawing.Size(254, 20);
            this.txtoffice365password.TabIndex = 5;
            // 
            // office365username
            // 
            this.office365username.Location = new System.Drawing.Point(127, 85);
            this.office365username.Name = "office365username";
            this.office365username.Size = new System.Drawing.Size(254, 20);
            this.office365username.TabIndex = 4;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(7, 111);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(62, 13);
            this.labelPassword.TabIndex = 3;
            this.labelPassword.Text = "Password : ";
            // 
            // labelUserName
            // 
            this.labelUserName.AutoSize = true;
            this.labelUserName.Location = new System.Drawing.Point(7, 85);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new System.Drawing.Size(116, 13);
            this.labelUserName.TabIndex = 2;
            this.labelUserName.Text = "User Name / Email ID :";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
            this.buttonCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonCancel.Location = new System.Drawing.Point(234, 157);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(97, 38);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonConnect
            // 
            this.buttonConnect.Image = ((System.Drawing.Image)(resources.GetObject("buttonConnect.Image")));
            this.buttonConnect.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonConnect.Location = new System.Drawing.Point(105, 157);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(123, 38);
            this.buttonConnect.TabIndex = 0;
            this.buttonConnect.Text = "Connect";
            this.buttonConnect.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonConnect.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonConnect.UseVisualStyleBackColor = true;
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // lbl365Connect
            // 
            this.lbl365Connect.AutoSize = true;
            this.lbl365Connect.Location = new System.Drawing.Point(302, 9);
            this.lbl365Connect.Name = "lbl365Connect";
            this.lbl365Connect.Size = new System.Drawing.Size(79, 13);
            this.lbl365Connect.TabIndex = 6;
            this.lbl365Connect.Text = "Not Connected";
            // 
            // ExportToOffice365
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ClientSize = new System.Drawing.Size(394, 208);
            this.ControlBox = false;
            this.Controls.Add(this.labelExchangeVersion);
            this.Controls.Add(this.lbl365Connect);
            this.Controls.Add(this.cmbExchangeVersion);
            this.Controls.Add(this.txtDomainName);
            this.Controls.Add(this.labelDomainName);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.office365username);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.txtoffice365password);
            this.Controls.Add(this.buttonConnect);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ExportToOffice365";
            this.Text = "Connect To Office365 Account";
            this.Load += new System.EventHandler(this.ExportToOffice365_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Office 365 Connection

        #region Connect to Office 365

        /// <summary>
        /// Runs one connection attempt and returns only after the worker has finished, so the
        /// caller can read sOffice365ErrorDesc right away. The inputs must be copied into fields
        /// before the thread starts, because ConnectOffice365 reads them.
        /// </summary>
        private void ExchangeConnect(string uname, string psd, string sExchVer, string sDomainName)
        {
            
            if (LST_365_EXCH_MAILBOX != null)
            {
                LST_365_EXCH_MAILBOX.Clear();
            }
            // Installs the process-wide certificate check before any HTTPS traffic is sent.
            Security();
            
            OFFICE365_USER_NAME =  uname;
            OFFICE365_PASSWORD = psd ;
            OFFICE365_EXCH_VER = sExchVer;
            OFFICE365_EXCH_DOMAIN = sDomainName;
            // Must be reset before Start, or a true value left from an earlier attempt would end
            // the wait loop at once.
            OFFICE365_THREAD = false;
            
            // Cleared so that an error from an earlier attempt does not decide this one.
            sOffice365ErrorDesc = "";

            Thread thr365 = new Thread(ConnectOffice365);
            // Connect and Cancel wait for this attempt, since the loop below lets clicks through.
            buttonConnect.Enabled = false;
            buttonCancel.Enabled = false;
            thr365.Start();

            // Polls every 100 ms and pumps the message queue in between, so the form keeps
            // repainting while the worker runs.
            while (OFFICE365_THREAD == false)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            buttonConnect.Enabled = true;
            buttonCancel.Enabled = true;
        }

        private static bool ValidateIPv4(string ipString)
        {
            if (String.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;

            return splitValues.All(r => byte.TryParse(r, out tempForParsing));
        }

        // when there is no domain then the local host name is used; an IP address is resolved to its host name
        static string VerifyDomainName(string sDomain)
        {
            string sVerifiedDomainName = sDomain;
                     
            try
            {
                if (string.IsNullOrEmpty(sVerifiedDomainName))
                {
                    sVerifiedDomainName = System.Net.Dns.GetHostName();
                }
                else if (ValidateIPv4(sVerifiedDomainName))
                {
                    // A literal IPv4 address is replaced by its reverse-resolved host name. If the
                    // lookup throws, the catch below keeps the address as typed.
                    var hostEntry = System.Net.Dns.GetHostEntry(sVerifiedDomainName);
                    sVerifiedDomainName = hostEntry.HostName;
                }
                               
            }
            catch (Exception ex)
            {
                // Any DNS failure falls back to the text exactly as it was typed.
                sVerifiedDomainName = sDomain;
            }

            return sVerifiedDomainName;
        }

        #region Private Method

        /// <summary>
        /// Worker-thread body. The connection check must succeed before either mailbox listing
        /// runs. The flag at the end releases the UI wait loop.
        /// </summary>
        private void ConnectOffice365()
        {
            try
            {
                // Cleared first so that a failed attempt cannot hand back the service from an
                // earlier success.
                OFFICE365_SERVICE = null;
                OFFICE365_GPMAILBOX = null;
                // In Office 365 mode the domain passed in is "", so it becomes the local host
                // name. That value is used only by the on-premises URLs.
                string sValidatedDomainName = VerifyDomainName(OFFICE365_EXCH_DOMAIN);

                ConnectExchangeServer(OFFICE365_USER_NAME, OFFICE365_PASSWORD, OFFICE365_USER_NAME, ref OFFICE365_SERVICE, ref OFFICE365_GPMAILBOX, ref sOffice365ErrorDesc, sValidatedDomainName);

                if (string.IsNullOrEmpty(sOffice365ErrorDesc))
                {
                    string sMailboxError = string.Empty;
                                                                                                   
                    if (OFFICE365_LIVEEXCHANGE == "365")
                    {
                        // The two branches differ only in the flag passed to ListMailboxesNew,
                        // which picks the PowerShell endpoint and the address property it reads.
                        ListMailboxes(ref OFFICE365_SERVICE, ref sMailboxError);
                        // ListMailboxesNew first resets the shared error string and then stores
                        // its own failure there, replacing any earlier value.
                        ListMailboxesNew(ref sOffice365ErrorDesc, true, sValidatedDomainName, OFFICE365_PASSWORD, OFFICE365_USER_NAME);
                    }
                    else
                    {
                        ListMailboxes(ref OFFICE365_SERVICE, ref sMailboxError);                        
                        ListMailboxesNew(ref sOffice365ErrorDesc, false, sValidatedDomainName, OFFICE365_PASSWORD, OFFICE365_USER_NAME);
                    }
                    
                    // The PowerShell error is discarded when EWS name resolution succeeded. The
                    // error therefore survives only when both listings fail: an EWS failure with a
                    // PowerShell success still leaves the string empty.
                    if (String.IsNullOrEmpty(sMailboxError))
                        sOffice365ErrorDesc = String.Empty;

                    if (!string.IsNullOrEmpty( sOffice365ErrorDesc) && string.IsNullOrEmpty(sMailboxError))
                        sOffice365ErrorDesc = string.Empty;
                }
                
                // Set last, after the error text is final, so the UI thread reads the finished
                // result.
                OFFICE365_THREAD = true;
            }
            catch{ }
        }

        /// <summary>
        /// Resolves the partial name "SMTP:" in the directory only, with contact details, and keeps
        /// the address of each entry whose contact alias is not null. On an exception it records
        /// the message and returns what was gathered before the failure, sorted.
        /// </summary>
        List<string> ListMailboxes(ref ExchangeService service, ref string sError)
        {
            List<string> sAddresses = new List<string>();

            try
            {   
                PropertySet nameResolutionPropertySet = new PropertySet(BasePropertySet.FirstClassProperties);
                NameResolutionCollection nameResolutionCollection = service.ResolveName("SMTP:", ResolveNameSearchLocation.DirectoryOnly, true, nameResolutionPropertySet);

                foreach (var one in nameResolutionCollection)
                {
                    if (one.Contact.Alias != null)
                    {
                        sAddresses.Add(one.Mailbox.Address);
                    }
                }
            }
                    
            catch (Exception ex)
            {
                sError = ex.Message;
            }

            if (sAddresses.Count > 0)
            {
                sAddresses.Sort();
            }

            return sAddresses;
        }

// Powershell method
        List<string> ListMailboxesNew(ref string sError, bool bOffice365, string sDomainName, string password, string userName)
        {
            List<string> LST_Mailbox = new List<string>();
            sError = "";
            Runspace runSpace = null;
            try
            {
                Security();

                // PSCredential requires a SecureString, so the password is copied into one
                // character by character.
                SecureString passwordSecured = new SecureString();
                foreach (char value in password)
                {
                    passwordSecured.AppendChar(value);
                }

                PSCredential credentials = new PSCredential(userName, passwordSecured);
                
                WSManConnectionInfo connectionInfo;
                if (bOffice365)
                {
                    // The hosted endpoint is fixed and uses Basic authentication. The on-premises
                    // branch builds the URL from the verified domain and uses Kerberos.
                    connectionInfo = new WSManConnectionInfo(new Uri("https://ps.outlook.com/PowerShell-LiveID?PSVersion=2.0"), "http://schemas.microsoft.com/powershell/Microsoft.Exchange", credentials);
                    connectionInfo.AuthenticationMechanism = AuthenticationMechanism.Basic;
                }
                else
                {
                    string URL_Exchange = "http://"+ sDomainName + "/powershell";
                    string URL_Schema = "http://schemas.microsoft.com/powershell/Microsoft.Exchange";
                    connectionInfo = new WSManConnectionInfo(new Uri(URL_Exchange), URL_Schema, credentials);

                    connectionInfo.AuthenticationMechanism = AuthenticationMechanism.Kerberos;
                }
             
                connectionInfo.SkipCACheck = false;
                connectionInfo.SkipCNCheck = false;
                connectionInfo.SkipRevocationCheck = false;
                // Lets the WS-Management client follow up to four redirects, which the hosted
                // endpoint may send before reaching the session host.
                connectionInfo.MaximumConnectionRedirectionCount = 4;

                // Create remote runspace.
                runSpace = RunspaceFactory.CreateRunspace(connectionInfo);

                // open it
                runSpace.Open();

                Command getMailbox = new Command("get-mailbox");
                getMailbox.Parameters.Add("ResultSize", "Unlimited");

                Pipeline pipeLine = runSpace.CreatePipeline();
                pipeLine.Commands.Add(getMailbox);

                Collection<PSObject> psMemberInfo = pipeLine.Invoke();
                foreach (PSObject mbox in psMemberInfo)
                {
                    if (bOffice365)
                    {
                        // Hosted results are read from WindowsEmailAddress and on-premises results
                        // from PrimarySmtpAddress. The member must be present on each object, or
                        // the exception ends the loop.
                        LST_Mailbox.Add(mbox.Members["WindowsEmailAddress"].Value.ToString());
                    }
                    else
                    {
                        LST_Mailbox.Add(mbox.Members["PrimarySmtpAddress"].Value.ToString());
                    }
                }

                if (LST_Mailbox.Count > 0) { LST_Mailbox.Sort(); }

                // The pipeline's Runspace is the same object as runSpace. The finally block below
                // still disposes it when Open or Invoke throws before these lines are reached.
                pipeLine.Runspace.Close();
                pipeLine.Runspace.Dispose();
                pipeLine.Stop();
                pipeLine.Dispose();
            }
            catch (Exception ex)
            {
                sError = ex.Message;
            }
            finally
            {
                if (runSpace != null)
                {
                    runSpace.Dispose();
                }
            }

            return LST_Mailbox;
        }

        /// <summary>
        /// Replaces the global callback on ServicePointManager, which affects every HTTPS
        /// connection in the process. A certificate is accepted only when the TLS stack reports no
        /// policy errors. Each call installs the same behaviour again.
        /// </summary>
        private void Security()
        {
            ServicePointManager.ServerCertificateValidationCallback =
            new RemoteCertificateValidationCallback(
            (sender, certificate, chain, sslPolicyErrors) =>
            { return sslPolicyErrors == SslPolicyErrors.None; }
            );
        }
        
        /// <summary>
        /// Builds an ExchangeService for the current mode and proves it works with a root folder
        /// search. Failures are returned through sErrorDesc instead of being thrown. When the mode
        /// is neither "365" nor "LIVE", nothing is assigned and the error stays empty.
        /// </summary>
        private void ConnectExchangeServer(string adminimpersonation, string password, string uploadmailbox,
                                                 ref ExchangeService service_local, ref Mailbox gpmailbox_local, 
                                                 ref string sErrorDesc, string sDomain)
        {
            try
            {
                Security();
                // office 365
                if (OFFICE365_LIVEEXCHANGE == "365")
                {

                    service_local = new ExchangeService();
                    service_local.Credentials = new WebCredentials(adminimpersonation, password);
                    service_local.Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
                    gpmailbox_local = new Mailbox(uploadmailbox);
                    try
                    {
                        // Used only as a credential and endpoint check; the folders found are
                        // discarded. Any failure becomes the error text, which buttonConnect_Click
                        // treats as "not connected".
                        service_local.FindFolders(WellKnownFolderName.MsgFolderRoot, new FolderView(Int32.MaxValue));
                    }
                    catch (Exception ex)
                    {
                        sErrorDesc = ex.Message;
                    }
                }

                // Live Exchange Server
                if (OFFICE365_LIVEEXCHANGE == "LIVE")
                {

                    // In on-premises mode the schema version comes from the combo box text. Hosted
                    // mode uses the library's default version.
                    ExchangeVersion exchangeVersion = GetExchangeVersion(OFFICE365_EXCH_VER);
                    service_local = new ExchangeService(exchangeVersion);
                    service_local.UseDefaultCredentials = false; 
                    service_local.Credentials = new WebCredentials(adminimpersonation, password);
                    // The server name comes from VerifyDomainName, so an IPv4 address typed by the
                    // user is replaced by its reverse-resolved host name where that lookup
                    // succeeds.
                    service_local.Url = new Uri("https://" + sDomain + "/EWS/Exchange.asmx");
                    gpmailbox_local = new Mailbox(uploadmailbox);
                    try
                    {
                        service_local.FindFolders(WellKnownFolderName.MsgFolderRoot, new FolderView(Int32.MaxValue));
                    }
                    catch (Exception ex)
                    {
                        sErrorDesc = ex.Message;
                    }
                }
            }
            catch (Exception ex)
            {
                sErrorDesc = ex.Message;
            }
        }

        /// <summary>
        /// Maps the combo box text to the EWS schema version. Null, empty and unmatched names all
        /// fall back to Exchange2010_SP1. For example, "Exchange2016" reaches the default case and
        /// yields Exchange2010_SP1.
        /// </summary>
        static ExchangeVersion GetExchangeVersion(string sExchangeVersion)
        {
            ExchangeVersion useExchangeVersion = ExchangeVersion.Exchange2010_SP1;

            if (sExchangeVersion != null)
            {
                switch (sExchangeVersion)
                {
                    case "Exchange2007_SP1":
                        useExchangeVersion = ExchangeVersion.Exchange2007_SP1;
                        break;
                    case "Exchange2010":
                        useExchangeVersion = ExchangeVersion.Exchange2010;
                        break;
                    case "Exchange2010_SP1":
                        useExchangeVersion = ExchangeVersion.Exchange2010_SP1;
                        break;
                    case "Exchange2010_SP2":
                        useExchangeVersion = ExchangeVersion.Exchange2010_SP2;
                        break;
                    case "Exchange2013":
                        useExchangeVersion = ExchangeVersion.Exchange2013;
                        break;
                    default:
                        break;
                }
            }

            return useExchangeVersion;
        }

        #endregion
        #region Button Event

        /// <summary>
        /// Checks the inputs for the current mode, runs a blocking connection attempt, and closes
        /// the dialog only when the error text comes back empty. Each check returns early and
        /// focuses the offending field.
        /// </summary>
        private void buttonConnect_Click(object sender, EventArgs e)
        {
            if (OFFICE365_LIVEEXCHANGE == "365")
            {
                #region Office 365

                if (string.IsNullOrEmpty(office365username.Text))
                {
                    MessageBox.Show("Enter Office 365 Email-address", pd.pd_title);
                    office365username.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(txtoffice365password.Text))
                {
                    MessageBox.Show("Enter Office 365 Password", pd.pd_title);
                    txtoffice365password.Focus();
                    return;
                }

                if (office365username.Text.Length <= 4 || !office365username.Text.Contains("@") || !office365username.Text.Contains("."))
                {
                    MessageBox.Show("Enter a valid Office 365 Email-address.", pd.pd_title);
                    office365username.Focus();
                    return;
                }

                this.Cursor = Cursors.WaitCursor;

                lbl365Connect.Visible = true;

                // The domain is passed as "" and the combo box is hidden in this mode, so the
                // version text is unused here.
                ExchangeConnect(office365username.Text, txtoffice365password.Text, cmbExchangeVersion.Text, "");
                
                this.Cursor = Cursors.Default;
                
                if (string.IsNullOrEmpty(sOffice365ErrorDesc))
                {
                    lbl365Connect.Text = "Connected";
                    try
                    {
                        Return_OFFICE365_SERVICE = OFFICE365_SERVICE;
                        CancelProcess = false;
                        Close();
                    }
                    catch (Exception)
                    {
                    }

                }
                else
                {
                    // On failure the mode stays "365", so the next Connect click tries the hosted
                    // service again.
                    lbl365Connect.Text = "Not Connected";
                    MessageBox.Show("Unable to connect to Server. You can check Error Description: " + sOffice365ErrorDesc + "\n\n", pd.pd_title);
                }

                #endregion
            }


            else
            {
                #region Account2007-19
                // Domain, version, user name and password are checked in that order, and only the
                // first missing one is reported.
                if (string.IsNullOrEmpty(txtDomainName.Text))
                {
                    MessageBox.Show(this, "Enter the IP address or  domain name of the computer where the Exchange server is installed.", "Enter Domain Name ", MessageBoxButtons.OK);
                    txtDomainName.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(cmbExchangeVersion.Text))
                {
                    MessageBox.Show("Select the version of your Exchange Server available on this computer", pd.pd_title);
                    cmbExchangeVersion.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(office365username.Text))
                {
                    MessageBox.Show("Enter username to connect to your Exchange Server", pd.pd_title);
                    office365username.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(txtoffice365password.Text))
                {
                    MessageBox.Show("Enter password", pd.pd_title);
                    txtoffice365password.Focus();
                    return;
                }

                this.Cursor = Cursors.WaitCursor;
                // Set before connecting because ConnectExchangeServer and ConnectOffice365 read
                // this field to choose the on-premises paths.
                OFFICE365_LIVEEXCHANGE = "LIVE";
                ExchangeConnect(office365username.Text, txtoffice365password.Text, cmbExchangeVersion.Text, txtDomainName.Text);
                this.Cursor = Cursors.Default;
                if (string.IsNullOrEmpty(sOffice365ErrorDesc))
                {
                    
                    try
                    {
                        Return_OFFICE365_SERVICE = OFFICE365_SERVICE;
                        CancelProcess = false;
                        Close();
                    }
                    catch (Exception)
                    {
                    }

                }
                else
                {
                    // Cleared on failure; the next Connect click sets "LIVE" again.
                    OFFICE365_LIVEEXCHANGE = "";
                    
                    MessageBox.Show("Unable to connect to Server. Please Verify the Domain or IP address of Exchange Server or User Name and Password that you have entered.\n\n Please Check Error Description: " + sOffice365ErrorDesc + "\n\n", pd.pd_title);
                }
                #endregion
            }
        }

        /// <summary>
        /// The domain and version controls are shown only when the mode is "LIVE" at load time.
        /// Every other value, including null, gives the Office 365 layout.
        /// </summary>
        private void ExportToOffice365_Load(object sender, EventArgs e)
        {
            if (OFFICE365_LIVEEXCHANGE == "LIVE")
            {
                txtDomainName.Visible = true;
                labelDomainName.Visible = true;

                labelExchangeVersion.Visible = true;
                cmbExchangeVersion.Visible = true;
                this.Text = "Connect to Live Exchange Server Account.";
            }
            else
            {
               
                txtDomainName.Visible = false;
                labelDomainName.Visible = false;
                
                labelExchangeVersion.Visible = false;
                cmbExchangeVersion.Visible = false;
                this.Text = "Connect to Office365 Account.";
            }
        }

        /// <summary>
        /// Closes without touching Return_OFFICE365_SERVICE, so any earlier value stays in place.
        /// Callers should check CancelProcess first.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            CancelProcess = true;
            this.Close();
        }

        #endregion
        #endregion
        #endregion

        #region Buttons

        #endregion
    }
}
