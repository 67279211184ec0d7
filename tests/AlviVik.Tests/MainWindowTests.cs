/*
 * End-to-end checks of the main window, each starting a real form through Ui.Start and working it
 * only through its toolbar, tree, list and dialogs. Most tests open a generated mailbox with
 * Ui.Open, select a folder in the tree, wait for the background work through Ui.WaitForWorker, and
 * then read controls or the HTML files the preview writes into the temp folder. Dialogs and
 * message boxes are answered by timers armed before the click that shows them, because that click
 * does not return until the dialog closes. Tests write shared temp files and the current user's
 * registry, and the assembly setting in Ui.cs runs them one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Microsoft.Win32;
using Xunit;

namespace AlviVik.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void Start_ShowsMenuToolbarTreeListAndPreview()
        {
            // Disposing the form at the end of the using block closes the window, so the next test
            // starts with a new one.
            using (Form1 form = Ui.Start())
            {
                // Check boxes on the tree are what the Open test later reads as ticked folders.
                Assert.True(Ui.Find<TreeView>(form, "treeView1").CheckBoxes);
                Assert.NotNull(Ui.Find<FastObjectListView>(form, "fastObjectListView1"));
                Assert.NotNull(Ui.Find<WebBrowser>(form, "webBrowser1"));
                Assert.NotNull(Ui.Find<ListView>(form, "listView1"));
                string[] tools = Ui.Find<ToolStrip>(form, "toolStrip1").Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                // Assert.Equal on arrays compares item by item, so reordering or renaming any
                // toolbar button fails this test.
                Assert.Equal(new[] { "Open", "Export", "Office 365", "Live Exchange", "Register", "Buy Now", "Help", "Exit" }, tools);
                // Only the number of top-level menus is checked, not their text.
                Assert.Equal(2, Ui.Find<MenuStrip>(form, "menuStrip1").Items.Count);
            }
        }

        [Fact]
        public void Exit_ClosesTheMainWindow()
        {
            // No using block here: the Exit button itself is expected to close and dispose the
            // form.
            Form1 form = Ui.Start();
            Ui.Tool(form, "toolStripExit").PerformClick();
            // DoEvents gives pending window messages from the click a chance to run before
            // IsDisposed is checked.
            Application.DoEvents();

            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void Open_FillsTreeWithTickedFoldersCountsAndIcons()
        {
            using (Form1 form = Ui.Start())
            {
                // Ui.Open returns only after the scan's progress window has closed, so the tree is
                // complete here.
                Ui.Open(form, Ui.Mixed());

                TreeNode inbox = Ui.Node(form, "Inbox");
                // Ui.Node finds nodes by their Name key, which stays the bare folder name, while
                // Text gains the message count in brackets: the Inbox from Ui.Mixed holds two
                // mails, hence Inbox(2).
                Assert.Equal("Inbox(2)", inbox.Text);
                Assert.True(inbox.Checked);
                // Each folder class gets its own image index; these asserts pin the indexes for
                // the mail, contact, appointment and task folders, so reordering the tree's image
                // list breaks them.
                Assert.Equal(2, inbox.ImageIndex);
                Assert.Equal(4, Ui.Node(form, "Contacts").ImageIndex);
                Assert.Equal(3, Ui.Node(form, "Calendar").ImageIndex);
                Assert.Equal(13, Ui.Node(form, "Tasks").ImageIndex);
                // Folders hang under the top folder that Ui.Mailbox wraps around every generated
                // mailbox.
                Assert.Equal("Top of Personal Folders", inbox.Parent.Text);
            }
        }

        [Fact]
        public void Open_OfAFileThatIsNoMailboxSaysSoAndShowsOnlyItsNode()
        {
            using (Form1 form = Ui.Start())
            {
                // Plain text in a file named like a mailbox must be rejected when it is read.
                string path = Path.Combine(Ui.NewFolder(), "broken.pst");
                File.WriteAllText(path, "not a mailbox");
                List<string> said = new List<string>();
                // If no message box appears, the using block still stops the timer, so it cannot
                // answer a box in a later step.
                using (Ui.AnswerMessage(said))
                {
                    Ui.Open(form, path);
                }

                Assert.Contains("Not a mailbox file", said.Single());
                // After a failed read the tree keeps a single node named by the full path, with no
                // children.
                TreeNode node = Ui.Find<TreeView>(form, "treeView1").Nodes.Cast<TreeNode>().Single();
                Assert.Equal(path, node.Text);
                Assert.Empty(node.Nodes);
            }
        }

        [Fact]
        public void Open_RefusesAnEmptyPathAndAMissingFile()
        {
            using (Form1 form = Ui.Start())
            {
                List<string> said = new List<string>();
                bool stayedOpen = false;
                // All the steps run inside the browse dialog's modal loop; each AnswerMessage arms
                // a one-shot timer just before the OK click whose message box it must close.
                Ui.Answer<BrowseLoadDialog>(dialog =>
                {
                    Ui.AnswerMessage(said);
                    // First OK with the path box left empty.
                    Ui.Find<Button>(dialog, "btnOK").PerformClick();
                    Ui.AnswerMessage(said);
                    Ui.Find<TextBox>(dialog, "txtFilePath").Text = Path.Combine(Ui.NewFolder(), "none.ost");
                    Ui.Find<Button>(dialog, "btnOK").PerformClick();
                    // Read before Cancel: after both refusals the dialog must still be on screen.
                    stayedOpen = dialog.Visible;
                    Ui.Find<Button>(dialog, "btnCancel").PerformClick();
                });
                Ui.Tool(form, "toolStripOpen").PerformClick();

                Assert.True(stayedOpen);
                Assert.Equal(2, said.Count);
                // Each captured entry is caption, then |, then text, so StartsWith checks the
                // message box caption.
                Assert.All(said, text => Assert.StartsWith("TorviNia Exchange OST Recovery Software|", text));
                // Cancel must leave the tree empty, with no scan started.
                Assert.Empty(Ui.Find<TreeView>(form, "treeView1").Nodes);
            }
        }

        [Fact]
        public void Browse_ListsTheMessagesOfTheSelectedFolder()
        {
            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, Ui.Mixed());
                FastObjectListView list = Ui.Find<FastObjectListView>(form, "fastObjectListView1");

                // Selecting a node loads that folder's messages while a progress window is shown,
                // which WaitForWorker waits out.
                Ui.Find<TreeView>(form, "treeView1").SelectedNode = Ui.Node(form, "Inbox");
                Ui.WaitForWorker();

                Assert.Equal(2, list.Items.Count);
                ExMailHeaderClass budget = (ExMailHeaderClass)list.Items[0].Tag;
                // Sub-items are read by position: 3 is the sender, 4 the subject, 5 the delivery
                // time in the current culture's DateTime.ToString form.
                Assert.Equal("Ann Lee", list.Items[0].SubItems[3].Text);
                Assert.Equal("Budget", list.Items[0].SubItems[4].Text);
                Assert.Equal(new DateTime(2026, 3, 1, 9, 30, 0).ToString(), list.Items[0].SubItems[5].Text);
                OLVColumn attachment = (OLVColumn)list.Columns[2];
                // Column 2 gives an image only for a mail with an attachment: the first mail has
                // one, the second returns -1.
                Assert.Equal("Attachment", attachment.ImageGetter(budget));
                Assert.Equal(-1, attachment.ImageGetter(list.Items[1].Tag));
                Assert.Equal("Read", list.Items[0].ImageKey);

                Ui.Find<TreeView>(form, "treeView1").SelectedNode = Ui.Node(form, "Contacts");
                Ui.WaitForWorker();
                // A contact's row uses a different image key from mail rows.
                Assert.Equal("con", list.Items.Cast<ListViewItem>().Single().ImageKey);
            }
        }

        [Fact]
        public void Preview_ShowsHeadersAttachmentsAndBody()
        {
            using (Form1 form = Ui.Start())
            {
                Ui.Open(form, Ui.Mixed());
                Ui.Find<TreeView>(form, "treeView1").SelectedNode = Ui.Node(form, "Inbox");
                Ui.WaitForWorker();

                // Selecting a row raises the list's selection events; DoEvents lets them run
                // before the preview controls are read.
                Ui.Find<FastObjectListView>(form, "fastObjectListView1").Items[0].Selected = true;
                Application.DoEvents();

                Assert.Equal("Ann Lee", Ui.Find<TextBox>(form, "textBoxszFrom").Text);
                Assert.Equal("Budget", Ui.Find<TextBox>(form, "textBoxszSubject").Text);
                // Recipients are written as name<address> followed by a comma, even when there is
                // only one.
                Assert.Equal("Bob Stone<bob@example.com>,", Ui.Find<TextBox>(form, "textBoxszTo").Text);
                Assert.Equal("Cy Park<cy@example.com>,", Ui.Find<Label>(form, "labelCc").Text);
                Assert.Equal("budget.txt", Ui.Find<ListView>(form, "listView1").Items.Cast<ListViewItem>().Single().Text);
                // The body taken from BodyHtml is checked in temp.html under the system temp
                // folder, not in the browser control.
                Assert.Contains("Figures attached.", File.ReadAllText(Path.Combine(Path.GetTempPath(), "temp.html")));
            }
        }

        [Fact]
        public void Preview_OfAContactWritesItsFieldsBesideTheBody()
        {
            using (Form1 form = Ui.Start())
            {
                string mailbox = Ui.Mixed();
                Ui.Open(form, mailbox);
                Ui.Find<TreeView>(form, "treeView1").SelectedNode = Ui.Node(form, "Contacts");
                Ui.WaitForWorker();

                Ui.Find<FastObjectListView>(form, "fastObjectListView1").Items[0].Selected = true;
                Application.DoEvents();

                // Contact previews go to an AlviVik subfolder of temp: left.html holds the fields,
                // and main.html refers to it and to temp.txt.
                string temp = Path.Combine(Path.GetTempPath(), "AlviVik");
                string left = File.ReadAllText(Path.Combine(temp, "left.html"));
                // Each label is the dotted property name without its first part, with remaining
                // dots turned into underscores: NameInfo.DisplayName becomes DisplayName,
                // PhysicalAddresses.HomeAddress.City becomes HomeAddress_City.
                Assert.Contains("<b>DisplayName : </b>Dee Moss<br>", left);
                Assert.Contains("<b>CompanyName : </b>Moss Ltd<br>", left);
                Assert.Contains("<b>MobileTelephoneNumber : </b>+1 555 0100<br>", left);
                Assert.Contains("<b>HomeAddress_City : </b>Springfield<br>", left);
                string main = File.ReadAllText(Path.Combine(temp, "main.html"));
                Assert.Contains("left.html", main);
                Assert.Contains("temp.txt", main);
            }
        }

        [Fact]
        public void Preview_TurnsAnRtfBodyIntoHtml()
        {
            using (Form1 form = Ui.Start())
            {
                // A minimal RTF document with one bold run between plain words.
                string rtf = @"{\rtf1\ansi\deff0 {\fonttbl {\f0 Arial;}}\f0 Hello \b bold\b0  world.\par}";
                // SecurityElement.Escape keeps the property text valid XML whatever characters it
                // holds.
                Ui.Open(form, Ui.Mailbox("<folder name=\"Inbox\" class=\"IPF.Note\"><message class=\"IPM.Note\"><prop name=\"Subject\">Rich</prop>"
                    + "<prop name=\"BodyRtf\">" + System.Security.SecurityElement.Escape(rtf) + "</prop></message></folder>"));
                Ui.Find<TreeView>(form, "treeView1").SelectedNode = Ui.Node(form, "Inbox");
                Ui.WaitForWorker();

                Ui.Find<FastObjectListView>(form, "fastObjectListView1").Items[0].Selected = true;
                Application.DoEvents();

                string html = File.ReadAllText(Path.Combine(Path.GetTempPath(), "temp.html"));
                // The bold run must come out as a strong element, and no raw RTF control word may
                // remain.
                Assert.Contains("<strong>bold</strong>", html);
                Assert.DoesNotContain(@"\rtf1", html);
            }
        }

        [Fact]
        public void About_ShowsProductVersionContactsAndDemo()
        {
            using (Form1 form = Ui.Start())
            {
                string[] shown = null;
                // The About box is modal, so its labels are read and it is closed from the timer
                // while the Help click is still waiting.
                Ui.Answer<AboutBox1>(about =>
                {
                    shown = new[] { "labelProductName", "labelVersion", "labelSales", "labelSupport", "labelLicense" }
                        .Select(name => Ui.Find<Label>(about, name).Text).ToArray();
                    Ui.Find<Button>(about, "okButton").PerformClick();
                });
                Ui.Tool(form, "toolStripHelp").PerformClick();

                // shown keeps the order of the label names listed above.
                Assert.Equal("TorviNia Exchange OST Recovery Software", shown[0]);
                Assert.Contains("v1.0", shown[1]);
                Assert.Contains("sales@torvinia.com", shown[2]);
                Assert.Contains("support@torvinia.com", shown[3]);
                Assert.Contains("Demo", shown[4]);
            }
        }

        [Fact]
        public void Register_RefusesAStoredKeyAndTheCopyStaysDemo()
        {
            // Stores a registration key in the current user's registry before the window starts,
            // so both startup and Register can see it.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\SYMENIA\\OSTREC"))
            {
                key.SetValue("RegKey", "TORVINIA-1234-5678-9ABC");
            }
            try
            {
                using (Form1 form = Ui.Start())
                {
                    List<string> said = new List<string>();
                    Ui.AnswerMessage(said);
                    Ui.Tool(form, "toolStripRegister").PerformClick();
                    // A stored key of this form must still be reported as not registered.
                    Assert.Contains("not registered", said.Single());

                    string licence = null;
                    // Opening About afterwards checks that the licence label did not change to a
                    // registered state.
                    Ui.Answer<AboutBox1>(about =>
                    {
                        licence = Ui.Find<Label>(about, "labelLicense").Text;
                        about.Close();
                    });
                    Ui.Tool(form, "toolStripHelp").PerformClick();
                    Assert.Contains("Demo", licence);
                }
            }
            finally
            {
                // Deletes the whole key tree even when an assert fails, so later tests and runs
                // see no stored key.
                Registry.CurrentUser.DeleteSubKeyTree("Software\\SYMENIA");
            }
        }
    }
}
