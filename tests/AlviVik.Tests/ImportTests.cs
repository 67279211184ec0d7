/*
 * Runs imports from the main form's tool buttons through the ExportToOffice365 dialog, then
 * inspects the folder tree written under the directory set in EWS_MAILBOX_ROOT. That tree is laid
 * out as root, host, user, then one folder per mailbox folder. Each run fills the dialog, clicks
 * Connect and waits for the worker before its files are read. The tests check which item kinds are
 * kept or dropped, the thirty-item limit, two imports in one window, a retry after a failed
 * connection, per-item error messages, a folder that cannot be made, cancelling, and the dialog's
 * input checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AlviVik.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Each run pairs the name of the tool strip button to click with the code that fills the
        /// dialog it opens.
        /// </summary>
        static readonly (string Tool, Action<ExportToOffice365> Fill) Office365 = ("toolStripOffice365", dialog =>
        {
            Ui.Find<TextBox>(dialog, "office365username").Text = "ann@contoso.com";
            Ui.Find<TextBox>(dialog, "txtoffice365password").Text = "secret";
        });

        /// <summary>
        /// Live Exchange also needs a domain and a version. The domain becomes the host folder,
        /// localhost here, and the user name becomes the user folder.
        /// </summary>
        static readonly (string Tool, Action<ExportToOffice365> Fill) LiveExchange = ("toolStripLiveExchange", dialog =>
        {
            Ui.Find<TextBox>(dialog, "txtDomainName").Text = "localhost";
            Ui.Find<ComboBox>(dialog, "cmbExchangeVersion").SelectedItem = "Exchange2013";
            Ui.Find<TextBox>(dialog, "office365username").Text = "administrator";
            Ui.Find<TextBox>(dialog, "txtoffice365password").Text = "secret";
        });

        /// <summary>Opens the mailbox and runs the given imports one after another in the same window; returns the mailboxes' root.</summary>
        static string Import(string mailbox, params (string Tool, Action<ExportToOffice365> Fill)[] runs)
        {
            return Import(mailbox, Ui.NewFolder(), runs);
        }

        static string Import(string mailbox, string root, params (string Tool, Action<ExportToOffice365> Fill)[] runs)
        {
            // Set before the form starts, so that this test's import writes under its own fresh
            // root.
            Environment.SetEnvironmentVariable("EWS_MAILBOX_ROOT", root);
            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, mailbox);
                foreach ((string Tool, Action<ExportToOffice365> Fill) run in runs)
                {
                    // The dialog handler is set before the tool click because the click is what
                    // opens the dialog. Waiting for the worker keeps a second run from starting
                    // while the first still writes.
                    Ui.Answer<ExportToOffice365>(dialog =>
                    {
                        run.Fill(dialog);
                        Ui.Find<Button>(dialog, "buttonConnect").PerformClick();
                    });
                    Ui.Tool(form, run.Tool).PerformClick();
                    Ui.WaitForWorker();
                }
            }
            return root;
        }

        static string Items(string folder)
        {
            // Joins the text of every file in the folder, leaving out names that begin with a dot,
            // so a search matches any item. An empty folder gives an empty string.
            return string.Concat(Directory.GetFiles(folder).Where(f => !Path.GetFileName(f).StartsWith(".")).Select(File.ReadAllText));
        }

        static string ImportToOffice365(string mailbox)
        {
            return Path.Combine(Import(mailbox, Office365), "outlook.office365.com", "ann@contoso.com");
        }

        [Fact]
        public void Office365_ImportsEachKindIntoTheSameFolderPaths()
        {
            string mailbox = ImportToOffice365(Ui.Mixed());

            string[] mails = Directory.GetFiles(Path.Combine(mailbox, "Inbox"), "*.eml");
            Assert.Equal(2, mails.Length);
            Assert.Contains(mails, mail => File.ReadAllText(mail).Contains("Subject: Budget"));
            string contacts = Items(Path.Combine(mailbox, "Contacts"));
            Assert.Contains("Moss Ltd", contacts);
            Assert.Contains("+1 555 0100", contacts);
            Assert.Contains("dee@example.com", contacts);
            Assert.Contains("Springfield", contacts);
            // The trailing newline pins that the country value ends its line.
            Assert.Contains("PhysicalAddresses.Home.CountryOrRegion: Ireland\n", contacts);
            Assert.Contains("Room 4", Items(Path.Combine(mailbox, "Calendar")));
            Assert.Contains("File report", Items(Path.Combine(mailbox, "Tasks")));
            Assert.Contains("IPM.StickyNote", Items(Path.Combine(mailbox, "Notes")));
            // The journal item is not imported, and no Journal folder is made for it.
            Assert.False(Directory.Exists(Path.Combine(mailbox, "Journal")));
        }

        [Fact]
        public void Demo_ImportsThirtyItemsAFolder()
        {
            string mailbox = ImportToOffice365(Ui.Mailbox("<folder name=\"Inbox\" class=\"IPF.Note\">" + Ui.Mails(35) + "</folder>"));

            // 35 mails in Inbox give 30 files.
            Assert.Equal(30, Directory.GetFiles(Path.Combine(mailbox, "Inbox"), "*.eml").Length);
        }

        [Fact]
        public void LiveExchange_ImportsIntoTheUsersMailboxOnTheDomain()
        {
            string mailbox = Path.Combine(Import(Ui.Mixed(), LiveExchange), "localhost", "administrator");

            Assert.Equal(2, Directory.GetFiles(Path.Combine(mailbox, "Inbox"), "*.eml").Length);
            Assert.Contains("Moss Ltd", Items(Path.Combine(mailbox, "Contacts")));
        }

        [Fact]
        public void SecondImportInTheSameWindow_FillsItsOwnMailbox()
        {
            // Office 365 then Live Exchange in the same window; each must fill its own host and
            // user folder with the two mails.
            string root = Import(Ui.Mixed(), Office365, LiveExchange);

            Assert.Equal(2, Directory.GetFiles(Path.Combine(root, "outlook.office365.com", "ann@contoso.com", "Inbox"), "*.eml").Length);
            Assert.Equal(2, Directory.GetFiles(Path.Combine(root, "localhost", "administrator", "Inbox"), "*.eml").Length);
        }

        [Fact]
        public void Office365_ConnectsOnASecondTryAfterAFailedOne()
        {
            // A file where the mailboxes' root would go makes the first connection fail.
            string blocker = Path.Combine(Ui.NewFolder(), "blocker");
            File.WriteAllText(blocker, "");
            Environment.SetEnvironmentVariable("EWS_MAILBOX_ROOT", Path.Combine(blocker, "root"));
            List<string> said = new List<string>();
            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, Ui.Mixed());
                Ui.Answer<ExportToOffice365>(dialog =>
                {
                    Office365.Fill(dialog);
                    Ui.AnswerMessage(said);
                    Ui.Find<Button>(dialog, "buttonConnect").PerformClick();
                    // Removing the file between the two clicks lets the second Connect make the
                    // root and succeed.
                    File.Delete(blocker);
                    using (Ui.AnswerMessage(said))
                    {
                        Ui.Find<Button>(dialog, "buttonConnect").PerformClick();
                    }
                    // More than one message means the second Connect also failed, so Cancel closes
                    // the dialog.
                    if (said.Count > 1)
                    {
                        Ui.Find<Button>(dialog, "buttonCancel").PerformClick();
                    }
                });
                Ui.Tool(form, "toolStripOffice365").PerformClick();
                Ui.WaitForWorker();
            }

            // Single: only the first attempt may report a failure, and the second must then import
            // both Inbox mails under the new root.
            Assert.StartsWith("TorviNia Exchange OST Recovery Software|Unable to connect to Server.", said.Single());
            Assert.Equal(2, Directory.GetFiles(Path.Combine(blocker, "root", "outlook.office365.com", "ann@contoso.com", "Inbox"), "*.eml").Length);
        }

        [Fact]
        public void Import_ShowsWhyAContactAppointmentTaskOrNoteCouldNotBeSaved()
        {
            string root = Ui.NewFolder();
            string mailbox = Path.Combine(root, "outlook.office365.com", "ann@contoso.com");
            // A folder where the first item's file would go makes the server refuse that save.
            foreach (string folder in new[] { "Contacts", "Calendar", "Tasks", "Notes" })
            {
                Directory.CreateDirectory(Path.Combine(mailbox, folder, "1.item"));
            }
            List<string> said = new List<string>();
            using (Ui.AnswerMessage(said, every: true))
            {
                Import(Ui.Mixed(), root, Office365);
            }

            foreach (string folder in new[] { "Contacts", "Calendar", "Tasks", "Notes" })
            {
                // Each kind's blocked save is reported exactly once, by a message naming the path
                // that could not be written.
                Assert.Single(said, text => text.Contains(Path.Combine(folder, "1.item")));
            }
        }

        [Fact]
        public void Import_GoesOnPastAFolderThatCannotBeMade()
        {
            string root = Ui.NewFolder();
            string mailbox = Path.Combine(root, "outlook.office365.com", "ann@contoso.com");
            Directory.CreateDirectory(mailbox);
            // A file named Inbox sits where the Inbox folder would go, so that folder cannot be
            // made.
            File.WriteAllText(Path.Combine(mailbox, "Inbox"), "");
            List<string> said = new List<string>();
            using (Ui.AnswerMessage(said, every: true))
            {
                Import(Ui.Mailbox("<folder name=\"Inbox\" class=\"IPF.Note\">" + Ui.Mails(2) + "<folder name=\"Work\" class=\"IPF.Note\">" + Ui.Mails(2) + "</folder></folder>"
                    + "<folder name=\"Archive\" class=\"IPF.Note\">" + Ui.Mails(1) + "</folder>"), root, Office365);
            }

            // No message is shown for the folder that could not be made, and the import still
            // reaches Archive and writes its one mail.
            Assert.Empty(said);
            Assert.Single(Directory.GetFiles(Path.Combine(mailbox, "Archive"), "*.eml"));
        }

        [Fact]
        public void Cancel_InTheProgressWindowStopsTheImport()
        {
            string root = Ui.NewFolder();
            Environment.SetEnvironmentVariable("EWS_MAILBOX_ROOT", root);
            using (Form1 form = Ui.Start())
            {
                // Three folders of 20 mails, 60 in all. Fewer than 20 files at the end means the
                // cancel stopped the import before one folder's worth was written.
                Ui.Open(form, Ui.Mailbox(string.Concat(Enumerable.Range(1, 3).Select(n => "<folder name=\"Box" + n + "\" class=\"IPF.Note\">" + Ui.Mails(20) + "</folder>"))));
                // The import enables the tree when it ends, cancelled or not.
                TreeView tree = Ui.Find<TreeView>(form, "treeView1");
                tree.Enabled = false;
                Ui.Answer<ExportToOffice365>(dialog =>
                {
                    // The progress-window handler is set inside the dialog handler, before
                    // Connect, since the progress window comes only after Connect.
                    Ui.Answer<AlertForm>(alert => Ui.Find<Button>(alert, "buttonCancel").PerformClick());
                    Office365.Fill(dialog);
                    Ui.Find<Button>(dialog, "buttonConnect").PerformClick();
                });
                Ui.Tool(form, "toolStripOffice365").PerformClick();
                Ui.WaitFor(() => tree.Enabled);
            }

            Assert.True(Ui.Files(root, "*.eml").Length < 20);
        }

        [Fact]
        public void Office365_RefusesAnEmptyUserAndAnAddressWithoutAt()
        {
            string root = Ui.NewFolder();
            Environment.SetEnvironmentVariable("EWS_MAILBOX_ROOT", root);
            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, Ui.Mixed());
                List<string> said = new List<string>();
                bool stayedOpen = false;
                bool masked = false;
                Ui.Answer<ExportToOffice365>(dialog =>
                {
                    Ui.Find<TextBox>(dialog, "txtoffice365password").Text = "secret";
                    // In WinForms a PasswordChar of '\0' shows the text as typed, so any other
                    // value means the password is masked.
                    masked = Ui.Find<TextBox>(dialog, "txtoffice365password").PasswordChar != '\0';
                    Ui.AnswerMessage(said);
                    // First Connect with the user left empty, then again with an address lacking
                    // '@'. Each must record one message and leave the dialog open.
                    Ui.Find<Button>(dialog, "buttonConnect").PerformClick();
                    Ui.Find<TextBox>(dialog, "office365username").Text = "ann.contoso.com";
                    Ui.AnswerMessage(said);
                    Ui.Find<Button>(dialog, "buttonConnect").PerformClick();
                    stayedOpen = dialog.Visible;
                    Ui.Find<Button>(dialog, "buttonCancel").PerformClick();
                });
                Ui.Tool(form, "toolStripOffice365").PerformClick();

                Assert.True(stayedOpen);
                Assert.True(masked);
                Assert.Equal(new[] { "TorviNia Exchange OST Recovery Software|Enter Office 365 Email-address", "TorviNia Exchange OST Recovery Software|Enter a valid Office 365 Email-address." }, said);
                // Neither refused attempt may create anything under the root.
                Assert.Empty(Directory.GetFileSystemEntries(root));
            }
        }
    }
}
