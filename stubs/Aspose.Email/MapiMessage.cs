// Stand-in for Aspose.Email's MAPI item types (Aspose.Email.Outlook): a message is one <item>
// element of the storage file, read through its attributes. Only the members the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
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
            MimeKit.MimeMessage mime = new MimeKit.MimeMessage();
            if (SentRepresentingName != null || Read("SenderEmailAddress").Length > 0)
            {
                mime.From.Add(new MimeKit.MailboxAddress(SentRepresentingName, Read("SenderEmailAddress")));
            }
            MimeKit.InternetAddressList recipients;
            if (MimeKit.InternetAddressList.TryParse(Read("DisplayTo"), out recipients))
            {
                mime.To.AddRange(recipients);
            }
            MailMessage message = new MailMessage(mime) { Subject = Subject, Body = Read("Body") };
            if (DeliveryTime != DateTime.MinValue)
            {
                message.Date = DeliveryTime;
            }
            return message;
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

        /// <summary>An Outlook MSG file of the item through MsgKit: the item as a message, its
        /// subject and body kept.</summary>
        internal static void SaveMsg(Stream stream, string subject, string body)
        {
            new MailMessage { Subject = subject, Body = body }.WriteMsg(stream);
        }

        /// <summary>Writes text content lines as iCalendar and vCard files want them: CRLF, lines
        /// folded after 75 characters, empty values left out.</summary>
        internal static void WriteContentLines(string fileName, IEnumerable<string> lines)
        {
            StringBuilder text = new StringBuilder();
            foreach (string line in lines.Where(line => !line.EndsWith(":")))
            {
                for (int start = 0; start < line.Length; start += 74)
                {
                    text.Append(start == 0 ? string.Empty : " ").Append(line.Substring(start, Math.Min(74, line.Length - start))).Append("\r\n");
                }
            }
            File.WriteAllText(fileName, text.ToString(), new UTF8Encoding(false));
        }

        /// <summary>A value escaped for a content line.</summary>
        internal static string Escape(string value)
        {
            return (value ?? string.Empty).Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }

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

        /// <summary>Writes an iCalendar file with one VEVENT.</summary>
        public void Save(string fileName, AppointmentSaveFormat format)
        {
            const string Stamp = "yyyyMMdd'T'HHmmss";
            WriteContentLines(fileName, new[]
            {
                "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//PstExport//Aspose.Email stand-in//EN", "BEGIN:VEVENT",
                "UID:" + Guid.NewGuid(), "DTSTAMP:" + DateTime.UtcNow.ToString(Stamp) + "Z",
                "DTSTART:" + StartDate.ToString(Stamp), "DTEND:" + EndDate.ToString(Stamp),
                "SUMMARY:" + Escape(Subject), "LOCATION:" + Escape(Location), "DESCRIPTION:" + Escape(Body),
                "END:VEVENT", "END:VCALENDAR",
            });
        }

        public void Save(Stream stream, AppointmentSaveFormat format)
        {
            SaveMsg(stream, Subject, Body);
        }
    }

    public class MapiJournal : MapiMessageItemBase
    {
        public void Save(Stream stream)
        {
            SaveMsg(stream, Subject, Body);
        }
    }

    public class MapiNote : MapiMessageItemBase
    {
        public void Save(Stream stream, NoteSaveFormat format)
        {
            SaveMsg(stream, Subject, Body);
        }
    }
}
