/*
 * Opens an OST or PST file chosen in a dialog, then a background worker reads its folder hierarchy
 * with Aspose.Email into a tree view and adds a checked node for each folder, labelled with its
 * item count. Each folder read is also recorded in FolderList together with its node, so later
 * work can map a selected node back to its folder. Worker threads touch controls only through
 * Invoke when InvokeRequired is true. A shared AlertForm shows progress and offers cancel, which
 * sets abortProcess and requests cancellation. Before the store is opened, LoadLInformation
 * applies a library license that Decrypt and DecompressString unpack.
 */
#define TRIAL
#define LIMITED
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Exchange.WebServices.Data;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using System.Threading;
using System.IO;
using Welbelix;
using System.Reflection;
using System.Xml.Serialization;
using System.Management;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using BrightIdeasSoftware;

namespace AlviVik
{
    public partial class Form1 : System.Windows.Forms.Form
    {

        string DestinationStoreName = "TorviNia";
        string export_mode = "pst";

        string destinationPath = "";
        string foldername = "";

        BackgroundWorker processingworker;
        string SelectedFolder = "";
        string folderClass = "";

        /// <summary>
        /// Filled by the scan in tree order, one entry per folder whose node was added. Nothing in
        /// the scan clears it, so opening a second file appends to the entries of the first, just
        /// as the tree gains a second root node.
        /// </summary>
        List<clsFolderList> FolderList = new List<clsFolderList>();
        List<Aspose.Email.Mapi.MapiMessage> tempMessageList = new List<Aspose.Email.Mapi.MapiMessage>();
        List<ExMailHeaderClass> tempMessageHeaderList = new List<ExMailHeaderClass>();
        Hashtable FolderHash = new Hashtable();

        string SoftwareAs = "Demo";

        string OffLineKey = "";

        Lisense lc = new Lisense();

        Product pd = new Product();

        bool writeemail = true;
        string productCode = "TORVINIA-EXCH-OST-RECOVERY";
        string RegLocation = "Software\\SYMENIA\\OSTREC";

        public Form1()
        {

            // InitializeComponent must run first so the designer controls exist before anything
            // uses them. pd then gets the same productCode and RegLocation values as the fields
            // above.
            InitializeComponent();
            pd.pd_title = "TorviNia Exchange OST Recovery Software";
            pd.pd_sales = "sales@torvinia.com";
            pd.pd_support = "support@torvinia.com";
            pd.pd_version = "v1.0";
            pd.pd_helpurl = "http://www.torvinia.com/help/";
            pd.pd_buyurl = "http://www.torvinia.com/purchase/";
            pd.pd_about_url = "http://www.torvinia.com/about.html";
            pd.pd_support_url = "http://www.torvinia.com/support.html";
            pd.productCode = "TORVINIA-EXCH-OST-RECOVERY";
            pd.RegLocation = "Software\\SYMENIA\\OSTREC";
        }

        /// <summary>
        /// Att1 shows one fixed image key on every row, while Att2 and olvColumnMessageType compute
        /// a key per row through the getter delegates below. olvColumnMessageType also has a fixed
        /// key, Read, set before its getter.
        /// </summary>
        private void SetupColumns()
        {
            Att1.ImageKey = "Attachment";
            olvColumnMessageType.ImageKey = "Read";
            Att2.ImageGetter = new ImageGetterDelegate(AttachmentImageGetter);
            olvColumnMessageType.ImageGetter = new ImageGetterDelegate(MessageTypeImageGetter);
        }

        ImageList _smallImageList = new ImageList();
        ImageList _largeImageList = new ImageList();

        /// <summary>
        /// Returns the key Attachment when szATTSTAT is anything other than the exact string False,
        /// so a null or empty flag also shows the icon. It returns -1, meaning no image, for a null
        /// row or when the cast to ExMailHeaderClass throws.
        /// </summary>
        private object AttachmentImageGetter(object rowObject)
        {
            try
            {
                if (rowObject != null)
                {

                    ExMailHeaderClass header = (ExMailHeaderClass)rowObject;

                    if (header.szATTSTAT != "False")
                    {
                        return "Attachment";
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
            }
            catch
            {
                return -1;
            }

        }
        /// <summary>
        /// Maps the item class to an image key by substring tests, in this order: appointment gives
        /// cal, contact or distribution list gives con, then task, then sticky note gives not, then
        /// note gives Read, and anything else gives UnRead. Because these are substring tests,
        /// IPM.Note.SMIME contains IPM.Note and returns Read. A null szTYPE throws inside the try,
        /// and the method returns -1.
        /// </summary>
        private object MessageTypeImageGetter(object rowObject)
        {

            try
            {
                if (rowObject != null)
                {
                    ExMailHeaderClass header = (ExMailHeaderClass)rowObject;

                    if (header.szTYPE.Contains("IPF.Appointment") || header.szTYPE.Contains("IPM.Appointment"))
                    {
                        return "cal";
                    }

                    else if (header.szTYPE.Contains("IPF.Contact") || header.szTYPE.Contains("IPM.Contact") || header.szTYPE.Contains("IPF.DistList") || header.szTYPE.Contains("IPM.DistList"))
                    {
                        return "con";
                    }

                    else if (header.szTYPE.Contains("IPF.Task") || header.szTYPE.Contains("IPM.Task"))
                    {
                        return "task";
                    }

                    else if (header.szTYPE.Contains("IPF.StickyNote") || header.szTYPE.Contains("IPM.StickyNote"))
                    {
                        return "not";
                    }

                    else if (header.szTYPE.Contains("IPF.Note") || header.szTYPE.Contains("IPM.Note"))
                    {
                        return "Read";
                    }
                    else
                    {
                        return "UnRead";
                    }

                }
                else
                {
                    return -1;
                }

            }
            catch
            {
                return -1;
            }
        }


        /// <summary>
        /// Runs on the UI thread. It writes the worker's percentage as text into the shared alert
        /// form and shows any failure in a message box.
        /// </summary>
        private void bwscanning_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

            try
            {
                alert.Message = "In progress, please wait... ";
                alert.ProgressPercent = e.ProgressPercentage.ToString();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
            
        }

        /// <summary>
        /// Runs after the scan ends in any way, whether finished, cancelled or failed. It
        /// re-enables the form and the list, restores the cursor and closes the alert.
        /// </summary>
        private void bwscanning_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            try
            {
                this.Enabled = true;
                this.Cursor = Cursors.Default;

                fastObjectListView1.Enabled = true;

                alert.Close();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }                   
            
        }

   

        /// <summary>
        /// Re-enables only treeView1, which LoadSelectFolderData disabled, and leaves the form's
        /// Enabled state as it is.
        /// </summary>
        private void bwsaving_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Default;
                treeView1.Enabled = true;
                alert.Close();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            } 
        }

        /// <summary>
        /// Handles both this button and the alert's Canceled event. It sets abortProcess for any
        /// loop that polls it and asks each worker that allows it to cancel. Only flags are raised,
        /// so the work stops where the running code checks them, while the alert closes at once.
        /// </summary>
        private void buttonCancel_Click(Object sender, EventArgs e)
        {
            if (bwscanning != null)
                if (bwscanning.WorkerSupportsCancellation == true)
                {
                    abortProcess = true;
                    bwscanning.CancelAsync();
                }
            if (bwsaving != null)
                if (bwsaving.WorkerSupportsCancellation == true)
                {
                    abortProcess = true;
                    bwsaving.CancelAsync();
                }

            alert.Close();
        }


        /// <summary>
        /// Shows the open dialog modally. The scan is started by its FormClosed handler, not by the
        /// code after ShowDialog, and only when the dialog was not cancelled.
        /// </summary>
        private void toolStripOpen_Click(object sender, EventArgs e)
        {

            try
            {
                BrowseLoadDialog frm = new BrowseLoadDialog();
                frm.Owner = this;
                frm.pd = pd; //pass the product Obj to confirm the license is activated or not                        
                frm.StartPosition = FormStartPosition.CenterScreen;


                frm.FormClosed += (_, arg) =>
                {
                    if (frm != null)
                    {
                        if (!frm.CancelProcess)
                        {
                            // Copies the chosen paths into the form's fields before the worker
                            // starts, because bw_DoWork reads OSTFilePath from the field.
                            tempPath = frm.tempPath;
                            OSTFilePath = frm.OSTFilePath;
                            scanningProcess = false;

                            try
                            {
                                viewmessage = false;

                                // A new worker is made on each open, so its handlers are attached
                                // once to that instance. IsBusy is false on a new worker, so the
                                // alert is shown and the run starts.
                                bwscanning = new BackgroundWorker();
                                bwscanning.WorkerReportsProgress = true;
                                bwscanning.WorkerSupportsCancellation = true;
                                bwscanning.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwscanning_RunWorkerCompleted);
                                bwscanning.ProgressChanged += new ProgressChangedEventHandler(bwscanning_ProgressChanged);
                                bwscanning.DoWork += new DoWorkEventHandler(bw_DoWork);

                                if (!bwscanning.IsBusy)
                                {
                                    // Marquee style shows activity without a percentage. bw_DoWork
                                    // switches the style to blocks when the scan finishes.
                                    alert = new AlertForm();
                                    alert.ProgressStyle = ProgressBarStyle.Marquee;
                                    alert.StartPosition = FormStartPosition.CenterScreen;
                                    alert.Canceled += new EventHandler<EventArgs>(buttonCancel_Click);
                                    alert.Show();
                                    bwscanning.RunWorkerAsync();
                                }
                                frm = null;


                            }
                            catch { }

                        }
                    }

                };

                frm.ShowDialog();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }


        /// <summary>
        /// Runs on the worker thread. It stores the worker in processingworker, waits half a second
        /// and scans the file into the tree. It then switches the alert to block style through
        /// Invoke, because the alert belongs to the UI thread.
        /// </summary>
        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            processingworker = sender as BackgroundWorker;
            System.Threading.Thread.Sleep(500);

            StartOSTPSTScaningProcess(OSTFilePath);
            if (treeView1.InvokeRequired)
            {
                treeView1.Invoke(new MethodInvoker(delegate
                {
                    alert.ProgressStyle = ProgressBarStyle.Blocks;
                }));
            }
            else
            {
                alert.ProgressStyle = ProgressBarStyle.Blocks;
            }
        }






        /// <summary>
        /// Turns the embedded license text back into a library license. The text is AES-decrypted
        /// from Base64, gzip-decompressed and handed to Aspose.Email.License through a memory
        /// stream. Any failure is swallowed, so the library then works without this license
        /// applied.
        /// </summary>
        private void LoadLInformation()
        {
            try
            {
                string temp3 = "ENCRYPTED_LICENSE_PLACEHOLDER";

                Aspose.Email.License license3 = new Aspose.Email.License();
                temp3 = Decrypt(temp3);
                string str3 = DecompressString(temp3);

                System.IO.Stream stream3 = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(str3));

                stream3.Seek(0, SeekOrigin.Begin);

                license3.SetLicense(stream3);

                stream3.Close();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Expects Base64 text whose first 4 bytes hold the uncompressed length in the machine's
        /// byte order, followed by gzip data. For example, a prefix of 0x0A,0,0,0 on little-endian
        /// hardware sizes the buffer to 10 bytes. A single Read call fills the buffer, and any
        /// bytes it does not deliver stay zero and decode as NUL characters.
        /// </summary>
        private string DecompressString(string compressedText)
        {
            byte[] gZipBuffer = Convert.FromBase64String(compressedText);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                // Only the bytes after the length prefix go into the stream. Position is reset so
                // that GZipStream reads from the start.
                memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);
            
                var buffer = new byte[dataLength];

                memoryStream.Position = 0;
                using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    gZipStream.Read(buffer, 0, buffer.Length);
                }

                return Encoding.UTF8.GetString(buffer);
            }
        }

        /// <summary>
        /// Undoes AES encryption whose key and IV both come from one Rfc2898DeriveBytes stream over
        /// a fixed passphrase and salt. The first 32 bytes become the key and the next 16 the IV,
        /// so the order of the two GetBytes calls matters.
        /// </summary>
        private static string Decrypt(string cipherText)
        {
            string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            // Spaces become plus signs first, because passing Base64 text through URL form
            // decoding turns + into a space. Without this step, FromBase64String would reject or
            // misread the text.
            cipherText = cipherText.Replace(" ", "+");
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    // Closing the CryptoStream flushes the final block and removes padding before
                    // ms is read. The plaintext is decoded as UTF-16 (Encoding.Unicode), so it
                    // must have been encrypted from that encoding.
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }

        /// <summary>
        /// Removes colons and all spaces, so "Re: Hello World" becomes "ReHelloWorld". Other
        /// characters that file names cannot hold pass through unchanged.
        /// </summary>
        private string GetValidFileName(string fileName)
        {
            fileName = fileName.Replace(":", "");
            return fileName.Replace(" ", string.Empty);

        }

        // The path of a new file in folder for a message: its subject, each character that a file
        // name may not hold turned into a space, with " (2)", " (3)"... added when the name is taken.
        private string GetMessageFilePath(string folder, string subject, string extension)
        {
            // A null subject becomes an empty name, which gives a path such as folder\.msg.
            string name = subject ?? "";
            foreach (char c in new string(Path.GetInvalidFileNameChars()) + ":\\?/*\"<>|")
            {
                name = name.Replace(c, ' ');
            }
            string path = folder + @"\" + name + extension;
            // Tries numbers upward from 2 until a path is free. For example, with Report.msg and
            // Report (2).msg present, the result is Report (3).msg. The name is only known to be
            // free at the moment of the check, not at the later create.
            for (int n = 2; File.Exists(path); n++)
            {
                path = folder + @"\" + name + " (" + n + ")" + extension;
            }
            return path;
        }


        /// <summary>
        /// Folder names are tested before container classes, so a folder named Inbox gets 2
        /// whatever its class. A folder that matches no name falls through to its class: Birthdays
        /// with IPF.Appointment gets 3. Unmatched folders, along with All, Personal, Incomplete and
        /// Completed, get 0. A null FolderClass throws at the first Contains test that is reached.
        /// </summary>
        private int GetImageIndex(string FolderName, string FolderClass)
        {
            int imageIndex = 0;

            if (FolderName == "Trash" || FolderName == "Deleted Items")
            {
                imageIndex = 5;
            }
            else if (FolderName == "Sent" || FolderName == "Sent Items")
            {
                imageIndex = 12;
            }
            else if (FolderName == "Meetings By Category")
            {
                imageIndex = 3;
            }
            else if (FolderName == "JunkMail")
            {
                imageIndex = 8;
            }
            else if (FolderName == "Inbox")
            {
                imageIndex = 2;
            }
            else if (FolderName == "Follow-Up")
            {
                imageIndex = 10;
            }
            else if (FolderName == "Drafts")
            {
                imageIndex = 6;
            }
            else if (FolderName == "Contacts" || FolderClass.Contains("IPF.Contact") || FolderClass.Contains("IPM.Contact"))
            {
                imageIndex = 4;
            }
            else if (FolderName == "Calendar" || FolderClass.Contains("IPF.Appointment") || FolderClass.Contains("IPM.Appointment"))
            {
                imageIndex = 3;
            }
            else if (FolderName == "Notes" || FolderClass.Contains("IPF.StickyNote") || FolderClass.Contains("IPM.StickyNote"))
            {
                imageIndex = 9;
            }
            else if (FolderName == "Journal" || FolderClass.Contains("IPF.Journal") || FolderClass.Contains("IPM.Journal"))
            {
                imageIndex = 7;
            }
            else if (FolderName == "All")
            {
                imageIndex = 0;
            }
            else if (FolderName == "To do's" || FolderName == "Alarms" || FolderName == "Task" || FolderClass.Contains("IPF.Task") || FolderClass.Contains("IPM.Task"))
            {
                imageIndex = 13;
            }
            else if (FolderName == "Personal")
            {
                imageIndex = 0;
            }
            else if (FolderName == "Incomplete")
            {
                imageIndex = 0;
            }
            else if (FolderName == "Completed")
            {
                imageIndex = 0;
            }
            else
            {
                imageIndex = 0;
            }

            return imageIndex;
        }




        /// <summary>
        /// Walks the folder tree depth-first. For each subfolder it adds a checked node under Node,
        /// labelled with DisplayName plus the item count in brackets when that count is nonzero,
        /// such as Inbox(42). It records the folder and its node in FolderList, then recurses into
        /// that folder. A failure on one folder skips that folder and its subtree but not its
        /// siblings.
        /// </summary>
        private void GetSubFolderData(Aspose.Email.Storage.Pst.PersonalStorage personalStorage, Aspose.Email.Storage.Pst.FolderInfo SubfolderInfo, System.Windows.Forms.TreeNode Node)
        {

            try
            {
                int imageIndex = 10;
                Aspose.Email.Storage.Pst.FolderInfoCollection fic = SubfolderInfo.GetSubFolders();

                foreach (Aspose.Email.Storage.Pst.FolderInfo folderInfo in fic)
                {
                    try
                    {
                        TreeNode tempNode = null;
                        int countmessage = folderInfo.ContentCount;

                        // Both branches do the same work; the first moves it to the UI thread when
                        // called from the worker. Invoke blocks until the delegate has run, so
                        // tempNode is set before FolderList and the recursive call use it.
                        if (treeView1.InvokeRequired)
                        {
                            treeView1.Invoke(new MethodInvoker(delegate
                            {
                                imageIndex = GetImageIndex(folderInfo.DisplayName, folderInfo.ContainerClass);
                                // The node key is the plain display name, while Text gets the
                                // count appended, so a lookup by name in Nodes still finds the
                                // node.
                                tempNode = Node.Nodes.Add(folderInfo.DisplayName, folderInfo.DisplayName, imageIndex, imageIndex);
                                tempNode.Checked = true;
                                if (countmessage != 0)
                                {
                                    tempNode.Text = tempNode.Text + "(" + countmessage.ToString() + ")";
                                }
                            }));
                        }
                        else
                        {
                            imageIndex = GetImageIndex(folderInfo.DisplayName, folderInfo.ContainerClass);
                            tempNode = Node.Nodes.Add(folderInfo.DisplayName, folderInfo.DisplayName, imageIndex, imageIndex);
                            tempNode.Checked = true;
                            if (countmessage != 0)
                            {
                                tempNode.Text = tempNode.Text + "(" + countmessage.ToString() + ")";
                            }
                        }



                        clsFolderList temp = new clsFolderList();
                        temp.folderInfo = folderInfo;
                        temp.TreeNode = tempNode;
                        FolderList.Add(temp);                    

                        GetSubFolderData(personalStorage, folderInfo, tempNode);
                    }
                    catch { }
                }
            }
            catch
            {
            }
        }



        /// <summary>
        /// Adds a root node keyed and labelled by the file path and opens the store. It then builds
        /// nodes for the top-level folders the same way GetSubFolderData does for lower levels,
        /// recursing from each one. If the file does not exist, no root is added, but the closing
        /// step below still runs.
        /// </summary>
        private void StartOSTPSTScaningProcess(string filename)
        {
            TreeNode Node = null;

            if (File.Exists(filename))
            {
                int imageIndex = 0;

                if (treeView1.InvokeRequired)
                {
                    treeView1.Invoke(new MethodInvoker(delegate
                    {
                        Node = treeView1.Nodes.Add(filename, filename, imageIndex, imageIndex);

                    }));
                }
                else
                {
                    Node = treeView1.Nodes.Add(filename, filename, imageIndex, imageIndex);

                }



                try
                {
                    LoadLInformation();

                    // The store is held in the form field personalStorage, and the using block
                    // disposes it on exit. The FolderInfo objects kept in FolderList were read
                    // from this store.
                    using (personalStorage = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(filename))
                    {

                        Aspose.Email.Storage.Pst.FolderInfoCollection fic = personalStorage.RootFolder.GetSubFolders();

                        foreach (Aspose.Email.Storage.Pst.FolderInfo folderInfo in fic)
                        {
                            try
                            {


                                TreeNode tempNode = null;
                                int countmessage = folderInfo.ContentCount;

                                if (treeView1.InvokeRequired)
                                {
                                    treeView1.Invoke(new MethodInvoker(delegate
                                    {
                                        imageIndex = GetImageIndex(folderInfo.DisplayName, folderInfo.ContainerClass);
                                        tempNode = Node.Nodes.Add(folderInfo.DisplayName, folderInfo.DisplayName, imageIndex, imageIndex);
                                        tempNode.Checked = true;
                                        if (countmessage != 0)
                                        {
                                            tempNode.Text = tempNode.Text + "(" + countmessage.ToString() + ")";
                                        }
                                    }));
                                }
                                else
                                {
                                    imageIndex = GetImageIndex(folderInfo.DisplayName, folderInfo.ContainerClass);
                                    tempNode = Node.Nodes.Add(folderInfo.DisplayName, folderInfo.DisplayName, imageIndex, imageIndex);
                                    tempNode.Checked = true;
                                    if (countmessage != 0)
                                    {
                                        tempNode.Text = tempNode.Text + "(" + countmessage.ToString() + ")";
                                    }
                                }


                                clsFolderList temp = new clsFolderList();
                                temp.folderInfo = folderInfo;
                                temp.TreeNode = tempNode;
                                FolderList.Add(temp);

                                GetSubFolderData(personalStorage, folderInfo, tempNode);
                            }
                            catch { }
                        }


                        try
                        {
                            personalStorage.Dispose();
                        }
                        catch { }

                    }
                }
                catch (Exception ee)
                {
                    MessageBox.Show(ee.Message);
                }




            }

            // Runs whether or not the scan succeeded. It expands every node, clears the status
            // strip text and selects the root, which is null when the file was missing.
            if (treeView1.InvokeRequired)
            {
                treeView1.Invoke(new MethodInvoker(delegate
                {
                    treeView1.ExpandAll();
                    statusStrip1.Text = "";
                    treeView1.SelectedNode = Node;
                }));
            }
            else
            {
                treeView1.ExpandAll();
                statusStrip1.Text = "";
                treeView1.SelectedNode = Node;
            }


        }



        /// <summary>
        /// DoWork handler for loading one folder. Through the UI thread it disables the tree, shows
        /// a wait cursor and sets block style, then extracts the items of currentFolderInfo and
        /// restores all three. currentFolderInfo is read from the form rather than from the event
        /// args, so it must be set before the worker starts.
        /// </summary>
        private void LoadSelectFolderData(Object sender, DoWorkEventArgs doWorkEventArgs)
        {
            processingworker = sender as BackgroundWorker;
            // Adding an artificial delay so it is easier to see the status bar animations.
            System.Threading.Thread.Sleep(500);

            if (treeView1.InvokeRequired)
            {
                treeView1.Invoke(new MethodInvoker(delegate
                {
                    this.Cursor = Cursors.WaitCursor;
                    alert.ProgressStyle = ProgressBarStyle.Blocks;
                    treeView1.Enabled = false;
                }));
            }
            else
            {
                this.Cursor = Cursors.WaitCursor;
                treeView1.Enabled = false;
                alert.ProgressStyle = ProgressBarStyle.Blocks;
            }

            ExtractMessageItems(currentFolderInfo);

            if (treeView1.InvokeRequired)
            {
                treeView1.Invoke(new MethodInvoker(delegate
                {
                    treeView1.Enabled = true;
                    this.Cursor = Cursors.Default;
                    alert.ProgressStyle = ProgressBarStyle.Marquee;
                }));
            }
            else
            {
                treeView1.Enabled = true;
                this.Cursor = Cursors.Default;
                alert.ProgressStyle = ProgressBarStyle.Marquee;
            }

        }
    }
    /// <summary>
    /// Pairs a folder of the open store with the tree node made for it, so a selected node can be
    /// matched to its folder. The scan does not set MessageList, so it stays null until other code
    /// fills it.
    /// </summary>
    public class clsFolderList
    {
        public Aspose.Email.Storage.Pst.FolderInfo folderInfo { get; set; }    
        public System.Windows.Forms.TreeNode TreeNode { get; set; }
        public List<Aspose.Email.Mapi.MapiMessage> MessageList { get; set; }

    }
}
