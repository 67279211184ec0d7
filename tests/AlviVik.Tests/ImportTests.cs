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
        static readonly (string Tool, Action<ExportToOffice365> Fill) Office365 = ("toolStripButton2", dialog =>
        {
            Ui.Find<TextBox>(dialog, "office365username").Text = "ann@contoso.com";
            Ui.Find<TextBox>(dialog, "txtoffice365password").Text = "secret";
        });

        static readonly (string Tool, Action<ExportToOffice365> Fill) LiveExchange = ("toolStripButton1", dialog =>
        {
            Ui.Find<TextBox>(dialog, "txtDomainName").Text = "localhost";
            Ui.Find<ComboBox>(dialog, "cmbExchangeVersion").SelectedItem = "Exchange2013";
            Ui.Find<TextBox>(dialog, "office365username").Text = "administrator";
            Ui.Find<TextBox>(dialog, "txtoffice365password").Text = "secret";
        });

        /// <summary>Opens the mailbox and runs the given imports one after another in the same window; returns the mailboxes' root.</summary>
        static string Import(string mailbox, params (string Tool, Action<ExportToOffice365> Fill)[] runs)
        {
            string root = Ui.NewFolder();
            Environment.SetEnvironmentVariable("EWS_MAILBOX_ROOT", root);
            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, mailbox);
                foreach ((string Tool, Action<ExportToOffice365> Fill) run in runs)
                {
                    Ui.Answer<ExportToOffice365>(dialog =>
                    {
                        run.Fill(dialog);
                        Ui.Find<Button>(dialog, "button1").PerformClick();
                    });
                    Ui.Tool(form, run.Tool).PerformClick();
                    Ui.WaitForWorker();
                }
            }
            return root;
        }

        static string Items(string folder)
        {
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
            Assert.Contains("Room 4", Items(Path.Combine(mailbox, "Calendar")));
            Assert.Contains("File report", Items(Path.Combine(mailbox, "Tasks")));
            Assert.Contains("IPM.StickyNote", Items(Path.Combine(mailbox, "Notes")));
            Assert.False(Directory.Exists(Path.Combine(mailbox, "Journal")));
        }

        [Fact]
        public void Demo_ImportsThirtyItemsAFolder()
        {
            string mailbox = ImportToOffice365(Ui.Mailbox("<folder name=\"Inbox\" class=\"IPF.Note\">" + Ui.Mails(35) + "</folder>"));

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
            string root = Import(Ui.Mixed(), Office365, LiveExchange);

            Assert.Equal(2, Directory.GetFiles(Path.Combine(root, "outlook.office365.com", "ann@contoso.com", "Inbox"), "*.eml").Length);
            Assert.Equal(2, Directory.GetFiles(Path.Combine(root, "localhost", "administrator", "Inbox"), "*.eml").Length);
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
                Ui.Answer<ExportToOffice365>(dialog =>
                {
                    Ui.Find<TextBox>(dialog, "txtoffice365password").Text = "secret";
                    Ui.AnswerMessage(said);
                    Ui.Find<Button>(dialog, "button1").PerformClick();
                    Ui.Find<TextBox>(dialog, "office365username").Text = "ann.contoso.com";
                    Ui.AnswerMessage(said);
                    Ui.Find<Button>(dialog, "button1").PerformClick();
                    stayedOpen = dialog.Visible;
                    Ui.Find<Button>(dialog, "button2").PerformClick();
                });
                Ui.Tool(form, "toolStripButton2").PerformClick();

                Assert.True(stayedOpen);
                Assert.Equal(new[] { "TorviNia Exchange OST Recovery Software|Enter Office 365 Email-address", "TorviNia Exchange OST Recovery Software|Enter a valid Office 365 Email-address." }, said);
                Assert.Empty(Directory.GetFileSystemEntries(root));
            }
        }
    }
}
