// Stand-in for Aspose.Email's MAPI item types (Aspose.Email.Outlook): a message is one <item>
// element of the storage file, read through its attributes. Only the members the project calls.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Aspose.Email.Mail;

namespace Aspose.Email.Outlook
{
    public enum ContactSaveFormat { VCard, Msg }

    public enum NoteSaveFormat { Msg }

    public class MapiMessage
    {
        internal MapiMessage(XElement element)
        {
            Element = element;
        }

        /// <summary>Empty, never null, when the item has no subject.</summary>
        public string Subject => Read("Subject");

        public DateTime DeliveryTime => (DateTime?)Element.Attribute("DeliveryTime") ?? DateTime.MinValue;

        public string SentRepresentingName => (string)Element.Attribute("SentRepresentingName");

        internal XElement Element { get; }

        public MailMessage ToMailMessage(MailConversionOptions options)
        {
            throw new NotSupportedException("Message conversion is not part of this stand-in yet.");
        }

        /// <summary>The item as the type of its message class.</summary>
        public MapiMessageItemBase ToMapiMessageItem()
        {
            string messageClass = Read("MessageClass");
            MapiMessageItemBase item;
            if (messageClass.StartsWith("IPM.Appointment"))
            {
                item = new MapiCalendar();
            }
            else if (messageClass.StartsWith("IPM.Contact"))
            {
                item = new MapiContact();
            }
            else if (messageClass.StartsWith("IPM.Activity"))
            {
                item = new MapiJournal();
            }
            else if (messageClass.StartsWith("IPM.StickyNote"))
            {
                item = new MapiNote();
            }
            else
            {
                throw new NotSupportedException("No item type for the message class " + messageClass + ".");
            }
            foreach (XAttribute attribute in Element.Attributes())
            {
                item.Set(attribute.Name.LocalName, attribute.Value);
            }
            return item;
        }

        internal string Read(string name)
        {
            return (string)Element.Attribute(name) ?? string.Empty;
        }
    }

    /// <summary>What the typed items share: their properties are filled from the item's
    /// attributes, whose names are the member paths below the item.</summary>
    public abstract class MapiMessageItemBase
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        internal void Set(string path, string value)
        {
            object target = this;
            string[] names = path.Split('.');
            for (int i = 0; i < names.Length - 1 && target != null; i++)
            {
                target = target.GetType().GetProperty(names[i])?.GetValue(target);
            }
            PropertyInfo property = target?.GetType().GetProperty(names[names.Length - 1]);
            if (property != null && property.CanWrite)
            {
                property.SetValue(target, property.PropertyType == typeof(DateTime) ? System.Xml.XmlConvert.ToDateTime(value, System.Xml.XmlDateTimeSerializationMode.RoundtripKind) : (object)value);
            }
        }
    }

    public class MapiCalendar : MapiMessageItemBase
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string Location { get; set; }

        public void Save(string fileName, AppointmentSaveFormat format)
        {
            throw new NotSupportedException("Calendar files are not part of this stand-in yet.");
        }

        public void Save(Stream stream, AppointmentSaveFormat format)
        {
            throw new NotSupportedException("Calendar files are not part of this stand-in yet.");
        }
    }

    public class MapiJournal : MapiMessageItemBase
    {
        public void Save(Stream stream)
        {
            throw new NotSupportedException("Journal files are not part of this stand-in yet.");
        }
    }

    public class MapiNote : MapiMessageItemBase
    {
        public void Save(Stream stream, NoteSaveFormat format)
        {
            throw new NotSupportedException("Note files are not part of this stand-in yet.");
        }
    }
}
