// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices), which no registry here serves,
// and for the Exchange / Office 365 server behind it, which cannot be reached from here. Instead of
// sending requests, the client keeps each mailbox as a folder tree on this machine. It holds only
// the types and members the program calls.
//
// Layout: <root>/<host>/<user>/<folder>/<subfolder>/...
//   root = environment variable EWS_MAILBOX_ROOT, else Path.Combine(Path.GetTempPath(), "ews-mailboxes")
//   host = service.Url.Host; user = the WebCredentials user name as typed ('/', '\' become '_').
//   The user folder is the mailbox, WellKnownFolderName.MsgFolderRoot; it is made on first use.
//   A folder is a directory named by its DisplayName ('/', '\' become '_'; the name as given is then
//   kept in the file ".displayname"); its FolderClass is the text of the file ".folderclass".
// Items, numbered n = 1, 2, ... in each folder (one more than the highest number there):
//   <n>.eml    the MIME bytes of an EmailMessage saved with MimeContent, and beside it
//   <n>.props  that message's other properties, in the .item format below;
//   <n>.item   any other item: Contact, Appointment, Task, an EmailMessage without MimeContent.
// .item format: UTF-8, '\n' line ends, one "Name: value" a line: "ItemClass: <class>" first, then
// each property in the order it was first set, then one "Attachment: <name> <base64>" line per
// attachment, then "ExtendedProperty.0x<tag, 4 hex digits>.<MapiPropertyType>: <value>" lines.
// In values '\' is written "\\", a line feed "\n", a carriage return "\r". Dates are
// yyyy-MM-ddTHH:mm:ss, enums their name. Body gives "Body: <text>" and "BodyType: Text|HTML"
// (a string assigned to Body is Text). Keyed entries:
//   PhysicalAddresses.<Home|Business|Other>.<Street|City|State|CountryOrRegion|PostalCode>: <text>
//   EmailAddresses.<EmailAddress1..3>: <Name> <<Address>>   ("Ann Lee <ann@example.com>",
//   "<ann@example.com>" without a name, "Ann Lee <>" without an address)
//   PhoneNumbers.<PhoneNumberKey>: <number>
// Properties left null are not written. Update rewrites the files of a saved item; Update of an
// item that was never saved, or a second Save, throws InvalidOperationException, as the server would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Exchange.WebServices.Autodiscover
{
    // Nothing of autodiscovery is used; the namespace exists because a caller imports it.
    public static class AutodiscoverStandIn
    {
    }
}

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion
    {
        Exchange2007_SP1,
        Exchange2010,
        Exchange2010_SP1,
        Exchange2010_SP2,
        Exchange2013
    }

    public enum WellKnownFolderName
    {
        MsgFolderRoot
    }

    public enum BasePropertySet
    {
        FirstClassProperties
    }

    public enum ResolveNameSearchLocation
    {
        DirectoryOnly
    }

    public enum BodyType
    {
        HTML,
        Text
    }

    public enum MapiPropertyType
    {
        Integer
    }

    public enum ConflictResolutionMode
    {
        AutoResolve
    }

    public enum FileAsMapping
    {
        SurnameCommaGivenName
    }

    public enum PhysicalAddressKey
    {
        Home,
        Business,
        Other
    }

    public enum EmailAddressKey
    {
        EmailAddress1,
        EmailAddress2,
        EmailAddress3
    }

    public enum PhoneNumberKey
    {
        AssistantPhone,
        BusinessFax,
        BusinessPhone,
        BusinessPhone2,
        Callback,
        CarPhone,
        CompanyMainPhone,
        HomeFax,
        HomePhone,
        HomePhone2,
        Isdn,
        MobilePhone,
        OtherTelephone,
        Pager,
        PrimaryPhone,
        RadioPhone,
        Telex,
        TtyTddPhone
    }

    public sealed class WebCredentials
    {
        public WebCredentials(string username, string password)
        {
            User = username;
            Password = password;
        }

        internal string User { get; }

        internal string Password { get; }
    }

    public sealed class Mailbox
    {
        public Mailbox(string smtpAddress)
        {
            Address = smtpAddress;
        }

        public string Address { get; set; }
    }

    public sealed class FolderView
    {
        public FolderView(int pageSize)
        {
            if (pageSize <= 0)
            {
                throw new ArgumentException("The page size must be greater than 0.", nameof(pageSize));
            }
            PageSize = pageSize;
        }

        public int PageSize { get; }
    }

    public sealed class PropertySet
    {
        public PropertySet(BasePropertySet basePropertySet)
        {
            BasePropertySet = basePropertySet;
        }

        public BasePropertySet BasePropertySet { get; }
    }

    // Names a folder of a mailbox by its directory.
    public sealed class FolderId
    {
        internal FolderId(string path)
        {
            Path = path;
        }

        internal string Path { get; }

        public override string ToString()
        {
            return Path;
        }
    }

    public sealed class ExchangeService
    {
        internal static readonly Encoding Utf8 = new UTF8Encoding(false);

        public ExchangeService() : this(ExchangeVersion.Exchange2013)
        {
        }

        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            RequestedServerVersion = requestedServerVersion;
        }

        internal ExchangeVersion RequestedServerVersion { get; }

        public WebCredentials Credentials { get; set; }

        public Uri Url { get; set; }

        public bool UseDefaultCredentials { get; set; }

        public FindFoldersResults FindFolders(WellKnownFolderName parentFolderName, FolderView view)
        {
            return FindFolders(new FolderId(MailboxPath()), view);
        }

        public FindFoldersResults FindFolders(FolderId parentFolderId, FolderView view)
        {
            string parent = FolderPath(parentFolderId);
            IEnumerable<string> children = Directory.GetDirectories(parent).OrderBy(d => d, StringComparer.Ordinal);
            return new FindFoldersResults(children.Take(view.PageSize).Select(d => Folder.Load(this, d)).ToList());
        }

        // Lists the mailboxes kept under this service's host whose user name holds the name asked
        // for (after an optional "SMTP:" prefix; an empty name lists them all).
        public NameResolutionCollection ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope,
            bool returnContactDetails, PropertySet contactDataPropertySet)
        {
            string host = Path.GetDirectoryName(MailboxPath());
            string text = nameToResolve ?? "";
            if (text.StartsWith("SMTP:", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(5);
            }

            var found = new List<NameResolution>();
            foreach (string dir in Directory.GetDirectories(host).OrderBy(d => d, StringComparer.Ordinal))
            {
                string user = Path.GetFileName(dir);
                if (user.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }
                Contact contact = null;
                if (returnContactDetails)
                {
                    contact = new Contact(this);
                    contact.DisplayName = user;
                    contact.Alias = user;
                }
                found.Add(new NameResolution(new Mailbox(user), contact));
            }
            return new NameResolutionCollection(found);
        }

        // The "connection": the mailbox directory of this host and user, made on first use.
        internal string MailboxPath()
        {
            if (Url == null)
            {
                throw new InvalidOperationException("The Url property on the ExchangeService object must be set.");
            }
            if (!Url.IsAbsoluteUri || string.IsNullOrEmpty(Url.Host))
            {
                throw new InvalidOperationException("The request failed. Unable to connect to the remote server " + Url + ".");
            }
            if (Credentials == null || string.IsNullOrEmpty(Credentials.User))
            {
                throw new InvalidOperationException("The request failed. The remote server returned an error: (401) Unauthorized.");
            }

            string root = Environment.GetEnvironmentVariable("EWS_MAILBOX_ROOT");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Path.GetTempPath(), "ews-mailboxes");
            }
            string path = Path.Combine(root, SafeName(Url.Host), SafeName(Credentials.User));
            Directory.CreateDirectory(path);
            return path;
        }

        // The directory of a folder of this mailbox; throws as the server would for any other.
        internal string FolderPath(FolderId id)
        {
            string mailbox = MailboxPath();
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }
            bool inside = id.Path == mailbox || id.Path.StartsWith(mailbox + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            if (!inside || !Directory.Exists(id.Path))
            {
                throw new InvalidOperationException("The specified folder could not be found in the store.");
            }
            return id.Path;
        }

        internal static string SafeName(string name)
        {
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
            {
                throw new ArgumentException("'" + name + "' cannot name a folder of the mailbox store.");
            }
            return name.Replace('/', '_').Replace('\\', '_').Replace('\0', '_');
        }
    }

    public sealed class FindFoldersResults : ReadOnlyCollection<Folder>
    {
        internal FindFoldersResults(List<Folder> items)
            : base(items)
        {
        }
    }

    public sealed class NameResolution
    {
        internal NameResolution(Mailbox mailbox, Contact contact)
        {
            Mailbox = mailbox;
            Contact = contact;
        }

        public Mailbox Mailbox { get; }

        public Contact Contact { get; }
    }

    public sealed class NameResolutionCollection : ReadOnlyCollection<NameResolution>
    {
        internal NameResolutionCollection(List<NameResolution> items)
            : base(items)
        {
        }
    }

    public class Folder
    {
        const string ClassFile = ".folderclass";
        const string NameFile = ".displayname";
        readonly ExchangeService service;

        public Folder(ExchangeService service)
        {
            this.service = service ?? throw new ArgumentNullException(nameof(service));
        }

        public string DisplayName { get; set; }

        public string FolderClass { get; set; }

        public FolderId Id { get; private set; }

        public void Save(WellKnownFolderName parentFolderName)
        {
            Save(new FolderId(service.MailboxPath()));
        }

        public void Save(FolderId parentFolderId)
        {
            if (Id != null)
            {
                throw new InvalidOperationException("This folder already has an Id: it was saved before.");
            }
            string parent = service.FolderPath(parentFolderId);
            string name = ExchangeService.SafeName(DisplayName);
            string path = Path.Combine(parent, name);
            bool taken = Directory.GetDirectories(parent)
                .Any(d => string.Equals(Load(service, d).DisplayName, DisplayName, StringComparison.OrdinalIgnoreCase));
            if (taken || Directory.Exists(path))
            {
                throw new InvalidOperationException("A folder with the specified name already exists.");
            }

            Directory.CreateDirectory(path);
            if (name != DisplayName)
            {
                File.WriteAllText(Path.Combine(path, NameFile), DisplayName, ExchangeService.Utf8);
            }
            if (FolderClass != null)
            {
                File.WriteAllText(Path.Combine(path, ClassFile), FolderClass, ExchangeService.Utf8);
            }
            Id = new FolderId(path);
        }

        internal static Folder Load(ExchangeService service, string path)
        {
            var folder = new Folder(service);
            string nameFile = Path.Combine(path, NameFile);
            string classFile = Path.Combine(path, ClassFile);
            folder.DisplayName = File.Exists(nameFile) ? File.ReadAllText(nameFile, ExchangeService.Utf8) : Path.GetFileName(path);
            folder.FolderClass = File.Exists(classFile) ? File.ReadAllText(classFile, ExchangeService.Utf8) : null;
            folder.Id = new FolderId(path);
            return folder;
        }
    }

    public sealed class MimeContent
    {
        public MimeContent(string characterSet, byte[] content)
        {
            CharacterSet = characterSet;
            Content = content;
        }

        public string CharacterSet { get; set; }

        public byte[] Content { get; set; }
    }

    public sealed class MessageBody
    {
        public MessageBody(BodyType bodyType, string text)
        {
            BodyType = bodyType;
            Text = text;
        }

        public BodyType BodyType { get; set; }

        public string Text { get; set; }

        public static implicit operator MessageBody(string textBody)
        {
            return new MessageBody(BodyType.Text, textBody);
        }
    }

    public sealed class ExtendedPropertyDefinition
    {
        public ExtendedPropertyDefinition(int tag, MapiPropertyType mapiType)
        {
            Tag = tag;
            MapiType = mapiType;
        }

        public int Tag { get; }

        public MapiPropertyType MapiType { get; }
    }

    public sealed class PhysicalAddressEntry
    {
        public string Street { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string CountryOrRegion { get; set; }

        public string PostalCode { get; set; }
    }

    public sealed class EmailAddress
    {
        public string Name { get; set; }

        public string Address { get; set; }
    }

    internal interface IKeyedEntries
    {
        IEnumerable<KeyValuePair<string, object>> Entries { get; }
    }

    // The keyed properties of a contact (PhysicalAddresses, EmailAddresses, PhoneNumbers).
    public sealed class ItemDictionary<TKey, TValue> : IKeyedEntries where TKey : struct
    {
        readonly SortedDictionary<TKey, TValue> entries = new SortedDictionary<TKey, TValue>();

        internal ItemDictionary()
        {
        }

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                entries.TryGetValue(key, out value);
                return value;
            }
            set
            {
                entries[key] = value;
            }
        }

        IEnumerable<KeyValuePair<string, object>> IKeyedEntries.Entries
        {
            get { return entries.Select(e => new KeyValuePair<string, object>(e.Key.ToString(), e.Value)); }
        }
    }

    public sealed class AttachmentCollection
    {
        internal readonly List<KeyValuePair<string, byte[]>> Files = new List<KeyValuePair<string, byte[]>>();

        internal AttachmentCollection()
        {
        }

        public void AddFileAttachment(string name, byte[] content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }
            Files.Add(new KeyValuePair<string, byte[]>(name ?? "", content));
        }
    }

    // What every item shares: its properties, kept in the order they were set, and its file.
    public class Item
    {
        readonly List<string> order = new List<string>();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly SortedDictionary<int, KeyValuePair<ExtendedPropertyDefinition, object>> extended =
            new SortedDictionary<int, KeyValuePair<ExtendedPropertyDefinition, object>>();

        internal Item(ExchangeService service, string itemClass)
        {
            Service = service ?? throw new ArgumentNullException(nameof(service));
            ItemClass = itemClass;
            Attachments = new AttachmentCollection();
        }

        internal ExchangeService Service { get; }

        // The item's path without extension once saved, e.g. <folder>/3.
        internal string SavedPath { get; private set; }

        public string ItemClass { get; set; }

        public string Subject
        {
            get { return Get<string>(nameof(Subject)); }
            set { Set(nameof(Subject), value); }
        }

        public MessageBody Body
        {
            get { return Get<MessageBody>(nameof(Body)); }
            set { Set(nameof(Body), value); }
        }

        public AttachmentCollection Attachments { get; }

        public void SetExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition, object value)
        {
            if (extendedPropertyDefinition == null)
            {
                throw new ArgumentNullException(nameof(extendedPropertyDefinition));
            }
            extended[extendedPropertyDefinition.Tag] = new KeyValuePair<ExtendedPropertyDefinition, object>(extendedPropertyDefinition, value);
        }

        public void Save(FolderId parentFolderId)
        {
            if (SavedPath != null)
            {
                throw new InvalidOperationException("This item already has an Id: it was saved before; use Update.");
            }
            string folder = Service.FolderPath(parentFolderId);
            int last = 0;
            foreach (string file in Directory.GetFiles(folder))
            {
                int n;
                if (int.TryParse(Path.GetFileNameWithoutExtension(file), NumberStyles.None, CultureInfo.InvariantCulture, out n))
                {
                    last = Math.Max(last, n);
                }
            }
            SavedPath = Path.Combine(folder, (last + 1).ToString(CultureInfo.InvariantCulture));
            Write();
        }

        public void Update(ConflictResolutionMode conflictResolutionMode)
        {
            if (SavedPath == null)
            {
                throw new InvalidOperationException("This item has no Id: it was never saved, so there is nothing to update.");
            }
            Service.MailboxPath();
            Write();
        }

        internal virtual void Write()
        {
            File.WriteAllText(SavedPath + ".item", Format(), ExchangeService.Utf8);
        }

        internal T Get<T>(string name)
        {
            object value;
            return values.TryGetValue(name, out value) ? (T)value : default(T);
        }

        internal void Set(string name, object value)
        {
            if (!values.ContainsKey(name))
            {
                order.Add(name);
            }
            values[name] = value;
        }

        internal ItemDictionary<TKey, TValue> Entries<TKey, TValue>(string name) where TKey : struct
        {
            var entries = Get<ItemDictionary<TKey, TValue>>(name);
            if (entries == null)
            {
                entries = new ItemDictionary<TKey, TValue>();
                Set(name, entries);
            }
            return entries;
        }

        internal string Format()
        {
            var lines = new List<string> { "ItemClass: " + Escape(ItemClass) };
            foreach (string name in order)
            {
                Emit(lines, name, values[name]);
            }
            foreach (var file in Attachments.Files)
            {
                lines.Add("Attachment: " + Escape(file.Key) + " " + Convert.ToBase64String(file.Value));
            }
            foreach (var property in extended.Values)
            {
                string name = "ExtendedProperty.0x" + property.Key.Tag.ToString("X4", CultureInfo.InvariantCulture) + "." + property.Key.MapiType;
                lines.Add(name + ": " + Escape(Convert.ToString(property.Value, CultureInfo.InvariantCulture)));
            }
            return string.Join("\n", lines) + "\n";
        }

        static void Emit(List<string> lines, string name, object value)
        {
            switch (value)
            {
                case null:
                    return;
                case DateTime date:
                    lines.Add(name + ": " + date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
                    return;
                case MessageBody body:
                    if (body.Text != null)
                    {
                        lines.Add(name + ": " + Escape(body.Text));
                        lines.Add(name + "Type: " + body.BodyType);
                    }
                    return;
                case PhysicalAddressEntry address:
                    Emit(lines, name + ".Street", address.Street);
                    Emit(lines, name + ".City", address.City);
                    Emit(lines, name + ".State", address.State);
                    Emit(lines, name + ".CountryOrRegion", address.CountryOrRegion);
                    Emit(lines, name + ".PostalCode", address.PostalCode);
                    return;
                case EmailAddress email:
                    lines.Add(name + ": " + Escape(((email.Name ?? "") + " <" + (email.Address ?? "") + ">").TrimStart()));
                    return;
                case IKeyedEntries entries:
                    foreach (var entry in entries.Entries)
                    {
                        Emit(lines, name + "." + entry.Key, entry.Value);
                    }
                    return;
                default:
                    lines.Add(name + ": " + Escape(Convert.ToString(value, CultureInfo.InvariantCulture)));
                    return;
            }
        }

        static string Escape(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
        }
    }

    public class EmailMessage : Item
    {
        public EmailMessage(ExchangeService service) : base(service, "IPM.Note")
        {
        }

        public MimeContent MimeContent { get; set; }

        internal override void Write()
        {
            if (MimeContent == null || MimeContent.Content == null)
            {
                base.Write();
                return;
            }
            File.WriteAllBytes(SavedPath + ".eml", MimeContent.Content);
            File.WriteAllText(SavedPath + ".props", Format(), ExchangeService.Utf8);
        }
    }

    public class Contact : Item
    {
        public Contact(ExchangeService service) : base(service, "IPM.Contact")
        {
        }

        public string DisplayName { get { return Get<string>(nameof(DisplayName)); } set { Set(nameof(DisplayName), value); } }

        public string GivenName { get { return Get<string>(nameof(GivenName)); } set { Set(nameof(GivenName), value); } }

        public string MiddleName { get { return Get<string>(nameof(MiddleName)); } set { Set(nameof(MiddleName), value); } }

        public string Surname { get { return Get<string>(nameof(Surname)); } set { Set(nameof(Surname), value); } }

        public FileAsMapping FileAsMapping { get { return Get<FileAsMapping>(nameof(FileAsMapping)); } set { Set(nameof(FileAsMapping), value); } }

        public string CompanyName { get { return Get<string>(nameof(CompanyName)); } set { Set(nameof(CompanyName), value); } }

        public string Department { get { return Get<string>(nameof(Department)); } set { Set(nameof(Department), value); } }

        public string Manager { get { return Get<string>(nameof(Manager)); } set { Set(nameof(Manager), value); } }

        public string OfficeLocation { get { return Get<string>(nameof(OfficeLocation)); } set { Set(nameof(OfficeLocation), value); } }

        public string Profession { get { return Get<string>(nameof(Profession)); } set { Set(nameof(Profession), value); } }

        public string JobTitle { get { return Get<string>(nameof(JobTitle)); } set { Set(nameof(JobTitle), value); } }

        public string AssistantName { get { return Get<string>(nameof(AssistantName)); } set { Set(nameof(AssistantName), value); } }

        public string BusinessHomePage { get { return Get<string>(nameof(BusinessHomePage)); } set { Set(nameof(BusinessHomePage), value); } }

        public string SpouseName { get { return Get<string>(nameof(SpouseName)); } set { Set(nameof(SpouseName), value); } }

        public string Initials { get { return Get<string>(nameof(Initials)); } set { Set(nameof(Initials), value); } }

        public string NickName { get { return Get<string>(nameof(NickName)); } set { Set(nameof(NickName), value); } }

        // The server fills the alias (ResolveName); a client does not set it.
        public string Alias { get { return Get<string>(nameof(Alias)); } internal set { Set(nameof(Alias), value); } }

        public ItemDictionary<PhysicalAddressKey, PhysicalAddressEntry> PhysicalAddresses
        {
            get { return Entries<PhysicalAddressKey, PhysicalAddressEntry>(nameof(PhysicalAddresses)); }
        }

        public ItemDictionary<EmailAddressKey, EmailAddress> EmailAddresses
        {
            get { return Entries<EmailAddressKey, EmailAddress>(nameof(EmailAddresses)); }
        }

        public ItemDictionary<PhoneNumberKey, string> PhoneNumbers
        {
            get { return Entries<PhoneNumberKey, string>(nameof(PhoneNumbers)); }
        }
    }

    public class Appointment : Item
    {
        public Appointment(ExchangeService service) : base(service, "IPM.Appointment")
        {
        }

        public DateTime Start { get { return Get<DateTime>(nameof(Start)); } set { Set(nameof(Start), value); } }

        public DateTime End { get { return Get<DateTime>(nameof(End)); } set { Set(nameof(End), value); } }

        public string Location { get { return Get<string>(nameof(Location)); } set { Set(nameof(Location), value); } }
    }

    public class Task : Item
    {
        public Task(ExchangeService service) : base(service, "IPM.Task")
        {
        }

        public DateTime? StartDate { get { return Get<DateTime?>(nameof(StartDate)); } set { Set(nameof(StartDate), value); } }

        public DateTime? DueDate { get { return Get<DateTime?>(nameof(DueDate)); } set { Set(nameof(DueDate), value); } }
    }
}
