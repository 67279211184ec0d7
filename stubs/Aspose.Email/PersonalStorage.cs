// Stand-in for Aspose.Email's PST/OST storage (Aspose.Email.Storage.Pst).
// Instead of the binary OST/PST format it keeps a mailbox in one plain XML file:
// <store name> is the root folder, <folder name class> nest, <message class> hold
// <prop name>, <recipient type name address/> and <attachment name>base64</attachment>.
// The whole file is read into memory when opened; a writable store writes it back on Dispose.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public enum StandardIpmFolder
    {
        Inbox,
        Outbox,
        SentItems,
        Drafts,
        Calendar,
        Contacts,
        Journal
    }

    public sealed class PersonalStorage : IDisposable
    {
        internal const string TopFolderName = "Top of Personal Folders";

        private readonly string path;
        private readonly bool writable;
        private bool disposed;

        private PersonalStorage(string path, bool writable)
        {
            this.path = path;
            this.writable = writable;
            RootFolder = new FolderInfo(this, null);
            Store = new MessageStore(RootFolder);
        }

        public FolderInfo RootFolder { get; }

        public MessageStore Store { get; }

        internal bool IsWritable
        {
            get { return writable; }
        }

        public static PersonalStorage FromFile(string path)
        {
            return FromFile(path, false);
        }

        public static PersonalStorage FromFile(string path, bool writable)
        {
            XElement root;
            try
            {
                root = XDocument.Load(path).Root;
            }
            catch (XmlException e)
            {
                throw new InvalidDataException("Not a mailbox file: " + path, e);
            }
            if (root == null || root.Name.LocalName != "store")
            {
                throw new InvalidDataException("Not a mailbox file (no <store> root): " + path);
            }
            PersonalStorage storage = new PersonalStorage(path, writable);
            storage.LoadInto(storage.RootFolder, root);
            return storage;
        }

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            PersonalStorage storage = new PersonalStorage(path, true);
            storage.RootFolder.DisplayName = "Personal Folders";
            storage.Save();
            return storage;
        }

        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder folderType)
        {
            FolderInfo top = RootFolder.Find(TopFolderName) ?? RootFolder.AddSubFolder(TopFolderName, "IPF.Note");
            FolderInfo existing = top.Find(name);
            if (existing != null)
            {
                return existing;
            }
            string containerClass;
            switch (folderType)
            {
                case StandardIpmFolder.Calendar: containerClass = "IPF.Appointment"; break;
                case StandardIpmFolder.Contacts: containerClass = "IPF.Contact"; break;
                case StandardIpmFolder.Journal: containerClass = "IPF.Journal"; break;
                default: containerClass = "IPF.Note"; break;
            }
            return top.AddSubFolder(name, containerClass);
        }

        // Ids are the child indexes from the root ("F", "F.0", "F.0.2"), so they are the same
        // every time the same file is opened.
        public FolderInfo GetFolderById(string entryId)
        {
            string[] parts = (entryId ?? "").Split('.');
            FolderInfo folder = parts[0] == "F" ? RootFolder : null;
            for (int i = 1; folder != null && i < parts.Length; i++)
            {
                int index;
                folder = int.TryParse(parts[i], out index) && index >= 0 && index < folder.Children.Count ? folder.Children[index] : null;
            }
            if (folder == null)
            {
                throw new ArgumentException("No folder with id '" + entryId + "' in this store.", nameof(entryId));
            }
            return folder;
        }

        public MapiMessage ExtractMessage(MessageInfo messageInfo)
        {
            if (messageInfo == null)
            {
                throw new ArgumentNullException(nameof(messageInfo));
            }
            return MapiMessage.FromXml(messageInfo.Element);
        }

        public void Dispose()
        {
            if (!disposed && writable)
            {
                Save();
            }
            disposed = true;
        }

        private void Save()
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                new XDocument(RootFolder.ToXml("store")).Save(writer);
            }
        }

        private void LoadInto(FolderInfo folder, XElement element)
        {
            folder.DisplayName = (string)element.Attribute("name") ?? "";
            folder.ContainerClass = (string)element.Attribute("class") ?? "";
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName == "message")
                {
                    folder.Messages.Add(new XElement(child));
                }
                else if (child.Name.LocalName == "folder")
                {
                    FolderInfo sub = new FolderInfo(this, folder);
                    folder.Children.Add(sub);
                    LoadInto(sub, child);
                }
            }
        }
    }

    public sealed class MessageStore
    {
        private readonly FolderInfo root;

        internal MessageStore(FolderInfo root)
        {
            this.root = root;
        }

        public void ChangeDisplayName(string displayName)
        {
            root.DisplayName = displayName ?? "";
        }
    }

    public sealed class FolderInfo
    {
        private readonly PersonalStorage storage;
        private readonly FolderInfo parent;

        internal FolderInfo(PersonalStorage storage, FolderInfo parent)
        {
            this.storage = storage;
            this.parent = parent;
            DisplayName = "";
            ContainerClass = "";
        }

        internal List<FolderInfo> Children { get; } = new List<FolderInfo>();

        internal List<XElement> Messages { get; } = new List<XElement>();

        public string DisplayName { get; internal set; }

        public string ContainerClass { get; internal set; }

        public string EntryId
        {
            get { return parent == null ? "F" : parent.EntryId + "." + parent.Children.IndexOf(this); }
        }

        public int ContentCount
        {
            get { return Messages.Count; }
        }

        public FolderInfoCollection GetSubFolders()
        {
            return new FolderInfoCollection(Children.ToList());
        }

        public IEnumerable<FolderInfo> EnumerateFolders()
        {
            return Children.ToList();
        }

        public MessageInfoCollection GetContents()
        {
            return new MessageInfoCollection(Messages.Select(m => new MessageInfo(m)).ToList());
        }

        public string RetrieveFullPath()
        {
            List<string> names = new List<string>();
            for (FolderInfo f = this; f.parent != null; f = f.parent)
            {
                names.Insert(0, f.DisplayName);
            }
            return string.Join("\\", names);
        }

        public FolderInfo AddSubFolder(string name)
        {
            return AddSubFolder(name, "IPF.Note");
        }

        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            CheckWritable();
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A folder needs a name.", nameof(name));
            }
            if (Find(name) != null)
            {
                throw new InvalidOperationException("A folder named '" + name + "' already exists in '" + DisplayName + "'.");
            }
            FolderInfo folder = new FolderInfo(storage, this) { DisplayName = name, ContainerClass = containerClass ?? "IPF.Note" };
            Children.Add(folder);
            return folder;
        }

        public void AddMessage(MapiMessage message)
        {
            CheckWritable();
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            Messages.Add(message.ToXml());
        }

        internal FolderInfo Find(string name)
        {
            return Children.FirstOrDefault(f => f.DisplayName == name);
        }

        internal XElement ToXml(string elementName)
        {
            XElement element = new XElement(elementName, new XAttribute("name", DisplayName));
            if (parent != null || ContainerClass.Length > 0)
            {
                element.Add(new XAttribute("class", ContainerClass));
            }
            element.Add(Messages.Select(m => new XElement(m)));
            element.Add(Children.Select(f => f.ToXml("folder")));
            return element;
        }

        private void CheckWritable()
        {
            if (!storage.IsWritable)
            {
                throw new InvalidOperationException("The store was opened read-only.");
            }
        }
    }

    public sealed class FolderInfoCollection : ReadOnlyCollection<FolderInfo>
    {
        internal FolderInfoCollection(List<FolderInfo> items)
            : base(items)
        {
        }
    }

    public sealed class MessageInfo
    {
        internal MessageInfo(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }

        public string Subject
        {
            get { return MapiMessage.PropOf(Element, "Subject"); }
        }

        public string MessageClass
        {
            get { return (string)Element.Attribute("class") ?? "IPM.Note"; }
        }
    }

    public sealed class MessageInfoCollection : ReadOnlyCollection<MessageInfo>
    {
        internal MessageInfoCollection(List<MessageInfo> items)
            : base(items)
        {
        }
    }
}
