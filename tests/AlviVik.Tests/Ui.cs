/*
 * Helpers shared by the UI tests: starting the main window, finding controls by name, answering
 * modal dialogs, waiting for background work, and writing XML mailbox files into new temp folders.
 * The key rule is order: any helper that answers a dialog must be called before the click that
 * opens it, because that click does not return until the dialog closes. Background work is treated
 * as finished once no AlertForm is open, with messages pumped meanwhile so the work's UI updates
 * can run. The assembly attribute turns off parallel tests, since every test uses the same
 * open-forms list, temp files and registry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlviVik.Tests
{
    /// <summary>
    /// Drives the program as a person would: the main window, its toolbar, the dialogs it opens
    /// (answered from a WinForms timer) and its background workers (pumped until they finish).
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Each call makes a new, uniquely named folder under temp; nothing here deletes it.
        /// </summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "alvivik-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static Form1 Start()
        {
            Form1 form = new Form1();
            form.Show();
            // DoEvents lets pending handlers from Show run before the test touches controls.
            Application.DoEvents();
            return form;
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            // Searches all descendants; the assert needs exactly one match, so a missing or
            // duplicated name fails with that name in the message.
            Control[] found = root.Controls.Find(name, true);
            Assert.True(found.Length == 1, "no control " + name);
            // A control of another type makes this cast throw InvalidCastException.
            return (T)found[0];
        }

        public static ToolStripItem Tool(Form1 form, string name)
        {
            // The string indexer matches the item's Name and gives null when no item has it.
            return Find<ToolStrip>(form, "toolStrip1").Items[name];
        }

        public static void WaitFor(Func<bool> done, int milliseconds = 30000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                // Fails the test once the limit passes, 30 seconds by default, instead of hanging.
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out");
                // Pumping messages lets events and timers run on this thread; sleeping alone would
                // let none of them run.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Waits until no progress window is open, so the worker has finished.</summary>
        public static void WaitForWorker()
        {
            WaitFor(() => !Application.OpenForms.OfType<AlertForm>().Any());
        }

        /// <summary>
        /// Answers the next visible form that match accepts while a modal loop runs: once, or with
        /// every set, each one until the timer handed back is disposed.
        /// </summary>
        public static System.Windows.Forms.Timer Answer(Func<Form, bool> match, Action<Form> fill, bool every = false)
        {
            // A WinForms timer ticks on the UI thread, including inside a modal dialog's message
            // loop, which is how it reaches a dialog that a waiting click opened.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += (sender, e) =>
            {
                // Only visible forms count, so a hidden matching form is passed over until it is
                // shown.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form != null)
                {
                    if (!every)
                    {
                        // Stopped before fill runs, so a fill that itself waits in another modal
                        // loop is not entered again by this timer's next tick.
                        timer.Stop();
                        timer.Dispose();
                    }
                    fill(form);
                }
            };
            timer.Start();
            return timer;
        }

        public static void Answer<T>(Action<T> fill) where T : Form
        {
            // The match uses is, so subclasses of T are answered too.
            Answer(f => f is T, f => fill((T)f));
        }

        /// <summary>Closes the next message box (with every set, each one) and hands back its text into the list given.</summary>
        public static System.Windows.Forms.Timer AnswerMessage(List<string> said, bool every = false)
        {
            // Message boxes are recognised by their runtime type name, and their text is read by
            // reflection from a non-public msgbox_text field; when that field is absent, only the
            // caption and | are recorded.
            return Answer(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                said.Add(f.Text + "|" + (text == null ? "" : (string)text.GetValue(f)));
                f.Close();
            }, every);
        }

        /// <summary>Opens the mailbox through toolbar Open and the browse dialog, and waits for the scan.</summary>
        public static void Open(Form1 form, string mailbox)
        {
            // Armed before the click, because the Open button waits in the browse dialog until OK
            // closes it.
            Answer<BrowseLoadDialog>(dialog =>
            {
                Find<TextBox>(dialog, "txtFilePath").Text = mailbox;
                Find<Button>(dialog, "btnOK").PerformClick();
            });
            Tool(form, "toolStripOpen").PerformClick();
            WaitForWorker();
        }

        public static TreeNode Node(Form1 form, string name)
        {
            // Nodes.Find with true searches every level by Name key, not Text; Single fails when
            // zero or several nodes match.
            return Find<TreeView>(form, "treeView1").Nodes.Find(name, true).Single();
        }

        /// <summary>Exports the ticked folders in the given mode into a new folder, and returns it.</summary>
        public static string Export(Form1 form, string radio)
        {
            string destination = NewFolder();
            Answer<ExportOption>(dialog =>
            {
                // radio is the name of the radio button control to tick, not its caption.
                Find<RadioButton>(dialog, radio).Checked = true;
                Find<TextBox>(dialog, "txtDestination").Text = destination;
                Find<Button>(dialog, "btnExport").PerformClick();
            });
            Tool(form, "toolStripExport").PerformClick();
            WaitForWorker();
            return destination;
        }

        public static string[] Files(string folder, string pattern)
        {
            // Searches subfolders too, so files that an export nests in folders are still found.
            return Directory.GetFiles(folder, pattern, SearchOption.AllDirectories);
        }

        /// <summary>Writes a mailbox file in the stand-in's XML format; folders is XML of folder elements.</summary>
        public static string Mailbox(string folders)
        {
            string path = Path.Combine(NewFolder(), "mailbox.ost");
            // Every mailbox gets the same store and top folder; folders is inserted as raw XML, so
            // each test folder sits one level below the top folder.
            File.WriteAllText(path, "<store name=\"Personal Folders\"><folder name=\"Top of Personal Folders\" class=\"IPF.Note\">" + folders + "</folder></store>", Encoding.UTF8);
            return path;
        }

        public static string Mail(string subject, string extra = "")
        {
            // subject and extra are inserted unescaped, so they must already be valid XML; extra
            // goes inside the message, after the body.
            return "<message class=\"IPM.Note\"><prop name=\"Subject\">" + subject + "</prop><prop name=\"SenderName\">Ann Lee</prop>"
                + "<prop name=\"SenderEmailAddress\">ann@example.com</prop><prop name=\"DeliveryTime\">2026-03-01T09:30:00</prop>"
                + "<prop name=\"Body\">Text of " + subject + "</prop>" + extra + "</message>";
        }

        public static string Mails(int count)
        {
            // Numbers start at 1, so Mails(3) gives subjects Mail 1, Mail 2 and Mail 3.
            return string.Concat(Enumerable.Range(1, count).Select(i => Mail("Mail " + i)));
        }

        /// <summary>A mailbox with an Inbox of two mails, a contact, an appointment, a task, a note and an activity.</summary>
        public static string Mixed()
        {
            // BodyHtml is entity-escaped so its markup stays property text instead of becoming XML
            // elements; the attachment's content is written as base64 text.
            return Mailbox(
                "<folder name=\"Inbox\" class=\"IPF.Note\">"
                + Mail("Budget", "<prop name=\"BodyHtml\">&lt;p&gt;Figures attached.&lt;/p&gt;</prop>"
                    + "<recipient type=\"To\" name=\"Bob Stone\" address=\"bob@example.com\" />"
                    + "<recipient type=\"Cc\" name=\"Cy Park\" address=\"cy@example.com\" />"
                    + "<attachment name=\"budget.txt\">QnVkZ2V0IDIwMjY=</attachment>")
                + Mail("Lunch") + "</folder>"
                + "<folder name=\"Contacts\" class=\"IPF.Contact\"><message class=\"IPM.Contact\"><prop name=\"Subject\">Dee Moss</prop>"
                + "<prop name=\"NameInfo.DisplayName\">Dee Moss</prop><prop name=\"NameInfo.GivenName\">Dee</prop><prop name=\"NameInfo.Surname\">Moss</prop>"
                + "<prop name=\"ProfessionalInfo.CompanyName\">Moss Ltd</prop><prop name=\"Telephones.MobileTelephoneNumber\">+1 555 0100</prop>"
                + "<prop name=\"ElectronicAddresses.Email1.EmailAddress\">dee@example.com</prop>"
                + "<prop name=\"PhysicalAddresses.HomeAddress.City\">Springfield</prop><prop name=\"PhysicalAddresses.HomeAddress.Country\">Ireland</prop>"
                + "<prop name=\"PhysicalAddresses.HomeAddress.CountryCode\">IE</prop></message></folder>"
                + "<folder name=\"Calendar\" class=\"IPF.Appointment\"><message class=\"IPM.Appointment\"><prop name=\"Subject\">Review</prop>"
                + "<prop name=\"StartDate\">2026-03-02T10:00:00</prop><prop name=\"EndDate\">2026-03-02T11:00:00</prop>"
                + "<prop name=\"Location\">Room 4</prop></message></folder>"
                + "<folder name=\"Tasks\" class=\"IPF.Task\"><message class=\"IPM.Task\"><prop name=\"Subject\">File report</prop>"
                + "<prop name=\"StartDate\">2026-03-03T09:00:00</prop><prop name=\"DueDate\">2026-03-05T17:00:00</prop></message></folder>"
                + "<folder name=\"Notes\" class=\"IPF.StickyNote\"><message class=\"IPM.StickyNote\"><prop name=\"Subject\">Call Bob</prop>"
                + "<prop name=\"Body\">Call Bob at noon</prop></message></folder>"
                + "<folder name=\"Journal\" class=\"IPF.Journal\"><message class=\"IPM.Activity\"><prop name=\"Subject\">Phone call</prop></message></folder>");
        }
    }
}
