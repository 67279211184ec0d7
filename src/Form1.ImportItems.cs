/*
 * Converts items read from an offline mail store into Exchange Web Services items and saves them
 * into a chosen server folder. It also holds the menu handlers that start a live Exchange export,
 * open the product links and check registration. ImportOSTItems picks a converter by item class
 * string. Each converter builds a new server item, copies fields inside try blocks that swallow
 * errors, then calls Save on the target folder and falls back to Update calls when Save throws.
 * toolStripLiveExchange_Click opens a connection dialog and, once it closes without cancel, runs
 * ImportIntoOffice365orLiveExchangeServerLoadData on a BackgroundWorker while an alert form is
 * shown. CheckRegistration sets SoftwareAs to Full or Demo from a key read from the current user's
 * registry hive.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;

using Microsoft.Win32;

using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;
using Aspose.Email;
using Microsoft.Exchange.WebServices.Data;
using Paravit;

namespace AlviVik
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Maps a MAPI contact onto a new server contact and saves it into folder: names, company
        /// and personal details, three postal addresses, three e-mail slots, phone and fax numbers,
        /// initials, nickname and notes. Each group of fields has its own try block, so a failure
        /// in one group keeps what earlier groups set and still lets later groups and the save run.
        /// Empty or null source values are skipped, so the server field keeps its default. A failed
        /// cast or display-name read goes to the outer catch, which shows the message and saves
        /// nothing.
        /// </summary>
        private static void ImportContactItems(ExchangeService service, FolderId folder, MapiMessage message)
        {
            try
            {
                // The contact exists only locally until Save is called below; every setter before
                // that just fills the local object.
                Contact contact = new Contact(service);
                // The three address holders are filled field by field and attached to the contact
                // together at the end of the address block, whether or not any of their fields
                // were set.
                PhysicalAddressEntry physicalAddressHome = new PhysicalAddressEntry();
                PhysicalAddressEntry physicalAddressWork = new PhysicalAddressEntry();
                PhysicalAddressEntry physicalAddressOther = new PhysicalAddressEntry();
                // Unlike the addresses, each e-mail holder is attached only when its slot had a
                // name or an address.
                EmailAddress emailAddress1 = new EmailAddress();
                EmailAddress emailAddress2 = new EmailAddress();
                EmailAddress emailAddress3 = new EmailAddress();

                // Throws InvalidCastException if the message is not a contact item; that reaches
                // the outer catch, so nothing is saved and the message is shown.
                MapiContact mapicontact = (MapiContact)message.ToMapiMessageItem();

                //Display Name
                var displayName = mapicontact.NameInfo.DisplayName;
                // Only a non-empty display name is set, and a failing setter is ignored so the
                // name fields below still run.
                if (!String.IsNullOrEmpty(displayName))
                {
                    try
                    {
                        contact.DisplayName = displayName;
                    }
                    catch { }
                }

                //Full Name
                try
                {
                    // The name parts are copied even when null or empty, unlike most fields in
                    // this method.
                    contact.GivenName = mapicontact.NameInfo.GivenName;
                    contact.MiddleName = mapicontact.NameInfo.MiddleName;
                    contact.Surname = mapicontact.NameInfo.Surname;
                    // File-as is set to the surname, a comma, then the given name; if any name
                    // setter above throws, this line is skipped.
                    contact.FileAsMapping = FileAsMapping.SurnameCommaGivenName;
                }
                catch { }

                // Company, personal and address fields share one try block. The first exception
                // skips every remaining field in the block, including the three address
                // assignments at its end, so no address reaches the contact.
                try
                {
                    var companyName = mapicontact.ProfessionalInfo.CompanyName;
                    if (!String.IsNullOrEmpty(companyName))
                    {
                        contact.CompanyName = companyName;
                    }

                    var businessDepartment = mapicontact.ProfessionalInfo.DepartmentName;
                    if (!String.IsNullOrEmpty(businessDepartment))
                    {
                        contact.Department = businessDepartment;
                    }

                    var businessManager = mapicontact.ProfessionalInfo.ManagerName;
                    if (!String.IsNullOrEmpty(businessManager))
                    {
                        contact.Manager = businessManager;
                    }

                    var OfficeLocation = mapicontact.ProfessionalInfo.OfficeLocation;
                    if (!String.IsNullOrEmpty(OfficeLocation))
                    {
                        contact.OfficeLocation = OfficeLocation;
                    }

                    var Profession = mapicontact.ProfessionalInfo.Profession;
                    if (!String.IsNullOrEmpty(Profession))
                    {
                        contact.Profession = Profession;
                    }

                    var Title = mapicontact.ProfessionalInfo.Title;
                    if (!String.IsNullOrEmpty(Title))
                    {
                        contact.JobTitle = Title;
                    }

                    var AssistantName = mapicontact.ProfessionalInfo.Assistant;
                    if (!String.IsNullOrEmpty(AssistantName))
                    {
                        contact.AssistantName = AssistantName;
                    }

                    // The business home page and spouse name come from the personal part of the
                    // item, but they sit in the same block as the company fields.
                    var BusinessHomePage = mapicontact.PersonalInfo.BusinessHomePage;
                    if (!String.IsNullOrEmpty(BusinessHomePage))
                    {
                        contact.BusinessHomePage = BusinessHomePage;
                    }

                    var SpouseName = mapicontact.PersonalInfo.SpouseName;
                    if (!String.IsNullOrEmpty(SpouseName))
                    {
                        contact.SpouseName = SpouseName;
                    }

                    // The home street is written twice: first from the combined Address value,
                    // then from the Street value below. When both are present, Street wins because
                    // it is assigned last. For example, Address "1 Main St, Springfield" and
                    // Street "1 Main St" leave the street as "1 Main St".
                    var HomeStreetAddress = mapicontact.PhysicalAddresses.HomeAddress.Address;
                    if (!String.IsNullOrEmpty(HomeStreetAddress))
                    {
                        physicalAddressHome.Street = HomeStreetAddress;
                    }

                    var HomeAddressCity = mapicontact.PhysicalAddresses.HomeAddress.City;
                    if (!String.IsNullOrEmpty(HomeAddressCity))
                    {
                        physicalAddressHome.City = HomeAddressCity;
                    }

                    var HomeAddressCountry = mapicontact.PhysicalAddresses.HomeAddress.Country;
                    if (!String.IsNullOrEmpty(HomeAddressCountry))
                    {
                        physicalAddressHome.CountryOrRegion = HomeAddressCountry;
                    }

                    // For example, an empty Country and a CountryCode of "DE" give CountryOrRegion
                    // "DE". A Country of "Germany" keeps "Germany" whatever the code is.
                    var HomeAddressCountryCode = mapicontact.PhysicalAddresses.HomeAddress.CountryCode;
                    if (!String.IsNullOrEmpty(HomeAddressCountryCode) && String.IsNullOrEmpty(HomeAddressCountry))
                    {
                        // The code stands in for the country only when the item has no country name.
                        physicalAddressHome.CountryOrRegion = HomeAddressCountryCode;
                    }

                    var HomePostalCode = mapicontact.PhysicalAddresses.HomeAddress.PostalCode;
                    if (!String.IsNullOrEmpty(HomePostalCode))
                    {
                        physicalAddressHome.PostalCode = HomePostalCode;
                    }

                    var HomeStateOrProvince = mapicontact.PhysicalAddresses.HomeAddress.StateOrProvince;
                    if (!String.IsNullOrEmpty(HomeStateOrProvince))
                    {
                        physicalAddressHome.State = HomeStateOrProvince;
                    }

                    var HomeStreet = mapicontact.PhysicalAddresses.HomeAddress.Street;
                    if (!String.IsNullOrEmpty(HomeStreet))
                    {
                        physicalAddressHome.Street = HomeStreet;
                    }


                    // The work and other addresses follow the same Address-then-Street order, so
                    // Street wins again. Only the home address falls back to a country code.
                    var WorkStreetAddress = mapicontact.PhysicalAddresses.WorkAddress.Address;
                    if (!String.IsNullOrEmpty(WorkStreetAddress))
                    {
                        physicalAddressWork.Street = WorkStreetAddress;
                    }

                    var City = mapicontact.PhysicalAddresses.WorkAddress.City;
                    if (!String.IsNullOrEmpty(City))
                    {
                        physicalAddressWork.City = City;
                    }

                    var Country = mapicontact.PhysicalAddresses.WorkAddress.Country;
                    if (!String.IsNullOrEmpty(Country))
                    {
                        physicalAddressWork.CountryOrRegion = Country;
                    }

                    var PostalCode = mapicontact.PhysicalAddresses.WorkAddress.PostalCode;
                    if (!String.IsNullOrEmpty(PostalCode))
                    {
                        physicalAddressWork.PostalCode = PostalCode;
                    }

                    var StateOrProvince = mapicontact.PhysicalAddresses.WorkAddress.StateOrProvince;
                    if (!String.IsNullOrEmpty(StateOrProvince))
                    {
                        physicalAddressWork.State = StateOrProvince;
                    }

                    var Street = mapicontact.PhysicalAddresses.WorkAddress.Street;
                    if (!String.IsNullOrEmpty(Street))
                    {
                        physicalAddressWork.Street = Street;
                    }


                    var OtherStreetAddress = mapicontact.PhysicalAddresses.OtherAddress.Address;
                    if (!String.IsNullOrEmpty(OtherStreetAddress))
                    {
                        physicalAddressOther.Street = OtherStreetAddress;
                    }

                    var OtherCity = mapicontact.PhysicalAddresses.OtherAddress.City;
                    if (!String.IsNullOrEmpty(OtherCity))
                    {
                        physicalAddressOther.City = OtherCity;
                    }

                    var OtherCountry = mapicontact.PhysicalAddresses.OtherAddress.Country;
                    if (!String.IsNullOrEmpty(OtherCountry))
                    {
                        physicalAddressOther.CountryOrRegion = OtherCountry;
                    }

                    var OtherPostalCode = mapicontact.PhysicalAddresses.OtherAddress.PostalCode;
                    if (!String.IsNullOrEmpty(OtherPostalCode))
                    {
                        physicalAddressOther.PostalCode = OtherPostalCode;
                    }

                    var OtherStateOrProvince = mapicontact.PhysicalAddresses.OtherAddress.StateOrProvince;
                    if (!String.IsNullOrEmpty(OtherStateOrProvince))
                    {
                        physicalAddressOther.State = OtherStateOrProvince;
                    }

                    var OtherStreet = mapicontact.PhysicalAddresses.OtherAddress.Street;
                    if (!String.IsNullOrEmpty(OtherStreet))
                    {
                        physicalAddressOther.Street = OtherStreet;
                    }

                    // Each slot is assigned by indexer, so any value already at that key is
                    // replaced rather than added to.
                    contact.PhysicalAddresses[PhysicalAddressKey.Home] = physicalAddressHome;
                    contact.PhysicalAddresses[PhysicalAddressKey.Business] = physicalAddressWork;
                    contact.PhysicalAddresses[PhysicalAddressKey.Other] = physicalAddressOther;
                }
                catch { }

                try
                {
                    // A slot's flag turns true when either its name or its address is non-empty.
                    // For example, Email2 with an address but no display name sets only Address
                    // and is still stored. An Email3 with neither stays unflagged and is left off
                    // the contact.
                    bool bemailAddress1 = false;
                    string displayName1 = mapicontact.ElectronicAddresses.Email1.DisplayName;
                    if (!String.IsNullOrEmpty(displayName1))
                    {
                        emailAddress1.Name = displayName1;
                        bemailAddress1 = true;
                    }

                    string emailaddress1 = mapicontact.ElectronicAddresses.Email1.EmailAddress;
                    if (!String.IsNullOrEmpty(emailaddress1))
                    {
                        emailAddress1.Address = emailaddress1;
                        bemailAddress1 = true;
                    }


                    bool bemailAddress2 = false;
                    string displayName2 = mapicontact.ElectronicAddresses.Email2.DisplayName;
                    if (!String.IsNullOrEmpty(displayName2))
                    {
                        emailAddress2.Name = displayName2;
                        bemailAddress2 = true;
                    }

                    string emailaddress2 = mapicontact.ElectronicAddresses.Email2.EmailAddress;
                    if (!String.IsNullOrEmpty(emailaddress2))
                    {
                        emailAddress2.Address = emailaddress2;
                        bemailAddress2 = true;
                    }


                    bool bemailAddress3 = false;
                    string displayName3 = mapicontact.ElectronicAddresses.Email3.DisplayName;
                    if (!String.IsNullOrEmpty(displayName3))
                    {
                        emailAddress3.Name = displayName3;
                        bemailAddress3 = true;
                    }

                    string emailaddress3 = mapicontact.ElectronicAddresses.Email3.EmailAddress;
                    if (!String.IsNullOrEmpty(emailaddress3))
                    {
                        emailAddress3.Address= emailaddress3;
                        bemailAddress3 = true;
                    }

                    // The slots are stored after all three are read, so an exception while reading
                    // a later slot also drops the earlier ones.
                    if (bemailAddress1)
                    {
                        contact.EmailAddresses[EmailAddressKey.EmailAddress1] = emailAddress1;
                    }

                    if (bemailAddress2)
                    {
                        contact.EmailAddresses[EmailAddressKey.EmailAddress2] = emailAddress2;
                    }

                    if (bemailAddress3)
                    {
                        contact.EmailAddresses[EmailAddressKey.EmailAddress3] = emailAddress3;
                    }
                }

                catch { }

                // Phone, fax, initials, nickname and notes share one try block; an exception in
                // any read or set skips the rest of it.
                try
                {
                    var assistantTelephoneNumber = mapicontact.Telephones.AssistantTelephoneNumber;
                    if (!String.IsNullOrEmpty(assistantTelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.AssistantPhone] = assistantTelephoneNumber;
                    }

                    var business2TelephoneNumber = mapicontact.Telephones.Business2TelephoneNumber;
                    if (!String.IsNullOrEmpty(business2TelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.BusinessPhone2] = business2TelephoneNumber;
                    }

                    var businessTelephoneNumber = mapicontact.Telephones.BusinessTelephoneNumber;
                    if (!String.IsNullOrEmpty(businessTelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.BusinessPhone] = businessTelephoneNumber;
                    }

                    var callbackTelephoneNumber = mapicontact.Telephones.CallbackTelephoneNumber;
                    if (!String.IsNullOrEmpty(callbackTelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.Callback] = callbackTelephoneNumber;
                    }

                    // Fax numbers are read from the electronic-address part of the item but stored
                    // in the phone number dictionary under their fax keys.
                    var homeFax = mapicontact.ElectronicAddresses.HomeFax.FaxNumber;
                    if (!String.IsNullOrEmpty(homeFax))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.HomeFax] = homeFax;
                    }

                    var businessFax = mapicontact.ElectronicAddresses.BusinessFax.FaxNumber;
                    if (!String.IsNullOrEmpty(businessFax))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.BusinessFax] = businessFax;
                    }

                    var carTelephoneNumber = mapicontact.Telephones.CarTelephoneNumber;
                    if (!String.IsNullOrEmpty(carTelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.CarPhone] = carTelephoneNumber;
                    }

                    var companyMainTelephoneNumber = mapicontact.Telephones.CompanyMainTelephoneNumber;
                    if (!String.IsNullOrEmpty(companyMainTelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.CompanyMainPhone] = companyMainTelephoneNumber;
                    }

                    var home2TelephoneNumber = mapicontact.Telephones.Home2TelephoneNumber;
                    if (!String.IsNullOrEmpty(home2TelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.HomePhone2] = home2TelephoneNumber;
                    }

                    var homeTelephoneNumber = mapicontact.Telephones.HomeTelephoneNumber;
                    if (!String.IsNullOrEmpty(homeTelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.HomePhone] = homeTelephoneNumber;
                    }

                    var IsdnNumber = mapicontact.Telephones.IsdnNumber;
                    if (!String.IsNullOrEmpty(IsdnNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.Isdn] = IsdnNumber;
                    }

                    var mobileTelephoneNumber = mapicontact.Telephones.MobileTelephoneNumber;
                    if (!String.IsNullOrEmpty(mobileTelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.MobilePhone] = mobileTelephoneNumber;
                    }

                    var otherTelephoneNumber = mapicontact.Telephones.OtherTelephoneNumber;
                    if (!String.IsNullOrEmpty(otherTelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.OtherTelephone] = otherTelephoneNumber;
                    }

                    var pagerTelephoneNumber = mapicontact.Telephones.PagerTelephoneNumber;
                    if (!String.IsNullOrEmpty(pagerTelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.Pager] = pagerTelephoneNumber;
                    }

                    var primaryTelephoneNumber = mapicontact.Telephones.PrimaryTelephoneNumber;
                    if (!String.IsNullOrEmpty(primaryTelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.PrimaryPhone] = primaryTelephoneNumber;
                    }        

                    var radioTelephoneNumber = mapicontact.Telephones.RadioTelephoneNumber;
                    if (!String.IsNullOrEmpty(radioTelephoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.RadioPhone] = radioTelephoneNumber;
                    }   

                    var telexNumber = mapicontact.Telephones.TelexNumber;
                    if (!String.IsNullOrEmpty(telexNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.Telex] = telexNumber;
                    }  

                    var ttyTddPhoneNumber = mapicontact.Telephones.TtyTddPhoneNumber;
                    if (!String.IsNullOrEmpty(ttyTddPhoneNumber))
                    {
                        contact.PhoneNumbers[PhoneNumberKey.TtyTddPhone] = ttyTddPhoneNumber;
                    }


                    // Initials and nickname are placed in the phone block, so an earlier phone
                    // failure also leaves them unset.
                    var Initials = mapicontact.NameInfo.Initials;
                    if (!String.IsNullOrEmpty(Initials))
                    {
                        contact.Initials = Initials;
                    }

                    var Nickname = mapicontact.NameInfo.Nickname;
                    if (!String.IsNullOrEmpty(Nickname))
                    {
                        contact.NickName = Nickname;
                    }

                    // The notes text becomes the contact body only when it is non-empty.
                    var contactComment = mapicontact.Body;
                    if (!String.IsNullOrEmpty(contactComment))
                    {
                        contact.Body = contactComment;
                    }
                }

                catch { }


                try
                {
                    // Save creates the item in the target folder; when it throws, the Update
                    // fallback below runs instead.
                    contact.Save(folder);
                }
                catch (Exception Ex)
                {
                    try
                    {
                        try
                        {
                            // Reached only when Save throws. An item that was never saved has no
                            // server identity, so Update is expected to fail as well. Then the
                            // enclosing catch shows why the save failed.
                            contact.Update(ConflictResolutionMode.AutoResolve);
                        }
                        catch
                        {
                            // A second, identical Update is the only retry; if it throws, the
                            // enclosing catch handles it.
                            contact.Update(ConflictResolutionMode.AutoResolve);
                        }

                    }
                    catch
                    {
                        // Shows the Save exception, not the Update one, so the message names the
                        // original failure.
                        MessageBox.Show(Ex.Message);
                    }

                }

            }

            catch (Exception ex)
            {
                // Catches failures outside the guarded groups, such as the cast or the
                // display-name read.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Copies body, attachments, start, end, subject and location. Any failure in the copy
        /// block is swallowed, so a partly filled appointment is still saved. When the save and
        /// its retries fail, the reason the save failed is shown.
        /// </summary>
        private static void ImportAppointmentItems(ExchangeService service, FolderId folder, MapiMessage message)
        {
            try
            {
                Appointment appointment = new Appointment(service);
                try
                {
                    // The cast is inside the copy block, so a non-calendar item throws here. The
                    // copy is skipped and an empty appointment still goes to Save.
                    MapiCalendar mapiCalendar = (MapiCalendar)message.ToMapiMessageItem();

                    appointment.Body = mapiCalendar.Body;

                    // Each attachment has its own try, so one file that fails to add drops only
                    // itself and the loop goes on.
                    if (mapiCalendar.Attachments.Count > 0)
                    {
                        foreach (MapiAttachment cAttachment in mapiCalendar.Attachments)
                        {
                            try
                            {
                                appointment.Attachments.AddFileAttachment(cAttachment.FileName, cAttachment.BinaryData);
                            }
                            catch { }
                        }
                    }
                    // The properties are set in order, Start through End; if one setter throws,
                    // the ones after it stay unset.
                    appointment.Start = mapiCalendar.StartDate;
                    appointment.Subject = mapiCalendar.Subject;
                    appointment.Location = mapiCalendar.Location;
                    appointment.End = mapiCalendar.EndDate;
                }
                catch { }


                try
                {
                    // The save goes to the folder passed in by ImportOSTItems; a failure moves to
                    // the Update fallback.
                    appointment.Save(folder);
                }
                catch (Exception Ex)
                {
                    try
                    {
                        try
                        {
                            // Tried first when Save fails; if it throws, the same call is made
                            // once more.
                            appointment.Update(ConflictResolutionMode.AutoResolve);
                        }
                        catch
                        {
                            appointment.Update(ConflictResolutionMode.AutoResolve);
                        }

                    }
                    catch (Exception Ex1)
                    {
                        // Only the Save message is shown; the Update exception in Ex1 is
                        // discarded.
                        MessageBox.Show(Ex.Message);
                    }

                }
            }

            catch (Exception ex) { }
        }

        /// <summary>
        /// Saves a sticky note as a message item whose item class is overridden to IPM.StickyNote.
        /// Subject and body come straight from the MAPI message, with no conversion to a note type.
        /// Field errors are ignored. A failed save is followed by two Update attempts and then by
        /// the save error. Any other exception is swallowed silently.
        /// </summary>
        private static void ImportStickyNoteItems(ExchangeService service, FolderId folder, MapiMessage message)
        {
            try
            {
                EmailMessage stickyNote = new EmailMessage(service);
                try
                {
                    // BodyType.Text marks the content as plain text, so no formatting is kept from
                    // the source.
                    stickyNote.Body = new MessageBody(BodyType.Text, message.Body);
                    // Setting the item class turns the generic message into a note-class item on
                    // the server.
                    stickyNote.ItemClass = "IPM.StickyNote";
                    stickyNote.Subject = message.Subject;
                }
                catch { }


                try
                {
                    // Save places the note in the target folder; when it throws, the nested Update
                    // attempts run.
                    stickyNote.Save(folder);
                }
                catch (Exception Ex)
                {
                    try
                    {
                        // When the second Update throws too, the reason the save failed is shown.
                        stickyNote.Update(ConflictResolutionMode.AutoResolve);
                    }
                    catch
                    {
                        try
                        {
                            // Last attempt; its failure leads to the Save error being shown.
                            stickyNote.Update(ConflictResolutionMode.AutoResolve);
                        }
                        catch
                        {
                            MessageBox.Show(Ex.Message);
                        }
                    }
                }
            }

            catch (Exception ex) { }
        }

        /// <summary>
        /// Converts a MAPI task into a server task with body, attachments, start date, subject and
        /// due date, the same steps as the task import below. The difference is that when both
        /// Update calls fail, the exception escapes to the silent outer catch and no message is
        /// shown.
        /// </summary>
        private static void ImportActivityItems(ExchangeService service, FolderId folder, MapiMessage message)
        {
            try
            {
                Task task = new Task(service);

                // The cast is outside the copy block, so a non-task item goes straight to the
                // silent outer catch and nothing is saved.
                MapiTask mapiTask = (MapiTask)message.ToMapiMessageItem();

                try
                {
                    task.Body = mapiTask.Body;

                    // One failing attachment is skipped by its own try and does not stop the
                    // others.
                    if (mapiTask.Attachments.Count > 0)
                    {
                        foreach (MapiAttachment cAttachment in mapiTask.Attachments)
                        {
                            try
                            {
                                task.Attachments.AddFileAttachment(cAttachment.FileName, cAttachment.BinaryData);
                            }
                            catch { }
                        }
                    }

                    // If StartDate throws, the subject and due date after it are left unset, but
                    // the task is still saved.
                    task.StartDate = mapiTask.StartDate;
                    task.Subject = mapiTask.Subject;
                    task.DueDate = mapiTask.DueDate;
                }
                catch { }


                try
                {
                    // Save stores the task in the target folder; when it throws, the Update
                    // fallback runs.
                    task.Save(folder);
                }
                catch (Exception Ex)
                {
                    try
                    {
                        task.Update(ConflictResolutionMode.AutoResolve);
                    }
                    catch
                    {
                        // If this retry throws, the outer catch swallows it, so the user sees
                        // nothing.
                        task.Update(ConflictResolutionMode.AutoResolve);
                    }

                }
            }

            catch (Exception ex) { }
        }

        /// <summary>
        /// Builds a server task from an offline task item: body, attachments, start date, subject
        /// and due date. Field errors are ignored, and save errors are retried, then shown.
        /// </summary>
        private static void ImportTaskItems(ExchangeService service, FolderId folder, MapiMessage message)
        {
            try
            {
                Task task = new Task(service);

                // A failed cast here skips the copy and the save, and the outer catch swallows it
                // without a message.
                MapiTask mapiTask = (MapiTask)message.ToMapiMessageItem();

                try
                {
                    task.Body = mapiTask.Body;

                    // Each attachment is added in its own try, so a bad one is dropped alone.
                    if (mapiTask.Attachments.Count > 0)
                    {
                        foreach (MapiAttachment cAttachment in mapiTask.Attachments)
                        {
                            try
                            {
                                task.Attachments.AddFileAttachment(cAttachment.FileName, cAttachment.BinaryData);
                            }
                            catch { }
                        }
                    }

                    // The dates and subject are set in order; a throwing setter leaves the later
                    // ones unset, but Save still runs.
                    task.StartDate = mapiTask.StartDate;
                    task.Subject = mapiTask.Subject;
                    task.DueDate = mapiTask.DueDate;
                }
                catch { }


                try
                {
                    // On failure, two Update attempts follow before the Save error is shown.
                    task.Save(folder);
                }
                catch (Exception Ex)
                {
                    try
                    {
                        task.Update(ConflictResolutionMode.AutoResolve);
                    }
                    catch
                    {
                        try
                        {
                            // Second and last retry after a failed Save.
                            task.Update(ConflictResolutionMode.AutoResolve);
                        }
                        catch
                        {
                            // Shows why Save failed rather than why Update failed.
                            MessageBox.Show(Ex.Message);
                        }
                    }

                }
            }

            catch (Exception ex) { }
        }

        /// <summary>
        /// Dispatches one item to a converter by its class string. Both the folder-class form
        /// (IPF.) and the message-class form (IPM.) are accepted for each kind. Matching is exact
        /// and case-sensitive, so a value such as IPM.Note.SMIME or ipm.note falls to the default
        /// branch. Exceptions that escape a converter are swallowed here.
        /// </summary>
        private void ImportOSTItems(ExchangeService service, string itemType, FolderId folderid, MapiMessage message)
        {
            try
            {
                switch (itemType)
                {
                    // Notes and mail go to ImportMailItems, as does every unmatched class.
                    case "IPF.Note" :
                    case "IPM.Note":
                        ImportMailItems(service, folderid, message);
                        break;

                    case "IPF.Contact":
                    case "IPM.Contact":
                        ImportContactItems(service, folderid, message);
                        break;

                    case "IPF.Appointment":
                    case "IPM.Appointment":
                        ImportAppointmentItems(service, folderid, message);
                        break;

                    case "IPF.Task":
                    case "IPM.Task":
                        // Task items go to ImportTaskItems, the variant that shows the Save error
                        // when its retries fail.
                        ImportTaskItems(service, folderid, message);
                        break;

                    case "IPF.StickyNote":
                    case "IPM.StickyNote":
                        ImportStickyNoteItems(service, folderid, message);
                        break;

                    // Items of these classes are matched and left unimported; without this case
                    // the default branch would send them down the mail path.
                    case "IPF.Activity":
                    case "IPM.Activity":
                        break;

                    // Any other class, including null, is imported as mail.
                    default:
                        ImportMailItems(service, folderid, message);
                        break;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Starts an export into a live Exchange server. It opens the connection dialog modally
        /// and, once the dialog closes without cancel, runs the import on a background worker with
        /// an alert form showing.
        /// </summary>
        private void toolStripLiveExchange_Click(object sender, EventArgs e)
        {
            // With no nodes in the tree the click does nothing.
            if (treeView1.Nodes.Count == 0)
            {
                return;
            }

            // Reset here so a value left from an earlier run is not carried into this one.
            abortProcess = false;

            ExportToOffice365 frm = new ExportToOffice365();
            frm.StartPosition = FormStartPosition.CenterParent;

            // The store name is the file name without folder or extension; for example,
            // C:\Stores\mail.ost gives mail.
            DestinationStoreName = Path.GetFileNameWithoutExtension(OSTFilePath);

            frm.OFFICE365_LIVEEXCHANGE = "LIVE";

            frm.pd = pd;

            // FormClosed fires before ShowDialog returns, so the worker is built only after the
            // dialog has closed. A true CancelProcess means the user backed out, and nothing
            // starts.
            frm.FormClosed += (_, arg) =>
            {
                if (frm != null && !frm.CancelProcess)
                {
                    try
                    {
                        // The service chosen in the dialog is copied into a form field before the
                        // worker starts.
                        OFFICE365_SERVICE = frm.Return_OFFICE365_SERVICE;

                        // A new worker is made for each export, so the handlers below are attached
                        // to it only once.
                        bwsaving = new BackgroundWorker();
                        bwsaving.WorkerReportsProgress = true;
                        bwsaving.WorkerSupportsCancellation = true;
                        bwsaving.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwsaving_RunWorkerCompleted);
                        // Progress reports reuse the scanning progress handler.
                        bwsaving.ProgressChanged += new ProgressChangedEventHandler(bwscanning_ProgressChanged);
                        bwsaving.DoWork += new DoWorkEventHandler(ImportIntoOffice365orLiveExchangeServerLoadData);

                        if (!bwsaving.IsBusy)
                        {
                            // The alert is shown modeless so the UI keeps running; its Canceled
                            // event is wired to the same handler as the cancel button.
                            alert = new AlertForm();
                            alert.StartPosition = FormStartPosition.CenterScreen;

                            alert.Canceled += buttonCancel_Click;
                            alert.Show();
                            // RunWorkerAsync runs the import handler on a thread-pool thread and
                            // returns at once.
                            bwsaving.RunWorkerAsync();
                        }
                    }
                    catch
                    {

                    }
                    // Clearing the captured variable makes the null check at the top of the
                    // handler skip any later run.
                    frm = null;
                }

            };

            // Blocks until the dialog closes; by the time this returns, the FormClosed handler
            // above has already run.
            frm.ShowDialog();
        }

        private void toolStripBuyNow_Click(object sender, EventArgs e)
        {
            // The purchase link comes from the product data in pd; the menu entry below opens the
            // same link.
            System.Diagnostics.Process.Start(pd.pd_buyurl);
        }

        private void buyNowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same action as the toolbar buy button.
            System.Diagnostics.Process.Start(pd.pd_buyurl);
        }

        private void softwareHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the help link held in pd.
            System.Diagnostics.Process.Start(pd.pd_helpurl);
        }

        private void toolStripRegister_Click(object sender, EventArgs e)
        {
            // Checks again on demand, so a key entered since startup can take effect.
            CheckRegistration();
        }

        /// <summary>
        /// Reads the registration key stored under pd.RegLocation and asks the licence library
        /// about it. Only a key it accepts makes the copy Full; anything else leaves it Demo.
        /// </summary>
        private void CheckRegistration()
        {
            try
            {
                // Reset first, so a missing registry key leads to checking an empty key instead of
                // a value left over from an earlier call.
                OffLineKey = "";
                // OpenSubKey opens the subkey read-only and returns null when it does not exist;
                // the null check below handles that case.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(pd.RegLocation))
                {
                    if (key != null)
                    {
                        // Convert.ToString is used instead of a cast, so a value stored as a
                        // number does not throw.
                        OffLineKey = Convert.ToString(key.GetValue("RegKey"));
                    }
                }

                // The result alone decides SoftwareAs, and the message reports the same outcome.
                if (Registration.IsRegistered(OffLineKey, pd.productCode))
                {
                    SoftwareAs = "Full";
                    MessageBox.Show("This copy is registered.", pd.pd_title);
                }
                else
                {
                    SoftwareAs = "Demo";
                    MessageBox.Show("This copy is not registered. The Demo exports 30 items from each folder.", pd.pd_title);
                }
            }
            catch (Exception ee)
            {
                // Registry errors and exceptions from the check end here; SoftwareAs keeps its
                // previous value when the failure comes before it is set.
                MessageBox.Show(ee.Message);
            }
        }
    }
}
