// Stand-in for Aspose.Email's storage file (Aspose.Email.Outlook.Pst). No served package reads or
// writes the real format, so the file is plain XML: the root <store> element is the store and its
// root folder, each <folder> a folder and each <item> an item, their properties as attributes named
// after the members that the project reads (see README.md). Only the members the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Aspose.Email.Outlook.Pst
{
    public enum FileFormatVersion { Unicode }

    public enum StandardIpmFolder { Inbox, Appointments, Contacts, Journal, Notes, Tasks }

    public delegate void StorageProcessedEventHandler(object sender, StorageProcessedEventArgs e);

    public delegate void ItemMovedEventHandler(object sender, ItemMovedEventArgs e);

    public class StorageProcessedEventArgs : EventArgs
    {
        public StorageProcessedEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }

    public class ItemMovedEventArgs : EventArgs
    {
    }

    public sealed class PersonalStorage : IDisposable
    {
        private readonly string path;
        private readonly XDocument document;
        internal bool Changed;

        private PersonalStorage(string path, XDocument document)
        {
            this.path = path;
            this.document = document;
        }

        public event StorageProcessedEventHandler StorageProcessed;

        public event ItemMovedEventHandler ItemMoved;

        /// <summary>The store itself; its display name is the root element's.</summary>
        public FolderInfo Store => RootFolder;

        public FolderInfo RootFolder => new FolderInfo(this, document.Root);

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            PersonalStorage storage = new PersonalStorage(path, new XDocument(new XElement("store")));
            storage.Save();
            return storage;
        }

        /// <summary>Reads the whole file at once, so no lock is kept on it.</summary>
        public static PersonalStorage FromFile(string path)
        {
            return new PersonalStorage(path, XDocument.Load(path));
        }

        /// <summary>The first folder under the root whose container class is that of the kind.</summary>
        public FolderInfo GetPredefinedFolder(StandardIpmFolder kind)
        {
            return RootFolder.EnumerateFolders().FirstOrDefault(folder => folder.ContainerClass == ContainerClassOf(kind));
        }

        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder kind)
        {
            return GetPredefinedFolder(kind) ?? RootFolder.AddSubFolder(name, ContainerClassOf(kind));
        }

        /// <summary>An entry id is the folder's position path below the root, so it stays the same
        /// each time the file is opened: folders are only ever added after their siblings.</summary>
        public FolderInfo GetFolderById(string entryId)
        {
            XElement element = document.Root;
            foreach (string index in entryId.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                element = element.Elements("folder").ElementAt(int.Parse(index));
            }
            return new FolderInfo(this, element);
        }

        /// <summary>
        /// Writes the items into part stores of at most partSize bytes each (a part holding a single
        /// larger item excepted), in the given folder, each item in exactly one part under the same
        /// folder path as here. Each part raises StorageProcessed with its file name.
        /// </summary>
        public void SplitInto(long partSize, string folder)
        {
            Directory.CreateDirectory(folder);
            XDocument part = NewPart();
            int partNumber = 0;
            foreach (XElement item in document.Root.Descendants("item").ToList())
            {
                XElement copy = Place(part, item);
                if (SizeOf(part) > partSize && part.Root.Descendants("item").Count() > 1)
                {
                    RemoveWithEmptyFolders(copy);
                    WritePart(part, ++partNumber, folder);
                    part = NewPart();
                    Place(part, item);
                }
                ItemMoved?.Invoke(this, new ItemMovedEventArgs());
            }
            if (part.Root.HasElements)
            {
                WritePart(part, ++partNumber, folder);
            }

            XDocument NewPart() => new XDocument(new XElement("store", document.Root.Attributes()));
        }

        public void Dispose()
        {
            if (Changed)
            {
                Save();
            }
        }

        private static XElement AddElement(XElement parent, XElement child)
        {
            parent.Add(child);
            return child;
        }

        /// <summary>Adds a copy of the item to the part, under the same folder path as here.</summary>
        private static XElement Place(XDocument part, XElement item)
        {
            XElement target = part.Root;
            foreach (XElement source in item.Ancestors("folder").Reverse())
            {
                string name = (string)source.Attribute("DisplayName");
                target = target.Elements("folder").FirstOrDefault(f => (string)f.Attribute("DisplayName") == name)
                    ?? AddElement(target, new XElement("folder", source.Attributes()));
            }
            return AddElement(target, new XElement(item));
        }

        private static long SizeOf(XDocument part)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                part.Save(stream);
                return stream.Length;
            }
        }

        private static void RemoveWithEmptyFolders(XElement element)
        {
            XElement parent = element.Parent;
            element.Remove();
            if (parent.Name == "folder" && !parent.HasElements)
            {
                RemoveWithEmptyFolders(parent);
            }
        }

        private static string ContainerClassOf(StandardIpmFolder kind)
        {
            switch (kind)
            {
                case StandardIpmFolder.Inbox: return "IPF.Note";
                case StandardIpmFolder.Appointments: return "IPF.Appointment";
                case StandardIpmFolder.Contacts: return "IPF.Contact";
                case StandardIpmFolder.Journal: return "IPF.Journal";
                case StandardIpmFolder.Notes: return "IPF.StickyNote";
                default: return "IPF.Task";
            }
        }

        private void WritePart(XDocument part, int number, string folder)
        {
            string fileName = Path.Combine(folder, Path.GetFileNameWithoutExtension(path) + "_" + number + Path.GetExtension(path));
            part.Save(fileName);
            StorageProcessed?.Invoke(this, new StorageProcessedEventArgs(fileName));
        }

        private void Save()
        {
            document.Save(path);
            Changed = false;
        }
    }

    public class FolderInfo
    {
        private readonly PersonalStorage storage;
        private readonly XElement element;

        public FolderInfo()
        {
        }

        internal FolderInfo(PersonalStorage storage, XElement element)
        {
            this.storage = storage;
            this.element = element;
        }

        public string DisplayName => (string)element.Attribute("DisplayName") ?? string.Empty;

        public string ContainerClass => (string)element.Attribute("ContainerClass") ?? string.Empty;

        public string EntryId => string.Join("/", element.AncestorsAndSelf("folder").Reverse().Select(folder => folder.ElementsBeforeSelf("folder").Count()));

        public int ContentCount => element.Elements("item").Count();

        public bool HasSubFolders => element.Elements("folder").Any();

        public IEnumerable<MapiMessage> EnumerateMapiMessages()
        {
            return element.Elements("item").Select(item => new MapiMessage(item)).ToList();
        }

        public IEnumerable<FolderInfo> EnumerateFolders()
        {
            return element.Elements("folder").Select(folder => new FolderInfo(storage, folder)).ToList();
        }

        public void AddMessage(MapiMessage message)
        {
            element.Add(new XElement(message.Element));
            storage.Changed = true;
        }

        public FolderInfo AddSubFolder(string name)
        {
            return AddSubFolder(name, "IPF.Note");
        }

        public FolderInfo GetSubFolder(string name)
        {
            return EnumerateFolders().FirstOrDefault(folder => folder.DisplayName == name);
        }

        public void ChangeDisplayName(string name)
        {
            element.SetAttributeValue("DisplayName", name);
            storage.Changed = true;
        }

        internal FolderInfo AddSubFolder(string name, string containerClass)
        {
            if (GetSubFolder(name) != null)
            {
                throw new InvalidOperationException("The folder already holds a subfolder named " + name + ".");
            }
            XElement folder = new XElement("folder", new XAttribute("DisplayName", name), new XAttribute("ContainerClass", containerClass));
            element.Add(folder);
            storage.Changed = true;
            return new FolderInfo(storage, folder);
        }
    }
}
