/*
 * Exports the folders checked in the tree from an Outlook OST or PST file, using Aspose.Email,
 * into one of several target formats chosen by export_mode. A single BackgroundWorker handler
 * opens the source storage and walks FolderList. For each checked folder it reads the message list
 * and converts messages one at a time, to a new PST, to per-message files, or to one mbox file per
 * folder. Progress and status text go to the alert object through treeView1.Invoke. abortProcess
 * and the SoftwareAs licence value can cut the loops short. At the end the worker shows a small
 * HTML completion page in webBrowser1.
 */
namespace AlviVik {
    using Aspose.Email.Calendar;
    using Aspose.Email.Mapi;
    using Aspose.Email.Storage.Pst;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;

    public partial class Form1 : Form {
        /// <summary>
        /// DoWork handler for the export worker, running on a background thread. It reads
        /// OSTFilePath, destinationPath, export_mode, FolderList, SoftwareAs and abortProcess from
        /// the form. Every UI update goes through treeView1.Invoke when called off the UI thread.
        /// Because Invoke blocks until the delegate finishes, each status line is shown before the
        /// next message is read. Errors inside a folder or a message are swallowed, so a failing
        /// item is skipped and the run goes on.
        /// </summary>
        private void bw_DoWorkOSTANDPSTSaveMailbox(object sender, DoWorkEventArgs e)
        {
            // Path of the completion page. It stays null if the method returns early from the
            // outer catch, and no page is written in that case.
            string tempbodysavepath = null;
            // The cast yields null when the sender is not a BackgroundWorker; the field is
            // assigned before any work starts.
            this.processingworker = sender as BackgroundWorker;
            // Blocks the worker thread for 500 milliseconds before the tree or the alert is
            // touched.
            Thread.Sleep(500);
            // The tree is disabled for the whole run so the checked set cannot change while
            // FolderList is walked. It is enabled again at the very end of this method, after the
            // completion page is written, or by bwsaving_RunWorkerCompleted when the export fails.
            if (this.treeView1.InvokeRequired)
            {
                // Invoke runs the delegate on the UI thread and waits for it. The tree is
                // therefore already disabled before the export loop below begins.
                this.treeView1.Invoke(new MethodInvoker(delegate() {
                    // The notice is set only for the exact value "Demo". The 30-message limit
                    // further down applies to any value other than "Full", so a third value gets
                    // an empty notice and is still limited.
                    if (SoftwareAs == "Demo") {
                        this.alert.trialMessage = "This is trail version of software, trail version export the only 30 emails from each folders";
                    } else {
                        this.alert.trialMessage = "";
                    }
                    this.treeView1.Enabled = false;
                }));
            }
            else
            {
                // Same steps as the delegate above, taken directly when the method already runs on
                // the UI thread.
                if (SoftwareAs == "Demo") {
                    this.alert.trialMessage = "This is trail version of software, trail version export the only 30 emails from each folders";
                } else {
                    this.alert.trialMessage = "";
                }
                this.treeView1.Enabled = false;
            }
            // Anything that escapes this block ends the run in the catch below and skips the
            // completion page. That covers a failure to open the source file, an exception not
            // swallowed in a branch, and a failure in ReleaseStore.
            try
            {
                // The same storage object is kept in both personalStorage1 and storage. The
                // finally block disposes it through storage even when an export branch throws.
                PersonalStorage storage = this.personalStorage1 = PersonalStorage.FromFile(OSTFilePath);
                // The try/finally ties disposal of the source storage to the export branches only.
                // ReleaseStore runs after the source is already closed.
                try
                {
                    // Mode strings are compared exactly and are case-sensitive. A value that
                    // matches none of the branches exports nothing, yet the completion page is
                    // still shown.
                    if (export_mode == "pst")
                    {
                        // The target PST is created once, before any folder is visited. The folder
                        // and message calls below write into it, and ReleaseStore later closes it.
                        CreatePST(getPSTPath(destinationPath), DestinationStoreName);
                        // FolderList fixes the order of export. A parent folder listed before its
                        // children gets its target folder first.
                        foreach (clsFolderList folder in FolderList)
                        {
                            if (this.treeView1.InvokeRequired)
                            {
                                // The status is reset for every entry in FolderList, checked or
                                // not, before the abort test.
                                this.treeView1.Invoke(new MethodInvoker(delegate() {
                                    this.alert.prStatus = "Loading Message";

                                }));
                            }
                            else
                            {
                                this.alert.prStatus = "Loading Message";
                            }
                            // In this branch abort is tested once per folder and again per
                            // message. The other branches test it only inside the message loop, so
                            // they keep creating folder directories after an abort.
                            if (abortProcess)
                            {
                                break;
                            }
                            // Unchecked folders are skipped entirely. Their checked subfolders are
                            // still exported, since each list entry is tested on its own.
                            if (folder.TreeNode.Checked)
                            {
                                try
                                {
                                    // The FolderInfo stored in the list is used only for its
                                    // EntryId. The folder is looked up again in the storage opened
                                    // above, so its contents are read from that instance.
                                    FolderInfo folderInfo = this.personalStorage1.GetFolderById(folder.folderInfo.EntryId);
                                    // The target folder is created from the source folder's full
                                    // path and container class. initFolder takes the same path and
                                    // must run before messages are added to currentFolder, which
                                    // the loop below writes into.
                                    this.AddFolderOSTPST(folderInfo.RetrieveFullPath(), folderInfo.ContainerClass);
                                    this.initFolder(folderInfo.RetrieveFullPath());
                                    // A failure while reading this folder's contents ends only
                                    // this folder; the outer loop moves on to the next entry.
                                    try
                                    {
                                        if (this.treeView1.InvokeRequired)
                                        {
                                            this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                // The first status text is replaced at once by the
                                                // folder line in the same delegate.
                                                this.alert.prStatus = "Loading Message";
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }));
                                        }
                                        else
                                        {
                                            this.alert.prStatus = "Loading Message";
                                            this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                        }
                                        // The message list is fetched once per folder. Its count
                                        // drives both the progress range and the "i/counter"
                                        // status text.
                                        MessageInfoCollection messageInfoCollection = folderInfo.GetContents();
                                        if (this.treeView1.InvokeRequired)
                                        {
                                            this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                // The maximum is one above the message count, so the
                                                // bar never quite fills. For 12 messages the maximum
                                                // is 13 and ProgressValue stops at 12. Under the
                                                // 30-message limit, a folder of 100 messages gets a
                                                // maximum of 101 and stops at 30.
                                                this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }));
                                        }
                                        else
                                        {
                                            this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                            this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                        }
                                        // An empty folder still gets its target folder and a
                                        // progress maximum of 1, but no messages are read.
                                        if (messageInfoCollection.Count > 0)
                                        {
                                            // i is a 1-based count of messages attempted,
                                            // including ones whose extraction fails. It is raised
                                            // before the limit test.
                                            int i = 0;
                                            // The total shown in the status is the full folder
                                            // count even under the limit; for 120 messages the
                                            // last line reads "Saving Message 30/120".
                                            int counter = messageInfoCollection.Count;
                                            foreach (MessageInfo info in messageInfoCollection)
                                            {
                                                // Abort is honoured between messages; a message
                                                // already being written finishes first.
                                                if (abortProcess)
                                                {
                                                    break;
                                                }
                                                i++;
                                                // Because i is raised first, the loop breaks when i
                                                // reaches 31. That leaves exactly 30 messages
                                                // processed per folder unless SoftwareAs is "Full".
                                                if (SoftwareAs != "Full" && i > 30)
                                                {
                                                    break;
                                                }
                                                // A message that cannot be extracted or added is
                                                // skipped silently, and progress is not updated for
                                                // it.
                                                try
                                                {
                                                    // Messages are read from personalStorage1; this is
                                                    // the same object as storage, which the finally
                                                    // block later disposes.
                                                    MapiMessage message = this.personalStorage1.ExtractMessage(info);
                                                    // The extracted message is written into the folder
                                                    // that initFolder prepared for this source folder.
                                                    this.currentFolder.AddMessage(message);
                                                    if (this.treeView1.InvokeRequired)
                                                    {
                                                        // The delegate reads i and message at the moment it
                                                        // runs. That is safe because Invoke waits, so the
                                                        // loop cannot advance meanwhile.
                                                        this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                            this.alert.ProgressValue = i;
                                                            // A message with no subject still advances the
                                                            // progress bar, but the previous status text stays.
                                                            if (message.Subject != null)
                                                            {
                                                                this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                            }
                                                        }));
                                                    }
                                                    else
                                                    {
                                                        // Same progress update made directly when already on
                                                        // the UI thread.
                                                        this.alert.ProgressValue = i;
                                                        if (message.Subject != null)
                                                        {
                                                            this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    else if ((export_mode == "msg") || (export_mode == "vcf") || (export_mode == "ics"))
                    {
                        // The three per-file modes share one loop; the format is chosen per
                        // message from export_mode.
                        foreach (clsFolderList folder in FolderList)
                        {
                            // Only checked folders are exported; there is no per-folder abort test
                            // in this branch.
                            if (folder.TreeNode.Checked)
                            {
                                try
                                {
                                    // Looked up again by EntryId in the open storage, as in the
                                    // PST branch.
                                    FolderInfo folderInfo = this.personalStorage1.GetFolderById(folder.folderInfo.EntryId);
                                    // The folder's full path, made valid by GetValidFileName,
                                    // becomes a directory under destinationPath joined with a
                                    // backslash.
                                    string path = destinationPath + @"\" + this.GetValidFileName(folderInfo.RetrieveFullPath());
                                    // CreateDirectory builds any missing parent directories and
                                    // does nothing if the directory already exists. The directory
                                    // is made even when no file ends up in it.
                                    Directory.CreateDirectory(path);
                                    try
                                    {
                                        if (this.treeView1.InvokeRequired)
                                        {
                                            this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }));
                                        }
                                        else
                                        {
                                            this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                        }
                                        // The message list for this folder only; its count sets
                                        // the progress range below.
                                        MessageInfoCollection messageInfoCollection = folderInfo.GetContents();
                                        if (this.treeView1.InvokeRequired)
                                        {
                                            this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }));
                                        }
                                        else
                                        {
                                            this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                            this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                        }
                                        if (messageInfoCollection.Count > 0)
                                        {
                                            // Same 1-based attempt counter and 30-message limit as
                                            // in the PST branch.
                                            int i = 0;
                                            int counter = messageInfoCollection.Count;
                                            foreach (MessageInfo info in messageInfoCollection)
                                            {
                                                if (abortProcess)
                                                {
                                                    break;
                                                }
                                                i++;
                                                if (SoftwareAs != "Full" && i > 30)
                                                {
                                                    break;
                                                }
                                                try
                                                {
                                                    // Each message is read in full before the
                                                    // format-specific save.
                                                    MapiMessage message = this.personalStorage1.ExtractMessage(info);
                                                    // The subject, possibly null, is passed to
                                                    // GetMessageFilePath to build the file name inside
                                                    // the folder directory.
                                                    string subject = message.Subject;
                                                    // Every message class is attempted in VCF and ICS
                                                    // modes. Items that are not of the matching kind
                                                    // fail the cast below and are skipped without a
                                                    // file.
                                                    if (export_mode == "vcf")
                                                    {
                                                        try
                                                        {
                                                            // The cast throws InvalidCastException for any item
                                                            // that is not a contact. The empty catch turns that
                                                            // into a skip, and progress still advances.
                                                            MapiContact contact = (MapiContact)message.ToMapiMessageItem();
                                                            contact.Save(this.GetMessageFilePath(path, subject, ".vcf"), Aspose.Email.Mapi.ContactSaveFormat.VCard);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    else if (export_mode == "ics")
                                                    {
                                                        try
                                                        {
                                                            // Same pattern for calendar items: anything that
                                                            // does not convert to a MapiCalendar is skipped.
                                                            MapiCalendar calendar = (MapiCalendar)message.ToMapiMessageItem();
                                                            calendar.Save(this.GetMessageFilePath(path, subject, ".ics"), Aspose.Email.Calendar.AppointmentSaveFormat.Ics);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // MSG mode saves every message whatever its class,
                                                        // in Outlook's MSG format by default.
                                                        try
                                                        {
                                                            message.Save(this.GetMessageFilePath(path, subject, ".msg"));
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    // Progress is updated even when the save above
                                                    // failed, because those failures are caught inside.
                                                    if (this.treeView1.InvokeRequired)
                                                    {
                                                        this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                            this.alert.ProgressValue = i;
                                                            if (message.Subject != null)
                                                            {
                                                                this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                            }
                                                        }));
                                                    }
                                                    else
                                                    {
                                                        this.alert.ProgressValue = i;
                                                        if (message.Subject != null)
                                                        {
                                                            this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    else if (export_mode == "eml")
                    {
                        // One .eml file per message, written into a directory per folder.
                        foreach (clsFolderList folder in FolderList)
                        {
                            if (folder.TreeNode.Checked)
                            {
                                try
                                {
                                    FolderInfo folderInfo = this.personalStorage1.GetFolderById(folder.folderInfo.EntryId);
                                    // Same directory naming as the MSG branch: destinationPath, a
                                    // backslash, then the cleaned full folder path.
                                    string folderPath = destinationPath + @"\" + this.GetValidFileName(folderInfo.RetrieveFullPath());
                                    Directory.CreateDirectory(folderPath);
                                    try
                                    {
                                        if (this.treeView1.InvokeRequired)
                                        {
                                            this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }));
                                        }
                                        else
                                        {
                                            this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                        }
                                        // The contents are read after the directory exists, so an
                                        // empty folder still leaves an empty directory.
                                        MessageInfoCollection messageInfoCollection = folderInfo.GetContents();
                                        if (this.treeView1.InvokeRequired)
                                        {
                                            this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }));
                                        }
                                        else
                                        {
                                            this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                            this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                        }
                                        if (messageInfoCollection.Count > 0)
                                        {
                                            // Same attempt counter and 30-message limit as the
                                            // other branches.
                                            int i = 0;
                                            int counter = messageInfoCollection.Count;
                                            foreach (MessageInfo info in messageInfoCollection)
                                            {
                                                if (abortProcess)
                                                {
                                                    break;
                                                }
                                                i++;
                                                if (SoftwareAs != "Full" && i > 30)
                                                {
                                                    break;
                                                }
                                                try
                                                {
                                                    MapiMessage message = this.personalStorage1.ExtractMessage(info);
                                                    // The test lowercases MessageClass, so case does not
                                                    // matter. Any class containing one of five
                                                    // substrings is left out. For example, "IPM.Contact"
                                                    // becomes "ipm.contact" and is skipped, while
                                                    // "IPM.Note" is saved. Skipped items still advance
                                                    // the progress bar.
                                                    if (!message.MessageClass.ToLower().Contains("contact") && !message.MessageClass.ToLower().Contains("task") && !message.MessageClass.ToLower().Contains("stickynote") && !message.MessageClass.ToLower().Contains("appointment") && !message.MessageClass.ToLower().Contains("activity"))
                                                    {
                                                        // Saved as MIME text with the default EML options
                                                        // under a name built from the subject.
                                                        message.Save(this.GetMessageFilePath(folderPath, message.Subject, ".eml"), Aspose.Email.SaveOptions.DefaultEml);
                                                    }
                                                    if (this.treeView1.InvokeRequired)
                                                    {
                                                        this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                            this.alert.ProgressValue = i;
                                                            if (message.Subject != null)
                                                            {
                                                                this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                            }
                                                        }));
                                                    }
                                                    else
                                                    {
                                                        // Progress runs off the attempt counter, so skipped
                                                        // non-mail items count towards it.
                                                        this.alert.ProgressValue = i;
                                                        if (message.Subject != null)
                                                        {
                                                            this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    else if (export_mode == "mbox")
                    {
                        // One writer variable is reused. Each qualifying folder gets a new writer,
                        // which is closed before the next folder is visited.
                        StreamWriter writer = null;
                        foreach (clsFolderList folder in FolderList)
                        {
                            if (folder.TreeNode.Checked)
                            {
                                try
                                {
                                    // The folder is looked up again by EntryId in the open
                                    // storage.
                                    FolderInfo folderInfo = this.personalStorage1.GetFolderById(folder.folderInfo.EntryId);
                                    // Forward slashes in the folder path are turned into spaces in
                                    // addition to what GetValidFileName does.
                                    string folderPath = destinationPath + @"\" + this.GetValidFileName(folderInfo.RetrieveFullPath()).Replace("/", " ");
                                    // The directory is created before the container-class test, so
                                    // folders of contacts, tasks, notes or calendar items still
                                    // get an empty directory.
                                    Directory.CreateDirectory(folderPath);
                                    // Folder-level filter on the lowercased ContainerClass using
                                    // the same five substrings as the message filter. A folder
                                    // whose class contains one of them gets no mbox file at all.
                                    if (!folderInfo.ContainerClass.ToLower().Contains("contact") && !folderInfo.ContainerClass.ToLower().Contains("task") && !folderInfo.ContainerClass.ToLower().Contains("stickynote") && !folderInfo.ContainerClass.ToLower().Contains("appointment") && !folderInfo.ContainerClass.ToLower().Contains("activity"))
                                    {
                                        // Only colon, backslash, question mark and forward slash
                                        // in the display name become spaces. For example, "Q&A:
                                        // Notes" becomes "Q&A  Notes".
                                        string folderName = folderInfo.DisplayName.Replace(":", " ").Replace(@"\", " ").Replace("?", " ").Replace("/", " ");
                                        // The mbox file sits inside the folder's own directory and
                                        // is named after the folder, for example
                                        // "...\Inbox\Inbox.mbox".
                                        string mboxPath = folderPath + @"\" + folderName + ".mbox";
                                        // StreamWriter with only a path writes UTF-8 and replaces
                                        // any existing file of that name.
                                        writer = new StreamWriter(mboxPath);
                                        try
                                        {
                                            if (this.treeView1.InvokeRequired)
                                            {
                                                this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                    this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                                }));
                                            }
                                            else
                                            {
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }
                                            // The messages are read only after the mbox file is
                                            // open, so an empty folder yields an empty .mbox file.
                                            MessageInfoCollection messageInfoCollection = folderInfo.GetContents();
                                            if (this.treeView1.InvokeRequired)
                                            {
                                                this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                    this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                                    this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                                }));
                                            }
                                            else
                                            {
                                                this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }
                                            if (messageInfoCollection.Count > 0)
                                            {
                                                // Same 1-based attempt counter and 30-message limit
                                                // as the other branches.
                                                int i = 0;
                                                int counter = messageInfoCollection.Count;
                                                foreach (MessageInfo info in messageInfoCollection)
                                                {
                                                    if (abortProcess)
                                                    {
                                                        break;
                                                    }
                                                    i++;
                                                    if (SoftwareAs != "Full" && i > 30)
                                                    {
                                                        break;
                                                    }
                                                    try
                                                    {
                                                        // Each message is read once and used both for the
                                                        // filter and for the temporary EML file.
                                                        MapiMessage message = this.personalStorage1.ExtractMessage(info);
                                                        // The same five-substring class filter as the EML
                                                        // branch. Excluded items add nothing to the mbox
                                                        // file.
                                                        if (!message.MessageClass.ToLower().Contains("contact") && !message.MessageClass.ToLower().Contains("task") && !message.MessageClass.ToLower().Contains("stickynote") && !message.MessageClass.ToLower().Contains("appointment") && !message.MessageClass.ToLower().Contains("activity"))
                                                        {
                                                            // A temporary EML file is written into the folder
                                                            // directory. Its text is then copied into the mbox
                                                            // file.
                                                            string fileName = this.GetMessageFilePath(folderPath, message.Subject, ".eml");
                                                            // If this save throws, the outer per-message catch
                                                            // skips the message and the mbox file is left
                                                            // unchanged.
                                                            message.Save(fileName, Aspose.Email.SaveOptions.DefaultEml);
                                                            try
                                                            {
                                                                // The entry is appended only when the temporary file
                                                                // actually exists on disk.
                                                                if (File.Exists(fileName))
                                                                {
                                                                    // Each entry starts with a "From - " separator line,
                                                                    // followed by the raw EML text and a blank CRLF
                                                                    // line. A line that begins with "From " (after any
                                                                    // '>') gets one more '>', so readers do not split
                                                                    // the message there.
                                                                    string separator = "From - ";
                                                                    // The reader uses StreamReader's default encoding
                                                                    // detection, which reads UTF-8 unless a byte order
                                                                    // mark says otherwise.
                                                                    StreamReader reader = new StreamReader(fileName);
                                                                    string emlText = reader.ReadToEnd();
                                                                    reader.Close();
                                                                    // Worked example: a body line "From here on" becomes
                                                                    // ">From here on", and ">From x" becomes ">>From x".
                                                                    // Multiline makes ^ match at every line start, and
                                                                    // lines that do not begin with optional '>' then
                                                                    // "From " are left alone.
                                                                    emlText = Regex.Replace(emlText, "^(>*From )", ">$1", RegexOptions.Multiline);
                                                                    // Separator and CRLF are written before the text, so
                                                                    // every entry, including the first, starts on a
                                                                    // "From - " line.
                                                                    writer.Write(separator);
                                                                    writer.Write("\r\n");
                                                                    writer.Write(emlText);
                                                                    // The trailing CRLF leaves a blank line between the
                                                                    // end of one message and the next separator.
                                                                    writer.Write("\r\n");
                                                                    // Deleting the temporary file once it has been
                                                                    // appended leaves only the .mbox file in the
                                                                    // directory.
                                                                    File.Delete(fileName);
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        if (this.treeView1.InvokeRequired)
                                                        {
                                                            this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                                this.alert.ProgressValue = i;
                                                                if (message.Subject != null)
                                                                {
                                                                    this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                                }
                                                            }));
                                                        }
                                                        else
                                                        {
                                                            this.alert.ProgressValue = i;
                                                            if (message.Subject != null)
                                                            {
                                                                this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        // Reached after the inner catch, so the mbox file is
                                        // flushed and closed even when reading the message list
                                        // failed.
                                        writer.Close();
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    else if (export_mode == "emlx")
                    {
                        // One .emlx file per message, in a directory per folder.
                        foreach (clsFolderList folder in FolderList)
                        {
                            if (folder.TreeNode.Checked)
                            {
                                try
                                {
                                    FolderInfo folderInfo = this.personalStorage1.GetFolderById(folder.folderInfo.EntryId);
                                    // Same directory naming as the EML and MSG branches.
                                    string folderPath = destinationPath + @"\" + this.GetValidFileName(folderInfo.RetrieveFullPath());
                                    Directory.CreateDirectory(folderPath);
                                    try
                                    {
                                        if (this.treeView1.InvokeRequired)
                                        {
                                            this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }));
                                        }
                                        else
                                        {
                                            this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                        }
                                        MessageInfoCollection messageInfoCollection = folderInfo.GetContents();
                                        if (this.treeView1.InvokeRequired)
                                        {
                                            this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }));
                                        }
                                        else
                                        {
                                            this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                            this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                        }
                                        if (messageInfoCollection.Count > 0)
                                        {
                                            // Same attempt counter and 30-message limit as the
                                            // other branches.
                                            int i = 0;
                                            int counter = messageInfoCollection.Count;
                                            foreach (MessageInfo info in messageInfoCollection)
                                            {
                                                if (abortProcess)
                                                {
                                                    break;
                                                }
                                                i++;
                                                if (SoftwareAs != "Full" && i > 30)
                                                {
                                                    break;
                                                }
                                                try
                                                {
                                                    MapiMessage message = this.personalStorage1.ExtractMessage(info);
                                                    // Same five-substring filter; calendar, contact,
                                                    // task, note and journal-type items produce no file.
                                                    if (!message.MessageClass.ToLower().Contains("contact") && !message.MessageClass.ToLower().Contains("task") && !message.MessageClass.ToLower().Contains("stickynote") && !message.MessageClass.ToLower().Contains("appointment") && !message.MessageClass.ToLower().Contains("activity"))
                                                    {
                                                        // CreateSaveOptions with EmlxFormat selects the EMLX
                                                        // layout for the file built from the subject.
                                                        message.Save(this.GetMessageFilePath(folderPath, message.Subject, ".emlx"), Aspose.Email.SaveOptions.CreateSaveOptions(Aspose.Email.MailMessageSaveType.EmlxFormat));
                                                    }
                                                    if (this.treeView1.InvokeRequired)
                                                    {
                                                        this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                            this.alert.ProgressValue = i;
                                                            if (message.Subject != null)
                                                            {
                                                                this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                            }
                                                        }));
                                                    }
                                                    else
                                                    {
                                                        this.alert.ProgressValue = i;
                                                        if (message.Subject != null)
                                                        {
                                                            this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    else if (export_mode == "html")
                    {
                        // One .html file per message, in a directory per folder.
                        foreach (clsFolderList folder in FolderList)
                        {
                            if (folder.TreeNode.Checked)
                            {
                                try
                                {
                                    FolderInfo folderInfo = this.personalStorage1.GetFolderById(folder.folderInfo.EntryId);
                                    // Same directory naming as the other per-file branches.
                                    string folderPath = destinationPath + @"\" + this.GetValidFileName(folderInfo.RetrieveFullPath());
                                    Directory.CreateDirectory(folderPath);
                                    try
                                    {
                                        if (this.treeView1.InvokeRequired)
                                        {
                                            this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }));
                                        }
                                        else
                                        {
                                            this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                        }
                                        MessageInfoCollection messageInfoCollection = folderInfo.GetContents();
                                        if (this.treeView1.InvokeRequired)
                                        {
                                            this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                                this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                            }));
                                        }
                                        else
                                        {
                                            this.alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                            this.alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                        }
                                        if (messageInfoCollection.Count > 0)
                                        {
                                            // Same attempt counter and 30-message limit as the
                                            // other branches.
                                            int i = 0;
                                            int counter = messageInfoCollection.Count;
                                            foreach (MessageInfo info in messageInfoCollection)
                                            {
                                                if (abortProcess)
                                                {
                                                    break;
                                                }
                                                i++;
                                                if (SoftwareAs != "Full" && i > 30)
                                                {
                                                    break;
                                                }
                                                try
                                                {
                                                    MapiMessage message = this.personalStorage1.ExtractMessage(info);
                                                    // Same five-substring filter as the other mail-only
                                                    // branches.
                                                    if (!message.MessageClass.ToLower().Contains("contact") && !message.MessageClass.ToLower().Contains("task") && !message.MessageClass.ToLower().Contains("stickynote") && !message.MessageClass.ToLower().Contains("appointment") && !message.MessageClass.ToLower().Contains("activity"))
                                                    {
                                                        // DefaultHtml renders the message to HTML under a
                                                        // name built from the subject.
                                                        message.Save(this.GetMessageFilePath(folderPath, message.Subject, ".html"), Aspose.Email.SaveOptions.DefaultHtml);
                                                    }
                                                    if (this.treeView1.InvokeRequired)
                                                    {
                                                        this.treeView1.Invoke(new MethodInvoker(delegate() {
                                                            this.alert.ProgressValue = i;
                                                            if (message.Subject != null)
                                                            {
                                                                this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                            }
                                                        }));
                                                    }
                                                    else
                                                    {
                                                        this.alert.ProgressValue = i;
                                                        if (message.Subject != null)
                                                        {
                                                            this.alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // The source storage is disposed here whatever happens inside the branches.
                    // The storage local is what allows this, because personalStorage1 can be
                    // reassigned elsewhere.
                    if (storage != null)
                    {
                        // Disposing through the local covers every branch, including an early
                        // break from abort or the limit.
                        storage.Dispose();
                    }
                }
                // The target PST is released only after the source storage is closed, and only
                // when no exception escaped the branches.
                if (export_mode == "pst")
                {
                    this.ReleaseStore();
                }
            }
            catch (Exception exception)
            {
                // The user sees the exception message and no completion page;
                // bwsaving_RunWorkerCompleted enables the tree again.
                MessageBox.Show(exception.Message);
                // Returning here skips the completion page, and this method does not enable the
                // tree again.
                return;
            }
            // tempPath is joined by plain concatenation, so it has to end with a separator. With
            // "C:\Temp\" the page is "C:\Temp\body.html".
            tempbodysavepath = tempPath + @"body.html";
            // Any page left from an earlier run is removed before the new one is written.
            if (File.Exists(tempbodysavepath))
            {
                File.Delete(tempbodysavepath);
            }
            // Writes a UTF-8 file, replacing any existing content because append is false.
            using (StreamWriter writer = new StreamWriter(tempbodysavepath, false, Encoding.UTF8))
            {
                writer.Write("<h1><center>Saving Process has been completed</center></h1>");
            }
            // The page is loaded and the tree enabled on the UI thread, after all export work and
            // the storage disposal are done.
            if (this.treeView1.InvokeRequired)
            {
                this.treeView1.Invoke(new MethodInvoker(delegate() {
                    if ((tempbodysavepath != "") && File.Exists(tempbodysavepath))
                    {
                        // new Uri accepts an absolute file path and turns it into a file URI; a
                        // relative tempPath would make this throw.
                        this.webBrowser1.Url = new Uri(tempbodysavepath);
                    }
                    // Enabling the tree last keeps the checked set fixed for the whole run,
                    // including the completion step.
                    this.treeView1.Enabled = true;
                }));
            }
            else
            {
                // Same steps taken directly when the method already runs on the UI thread.
                if ((tempbodysavepath != "") && File.Exists(tempbodysavepath))
                {
                    this.webBrowser1.Url = new Uri(tempbodysavepath);
                }
                this.treeView1.Enabled = true;
            }
        }
    }
}
