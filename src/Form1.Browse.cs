/*
 * Part of the main window that loads a selected mailbox folder in the background and fills the
 * message list. Selecting a tree node finds its clsFolderList entry, stores it in
 * currentFolderInfo, shows an AlertForm and starts bwscanning with LoadSelectFolderData as its
 * work. ExtractMessageItems reopens the file at OSTFilePath and extracts every message of a folder
 * into tempMessageList with a matching header row. It reports percent progress through
 * processingworker and gives the header rows to fastObjectListView1 on the UI thread. Picking a
 * row passes its header to OSTPSTMailView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Microsoft.Exchange.WebServices.Data;

namespace AlviVik
{
    public partial class Form1 : Form
    {
        BackgroundWorker bwscanning;
        BackgroundWorker bwsaving;
        AlertForm alert;
        bool abortProcess = false;
        bool scanningProcess = false;
        bool viewmessage = false;
        string tempPath = "";
        string OSTFilePath = "";
        PersonalStorage personalStorage;
        PersonalStorage personalStorage1;
        PersonalStorage pst;
        FolderInfo currentFolder;
        clsFolderList currentFolderInfo;
        ExchangeService OFFICE365_SERVICE;
        IconListManager _iconListManager;

        private void Form1_Load(object sender, EventArgs e)
        {
            SetupColumns();

            ImageList listImages = new ImageList();
            // Each key gets a blank 16x16 bitmap, so an image exists under every name the list may
            // ask for.
            foreach (string key in new string[] { "Attachment", "Read", "UnRead", "cal", "con", "task", "not" })
            {
                listImages.Images.Add(key, new Bitmap(16, 16));
            }
            fastObjectListView1.SmallImageList = listImages;

            _largeImageList.ImageSize = new Size(32, 32);
            listView1.SmallImageList = _smallImageList;
            listView1.LargeImageList = _largeImageList;
            _iconListManager = new IconListManager(_smallImageList, _largeImageList);
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Entries are matched by node reference, not by text, so two folders with the same
            // name still map to their own entries.
            clsFolderList selected = FolderList.Find(folder => folder.TreeNode == e.Node);
            if (selected == null)
            {
                return;
            }

            try
            {
                currentFolderInfo = selected;

                // A new worker is built on each selection, so the IsBusy test below is false for
                // it and the alert and worker start every time.
                bwscanning = new BackgroundWorker();
                bwscanning.WorkerReportsProgress = true;
                bwscanning.WorkerSupportsCancellation = true;
                bwscanning.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwscanning_RunWorkerCompleted);
                bwscanning.ProgressChanged += new ProgressChangedEventHandler(bwscanning_ProgressChanged);
                bwscanning.DoWork += new DoWorkEventHandler(LoadSelectFolderData);

                if (!bwscanning.IsBusy)
                {
                    alert = new AlertForm();
                    alert.StartPosition = FormStartPosition.CenterScreen;
                    alert.Canceled += new EventHandler<EventArgs>(buttonCancel_Click);
                    alert.Show();
                    bwscanning.RunWorkerAsync();
                }
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }

        private void ExtractMessageItems(clsFolderList folder)
        {
            // Both lists are replaced rather than cleared, so a list already assigned to another
            // folder's MessageList is left as it was.
            tempMessageList = new List<MapiMessage>();
            tempMessageHeaderList = new List<ExMailHeaderClass>();

            try
            {
                using (PersonalStorage storage = PersonalStorage.FromFile(OSTFilePath))
                {
                    // The folder is looked up again by EntryId because this storage is a new
                    // instance opened just above.
                    FolderInfo folderInfo = storage.GetFolderById(folder.folderInfo.EntryId);
                    MessageInfoCollection messageInfoCollection = folderInfo.GetContents();
                    int counter = messageInfoCollection.Count;

                    foreach (MessageInfo info in messageInfoCollection)
                    {
                        if (processingworker != null && processingworker.CancellationPending)
                        {
                            break;
                        }
                        // A message that fails here is skipped before either list is updated, so
                        // each szNo stays equal to its message's position in tempMessageList.
                        try
                        {
                            MapiMessage message = storage.ExtractMessage(info);

                            ExMailHeaderClass header = new ExMailHeaderClass();
                            // Taken before the Add below, so it equals this message's index: the
                            // first message gets "0".
                            header.szNo = tempMessageList.Count.ToString();
                            // Falls back to the address when the display name is null or empty.
                            header.szFrom = string.IsNullOrEmpty(message.SenderName) ? message.SenderEmailAddress : message.SenderName;
                            header.szSubject = message.Subject;
                            header.szDate = message.DeliveryTime.ToString();
                            header.szATTSTAT = (message.Attachments.Count > 0).ToString();
                            header.szTYPE = message.MessageClass;

                            tempMessageList.Add(message);
                            tempMessageHeaderList.Add(header);

                            // Integer math: with 8 messages, the third reports 3 * 100 / 8 = 37.
                            // Inside the loop counter is at least 1, so there is no division by
                            // zero.
                            processingworker.ReportProgress(tempMessageList.Count * 100 / counter);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                // After a failure to open the file or folder, the method continues with whatever
                // was collected, possibly nothing.
                MessageBox.Show(ee.Message);
            }

            // Assigned after a cancellation or failure as well, so MessageList then holds only the
            // messages read before the stop.
            folder.MessageList = tempMessageList;

            // This may run on the worker thread, so off the UI thread the list is updated through
            // Invoke.
            if (fastObjectListView1.InvokeRequired)
            {
                fastObjectListView1.Invoke(new MethodInvoker(delegate
                {
                    fastObjectListView1.SetObjects(tempMessageHeaderList);
                }));
            }
            else
            {
                fastObjectListView1.SetObjects(tempMessageHeaderList);
            }
        }

        private void fastObjectListView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // as yields null when nothing is selected, and that case does nothing.
            ExMailHeaderClass selected = fastObjectListView1.SelectedObject as ExMailHeaderClass;
            if (selected != null)
            {
                OSTPSTMailView(selected);
            }
        }

        /// <summary>
        /// Any write failure returns false instead of throwing; an existing file is overwritten.
        /// </summary>
        public bool ByteArrayToFile(string fileName, byte[] byteArray)
        {
            try
            {
                File.WriteAllBytes(fileName, byteArray);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private string HTMLFromRtf(string rtf)
        {
            try
            {
                // A conversion error gives an empty string rather than an exception.
                return RtfPipe.Rtf.ToHtml(rtf);
            }
            catch
            {
                return "";
            }
        }
    }
}
