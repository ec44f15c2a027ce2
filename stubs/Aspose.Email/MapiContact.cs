// Stand-in for Aspose.Email's MapiContact (Aspose.Email.Outlook): the contact members that the
// project reads, filled from the storage item's attributes. Only the members the project calls.
using System;
using System.IO;
using System.Linq;

namespace Aspose.Email.Outlook
{
    public class MapiContact : MapiMessageItemBase
    {
        public ContactNameInfo NameInfo { get; } = new ContactNameInfo();

        public ContactProfessionalInfo ProfessionalInfo { get; } = new ContactProfessionalInfo();

        public ContactPersonalInfo PersonalInfo { get; } = new ContactPersonalInfo();

        public ContactEvents Events { get; } = new ContactEvents();

        public ContactElectronicAddresses ElectronicAddresses { get; } = new ContactElectronicAddresses();

        public ContactTelephones Telephones { get; } = new ContactTelephones();

        public ContactPhysicalAddresses PhysicalAddresses { get; } = new ContactPhysicalAddresses();

        public ContactOtherFields OtherFields { get; } = new ContactOtherFields();

        public string Companies { get; set; }

        public string Mileage { get; set; }

        public string Billing { get; set; }

        public string Sensitivity { get; set; }

        public string Categories { get; set; }

        /// <summary>Writes a vCard 3.0 file.</summary>
        public void Save(string fileName, ContactSaveFormat format)
        {
            WriteContentLines(fileName, new[]
            {
                "BEGIN:VCARD", "VERSION:3.0", "FN:" + Escape(NameInfo.DisplayName),
                "N:" + string.Join(";", new[] { NameInfo.Surname, NameInfo.GivenName, NameInfo.MiddleName, string.Empty, string.Empty }.Select(Escape)),
                "TITLE:" + Escape(ProfessionalInfo.Title), "ROLE:" + Escape(ProfessionalInfo.Profession),
                "ORG:" + (Companies == null ? string.Empty : Escape(Companies) + ";" + Escape(ProfessionalInfo.DepartmentName)),
                "EMAIL;TYPE=INTERNET,PREF:" + Escape(ElectronicAddresses.Email1.EmailAddress), "EMAIL;TYPE=INTERNET:" + Escape(ElectronicAddresses.Email2.EmailAddress),
                "EMAIL;TYPE=INTERNET:" + Escape(ElectronicAddresses.Email3.EmailAddress),
                "TEL;TYPE=PREF:" + Escape(Telephones.PrimaryTelephoneNumber), "TEL;TYPE=HOME:" + Escape(Telephones.HomeTelephoneNumber),
                "TEL;TYPE=WORK:" + Escape(Telephones.BusinessTelephoneNumber), "TEL;TYPE=CAR:" + Escape(Telephones.CarTelephoneNumber),
                "TEL;TYPE=PAGER:" + Escape(Telephones.PagerTelephoneNumber), "TEL;TYPE=WORK,FAX:" + Escape(ElectronicAddresses.BusinessFax.FaxNumber),
                Address("HOME", PhysicalAddresses.HomeAddress), Address("WORK", PhysicalAddresses.WorkAddress), Address("OTHER", PhysicalAddresses.OtherAddress),
                "BDAY:" + (Events.Birthday == default(DateTime) ? string.Empty : Events.Birthday.ToString("yyyy-MM-dd")),
                "URL:" + Escape(PersonalInfo.BusinessHomePage), "CATEGORIES:" + Escape(Categories), "NOTE:" + Escape(Body),
                "END:VCARD",
            });
        }

        public void Save(Stream stream, ContactSaveFormat format)
        {
            SaveMsg(stream, NameInfo.DisplayName ?? Subject, Body);
        }

        private static string Address(string type, ContactPhysicalAddress address)
        {
            string[] parts = { address.PostOfficeBox, string.Empty, address.Street, address.City, address.StateOrProvince, address.PostalCode, address.Country ?? address.CountryCode };
            return "ADR;TYPE=" + type + ":" + (parts.All(string.IsNullOrEmpty) ? string.Empty : string.Join(";", parts.Select(Escape)));
        }
    }

    public class ContactNameInfo
    {
        public string DisplayName { get; set; }

        public string GivenName { get; set; }

        public string MiddleName { get; set; }

        public string Surname { get; set; }

        public string Initials { get; set; }
    }

    public class ContactProfessionalInfo
    {
        public string Title { get; set; }

        public string OfficeLocation { get; set; }

        public string ManagerName { get; set; }

        public string Assistant { get; set; }

        public string DepartmentName { get; set; }

        public string Profession { get; set; }
    }

    public class ContactPersonalInfo
    {
        public string BusinessHomePage { get; set; }

        public string Gender { get; set; }

        public string Language { get; set; }

        public string FreeBusyLocation { get; set; }

        public string SpouseName { get; set; }

        public string Children { get; set; }

        public string ReferredByName { get; set; }

        public string OrganizationalIdNumber { get; set; }

        public string Account { get; set; }

        public string Hobbies { get; set; }
    }

    public class ContactEvents
    {
        public DateTime Birthday { get; set; }

        public DateTime WeddingAnniversary { get; set; }
    }

    public class ContactElectronicAddresses
    {
        public ContactEmailAddress Email1 { get; } = new ContactEmailAddress();

        public ContactEmailAddress Email2 { get; } = new ContactEmailAddress();

        public ContactEmailAddress Email3 { get; } = new ContactEmailAddress();

        public ContactFax BusinessFax { get; } = new ContactFax();
    }

    public class ContactEmailAddress
    {
        public string EmailAddress { get; set; }
    }

    public class ContactFax
    {
        public string FaxNumber { get; set; }
    }

    public class ContactTelephones
    {
        public string PrimaryTelephoneNumber { get; set; }

        public string HomeTelephoneNumber { get; set; }

        public string Home2TelephoneNumber { get; set; }

        public string MobileTelephoneNumber { get; set; }

        public string PagerTelephoneNumber { get; set; }

        public string CompanyMainTelephoneNumber { get; set; }

        public string BusinessTelephoneNumber { get; set; }

        public string Business2TelephoneNumber { get; set; }

        public string AssistantTelephoneNumber { get; set; }

        public string OtherTelephoneNumber { get; set; }

        public string CallbackTelephoneNumber { get; set; }

        public string CarTelephoneNumber { get; set; }

        public string IsdnNumber { get; set; }

        public string TtyTddPhoneNumber { get; set; }

        public string TelexNumber { get; set; }
    }

    public class ContactPhysicalAddresses
    {
        public ContactPhysicalAddress HomeAddress { get; } = new ContactPhysicalAddress();

        public ContactPhysicalAddress WorkAddress { get; } = new ContactPhysicalAddress();

        public ContactPhysicalAddress OtherAddress { get; } = new ContactPhysicalAddress();
    }

    public class ContactPhysicalAddress
    {
        public string Address { get; set; }

        public string Street { get; set; }

        public string PostOfficeBox { get; set; }

        public string City { get; set; }

        public string StateOrProvince { get; set; }

        public string PostalCode { get; set; }

        public string CountryCode { get; set; }

        public string Country { get; set; }
    }

    public class ContactOtherFields
    {
        public string UserField1 { get; set; }

        public string UserField2 { get; set; }

        public string UserField3 { get; set; }

        public string UserField4 { get; set; }
    }
}
