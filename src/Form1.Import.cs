/*
 * Uploads the items of a loaded OST/PST file to a mailbox and opens the export and about dialogs
 * from the toolbar. The export and Office 365 buttons each show a modal dialog; if it closes
 * without being cancelled, its choices are copied into shared form fields and a new
 * BackgroundWorker is started, with an AlertForm that shows progress and whose Cancel sets the
 * cancellation path. The Office 365 worker opens the storage once, walks FolderList, and passes
 * each message of every checked folder to ImportOffice365Server. That method turns the folder path
 * into a server folder through the FolderHash cache, creating missing levels with EWS FindFolders
 * and Save. The shared abortProcess flag is read between folders and between messages so a cancel
 * stops the run early.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Exchange.WebServices.Data;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using Aspose.Email.Storage.Pst;
using System.Resources;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Exchange.WebServices.Autodiscover;

namespace AlviVik
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Does nothing when no storage tree is loaded; otherwise the export is started from the
        /// dialog's FormClosed handler, so the worker begins as the dialog closes rather than after
        /// ShowDialog returns.
        /// </summary>
        private void toolStripExport_Click(System.Object sender, System.EventArgs e)
        {
            if (this.treeView1.Nodes.Count == 0)
            {
                return;
            }
            // Cleared before every run so that a cancel left over from an earlier run does not
            // stop this one at once.
            abortProcess = false;

            ExportOption frm = new ExportOption();
            frm.StartPosition = FormStartPosition.CenterParent;
            // The destination store takes the source file's name without folder or extension, e.g.
            // "C:\data\mail.ost" gives "mail".
            DestinationStoreName =Path.GetFileNameWithoutExtension(OSTFilePath);
            frm.pd = this.pd;
            // CancelProcess true means the user backed out of the dialog, and then no worker is
            // created.
            frm.FormClosed += delegate
            {
                if (frm != null && frm.CancelProcess == false)
                {
                    try
                    {
                        export_mode = frm.export_mode;
                        destinationPath = frm.destinationPath;
                        // A fresh worker is built for each run; its progress events go to the same
                        // handler the scanning worker uses.
                        bwsaving = new BackgroundWorker();
                        bwsaving.WorkerReportsProgress = true;
                        bwsaving.WorkerSupportsCancellation = true;
                        bwsaving.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwsaving_RunWorkerCompleted);
                        bwsaving.ProgressChanged += new ProgressChangedEventHandler(bwscanning_ProgressChanged);
                        bwsaving.DoWork += new DoWorkEventHandler(bw_DoWorkOSTANDPSTSaveMailbox);
                        if (bwsaving.IsBusy != true)
                        {
                            // The alert window is shown without blocking before the worker starts,
                            // so the user can press Cancel on it while the work runs.
                            alert = new AlertForm();
                            alert.StartPosition = FormStartPosition.CenterScreen;
                            alert.Canceled += new EventHandler<EventArgs>(buttonCancel_Click);
                            alert.Show();
                            bwsaving.RunWorkerAsync();
                        }
                    }
                    catch { }
                    // Any exception while setting up the worker is swallowed by the empty catch
                    // above, and nothing is started.
                    frm = null;
                }
            };
            // Blocks until the dialog closes; by then the FormClosed handler above has already
            // run.
            frm.ShowDialog();
        }

        /// <summary>
        /// Shows the about box modally, passing it pd, lc and SoftwareAs; its close handler does
        /// nothing.
        /// </summary>
        private void aboutToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            AboutBox1 about = new AboutBox1();
            about.StartPosition = FormStartPosition.CenterParent;
            about.pd = this.pd;
            about.lc = this.lc;
            about.SoftwareAs = this.SoftwareAs;
            about.FormClosed += delegate
            {

            };
            about.ShowDialog();
        }

        /// <summary>
        /// Does the same as the about menu item: a modal about box with pd, lc and SoftwareAs
        /// passed in.
        /// </summary>
        private void toolStripHelp_Click(object sender, EventArgs e)
        {
            AboutBox1 about = new AboutBox1();
            about.StartPosition = FormStartPosition.CenterParent;
            about.pd = this.pd;
            about.lc = this.lc;
            about.SoftwareAs = this.SoftwareAs;
            about.FormClosed += delegate
            {

            };
            about.ShowDialog();
        }

        /// <summary>
        /// Opens the Office 365 import dialog. "365" picks the hosted target, and the service it
        /// returns drives ImportIntoOffice365orLiveExchangeServerLoadData.
        /// </summary>
        void toolStripOffice365_Click(object sender, EventArgs e)
        {

            // The upload needs a loaded storage tree, so an empty tree ends the click here.
            if (this.treeView1.Nodes.Count == 0)
            {
                return;
            }
            // Reset so a cancel from an earlier run does not end this one immediately.
            abortProcess = false;
            var frm = new ExportToOffice365();
            frm.StartPosition = FormStartPosition.CenterParent;
            DestinationStoreName = Path.GetFileNameWithoutExtension(OSTFilePath);
            frm.OFFICE365_LIVEEXCHANGE = "365";
            frm.pd = this.pd;
            frm.FormClosed += delegate
            {
                if (frm != null && frm.CancelProcess == false)
                {
                    try
                    {
                        // The worker returns at once if the dialog hands back no service.
                        OFFICE365_SERVICE = frm.Return_OFFICE365_SERVICE;
                        bwsaving = new BackgroundWorker();
                        bwsaving.WorkerReportsProgress = true;
                        bwsaving.WorkerSupportsCancellation = true;
                        bwsaving.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwsaving_RunWorkerCompleted);
                        bwsaving.ProgressChanged += new ProgressChangedEventHandler(bwscanning_ProgressChanged);
                        bwsaving.DoWork += new DoWorkEventHandler(this.ImportIntoOffice365orLiveExchangeServerLoadData);
                        if (bwsaving.IsBusy != true)
                        {
                            alert = new AlertForm();
                            alert.StartPosition = FormStartPosition.CenterScreen;
                            alert.Canceled += new EventHandler<EventArgs>(buttonCancel_Click);
                            alert.Show();
                            bwsaving.RunWorkerAsync();
                        }
                    }
                    catch { }
                    frm = null;
                }
            };
            frm.ShowDialog();
        }


        /// <summary>
        /// Runs on the background worker. For every checked tree node, it copies the folder's
        /// messages into the same folder path on the cloud mailbox. A failure per message or per
        /// folder is passed over; one that ends the whole run is shown.
        /// </summary>
        private void ImportIntoOffice365orLiveExchangeServerLoadData(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // Emptied at the start of each run so that Folder objects cached for an earlier run or
            // another service are not reused.
            FolderHash.Clear();

            // With no service the worker ends quietly, and RunWorkerCompleted still fires.
            if (OFFICE365_SERVICE == null)
            {
                return;
            }

            // Nothing happens if the source file is no longer at OSTFilePath.
            if (File.Exists(OSTFilePath))
            {
                try
                {

                    // This runs on the worker thread, so the alert and the form's controls are
                    // changed through Invoke; the else branch covers a call made on the UI thread.
                    if (treeView1.InvokeRequired)
                    {
                        treeView1.Invoke((MethodInvoker)delegate()
                        {
                            alert.ProgressStyle = ProgressBarStyle.Marquee;
                        });
                    }
                    else
                    {
                        alert.ProgressStyle = ProgressBarStyle.Marquee;
                    }
                    // The storage is opened once for the whole run and disposed when the using
                    // block ends; the personalStorage field holds it meanwhile.
                    using (personalStorage = PersonalStorage.FromFile(OSTFilePath))
                    {

                        // Each FolderList entry pairs a tree node with folder info; only entries
                        // whose node is checked are uploaded.
                        foreach (clsFolderList ClsFolder in FolderList)
                        {
                           
                            if (treeView1.InvokeRequired)
                            {
                                treeView1.Invoke((MethodInvoker)delegate()
                                {
                                    alert.ProgressStyle = ProgressBarStyle.Marquee;
                                });
                            }
                            else
                            {
                                alert.ProgressStyle = ProgressBarStyle.Marquee;
                            }
                            if (abortProcess)
                            {
                                break;
                            }
                            if (ClsFolder.TreeNode.Checked)
                            {
                                // The folder is fetched again by EntryId from the storage opened
                                // for this run.
                                FolderInfo folderInfo = personalStorage.GetFolderById(ClsFolder.folderInfo.EntryId);
                                string folderPath = folderInfo.RetrieveFullPath();
                                // Removes the storage root from the path so the server path starts
                                // at the user's folders, e.g. "Top of Personal
                                // Folders\Inbox\Projects" becomes "Inbox\Projects".
                                folderPath = folderPath.Replace("Top of Personal Folders\\", "");
                                folderPath = folderPath.Replace("Top of Personal Folders\\", "");
                                try
                                {
                                    // An exception while reading a folder is caught by the empty
                                    // catch around this block, and the loop moves on to the next
                                    // folder.
                                    var messageInfoCollection = folderInfo.GetContents();
                                    if (labelCc.InvokeRequired)
                                    {
                                        this.labelCc.Invoke((MethodInvoker)delegate()
                                        {
                                            alert.ProgressStyle = ProgressBarStyle.Blocks;
                                            // The maximum is one more than the message count, e.g.
                                            // 40 messages give a maximum of 41, so the bar stops
                                            // one short of full after the last message.
                                            alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                            alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                        });


                                    }
                                    else
                                    {
                                        alert.ProgressStyle = ProgressBarStyle.Blocks;
                                        alert.ProgressMaximumValue = messageInfoCollection.Count + 1;
                                        alert.prStatus = "Extracting Folder: ( " + folderInfo.RetrieveFullPath() + " )";
                                    }

                                    // An empty folder still updates the status text but uploads
                                    // nothing.
                                    if (messageInfoCollection.Count > 0)
                                    {
                                        // counter stays fixed at the folder's total and is used
                                        // only in the status text.
                                        int i = 0; int counter = messageInfoCollection.Count;
                                        foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                                        {
                                            if (abortProcess)
                                            {
                                                break;
                                            }
                                            // A demo copy stops once 30 messages have been
                                            // handled; i only counts messages that went through
                                            // without error.
                                            if (SoftwareAs == "Demo" && i >= 30)
                                            {
                                                break;
                                            }
                                            try
                                            {
                                                var message = personalStorage.ExtractMessage(msgInfo);
                                                // Items whose message class contains "activity" in
                                                // any case are not uploaded; the folder's
                                                // ContainerClass becomes the class of any folder
                                                // created on the server.
                                                if (message.MessageClass.ToLower().Contains("activity") == false)
                                                    ImportOffice365Server(OFFICE365_SERVICE, folderPath, folderInfo.ContainerClass, message.MessageClass, message);



                                                i++;
                                                if (labelCc.InvokeRequired)
                                                {
                                                    this.labelCc.Invoke((MethodInvoker)delegate()
                                                    {
                                                        // The subject is shown only when the message has
                                                        // one; the progress value is set either way.
                                                        alert.ProgressValue = i;
                                                        if (message.Subject != null)
                                                            alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                    });


                                                }
                                                else
                                                {
                                                    alert.ProgressValue = i;
                                                    if (message.Subject != null)
                                                        alert.prStatus = "Saving Message " + i + "/" + counter + ": ( " + message.Subject + " )";
                                                }

                                            }
                                            catch { }
                                        }
                                    }
                                }
                                catch { }
                            }

                            
                        }
                    }

                    // After all folders, a short completion page is written to body.html under
                    // tempPath, overwriting any earlier copy, and shown in webBrowser1.
                    string tempbodysavepath = tempPath + "body.html";
                    if (File.Exists(tempbodysavepath))
                    {
                        File.Delete(tempbodysavepath);
                    }
                    using (StreamWriter sw = new StreamWriter(tempbodysavepath, false, Encoding.UTF8))
                    {
                        sw.Write("<h1><center>Saving Process has been completed</center></h1>");
                        sw.Close();
                    }

                    if (treeView1.InvokeRequired)
                    {
                        treeView1.Invoke((MethodInvoker)delegate()
                        {

                            if (tempbodysavepath != "" && File.Exists(tempbodysavepath))
                            {
                                webBrowser1.Url = new Uri(tempbodysavepath);
                            }
                            // The tree is enabled again on the UI thread once the run ends.
                            treeView1.Enabled = true;
                        });
                    }
                    else
                    {
                        if (tempbodysavepath != "" && File.Exists(tempbodysavepath))
                        {
                            webBrowser1.Url = new Uri(tempbodysavepath);
                        }
                        treeView1.Enabled = true;
                    }

                }
                catch (Exception ex)
                {
                    // An error that escapes the storage open or the folder loop ends the whole run
                    // and is shown from the worker thread.
                    MessageBox.Show(ex.Message);
                }
            }
        }



        /// <summary>
        /// Looks among the direct children of the mailbox's message root for a folder whose display
        /// name matches without regard to case, and creates one with the given folder class if none
        /// does. On failure it returns null with the exception text in bErrorDesc; with a null
        /// service it returns null and leaves the text empty.
        /// </summary>
        private static Folder GetTopLevelFolder(string folderName, string folderType, ref ExchangeService m_exchangeService, ref string bErrorDesc)
        {
            bErrorDesc = "";
            try
            {
                if (m_exchangeService == null)
                {
                    return null;
                }
                // Int32.MaxValue as page size asks for every child folder in one call.
                FindFoldersResults folders = m_exchangeService.FindFolders(WellKnownFolderName.MsgFolderRoot, new FolderView(Int32.MaxValue));
                // If several folders share the name, the first one returned is used.
                var folderFound = folders.Where(folder => folderName.Equals(folder.DisplayName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (folderFound != null)
                {
                    return folderFound;
                }
                else
                {
                    Folder folder = new Folder(m_exchangeService);
                    folder.DisplayName = folderName;
                    folder.FolderClass = folderType;
                    try
                    {
                        // The new folder is saved under the message root, and its Id can be used
                        // as a parent once Save succeeds.
                        folder.Save(WellKnownFolderName.MsgFolderRoot);
                        return folder;
                    }
                    catch (Exception ex)
                    {
                        bErrorDesc = ex.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                bErrorDesc = ex.ToString();
            }
            return null;
        }


        /// <summary>
        /// Works like GetTopLevelFolder but searches and creates under parentFolderId, and any
        /// failure just returns null with no reason kept.
        /// </summary>
        private static Folder GetOffice365Folder(FolderId parentFolderId, string folderName, string folderType, ref ExchangeService m_exchangeService)
        {
            try
            {
                FindFoldersResults folders = m_exchangeService.FindFolders(parentFolderId, new FolderView(Int32.MaxValue));
                var folderFound = folders.Where(folder => folderName.Equals(folder.DisplayName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (folderFound != null)
                {
                    return folderFound;
                }
                else
                {
                    Folder folder = new Folder(m_exchangeService);
                    folder.DisplayName = folderName;
                    folder.FolderClass = folderType;
                    try
                    {
                        folder.Save(parentFolderId);
                        return folder;
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }



        /// <summary>
        /// Walks a backslash-separated path one level at a time: the first name is found or made
        /// under the message root, and each later one under the folder before it. E.g.
        /// "\Inbox\Projects" loses its leading backslash, splits into "Inbox" and "Projects", and
        /// returns the Projects folder inside Inbox.
        /// </summary>
        Folder CreateOffice365Folder(string ewsFolderPath, string folderType, ref ExchangeService m_service)
        {
            // An empty path makes Substring throw here, and the exception reaches the caller.
            if (ewsFolderPath.Substring(0, 1) == "\\")
            {
                ewsFolderPath = ewsFolderPath.Substring(1);
            }

            string[] folders = ewsFolderPath.Split(new char[] { '\\' });

            Folder curFolder = null;
            Folder ret = null;
            for (int i = 0; i < folders.Length; i++)
            {
                if (i == 0)
                {
                    string bErrorDesc = "";
                    // The error text from the top-level lookup is not used after this call.
                    curFolder = Form1.GetTopLevelFolder(folders[i], folderType, ref m_service, ref bErrorDesc);
                    ret = curFolder;
                }
                else
                {
                    // If an earlier level could not be resolved, curFolder is null and no deeper
                    // level is made.
                    ret = curFolder == null ? null : Form1.GetOffice365Folder(curFolder.Id, folders[i], folderType, ref m_service);
                    curFolder = ret;
                }
            }
            // Returns the deepest folder, or null if any level could not be found or created.
            return ret;
        }
        /// <summary>
        /// Resolves a slash-separated folder path to a server folder, with FolderHash as a cache.
        /// Each path is created or looked up only once per run. A null result is cached as well, so
        /// a folder that cannot be had is not tried again for each of its messages.
        /// </summary>
        void CheckAndGetFolderID(string folderpath, string folderType, ExchangeService service_local, ref Folder folder)
        {
            try
            {
                // Each path is resolved against the server only the first time it is seen in a
                // run; later messages get the cached folder.
                if (!FolderHash.ContainsKey(folderpath))
                {
                    folder = CreateOffice365Folder(folderpath, folderType, ref service_local);
                    FolderHash.Add(folderpath, folder);
                }
                else
                {
                    folder = (Folder)FolderHash[folderpath];
                }
            }
            catch (Exception expn)
            {
                // Shown from the worker thread; folder is left as it was, so the message is
                // skipped.
                MessageBox.Show(expn.Message);
            }
        }

        private void ImportOffice365Server(ExchangeService service_365, string folderpath, string folderType, string itemType, Aspose.Email.Mapi.MapiMessage message)
        {
            try
            {
                Folder folder = null;
                CheckAndGetFolderID(folderpath, folderType, service_365, ref folder);
                // A null folder means the path could not be resolved, and the message is skipped
                // without notice.
                if (folder != null)
                {
                    FolderId targetFolderId = folder.Id;

                    // The message class is passed as the item type, together with the resolved
                    // folder Id.
                    ImportOSTItems(service_365, itemType, targetFolderId, message);

                }
            }
            catch { }
        }




        /// <summary>
        /// Uploads one MAPI message by saving it as EML and handing the raw MIME to EWS. A save
        /// that fails is shown with the server's reason; any other exception is swallowed.
        /// </summary>
        private void ImportMailItems(ExchangeService service, FolderId folder, Aspose.Email.Mapi.MapiMessage message)
        {
            try
            {
                // One temp file is reused for every message and overwritten by each save.
                string eml = tempPath + "\\temp.eml";
                message.Save(eml, Aspose.Email.SaveOptions.DefaultEml);

                EmailMessage em = new EmailMessage(service);
                using (FileStream fs = new FileStream(eml, FileMode.Open, FileAccess.Read))
                {

                    // The buffer is sized to the whole file, and the loop keeps reading until it
                    // is full or Read returns 0 at end of stream.
                    Byte[] byteData = new Byte[fs.Length];
                    // Reads the data 
                    int remainlength = (int)fs.Length;
                    int processedLength = 0;
                    while (remainlength > 0)
                    {
                        int b = fs.Read(byteData, processedLength, remainlength);
                        if (b == 0)
                        {
                            break;
                        }

                        processedLength += b;
                        remainlength -= b;

                    }

                    // The raw EML bytes become the item's MIME content, labelled as UTF-8.
                    em.MimeContent = new MimeContent("UTF-8", byteData);
                }

                {
                    // PidTagMessageFlags is stuck to 8 because of MimeContent
                    ExtendedPropertyDefinition PidTagMessageFlags = new ExtendedPropertyDefinition(0x0E07,
                    MapiPropertyType.Integer);
                    // In MAPI message flags, 1 is the read flag, so the uploaded item is marked as
                    // read.
                    em.SetExtendedProperty(PidTagMessageFlags, 1);
                    try
                    {
                        // Save creates the item in the target folder. If it throws, Update is
                        // tried, and then tried once more. If those fail too, the reason the save
                        // failed is shown.
                        em.Save(folder);
                    }
                    catch (Exception saveException)
                    {
                        try
                        {
                            try
                            {
                                em.Update(ConflictResolutionMode.AutoResolve);
                            }
                            catch
                            {
                                em.Update(ConflictResolutionMode.AutoResolve);
                            }
                        }
                        catch
                        {
                            // Only the reason the first Save failed is shown, not the reasons from
                            // the Update attempts.
                            MessageBox.Show(saveException.Message);
                        }

                    }
                    // The temp EML file is not deleted; the next message overwrites it.
                    em = null;
                }

            }
            catch (Exception ex)
            {

            }
        }
    }

}
