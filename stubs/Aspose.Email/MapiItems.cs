// Stand-in for Aspose.Email's contact, calendar and task items (Aspose.Email.Mapi).
// The items are filled from a message's <prop> elements of the stand-in's XML mailbox file,
// each prop named by the member path it sets ("NameInfo.GivenName", "StartDate"...).
// Contacts save as vCard 3.0 and appointments as iCalendar through short writers of its own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Aspose.Email.Calendar;

namespace Aspose.Email.Mapi
{
    public enum ContactSaveFormat
    {
        VCard
    }

    public sealed class MapiContactNameInfo
    {
        public string DisplayName { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string Initials { get; set; }
        public string Nickname { get; set; }
    }

    public sealed class MapiContactProfessionalInfo
    {
        public string CompanyName { get; set; }
        public string DepartmentName { get; set; }
        public string ManagerName { get; set; }
        public string OfficeLocation { get; set; }
        public string Profession { get; set; }
        public string Title { get; set; }
        public string Assistant { get; set; }
    }

    public sealed class MapiContactPersonalInfo
    {
        public string PersonalHomePage { get; set; }
        public string BusinessHomePage { get; set; }
        public string SpouseName { get; set; }
    }

    public sealed class MapiContactPhysicalAddress
    {
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
        public string PostOfficeBox { get; set; }
        public string StateOrProvince { get; set; }
        public string Street { get; set; }
    }

    public sealed class MapiContactPhysicalAddresses
    {
        public MapiContactPhysicalAddress HomeAddress { get; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress WorkAddress { get; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress OtherAddress { get; } = new MapiContactPhysicalAddress();
    }

    public sealed class MapiContactElectronicAddress
    {
        public string DisplayName { get; set; }
        public string EmailAddress { get; set; }
        public string FaxNumber { get; set; }
    }

    public sealed class MapiContactElectronicAddresses
    {
        public MapiContactElectronicAddress Email1 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email2 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email3 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress HomeFax { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress BusinessFax { get; } = new MapiContactElectronicAddress();
    }

    public sealed class MapiContactTelephones
    {
        public string AssistantTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string IsdnNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string PagerTelephoneNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string TelexNumber { get; set; }
        public string TtyTddPhoneNumber { get; set; }
    }

    public sealed class MapiContact : IMapiMessageItem
    {
        public MapiContactNameInfo NameInfo { get; } = new MapiContactNameInfo();
        public MapiContactProfessionalInfo ProfessionalInfo { get; } = new MapiContactProfessionalInfo();
        public MapiContactPersonalInfo PersonalInfo { get; } = new MapiContactPersonalInfo();
        public MapiContactPhysicalAddresses PhysicalAddresses { get; } = new MapiContactPhysicalAddresses();
        public MapiContactElectronicAddresses ElectronicAddresses { get; } = new MapiContactElectronicAddresses();
        public MapiContactTelephones Telephones { get; } = new MapiContactTelephones();
        public string Body { get; set; }

        // Writes a vCard 3.0 with the fields that are set.
        public void Save(string path, ContactSaveFormat format)
        {
            // The format argument is never read, so every call writes vCard text, unlike
            // Aspose.Email, which writes the contact in the format passed in.
            MapiContactNameInfo n = NameInfo;
            MapiContactTelephones t = Telephones;
            MapiContactElectronicAddresses e = ElectronicAddresses;
            string fullName = string.Join(" ", new[] { n.GivenName, n.MiddleName, n.Surname }.Where(s => !string.IsNullOrEmpty(s)));
            List<string> lines = new List<string> { "BEGIN:VCARD", "VERSION:3.0" };
            lines.Add("FN:" + MapiItems.Escape(!string.IsNullOrEmpty(n.DisplayName) ? n.DisplayName : fullName.Length > 0 ? fullName : e.Email1.EmailAddress));
            lines.Add("N:" + string.Join(";", MapiItems.Escape(n.Surname), MapiItems.Escape(n.GivenName), MapiItems.Escape(n.MiddleName), "", ""));
            MapiItems.AddLine(lines, "NICKNAME", n.Nickname);
            if (!string.IsNullOrEmpty(ProfessionalInfo.CompanyName) || !string.IsNullOrEmpty(ProfessionalInfo.DepartmentName))
            {
                lines.Add("ORG:" + MapiItems.Escape(ProfessionalInfo.CompanyName) + (string.IsNullOrEmpty(ProfessionalInfo.DepartmentName) ? "" : ";" + MapiItems.Escape(ProfessionalInfo.DepartmentName)));
            }
            MapiItems.AddLine(lines, "TITLE", ProfessionalInfo.Title);
            MapiItems.AddLine(lines, "ROLE", ProfessionalInfo.Profession);
            string[,] phones =
            {
                { "WORK,VOICE,PREF", t.BusinessTelephoneNumber }, { "WORK,VOICE", t.Business2TelephoneNumber }, { "WORK,VOICE", t.CompanyMainTelephoneNumber },
                { "HOME,VOICE", t.HomeTelephoneNumber }, { "HOME,VOICE", t.Home2TelephoneNumber }, { "CELL,VOICE", t.MobileTelephoneNumber },
                { "CAR", t.CarTelephoneNumber }, { "PAGER", t.PagerTelephoneNumber }, { "ISDN", t.IsdnNumber }, { "PREF", t.PrimaryTelephoneNumber },
                { "VOICE", t.OtherTelephoneNumber }, { "VOICE", t.AssistantTelephoneNumber }, { "VOICE", t.CallbackTelephoneNumber },
                { "VOICE", t.RadioTelephoneNumber }, { "VOICE", t.TelexNumber }, { "VOICE", t.TtyTddPhoneNumber },
                { "HOME,FAX", e.HomeFax.FaxNumber }, { "WORK,FAX", e.BusinessFax.FaxNumber }
            };
            for (int i = 0; i < phones.GetLength(0); i++)
            {
                MapiItems.AddLine(lines, "TEL;TYPE=" + phones[i, 0], phones[i, 1]);
            }
            foreach (MapiContactElectronicAddress mail in new[] { e.Email1, e.Email2, e.Email3 })
            {
                MapiItems.AddLine(lines, "EMAIL;TYPE=INTERNET", mail.EmailAddress);
            }
            AddAddress(lines, "HOME", PhysicalAddresses.HomeAddress);
            AddAddress(lines, "WORK", PhysicalAddresses.WorkAddress);
            AddAddress(lines, "POSTAL", PhysicalAddresses.OtherAddress);
            MapiItems.AddLine(lines, "URL;TYPE=HOME", PersonalInfo.PersonalHomePage);
            MapiItems.AddLine(lines, "URL;TYPE=WORK", PersonalInfo.BusinessHomePage);
            MapiItems.AddLine(lines, "NOTE", Body);
            lines.Add("END:VCARD");
            MapiItems.WriteLines(path, lines);
        }

        private static void AddAddress(List<string> lines, string type, MapiContactPhysicalAddress a)
        {
            string street = !string.IsNullOrEmpty(a.Street) ? a.Street : a.Address;
            string[] parts = { a.PostOfficeBox, "", street, a.City, a.StateOrProvince, a.PostalCode, a.Country };
            if (parts.Any(p => !string.IsNullOrEmpty(p)))
            {
                lines.Add("ADR;TYPE=" + type + ":" + string.Join(";", parts.Select(MapiItems.Escape)));
            }
        }
    }

    public sealed class MapiCalendar : IMapiMessageItem
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Location { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<MapiAttachment> Attachments { get; } = new List<MapiAttachment>();

        // Writes a VCALENDAR holding one VEVENT.
        public void Save(string path, AppointmentSaveFormat format)
        {
            // The format argument is never read and the output is always iCalendar text, unlike
            // Aspose.Email, which also saves an appointment in MSG form when that format is
            // passed.
            List<string> lines = new List<string>
            {
                "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//Aspose.Email stand-in//AlviVik//EN", "BEGIN:VEVENT",
                "UID:" + Guid.NewGuid().ToString("D"),
                "DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture),
                "DTSTART:" + IcsDate(StartDate),
                "DTEND:" + IcsDate(EndDate)
            };
            MapiItems.AddLine(lines, "SUMMARY", Subject);
            MapiItems.AddLine(lines, "LOCATION", Location);
            MapiItems.AddLine(lines, "DESCRIPTION", Body);
            lines.Add("END:VEVENT");
            lines.Add("END:VCALENDAR");
            MapiItems.WriteLines(path, lines);
        }

        private static string IcsDate(DateTime date)
        {
            return date.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture) + (date.Kind == DateTimeKind.Utc ? "Z" : "");
        }
    }

    public sealed class MapiTask : IMapiMessageItem
    {
        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<MapiAttachment> Attachments { get; } = new List<MapiAttachment>();
    }

    internal static class MapiItems
    {
        internal static DateTime ParseDate(string value)
        {
            DateTime date;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date) ? date : DateTime.MinValue;
        }

        // Sets each prop on the member its name spells ("PhysicalAddresses.HomeAddress.City");
        // props that name no string or DateTime member of the item are left out.
        internal static void Fill(object item, IDictionary<string, string> props)
        {
            foreach (KeyValuePair<string, string> prop in props)
            {
                object target = item;
                string[] names = prop.Key.Split('.');
                for (int i = 0; target != null && i < names.Length; i++)
                {
                    PropertyInfo member = target.GetType().GetProperty(names[i], BindingFlags.Public | BindingFlags.Instance);
                    if (member == null)
                    {
                        break;
                    }
                    if (i < names.Length - 1)
                    {
                        target = member.GetValue(target, null);
                    }
                    else if (member.CanWrite && member.PropertyType == typeof(string))
                    {
                        member.SetValue(target, prop.Value, null);
                    }
                    else if (member.CanWrite && member.PropertyType == typeof(DateTime))
                    {
                        member.SetValue(target, ParseDate(prop.Value), null);
                    }
                }
            }
        }

        internal static string Escape(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "");
        }

        internal static void AddLine(List<string> lines, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                lines.Add(name + ":" + Escape(value));
            }
        }

        // Folds lines longer than 75 characters, as vCard and iCalendar ask, and ends them with CRLF.
        internal static void WriteLines(string path, List<string> lines)
        {
            StringBuilder text = new StringBuilder();
            foreach (string line in lines)
            {
                for (int start = 0; start < line.Length; start += start == 0 ? 75 : 74)
                {
                    text.Append(start == 0 ? "" : " ").Append(line.Substring(start, Math.Min(start == 0 ? 75 : 74, line.Length - start))).Append("\r\n");
                }
            }
            File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
        }

        internal static MsgKit.Email ToMsgKitContact(MapiContact c, MsgKit.Sender sender, string subject)
        {
            MsgKit.Contact msg = new MsgKit.Contact(sender, subject.Length > 0 ? subject : c.NameInfo.DisplayName ?? "")
            {
                GivenName = c.NameInfo.GivenName,
                MiddleName = c.NameInfo.MiddleName,
                SurName = c.NameInfo.Surname,
                Initials = c.NameInfo.Initials,
                NickName = c.NameInfo.Nickname,
                DepartmentName = c.ProfessionalInfo.DepartmentName,
                Title = c.ProfessionalInfo.Title,
                Profession = c.ProfessionalInfo.Profession,
                OfficeLocation = c.ProfessionalInfo.OfficeLocation,
                ManagerName = c.ProfessionalInfo.ManagerName,
                SpouseName = c.PersonalInfo.SpouseName,
                PersonalHomePage = c.PersonalInfo.PersonalHomePage,
                MobileTelephoneNumber = c.Telephones.MobileTelephoneNumber,
                PagerTelephoneNumber = c.Telephones.PagerTelephoneNumber,
                PrimaryTelephoneNumber = c.Telephones.PrimaryTelephoneNumber
            };
            MapiContactElectronicAddress[] mails = { c.ElectronicAddresses.Email1, c.ElectronicAddresses.Email2, c.ElectronicAddresses.Email3 };
            MsgKit.Address[] addresses = mails.Select(m => string.IsNullOrEmpty(m.EmailAddress) ? null : new MsgKit.Address(m.EmailAddress, m.DisplayName ?? m.EmailAddress)).ToArray();
            msg.Email1 = addresses[0];
            msg.Email2 = addresses[1];
            msg.Email3 = addresses[2];
            MapiContactPhysicalAddress home = c.PhysicalAddresses.HomeAddress;
            msg.Home = new MsgKit.ContactHome { Street = home.Street, City = home.City, State = home.StateOrProvince, PostalCode = home.PostalCode, Country = home.Country, TelephoneNumber = c.Telephones.HomeTelephoneNumber };
            MapiContactPhysicalAddress work = c.PhysicalAddresses.WorkAddress;
            msg.Work = new MsgKit.ContactWork { Street = work.Street, City = work.City, PostalCode = work.PostalCode, Country = work.Country, TelephoneNumber = c.Telephones.BusinessTelephoneNumber };
            msg.CompanyMain = new MsgKit.ContactCompanyMain { Name = c.ProfessionalInfo.CompanyName, TelephoneNumber = c.Telephones.CompanyMainTelephoneNumber };
            return msg;
        }
    }
}
