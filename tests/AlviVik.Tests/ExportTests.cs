/*
 * Drives the main form end to end: each test opens a mailbox through Ui, exports with a format
 * chosen by its radio button name, then reads the files under the folder Ui.Export returns. Most
 * tests share the mailbox from Ui.Mixed, and the PST test reopens its own output in a fresh form
 * to check the round trip. Small mailboxes built from markup cover name clashes, the thirty-item
 * limit per folder, unticked folders and cancelling from the progress window.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Xunit;

namespace AlviVik.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// The form is disposed before the caller reads the files, so the checks see only what the
        /// export left on disk.
        /// </summary>
        static string ExportMixed(string radio)
        {
            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, Ui.Mixed());
                return Ui.Export(form, radio);
            }
        }

        static string[] Names(string[] files)
        {
            return files.Select(Path.GetFileName).OrderBy(name => name).ToArray();
        }

        [Fact]
        public void Pst_OpensAgainWithTheSameFoldersAndMessages()
        {
            // Single fails unless exactly one PST was written. The PST is reopened in a new form
            // so the checks see the written file, not the first form's tree.
            string pst = Ui.Files(ExportMixed("rbPST"), "*.pst").Single();

            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, pst);
                // Node text is the folder name followed by its item count in parentheses, so
                // Inbox(2) means both mails were kept.
                Assert.Equal("Inbox(2)", Ui.Node(form, "Inbox").Text);
                Assert.Equal("Top of Personal Folders", Ui.Node(form, "Inbox").Parent.Text);
                Assert.Equal("Contacts(1)", Ui.Node(form, "Contacts").Text);
                Assert.Equal("Journal(1)", Ui.Node(form, "Journal").Text);

                Ui.Find<TreeView>(form, "treeView1").SelectedNode = Ui.Node(form, "Inbox");
                // The list is filled after the selection changes, so the test waits for the worker
                // before reading it.
                Ui.WaitForWorker();
                FastObjectListView list = Ui.Find<FastObjectListView>(form, "fastObjectListView1");
                Assert.Equal(new[] { "Budget", "Lunch" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[4].Text).ToArray());
                // Column 2's image getter gives the key Attachment for the first row, showing the
                // attachment came through the round trip.
                Assert.Equal("Attachment", ((OLVColumn)list.Columns[2]).ImageGetter(list.Items[0].Tag));
            }
        }

        [Fact]
        public void Pst_GivesAFolderWithoutClassTheClassOfItsNameUnderANewParent()
        {
            string destination;
            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, Ui.Mailbox("<folder name=\"Archive\" class=\"IPF.Note\"><folder name=\"Tasks\"><message class=\"IPM.Task\">"
                    + "<prop name=\"Subject\">File report</prop></message></folder></folder>"));
                // With Archive unticked, Tasks, which has no class attribute, is the folder that
                // must get its class from its name under a parent other than Archive.
                Ui.Node(form, "Archive").Checked = false;
                destination = Ui.Export(form, "rbPST");
            }

            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, Ui.Files(destination, "*.pst").Single());
                Assert.Equal(13, Ui.Node(form, "Tasks").ImageIndex);
            }
        }

        [Fact]
        public void Msg_WritesEveryItemAsAnOutlookMessage()
        {
            string[] files = Ui.Files(ExportMixed("rbMSG"), "*.msg");

            // Seven files for all the item kinds, each named after its subject or, for the
            // contact, the person's name.
            Assert.Equal(new[] { "Budget.msg", "Call Bob.msg", "Dee Moss.msg", "File report.msg", "Lunch.msg", "Phone call.msg", "Review.msg" }, Names(files));
            byte[] budget = File.ReadAllBytes(files.Single(f => f.EndsWith("Budget.msg")));
            // The leading bytes are checked against the format's signature, and the subject must
            // appear as UTF-16 text, the encoding that Encoding.Unicode reads.
            Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, budget.Take(4).ToArray());
            Assert.Contains("Budget", Encoding.Unicode.GetString(budget));
        }

        [Fact]
        public void Vcf_WritesOneCardPerContact()
        {
            string[] files = Ui.Files(ExportMixed("rbVCF"), "*.vcf");

            string card = File.ReadAllText(files.Single());
            Assert.Equal("Dee Moss.vcf", Path.GetFileName(files[0]));
            Assert.Contains("BEGIN:VCARD", card);
            Assert.Contains("Moss Ltd", card);
            Assert.Contains("+1 555 0100", card);
            Assert.Contains("dee@example.com", card);
        }

        [Fact]
        public void Ics_WritesOneEventPerAppointment()
        {
            string[] files = Ui.Files(ExportMixed("rbICS"), "*.ics");

            string calendar = File.ReadAllText(files.Single());
            Assert.Equal("Review.ics", Path.GetFileName(files[0]));
            Assert.Contains("BEGIN:VEVENT", calendar);
            Assert.Contains("Room 4", calendar);
            Assert.Contains("20260302T100000", calendar);
        }

        [Fact]
        public void Eml_WritesTheMailsOnlyAndTheCompletionPage()
        {
            string[] files = Ui.Files(ExportMixed("rbEML"), "*.eml");

            // Only the two mails give files; the contact, appointment and other items of the mixed
            // mailbox are left out.
            Assert.Equal(new[] { "Budget.eml", "Lunch.eml" }, Names(files));
            string budget = File.ReadAllText(files.Single(f => f.EndsWith("Budget.eml")));
            Assert.Contains("Subject: Budget", budget);
            Assert.Contains("bob@example.com", budget);
            Assert.Contains("budget.txt", budget);
            // The completion page is read from AlviVik/body.html under the temp folder after the
            // export returns.
            Assert.Contains("Saving Process has been completed", File.ReadAllText(Path.Combine(Path.GetTempPath(), "AlviVik", "body.html")));
        }

        [Fact]
        public void Eml_KeepsMailsOfOneSubjectAndMailsWithoutOne()
        {
            string destination;
            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, Ui.Mailbox("<folder name=\"Inbox\" class=\"IPF.Note\">" + Ui.Mail("Report") + Ui.Mail("Report")
                    + "<message class=\"IPM.Note\"><prop name=\"Body\">No subject here</prop></message></folder>"));
                destination = Ui.Export(form, "rbEML");
            }

            // Traced: the first Report mail gives Report.eml, the second clashes and gets Report
            // (2).eml, and the mail with no subject keeps an empty base name, giving .eml.
            Assert.Equal(new[] { ".eml", "Report (2).eml", "Report.eml" }, Names(Ui.Files(destination, "*.eml")));
        }

        [Fact]
        public void Mbox_WritesOneFilePerMailFolderHoldingItsMails()
        {
            string destination = ExportMixed("rbMBOX");

            string inbox = File.ReadAllText(Ui.Files(destination, "Inbox.mbox").Single());
            // Splitting on the separator line gives one piece more than there are separators, so
            // subtracting one counts the messages: two for Inbox's two mails.
            Assert.Equal(2, inbox.Split(new[] { "From - \r\n" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("Subject: Budget", inbox);
            Assert.Contains("Subject: Lunch", inbox);
            // MBOX writes no per-mail files, and no mbox for Contacts, which holds no mails.
            Assert.Empty(Ui.Files(destination, "*.eml"));
            Assert.Empty(Ui.Files(destination, "Contacts.mbox"));
        }

        [Fact]
        public void Emlx_WritesTheByteCountTheMessageAndThePlist()
        {
            string[] files = Ui.Files(ExportMixed("rbEMLX"), "*.emlx");

            Assert.Equal(new[] { "Budget.emlx", "Lunch.emlx" }, Names(files));
            byte[] data = File.ReadAllBytes(files.Single(f => f.EndsWith("Budget.emlx")));
            string text = Encoding.UTF8.GetString(data);
            // Checks this layout: a first line holding a decimal byte count, then exactly that
            // many bytes of message, then the XML plist. With a count of 900, the message spans
            // the 900 bytes after the newline and the plist starts right after them.
            int newline = text.IndexOf('\n');
            int count = int.Parse(text.Substring(0, newline).Trim());
            string message = Encoding.UTF8.GetString(data, newline + 1, count);
            Assert.Contains("Subject: Budget", message);
            Assert.StartsWith("<?xml", Encoding.UTF8.GetString(data, newline + 1 + count, data.Length - newline - 1 - count).TrimStart());
            Assert.Contains("</plist>", text);
        }

        [Fact]
        public void Html_WritesAPagePerMail()
        {
            string[] files = Ui.Files(ExportMixed("rbHTML"), "*.html");

            Assert.Equal(new[] { "Budget.html", "Lunch.html" }, Names(files));
            string budget = File.ReadAllText(files.Single(f => f.EndsWith("Budget.html")));
            Assert.Contains("Figures attached.", budget);
            Assert.Contains("Ann Lee", budget);
        }

        [Fact]
        public void Demo_ExportsThirtyItemsAFolderAndNothingOfAnUntickedFolder()
        {
            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, Ui.Mailbox("<folder name=\"Inbox\" class=\"IPF.Note\">" + Ui.Mails(35) + "</folder>"
                    + "<folder name=\"Archive\" class=\"IPF.Note\">" + Ui.Mails(2) + "</folder>"));
                Ui.Node(form, "Archive").Checked = false;

                string destination = Ui.Export(form, "rbEML");

                // Inbox holds 35 mails but only 30 files are expected, and the unticked Archive
                // must leave no folder anywhere under the destination.
                Assert.Equal(30, Ui.Files(destination, "*.eml").Length);
                Assert.Empty(Directory.GetDirectories(destination, "Archive", SearchOption.AllDirectories));
            }
        }

        [Fact]
        public void Cancel_InTheProgressWindowStopsTheExport()
        {
            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, Ui.Mailbox("<folder name=\"Inbox\" class=\"IPF.Note\">" + Ui.Mails(5) + "</folder>"));
                string completed = Path.Combine(Path.GetTempPath(), "AlviVik", "body.html");
                // Deleting the completion page first lets its reappearance mark the end of the
                // export, which the test still waits for after Ui.Export returns.
                File.Delete(completed);
                // The handler clicks Cancel on the progress window, so none of the five mails is
                // expected to be written.
                Ui.Answer<AlertForm>(alert => Ui.Find<Button>(alert, "buttonCancel").PerformClick());

                string destination = Ui.Export(form, "rbEML");
                Ui.WaitFor(() => File.Exists(completed));

                Assert.Empty(Ui.Files(destination, "*.eml"));
            }
        }
    }
}
