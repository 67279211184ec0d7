// Stand-in for Aspose.Email's MapiMessage (Aspose.Email.Mapi).
// A message is the <message> element of the stand-in's XML mailbox file: its <prop> elements are
// kept by name (so contact, appointment and task fields survive a copy), with its recipients and
// attachments. Saving writes EML through MimeKit, MSG through MsgKit, and HTML / EMLX by hand.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using MimeKit;

namespace Aspose.Email.Mapi
{
    public enum BodyContentType
    {
        TextPlain,
        TextHtml,
        Rtf
    }

    public enum MapiRecipientType
    {
        MAPI_TO = 1,
        MAPI_CC = 2,
        MAPI_BCC = 3
    }

    // What ToMapiMessageItem returns: a MapiContact, MapiCalendar, MapiTask, or the message itself.
    public interface IMapiMessageItem
    {
    }

    public sealed class MapiRecipient
    {
        internal MapiRecipient(string displayName, string emailAddress, MapiRecipientType recipientType)
        {
            DisplayName = displayName ?? "";
            EmailAddress = emailAddress ?? "";
            RecipientType = recipientType;
        }

        public string DisplayName { get; }

        public string EmailAddress { get; }

        public MapiRecipientType RecipientType { get; }
    }

    public sealed class MapiAttachment
    {
        internal MapiAttachment(string fileName, byte[] binaryData)
        {
            FileName = fileName ?? "";
            BinaryData = binaryData ?? new byte[0];
        }

        public string FileName { get; }

        public byte[] BinaryData { get; }
    }

    public sealed class MapiMessage : IMapiMessageItem
    {
        private readonly Dictionary<string, string> props = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>
        /// This stub's only constructor is internal, so code outside the stub cannot create a
        /// message, unlike Aspose.Email, whose MapiMessage has public constructors.
        /// </summary>
        internal MapiMessage()
        {
            MessageClass = "IPM.Note";
        }

        public string MessageClass { get; set; }

        public string Subject
        {
            get { return Get("Subject"); }
            set { Set("Subject", value); }
        }

        public string SenderName
        {
            get { return Get("SenderName"); }
            set { Set("SenderName", value); }
        }

        public string SenderEmailAddress
        {
            get { return Get("SenderEmailAddress"); }
            set { Set("SenderEmailAddress", value); }
        }

        public DateTime DeliveryTime
        {
            get { return MapiItems.ParseDate(Get("DeliveryTime")); }
            set { Set("DeliveryTime", value.ToString("s", CultureInfo.InvariantCulture)); }
        }

        public string Body
        {
            get { return Get("Body"); }
            set { Set("Body", value); }
        }

        public string BodyHtml
        {
            get { return Get("BodyHtml"); }
            set { Set("BodyHtml", value); }
        }

        public string BodyRtf
        {
            get { return Get("BodyRtf"); }
            set { Set("BodyRtf", value); }
        }

        public BodyContentType BodyType
        {
            get
            {
                if (!string.IsNullOrEmpty(BodyHtml))
                {
                    return BodyContentType.TextHtml;
                }
                return string.IsNullOrEmpty(BodyRtf) ? BodyContentType.TextPlain : BodyContentType.Rtf;
            }
        }

        public List<MapiRecipient> Recipients { get; } = new List<MapiRecipient>();

        public List<MapiAttachment> Attachments { get; } = new List<MapiAttachment>();

        // A MapiContact, MapiCalendar or MapiTask filled from the props named by member path;
        // any other class gives the message itself, which none of those casts accept.
        public IMapiMessageItem ToMapiMessageItem()
        {
            // This stub converts only contact, appointment and task classes. Sticky notes, journal
            // entries and distribution lists, which Aspose.Email turns into their own item types,
            // fall through to the message itself.
            IMapiMessageItem item;
            if (IsClass("IPM.Contact"))
            {
                MapiContact contact = new MapiContact();
                MapiItems.Fill(contact, props);
                if (string.IsNullOrEmpty(contact.NameInfo.DisplayName))
                {
                    contact.NameInfo.DisplayName = Subject;
                }
                item = contact;
            }
            else if (IsClass("IPM.Appointment"))
            {
                MapiCalendar calendar = new MapiCalendar();
                MapiItems.Fill(calendar, props);
                calendar.Attachments.AddRange(Attachments);
                item = calendar;
            }
            else if (IsClass("IPM.Task"))
            {
                MapiTask task = new MapiTask();
                MapiItems.Fill(task, props);
                task.Attachments.AddRange(Attachments);
                item = task;
            }
            else
            {
                item = this;
            }
            return item;
        }

        // Writes an Outlook .msg file through MsgKit.
        public void Save(string path)
        {
            MsgKit.Sender sender = new MsgKit.Sender(SenderEmailAddress ?? "", SenderName ?? "");
            string subject = Subject ?? "";
            MsgKit.Email email;
            if (IsClass("IPM.Appointment"))
            {
                MapiCalendar calendar = (MapiCalendar)ToMapiMessageItem();
                email = new MsgKit.Appointment(sender, subject)
                {
                    Location = calendar.Location,
                    MeetingStart = calendar.StartDate,
                    MeetingEnd = calendar.EndDate
                };
            }
            else if (IsClass("IPM.Contact"))
            {
                email = MapiItems.ToMsgKitContact((MapiContact)ToMapiMessageItem(), sender, subject);
            }
            else
            {
                email = new MsgKit.Email(sender, subject);
            }
            using (email)
            {
                foreach (MapiRecipient r in Recipients)
                {
                    MsgKit.Enums.RecipientType type = r.RecipientType == MapiRecipientType.MAPI_CC ? MsgKit.Enums.RecipientType.Cc
                        : r.RecipientType == MapiRecipientType.MAPI_BCC ? MsgKit.Enums.RecipientType.Bcc : MsgKit.Enums.RecipientType.To;
                    email.Recipients.AddRecipient(r.EmailAddress, r.DisplayName, MsgKit.Enums.AddressType.Smtp, type);
                }
                if (DeliveryTime != DateTime.MinValue)
                {
                    email.SentOn = DeliveryTime;
                    email.ReceivedOn = DeliveryTime;
                }
                email.BodyText = Body;
                email.BodyHtml = BodyHtml;
                email.BodyRtf = BodyRtf;
                foreach (MapiAttachment a in Attachments)
                {
                    email.Attachments.Add(new MemoryStream(a.BinaryData), a.FileName);
                }
                // MsgKit's Save is not virtual: call the one of the concrete class.
                if (email is MsgKit.Appointment appointment)
                {
                    appointment.Save(path);
                }
                else if (email is MsgKit.Contact contact)
                {
                    contact.Save(path);
                }
                else
                {
                    email.Save(path);
                }
            }
        }

        // Writes EML, EMLX or HTML, as the options say.
        public void Save(string path, SaveOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            switch (options.SaveType)
            {
                case MailMessageSaveType.HtmlFormat:
                    File.WriteAllText(path, ToHtmlPage(), new UTF8Encoding(false));
                    break;
                case MailMessageSaveType.EmlxFormat:
                    byte[] eml = ToEmlBytes();
                    using (FileStream stream = File.Create(path))
                    {
                        byte[] count = Encoding.ASCII.GetBytes(eml.Length.ToString(CultureInfo.InvariantCulture) + "\n");
                        byte[] plist = Encoding.UTF8.GetBytes(ToPlist());
                        stream.Write(count, 0, count.Length);
                        stream.Write(eml, 0, eml.Length);
                        stream.Write(plist, 0, plist.Length);
                    }
                    break;
                // In this stub, every save type other than HTML and EMLX is written as EML, unlike
                // Aspose.Email, which writes the format the options name, such as MHTML or MSG.
                default:
                    File.WriteAllBytes(path, ToEmlBytes());
                    break;
            }
        }

        internal static MapiMessage FromXml(XElement element)
        {
            MapiMessage message = new MapiMessage { MessageClass = (string)element.Attribute("class") ?? "IPM.Note" };
            foreach (XElement child in element.Elements())
            {
                string name = (string)child.Attribute("name");
                switch (child.Name.LocalName)
                {
                    case "prop":
                        if (name != null)
                        {
                            message.props[name] = child.Value;
                        }
                        break;
                    case "recipient":
                        message.Recipients.Add(new MapiRecipient(name, (string)child.Attribute("address"), ParseRecipientType((string)child.Attribute("type"))));
                        break;
                    case "attachment":
                        message.Attachments.Add(new MapiAttachment(name, Convert.FromBase64String(child.Value.Trim())));
                        break;
                }
            }
            return message;
        }

        internal XElement ToXml()
        {
            return new XElement("message",
                new XAttribute("class", MessageClass ?? "IPM.Note"),
                props.Select(p => new XElement("prop", new XAttribute("name", p.Key), p.Value)),
                Recipients.Select(r => new XElement("recipient",
                    new XAttribute("type", r.RecipientType == MapiRecipientType.MAPI_CC ? "Cc" : r.RecipientType == MapiRecipientType.MAPI_BCC ? "Bcc" : "To"),
                    new XAttribute("name", r.DisplayName),
                    new XAttribute("address", r.EmailAddress))),
                Attachments.Select(a => new XElement("attachment", new XAttribute("name", a.FileName), Convert.ToBase64String(a.BinaryData))));
        }

        internal static string PropOf(XElement element, string name)
        {
            XElement prop = element.Elements("prop").LastOrDefault(p => (string)p.Attribute("name") == name);
            return prop == null ? null : prop.Value;
        }

        private static MapiRecipientType ParseRecipientType(string type)
        {
            string t = (type ?? "").ToUpperInvariant().Replace("MAPI_", "");
            return t == "CC" ? MapiRecipientType.MAPI_CC : t == "BCC" ? MapiRecipientType.MAPI_BCC : MapiRecipientType.MAPI_TO;
        }

        private bool IsClass(string baseClass)
        {
            string cls = MessageClass ?? "";
            return cls.Equals(baseClass, StringComparison.OrdinalIgnoreCase) || cls.StartsWith(baseClass + ".", StringComparison.OrdinalIgnoreCase);
        }

        private string Get(string name)
        {
            string value;
            return props.TryGetValue(name, out value) ? value : null;
        }

        private void Set(string name, string value)
        {
            if (value == null)
            {
                props.Remove(name);
            }
            else
            {
                props[name] = value;
            }
        }

        private byte[] ToEmlBytes()
        {
            MimeMessage mime = new MimeMessage();
            if (!string.IsNullOrEmpty(SenderName) || !string.IsNullOrEmpty(SenderEmailAddress))
            {
                mime.From.Add(new MailboxAddress(SenderName ?? "", SenderEmailAddress ?? ""));
            }
            foreach (MapiRecipient r in Recipients)
            {
                InternetAddressList list = r.RecipientType == MapiRecipientType.MAPI_CC ? mime.Cc : r.RecipientType == MapiRecipientType.MAPI_BCC ? mime.Bcc : mime.To;
                list.Add(new MailboxAddress(r.DisplayName, r.EmailAddress));
            }
            mime.Subject = Subject ?? "";
            if (DeliveryTime != DateTime.MinValue)
            {
                mime.Date = new DateTimeOffset(DeliveryTime);
            }
            BodyBuilder builder = new BodyBuilder();
            if (BodyType == BodyContentType.TextHtml)
            {
                builder.HtmlBody = BodyHtml;
                builder.TextBody = string.IsNullOrEmpty(Body) ? null : Body;
            }
            else
            {
                // An RTF-only body has no MIME form here: the plain Body, if any, stands for it.
                builder.TextBody = Body ?? "";
            }
            foreach (MapiAttachment a in Attachments)
            {
                builder.Attachments.Add(a.FileName.Length > 0 ? a.FileName : "attachment", a.BinaryData);
            }
            mime.Body = builder.ToMessageBody();
            using (MemoryStream stream = new MemoryStream())
            {
                mime.WriteTo(stream);
                return stream.ToArray();
            }
        }

        private string ToHtmlPage()
        {
            StringBuilder html = new StringBuilder();
            html.Append("<!DOCTYPE html>\n<html>\n<head><meta charset=\"utf-8\"><title>").Append(WebUtility.HtmlEncode(Subject ?? "")).Append("</title></head>\n<body>\n<table>\n");
            AddRow(html, "From", Person(SenderName, SenderEmailAddress));
            AddRow(html, "To", People(MapiRecipientType.MAPI_TO));
            AddRow(html, "Cc", People(MapiRecipientType.MAPI_CC));
            AddRow(html, "Subject", Subject);
            AddRow(html, "Date", DeliveryTime == DateTime.MinValue ? "" : DeliveryTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            if (Attachments.Count > 0)
            {
                AddRow(html, "Attachments", string.Join("; ", Attachments.Select(a => a.FileName)));
            }
            html.Append("</table>\n<hr>\n");
            if (BodyType == BodyContentType.TextHtml)
            {
                // Only what is inside the mail's own <body>, so the page keeps one html and body.
                string body = BodyHtml;
                int open = body.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
                int close = body.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
                if (open >= 0 && close > open)
                {
                    int start = body.IndexOf('>', open) + 1;
                    body = body.Substring(start, Math.Max(0, close - start));
                }
                html.Append(body);
            }
            else
            {
                html.Append("<pre>").Append(WebUtility.HtmlEncode(Body ?? "")).Append("</pre>");
            }
            html.Append("\n</body>\n</html>\n");
            return html.ToString();
        }

        private static void AddRow(StringBuilder html, string label, string value)
        {
            html.Append("<tr><th align=\"left\">").Append(label).Append(":</th><td>").Append(WebUtility.HtmlEncode(value ?? "")).Append("</td></tr>\n");
        }

        private static string Person(string name, string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return name ?? "";
            }
            return string.IsNullOrEmpty(name) ? address : name + " <" + address + ">";
        }

        private string People(MapiRecipientType type)
        {
            return string.Join("; ", Recipients.Where(r => r.RecipientType == type).Select(r => Person(r.DisplayName, r.EmailAddress)));
        }

        private string ToPlist()
        {
            long received = DeliveryTime == DateTime.MinValue ? 0 : new DateTimeOffset(DeliveryTime).ToUnixTimeSeconds();
            StringBuilder plist = new StringBuilder(Mail.MailFormats.PlistHeader);
            plist.Append("<dict>\n");
            plist.Append("\t<key>date-received</key>\n\t<integer>").Append(received).Append("</integer>\n");
            plist.Append("\t<key>flags</key>\n\t<integer>1</integer>\n");
            plist.Append("\t<key>sender</key>\n\t<string>").Append(WebUtility.HtmlEncode(Person(SenderName, SenderEmailAddress))).Append("</string>\n");
            plist.Append("\t<key>subject</key>\n\t<string>").Append(WebUtility.HtmlEncode(Subject ?? "")).Append("</string>\n");
            plist.Append("\t<key>to</key>\n\t<string>").Append(WebUtility.HtmlEncode(People(MapiRecipientType.MAPI_TO))).Append("</string>\n");
            plist.Append("</dict>\n</plist>\n");
            return plist.ToString();
        }
    }
}
