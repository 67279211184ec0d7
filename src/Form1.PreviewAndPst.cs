/*
 * Shows one stored message in the form's preview controls, and manages the destination PST that
 * folders are built in. OSTPSTMailView looks a message up by its number, fills the header boxes
 * and attachment list, writes the body and any item details as files in temp folders, and points
 * webBrowser1 at them. CreatePST opens or creates the store in the shared pst field.
 * AddFolderOSTPST and initFolder then walk or extend folder paths inside it, and ReleaseStore
 * disposes it, so CreatePST has to run before either walker. getPSTPath picks the file name and
 * adds a time text when the plain name is taken.
 */
namespace AlviVik
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Management;
    using System.ComponentModel;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Forms;
    using System.Linq.Expressions;
    using System.Security.Principal;
    using Microsoft.Win32;
    using System.Threading.Tasks;
    using System.Globalization;
    using Aspose.Email.Mapi;
    using Aspose.Email.Storage.Pst;
    using Aspose.Email.Mail;
    using Microsoft.Exchange.WebServices.Data;
    using BrightIdeasSoftware;

    public partial class Form1 : Form
    {
        /// <summary>
        /// Previews the item described by tempobj. A null tempobj does nothing. Any exception in
        /// the body is swallowed by the outer catch, which can leave the controls showing the
        /// previous message in whole or in part. tempobj.szNo must parse as an int that is valid
        /// for whichever message list is active.
        /// </summary>
        private void OSTPSTMailView(ExMailHeaderClass tempobj)
        {
            if (tempobj != null)
            {
                try
                {
                    // szNo is parsed into the int used to look the message up. Non-numeric text
                    // throws, and the outer catch then ends the preview silently.
                    int mailid = int.Parse(tempobj.szNo);
                    MapiMessage message = null;
                    // When the current folder holds no message list, the lookup falls back to
                    // tempMessageList, so the same number must be valid for whichever list is in
                    // use.
                    if (currentFolderInfo.MessageList == null)
                    {
                        message = tempMessageList[mailid];
                    }
                    else
                    {
                        message = currentFolderInfo.MessageList[mailid];
                    }
                    if (message != null)
                    {
                        // Each recipient is appended as DisplayName, then the address in angle
                        // brackets, then a comma. Two To recipients therefore give two such
                        // entries, with a trailing comma kept after the last one.
                        string To = "";
                        string cc = "";
                        string bcc = "";
                        // An exception while reading recipients stops the loop but keeps whatever
                        // was gathered so far, and the header fields below are still filled.
                        try
                        {
                            foreach (MapiRecipient recipient in message.Recipients)
                            {
                                if (recipient.RecipientType == MapiRecipientType.MAPI_TO)
                                {
                                    To = To + recipient.DisplayName + "<" + recipient.EmailAddress + ">,";
                                }
                                if (recipient.RecipientType == MapiRecipientType.MAPI_CC)
                                {
                                    cc = cc + recipient.DisplayName + "<" + recipient.EmailAddress + ">,";
                                }
                                if (recipient.RecipientType == MapiRecipientType.MAPI_BCC)
                                {
                                    bcc = bcc + recipient.DisplayName + "<" + recipient.EmailAddress + ">,";
                                }
                            }
                        }
                        catch
                        { }

                        // From, subject and date come from the header object rather than the
                        // MapiMessage, so they match what the list row showed.
                        textBoxszFrom.Text = tempobj.szFrom;
                        textBoxszSubject.Text = tempobj.szSubject;
                        textBoxszDate.Text = tempobj.szDate;
                        textBoxszTo.Text = To;
                        labelCc.Text = cc;
                        // The attachment list is cleared first, so entries from the previously
                        // viewed message don't remain when this one has no attachments.
                        listView1.Items.Clear();
                        if (message.Attachments.Count > 0)
                        {
                            foreach (MapiAttachment attach in message.Attachments)
                            {
                                try
                                {
                                    // Each attachment is written under the system temp folder
                                    // using only the file-name part of its name, because the icon
                                    // lookup reads a real file. Two attachments with the same name
                                    // write the same path, and the later one replaces the earlier.
                                    // A failure on one attachment skips only that one.
                                    String szTempPath = Path.GetTempPath() + Path.GetFileName(attach.FileName);
                                    ByteArrayToFile(szTempPath, attach.BinaryData);
                                    // The list shows the attachment's own FileName, paired with
                                    // the icon index the manager returns for the written temp
                                    // file.
                                    listView1.Items.Add(attach.FileName, _iconListManager.AddFileIcon(szTempPath));
                                }
                                catch
                                { }
                            }
                        }
                        // The body always goes to the fixed name temp.html or temp.txt in the
                        // system temp folder, replacing the previous preview's body. Plain text
                        // keeps the .txt extension. Any body type other than HTML or plain text is
                        // converted from the RTF body through HTMLFromRtf and saved as HTML.
                        string body = Path.GetTempPath();
                        if (message.BodyType == BodyContentType.TextHtml)
                        {
                            body = body + "temp.html";
                            File.WriteAllText(body, message.BodyHtml);
                        }
                        else if (message.BodyType == BodyContentType.TextPlain)
                        {
                            body = body + "temp.txt";
                            File.WriteAllText(body, message.Body);
                        }
                        else
                        {
                            body = body + "temp.html";
                            File.WriteAllText(body, HTMLFromRtf(message.BodyRtf));
                        }
                        // The message class is matched case-insensitively by substring, in the
                        // order contact, appointment, task. For example, IPM.Contact takes the
                        // first branch and IPM.Task the third, while IPM.Note falls through to
                        // showing the body alone.
                        if (message.MessageClass.ToLower().Contains("contact"))
                        {
                            String tempContent = "";
                            // The cast assumes the class text really marks a contact. A failed
                            // cast lands in the outer catch, and no preview is shown.
                            MapiContact tempcontact = (MapiContact)message.ToMapiMessageItem();
                            // Each contact property below is added only when non-empty, as a bold
                            // label, then the value, then a br tag. The order is fixed: name,
                            // professional and personal details, home, work and other addresses,
                            // three e-mail slots, telephone and fax numbers, then initials and
                            // nickname. Values are inserted as they are, without HTML encoding.
                            var tempDisplayname = tempcontact.NameInfo.DisplayName;
                            if (!string.IsNullOrEmpty(tempDisplayname))
                                tempContent = tempContent + "<b>DisplayName : </b>" + tempDisplayname + "<br>";
                            var tempCompanyName = tempcontact.ProfessionalInfo.CompanyName;
                            if (!string.IsNullOrEmpty(tempCompanyName))
                                tempContent = tempContent + "<b>CompanyName : </b>" + tempCompanyName + "<br>";
                            var tempDepartmentName = tempcontact.ProfessionalInfo.DepartmentName;
                            if (!string.IsNullOrEmpty(tempDepartmentName))
                                tempContent = tempContent + "<b>DepartmentName : </b>" + tempDepartmentName + "<br>";
                            var tempManagerName = tempcontact.ProfessionalInfo.ManagerName;
                            if (!string.IsNullOrEmpty(tempManagerName))
                                tempContent = tempContent + "<b>ManagerName : </b>" + tempManagerName + "<br>";
                            var tempOfficeLocation = tempcontact.ProfessionalInfo.OfficeLocation;
                            if (!string.IsNullOrEmpty(tempOfficeLocation))
                                tempContent = tempContent + "<b>OfficeLocation : </b>" + tempOfficeLocation + "<br>";
                            var tempProfession = tempcontact.ProfessionalInfo.Profession;
                            if (!string.IsNullOrEmpty(tempProfession))
                                tempContent = tempContent + "<b>Profession : </b>" + tempProfession + "<br>";
                            var tempTitle = tempcontact.ProfessionalInfo.Title;
                            if (!string.IsNullOrEmpty(tempTitle))
                                tempContent = tempContent + "<b>Title : </b>" + tempTitle + "<br>";
                            var tempAssistant = tempcontact.ProfessionalInfo.Assistant;
                            if (!string.IsNullOrEmpty(tempAssistant))
                                tempContent = tempContent + "<b>Assistant : </b>" + tempAssistant + "<br>";
                            var tempPersonalHomePage = tempcontact.PersonalInfo.PersonalHomePage;
                            if (!string.IsNullOrEmpty(tempPersonalHomePage))
                                tempContent = tempContent + "<b>PersonalHomePage : </b>" + tempPersonalHomePage + "<br>";
                            var tempBusinessHomePage = tempcontact.PersonalInfo.BusinessHomePage;
                            if (!string.IsNullOrEmpty(tempBusinessHomePage))
                                tempContent = tempContent + "<b>BusinessHomePage : </b>" + tempBusinessHomePage + "<br>";
                            var tempSpouseName = tempcontact.PersonalInfo.SpouseName;
                            if (!string.IsNullOrEmpty(tempSpouseName))
                                tempContent = tempContent + "<b>SpouseName : </b>" + tempSpouseName + "<br>";
                            var tempHomeAddress_Address = tempcontact.PhysicalAddresses.HomeAddress.Address;
                            if (!string.IsNullOrEmpty(tempHomeAddress_Address))
                                tempContent = tempContent + "<b>HomeAddress_Address : </b>" + tempHomeAddress_Address + "<br>";
                            var tempHomeAddress_City = tempcontact.PhysicalAddresses.HomeAddress.City;
                            if (!string.IsNullOrEmpty(tempHomeAddress_City))
                                tempContent = tempContent + "<b>HomeAddress_City : </b>" + tempHomeAddress_City + "<br>";
                            var tempHomeAddress_Country = tempcontact.PhysicalAddresses.HomeAddress.Country;
                            if (!string.IsNullOrEmpty(tempHomeAddress_Country))
                                tempContent = tempContent + "<b>HomeAddress_Country : </b>" + tempHomeAddress_Country + "<br>";
                            var tempHomeAddress_CountryCode = tempcontact.PhysicalAddresses.HomeAddress.CountryCode;
                            if (!string.IsNullOrEmpty(tempHomeAddress_CountryCode))
                                tempContent = tempContent + "<b>HomeAddress_CountryCode : </b>" + tempHomeAddress_CountryCode + "<br>";
                            var tempHomeAddress_PostalCode = tempcontact.PhysicalAddresses.HomeAddress.PostalCode;
                            if (!string.IsNullOrEmpty(tempHomeAddress_PostalCode))
                                tempContent = tempContent + "<b>HomeAddress_PostalCode : </b>" + tempHomeAddress_PostalCode + "<br>";
                            var tempHomeAddress_PostOfficeBox = tempcontact.PhysicalAddresses.HomeAddress.PostOfficeBox;
                            if (!string.IsNullOrEmpty(tempHomeAddress_PostOfficeBox))
                                tempContent = tempContent + "<b>HomeAddress_PostOfficeBox : </b>" + tempHomeAddress_PostOfficeBox + "<br>";
                            var tempHomeAddress_StateOrProvince = tempcontact.PhysicalAddresses.HomeAddress.StateOrProvince;
                            if (!string.IsNullOrEmpty(tempHomeAddress_StateOrProvince))
                                tempContent = tempContent + "<b>HomeAddress_StateOrProvince : </b>" + tempHomeAddress_StateOrProvince + "<br>";
                            var tempHomeAddress_Street = tempcontact.PhysicalAddresses.HomeAddress.Street;
                            if (!string.IsNullOrEmpty(tempHomeAddress_Street))
                                tempContent = tempContent + "<b>HomeAddress_Street : </b>" + tempHomeAddress_Street + "<br>";

                            var tempWorkAddress_Address = tempcontact.PhysicalAddresses.WorkAddress.Address;
                            if (!string.IsNullOrEmpty(tempWorkAddress_Address))
                                tempContent = tempContent + "<b>WorkAddress_Address : </b>" + tempWorkAddress_Address + "<br>";
                            var tempWorkAddress_City = tempcontact.PhysicalAddresses.WorkAddress.City;
                            if (!string.IsNullOrEmpty(tempWorkAddress_City))
                                tempContent = tempContent + "<b>WorkAddress_City : </b>" + tempWorkAddress_City + "<br>";
                            var tempWorkAddress_Country = tempcontact.PhysicalAddresses.WorkAddress.Country;
                            if (!string.IsNullOrEmpty(tempWorkAddress_Country))
                                tempContent = tempContent + "<b>WorkAddress_Country : </b>" + tempWorkAddress_Country + "<br>";
                            var tempWorkAddress_CountryCode = tempcontact.PhysicalAddresses.WorkAddress.CountryCode;
                            if (!string.IsNullOrEmpty(tempWorkAddress_CountryCode))
                                tempContent = tempContent + "<b>WorkAddress_CountryCode : </b>" + tempWorkAddress_CountryCode + "<br>";
                            var tempWorkAddress_PostalCode = tempcontact.PhysicalAddresses.WorkAddress.PostalCode;
                            if (!string.IsNullOrEmpty(tempWorkAddress_PostalCode))
                                tempContent = tempContent + "<b>WorkAddress_PostalCode : </b>" + tempWorkAddress_PostalCode + "<br>";
                            var tempWorkAddress_PostOfficeBox = tempcontact.PhysicalAddresses.WorkAddress.PostOfficeBox;
                            if (!string.IsNullOrEmpty(tempWorkAddress_PostOfficeBox))
                                tempContent = tempContent + "<b>WorkAddress_PostOfficeBox : </b>" + tempWorkAddress_PostOfficeBox + "<br>";
                            var tempWorkAddress_StateOrProvince = tempcontact.PhysicalAddresses.WorkAddress.StateOrProvince;
                            if (!string.IsNullOrEmpty(tempWorkAddress_StateOrProvince))
                                tempContent = tempContent + "<b>WorkAddress_StateOrProvince : </b>" + tempWorkAddress_StateOrProvince + "<br>";
                            var tempWorkAddress_Street = tempcontact.PhysicalAddresses.WorkAddress.Street;
                            if (!string.IsNullOrEmpty(tempWorkAddress_Street))
                                tempContent = tempContent + "<b>WorkAddress_Street : </b>" + tempWorkAddress_Street + "<br>";

                            var tempOtherAddress_Address = tempcontact.PhysicalAddresses.OtherAddress.Address;
                            if (!string.IsNullOrEmpty(tempOtherAddress_Address))
                                tempContent = tempContent + "<b>OtherAddress_Address : </b>" + tempOtherAddress_Address + "<br>";
                            var tempOtherAddress_City = tempcontact.PhysicalAddresses.OtherAddress.City;
                            if (!string.IsNullOrEmpty(tempOtherAddress_City))
                                tempContent = tempContent + "<b>OtherAddress_City : </b>" + tempOtherAddress_City + "<br>";
                            var tempOtherAddress_Country = tempcontact.PhysicalAddresses.OtherAddress.Country;
                            if (!string.IsNullOrEmpty(tempOtherAddress_Country))
                                tempContent = tempContent + "<b>OtherAddress_Country : </b>" + tempOtherAddress_Country + "<br>";
                            var tempOtherAddress_CountryCode = tempcontact.PhysicalAddresses.OtherAddress.CountryCode;
                            if (!string.IsNullOrEmpty(tempOtherAddress_CountryCode))
                                tempContent = tempContent + "<b>OtherAddress_CountryCode : </b>" + tempOtherAddress_CountryCode + "<br>";
                            var tempOtherAddress_PostalCode = tempcontact.PhysicalAddresses.OtherAddress.PostalCode;
                            if (!string.IsNullOrEmpty(tempOtherAddress_PostalCode))
                                tempContent = tempContent + "<b>OtherAddress_PostalCode : </b>" + tempOtherAddress_PostalCode + "<br>";
                            var tempOtherAddress_PostOfficeBox = tempcontact.PhysicalAddresses.OtherAddress.PostOfficeBox;
                            if (!string.IsNullOrEmpty(tempOtherAddress_PostOfficeBox))
                                tempContent = tempContent + "<b>OtherAddress_PostOfficeBox : </b>" + tempOtherAddress_PostOfficeBox + "<br>";
                            var tempOtherAddress_StateOrProvince = tempcontact.PhysicalAddresses.OtherAddress.StateOrProvince;
                            if (!string.IsNullOrEmpty(tempOtherAddress_StateOrProvince))
                                tempContent = tempContent + "<b>OtherAddress_StateOrProvince : </b>" + tempOtherAddress_StateOrProvince + "<br>";
                            var tempOtherAddress_Street = tempcontact.PhysicalAddresses.OtherAddress.Street;
                            if (!string.IsNullOrEmpty(tempOtherAddress_Street))
                                tempContent = tempContent + "<b>OtherAddress_Street : </b>" + tempOtherAddress_Street + "<br>";

                            var tempEmail1_DisplayName = tempcontact.ElectronicAddresses.Email1.DisplayName;
                            if (!string.IsNullOrEmpty(tempEmail1_DisplayName))
                                tempContent = tempContent + "<b>Email1_DisplayName : </b>" + tempEmail1_DisplayName + "<br>";
                            var tempEmail1_EmailAddress = tempcontact.ElectronicAddresses.Email1.EmailAddress;
                            if (!string.IsNullOrEmpty(tempEmail1_EmailAddress))
                                tempContent = tempContent + "<b>Email1_EmailAddress : </b>" + tempEmail1_EmailAddress + "<br>";

                            var tempEmail2_DisplayName = tempcontact.ElectronicAddresses.Email2.DisplayName;
                            if (!string.IsNullOrEmpty(tempEmail2_DisplayName))
                                tempContent = tempContent + "<b>Email2_DisplayName : </b>" + tempEmail2_DisplayName + "<br>";
                            var tempEmail2_EmailAddress = tempcontact.ElectronicAddresses.Email2.EmailAddress;
                            if (!string.IsNullOrEmpty(tempEmail2_EmailAddress))
                                tempContent = tempContent + "<b>Email2_EmailAddress : </b>" + tempEmail2_EmailAddress + "<br>";

                            var tempEmail3_DisplayName = tempcontact.ElectronicAddresses.Email3.DisplayName;
                            if (!string.IsNullOrEmpty(tempEmail3_DisplayName))
                                tempContent = tempContent + "<b>Email3_DisplayName : </b>" + tempEmail3_DisplayName + "<br>";
                            var tempEmail3_EmailAddress = tempcontact.ElectronicAddresses.Email3.EmailAddress;
                            if (!string.IsNullOrEmpty(tempEmail3_EmailAddress))
                                tempContent = tempContent + "<b>Email3_EmailAddress : </b>" + tempEmail3_EmailAddress + "<br>";

                            var tempAssistantTelephoneNumber = tempcontact.Telephones.AssistantTelephoneNumber;
                            if (!string.IsNullOrEmpty(tempAssistantTelephoneNumber))
                                tempContent = tempContent + "<b>AssistantTelephoneNumber : </b>" + tempAssistantTelephoneNumber + "<br>";
                            var tempBusiness2TelephoneNumber = tempcontact.Telephones.Business2TelephoneNumber;
                            if (!string.IsNullOrEmpty(tempBusiness2TelephoneNumber))
                                tempContent = tempContent + "<b>Business2TelephoneNumber : </b>" + tempBusiness2TelephoneNumber + "<br>";
                            var tempBusinessTelephoneNumber = tempcontact.Telephones.BusinessTelephoneNumber;
                            if (!string.IsNullOrEmpty(tempBusinessTelephoneNumber))
                                tempContent = tempContent + "<b>BusinessTelephoneNumber : </b>" + tempBusinessTelephoneNumber + "<br>";
                            var tempCallbackTelephoneNumber = tempcontact.Telephones.CallbackTelephoneNumber;
                            if (!string.IsNullOrEmpty(tempCallbackTelephoneNumber))
                                tempContent = tempContent + "<b>CallbackTelephoneNumber : </b>" + tempCallbackTelephoneNumber + "<br>";
                            var tempHomeFax_FaxNumber = tempcontact.ElectronicAddresses.HomeFax.FaxNumber;
                            if (!string.IsNullOrEmpty(tempHomeFax_FaxNumber))
                                tempContent = tempContent + "<b>HomeFax_FaxNumber : </b>" + tempHomeFax_FaxNumber + "<br>";
                            var tempBusinessFax_FaxNumber = tempcontact.ElectronicAddresses.BusinessFax.FaxNumber;
                            if (!string.IsNullOrEmpty(tempBusinessFax_FaxNumber))
                                tempContent = tempContent + "<b>BusinessFax_FaxNumber : </b>" + tempBusinessFax_FaxNumber + "<br>";
                            var tempCarTelephoneNumber = tempcontact.Telephones.CarTelephoneNumber;
                            if (!string.IsNullOrEmpty(tempCarTelephoneNumber))
                                tempContent = tempContent + "<b>CarTelephoneNumber : </b>" + tempCarTelephoneNumber + "<br>";
                            var tempCompanyMainTelephoneNumber = tempcontact.Telephones.CompanyMainTelephoneNumber;
                            if (!string.IsNullOrEmpty(tempCompanyMainTelephoneNumber))
                                tempContent = tempContent + "<b>CompanyMainTelephoneNumber : </b>" + tempCompanyMainTelephoneNumber + "<br>";
                            var tempHome2TelephoneNumber = tempcontact.Telephones.Home2TelephoneNumber;
                            if (!string.IsNullOrEmpty(tempHome2TelephoneNumber))
                                tempContent = tempContent + "<b>Home2TelephoneNumber : </b>" + tempHome2TelephoneNumber + "<br>";
                            var tempHomeTelephoneNumber = tempcontact.Telephones.HomeTelephoneNumber;
                            if (!string.IsNullOrEmpty(tempHomeTelephoneNumber))
                                tempContent = tempContent + "<b>HomeTelephoneNumber : </b>" + tempHomeTelephoneNumber + "<br>";
                            var tempIsdnNumber = tempcontact.Telephones.IsdnNumber;
                            if (!string.IsNullOrEmpty(tempIsdnNumber))
                                tempContent = tempContent + "<b>IsdnNumber : </b>" + tempIsdnNumber + "<br>";
                            var tempMobileTelephoneNumber = tempcontact.Telephones.MobileTelephoneNumber;
                            if (!string.IsNullOrEmpty(tempMobileTelephoneNumber))
                                tempContent = tempContent + "<b>MobileTelephoneNumber : </b>" + tempMobileTelephoneNumber + "<br>";
                            var tempOtherTelephoneNumber = tempcontact.Telephones.OtherTelephoneNumber;
                            if (!string.IsNullOrEmpty(tempOtherTelephoneNumber))
                                tempContent = tempContent + "<b>OtherTelephoneNumber : </b>" + tempOtherTelephoneNumber + "<br>";
                            var tempPagerTelephoneNumber = tempcontact.Telephones.PagerTelephoneNumber;
                            if (!string.IsNullOrEmpty(tempPagerTelephoneNumber))
                                tempContent = tempContent + "<b>PagerTelephoneNumber : </b>" + tempPagerTelephoneNumber + "<br>";
                            var tempPrimaryTelephoneNumber = tempcontact.Telephones.PrimaryTelephoneNumber;
                            if (!string.IsNullOrEmpty(tempPrimaryTelephoneNumber))
                                tempContent = tempContent + "<b>PrimaryTelephoneNumber : </b>" + tempPrimaryTelephoneNumber + "<br>";
                            var tempRadioTelephoneNumber = tempcontact.Telephones.RadioTelephoneNumber;
                            if (!string.IsNullOrEmpty(tempRadioTelephoneNumber))
                                tempContent = tempContent + "<b>RadioTelephoneNumber : </b>" + tempRadioTelephoneNumber + "<br>";
                            var tempTelexNumber = tempcontact.Telephones.TelexNumber;
                            if (!string.IsNullOrEmpty(tempTelexNumber))
                                tempContent = tempContent + "<b>TelexNumber : </b>" + tempTelexNumber + "<br>";
                            var tempTtyTddPhoneNumber = tempcontact.Telephones.TtyTddPhoneNumber;
                            if (!string.IsNullOrEmpty(tempTtyTddPhoneNumber))
                                tempContent = tempContent + "<b>TtyTddPhoneNumber : </b>" + tempTtyTddPhoneNumber + "<br>";

                            var tempInitials = tempcontact.NameInfo.Initials;
                            if (!string.IsNullOrEmpty(tempInitials))
                                tempContent = tempContent + "<b>Initials : </b>" + tempInitials + "<br>";
                            var tempNickname = tempcontact.NameInfo.Nickname;
                            if (!string.IsNullOrEmpty(tempNickname))
                                tempContent = tempContent + "<b>Nickname : </b>" + tempNickname + "<br>";

                            // The details go to left.html under the form's tempPath, which is
                            // separate from the system temp folder that holds the body. This write
                            // has no local catch, so a failure here ends the whole preview through
                            // the outer catch.
                            String leftPath = tempPath + "left.html";
                            if (File.Exists(leftPath))
                            {
                                File.Delete(leftPath);
                            }
                            using (StreamWriter sw = new StreamWriter(leftPath, false, Encoding.UTF8))
                            {
                                sw.Write(tempContent);
                                sw.Close();
                            }
                            // mainPath stays empty until the try begins, so the navigation check
                            // below fires only when a path was set and the file exists.
                            string mainPath = "";
                            // The frameset puts the details page in a left column of half the
                            // width and the body file in the remaining column. Both frames link to
                            // their files by absolute local path.
                            String frameset = @"<frameset cols=""50%,*"">";
                            frameset = frameset + @"<frame src=""" + leftPath + @""">";
                            frameset = frameset + @"<frame src=""" + body + @""">";
                            frameset += @"</frameset>";
                            try
                            {
                                mainPath = tempPath + "main.html";
                                if (File.Exists(mainPath))
                                {
                                    File.Delete(mainPath);
                                }

                                using (StreamWriter sw = new StreamWriter(mainPath, false, Encoding.UTF8))
                                {
                                    sw.Write(frameset);
                                    sw.Close();
                                }

                            }
                            catch
                            { }
                            // The browser is pointed at main.html only when the file exists after
                            // the write; otherwise it keeps its previous page.
                            if (mainPath != "" && File.Exists(mainPath))
                            {
                                webBrowser1.Url = new System.Uri(mainPath);
                            }
                        }
                        else if (message.MessageClass.ToLower().Contains("appointment"))
                        {
                            // Same layout as the contact branch, but the left pane lists the
                            // calendar item's start date, end date, location and subject.
                            string tempStr = "";
                            MapiCalendar calendar = (MapiCalendar)message.ToMapiMessageItem();
                            var tempStartDate = calendar.StartDate.ToString();
                            if (!string.IsNullOrEmpty(tempStartDate))
                                tempStr = tempStr + "<b>StartDate : </b>" + tempStartDate + "<br>";

                            var tempEndDate = calendar.EndDate.ToString();
                            if (!string.IsNullOrEmpty(tempEndDate))
                                tempStr = tempStr + "<b>EndDate : </b>" + tempEndDate + "<br>";
                            // Location and subject are null-checked before reading and also
                            // skipped when empty, so a missing value adds no line.
                            if (calendar.Location != null)
                            {
                                var tempLocation = calendar.Location;
                                if (!string.IsNullOrEmpty(tempLocation))
                                    tempStr = tempStr + "<b>Location : </b>" + tempLocation + "<br>";
                            }
                            if (calendar.Subject != null)
                            {
                                var tempSubject = calendar.Subject;
                                if (!string.IsNullOrEmpty(tempSubject))
                                    tempStr = tempStr + "<b>Subject : </b>" + tempSubject + "<br>";
                            }

                            // This branch reuses the left.html and main.html names from the
                            // contact branch, so each preview replaces the previous one's files
                            // whatever the item type.
                            String leftPath = tempPath + "left.html";
                            if (File.Exists(leftPath))
                            {
                                File.Delete(leftPath);
                            }
                            using (StreamWriter sw = new StreamWriter(leftPath, false, Encoding.UTF8))
                            {
                                sw.Write(tempStr);
                                sw.Close();
                            }
                            string mainPath = "";
                            String frameset = @"<frameset cols=""50%,*"">";
                            frameset = frameset + @"<frame src=""" + leftPath + @""">";
                            frameset = frameset + @"<frame src=""" + body + @""">";
                            frameset += @"</frameset>";
                            try
                            {
                                mainPath = tempPath + "main.html";
                                if (File.Exists(mainPath))
                                {
                                    File.Delete(mainPath);
                                }

                                using (StreamWriter sw = new StreamWriter(mainPath, false, Encoding.UTF8))
                                {
                                    sw.Write(frameset);
                                    sw.Close();
                                }

                            }
                            catch
                            { }
                            if (mainPath != "" && File.Exists(mainPath))
                            {
                                webBrowser1.Url = new System.Uri(mainPath);
                            }

                        }
                        else if (message.MessageClass.ToLower().Contains("task"))
                        {
                            string tempStr = "";
                            // Tasks show start date, due date and subject in the left pane, using
                            // the same files and frameset as the other item types.
                            MapiTask task = (MapiTask)message.ToMapiMessageItem();
                            var tempStartDate = task.StartDate.ToString();
                            if (!string.IsNullOrEmpty(tempStartDate))
                                tempStr = tempStr + "<b>StartDate : </b>" + tempStartDate + "<br>";
                            var tempDueDate = task.DueDate.ToString();
                            if (!string.IsNullOrEmpty(tempDueDate))
                                tempStr = tempStr + "<b>DueDate : </b>" + tempDueDate + "<br>";
                            if (task.Subject != null)
                            {
                                var tempSubject = task.Subject;
                                if (!string.IsNullOrEmpty(tempSubject))
                                    tempStr = tempStr + "<b>Subject : </b>" + tempSubject + "<br>";
                            }

                            String leftPath = tempPath + "left.html";
                            if (File.Exists(leftPath))
                            {
                                File.Delete(leftPath);
                            }
                            using (StreamWriter sw = new StreamWriter(leftPath, false, Encoding.UTF8))
                            {
                                sw.Write(tempStr);
                                sw.Close();
                            }
                            string mainPath = "";
                            String frameset = @"<frameset cols=""50%,*"">";
                            frameset = frameset + @"<frame src=""" + leftPath + @""">";
                            frameset = frameset + @"<frame src=""" + body + @""">";
                            frameset += @"</frameset>";
                            try
                            {
                                mainPath = tempPath + "main.html";
                                if (File.Exists(mainPath))
                                {
                                    File.Delete(mainPath);
                                }

                                using (StreamWriter sw = new StreamWriter(mainPath, false, Encoding.UTF8))
                                {
                                    sw.Write(frameset);
                                    sw.Close();
                                }

                            }
                            catch
                            { }
                            if (mainPath != "" && File.Exists(mainPath))
                            {
                                webBrowser1.Url = new System.Uri(mainPath);
                            }


                        }

                        else
                        {
                            // Any other message class shows only the body file, and only if that
                            // file is present.
                            if (body != "" && File.Exists(body))
                            {
                                webBrowser1.Url = new System.Uri(body);
                            }
                        }
                    }
                }
                catch
                { }
            }
        }
        /// <summary>
        /// Ends the whole application, the same as the Exit menu item below.
        /// </summary>
        private void toolStripExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Reuses the toolbar Open handler with null sender and args, so that handler must work
        /// without them.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripOpen_Click(null, null);
        }
        /// <summary>
        /// Sets the shared pst field to a store at Path. With no file there, a new Unicode-format
        /// store is created; otherwise the existing file is opened with the flag set to true. If
        /// opening throws, the file is deleted and a fresh store is created in its place, so
        /// anything it held is lost. A non-empty PSTStoreName also renames the store and adds the
        /// standard folders.
        /// </summary>
        private void CreatePST(String Path, String PSTStoreName)
        {
            if (!File.Exists(Path))
            {
                pst = Aspose.Email.Storage.Pst.PersonalStorage.Create(Path, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
            }
            else
            {
                try
                {
                    pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(Path, true);
                }
                catch
                {
                    File.Delete(Path);
                    pst = Aspose.Email.Storage.Pst.PersonalStorage.Create(Path, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                }
            }

            // An empty store name skips both the rename and the standard folders, leaving the
            // store exactly as created or opened.
            if (PSTStoreName != "")
            {
                pst.Store.ChangeDisplayName(PSTStoreName);
                // The folders are added in sequence inside one try, so the first exception skips
                // every folder after it. For example, if Inbox fails, Calendar, Contacts and
                // Journal exist but Outbox, Sent Items and Drafts are never made.
                try
                {
                    pst.CreatePredefinedFolder("Calendar", StandardIpmFolder.Calendar);
                    pst.CreatePredefinedFolder("Contacts", StandardIpmFolder.Contacts);
                    pst.CreatePredefinedFolder("Journal", StandardIpmFolder.Journal);
                    pst.CreatePredefinedFolder("Inbox", StandardIpmFolder.Inbox);
                    pst.CreatePredefinedFolder("Outbox", StandardIpmFolder.Outbox);
                    pst.CreatePredefinedFolder("Sent Items", StandardIpmFolder.SentItems);
                    pst.CreatePredefinedFolder("Drafts", StandardIpmFolder.Drafts);

                }
                catch
                { }
            }

        }
        /// <summary>
        /// Disposes the shared store and swallows any exception, including one from a null pst. The
        /// field keeps its reference afterwards, so CreatePST has to be called again before pst is
        /// used.
        /// </summary>
        private void ReleaseStore()
        {

            try
            {
                pst.Dispose();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Builds destinationPath, a backslash, DestinationStoreName and .pst. When that file
        /// already exists, the current local time text is appended so the new file gets a different
        /// name. The appended text keeps its spaces and follows the current culture's layout, and
        /// the timestamped path is not itself checked for existence.
        /// </summary>
        public string getPSTPath(string SelectedFolder)
        {
            String PSTPath = destinationPath + "\\" + DestinationStoreName + ".pst";
            if (File.Exists(PSTPath))
            {
                String DT = DateTime.Now.ToString();
                // Colons, backslashes, slashes and question marks are removed so the text can sit
                // in a file name; a time part such as 10:05:09 becomes 100509.
                DT = DT.Replace(":", "");
                DT = DT.Replace("\\", "");
                DT = DT.Replace("/", "");
                DT = DT.Replace("?", "");
                PSTPath = destinationPath + "\\" + DestinationStoreName + DT + ".pst";
            }
            return PSTPath;
        }
        /// <summary>
        /// Makes sure every segment of the backslash-separated folderPath exists under the store
        /// root, creating any that are missing, and returns the full path of the last folder
        /// reached. FolderType is first normalised to a container class. Creation then uses that
        /// class, or infers one from the segment name when it is empty.
        /// </summary>
        private String AddFolderOSTPST(string folderPath, string FolderType)
        {
            string[] FolderArray = folderPath.Split('\\');
            // Mapping is by case-insensitive substring, and the first match wins. "Calendar" or
            // "IPF.Appointment" become IPF.Appointment and "IPF.Contact" stays IPF.Contact. A
            // value matching none of the rules, such as "IPF.Note" or "", is kept unchanged.
            if (FolderType == "Appointment" || FolderType.ToLower().Contains("calendar") || FolderType.ToLower().Contains("appointment"))
            {
                FolderType = "IPF.Appointment";
            }
            else if (FolderType == "Activity" || FolderType == "journal" || FolderType.ToLower().Contains("journal") || FolderType.ToLower().Contains("activity"))
            {
                FolderType = "IPF.Activity";
            }
            else if (FolderType == "Task" || FolderType == "task" || FolderType.ToLower().Contains("task"))
            {
                FolderType = "IPF.Task";
            }
            else if (FolderType == "Notes" || FolderType == "note" || FolderType.ToLower().Contains("stickynote"))
            {
                FolderType = "IPF.StickyNote";
            }
            else if (FolderType == "Contact" || FolderType == "contact" || FolderType.ToLower().Contains("contact"))
            {
                FolderType = "IPF.Contact";
            }
            // The walk starts at the root of the store opened by CreatePST.
            FolderInfo folderInfo = pst.RootFolder;
            string PathFolderType = FolderType;
            // Split keeps empty segments, so a leading, trailing or doubled backslash produces an
            // empty name that is looked up or added like any other.
            foreach (string name in FolderArray)
            {
                if (pst != null)
                {
                    try
                    {
                        IEnumerable<FolderInfo> subFolders = folderInfo.EnumerateFolders();
                        bool exists = false;
                        // Names are compared exactly, case included. The loop does not stop at a
                        // match, so if two children share a name, the last one enumerated is
                        // followed.
                        foreach (FolderInfo folder in subFolders)
                        {
                            if (folder.DisplayName == name)
                            {
                                exists = true;
                                folderInfo = folder;
                            }
                        }
                        // Only a missing segment is created; an existing folder is followed with
                        // its class left as it is.
                        if (!exists)
                        {
                            // Each folder made here starts from the type given for the path, not
                            // from the one its parent was made with.
                            FolderType = PathFolderType;
                            // Only a segment named exactly Top-of-Information is forced to
                            // IPF.Note. With no type given, well-known names pick their class: the
                            // path Top-of-Information\Calendar\Team creates IPF.Note, then
                            // IPF.Appointment, then IPF.Note folders. With type "Calendar", the
                            // same path gives IPF.Note, then IPF.Appointment for both of the
                            // others.
                            if (name == "Top-of-Information")
                            {
                                FolderType = "IPF.Note";
                            }
                            else if (FolderType == "")
                            {
                                if (name == "Inbox")
                                {
                                    FolderType = "IPF.Note";
                                }
                                else if (name == "Contacts")
                                {
                                    FolderType = "IPF.Contact";
                                }
                                else if (name == "Calendar")
                                {
                                    FolderType = "IPF.Appointment";
                                }
                                else if (name == "Journal")
                                {
                                    FolderType = "IPF.Activity";
                                }
                                else if (name == "Notes")
                                {
                                    FolderType = "IPF.StickyNote";
                                }
                                else if (name == "Tasks")
                                {
                                    FolderType = "IPF.Task";
                                }
                                else
                                {
                                    FolderType = "IPF.Note";
                                }
                            }

                            // The new folder becomes the parent for the next segment, so the rest
                            // of the path is created beneath it.
                            folderInfo = folderInfo.AddSubFolder(name, FolderType);
                        }

                    }
                    catch
                    {
                        // On any failure the walk stops, and the path of the deepest folder
                        // reached so far is returned instead of the requested one.
                        break;
                    }
                }
            }
            // The returned path is the store's own path for the folder reached, which differs from
            // folderPath when the walk stopped early.
            return folderInfo.RetrieveFullPath();
        }
        /// <summary>
        /// Walks FolderPath from the store root as AddFolderOSTPST does, but creates missing
        /// folders without a class. It stores the final folder in currentFolder and returns that
        /// folder's full path.
        /// </summary>
        private String initFolder(string FolderPath)
        {
            // currentFolder is cleared first, so after a failure it is null rather than the folder
            // from an earlier call.
            currentFolder = null;
            try
            {
                string[] FolderArray = FolderPath.Split('\\');
                FolderInfo folderInfo = pst.RootFolder;
                foreach (string name in FolderArray)
                {
                    if (pst != null)
                    {
                        try
                        {
                            IEnumerable<FolderInfo> subFolders = folderInfo.EnumerateFolders();
                            bool exists = false;
                            foreach (FolderInfo folder in subFolders)
                            {
                                // Matching is exact and case-sensitive, and a later child with the
                                // same name replaces an earlier match, as in AddFolderOSTPST.
                                if (folder.DisplayName == name)
                                {
                                    exists = true;
                                    folderInfo = folder;
                                }
                            } if (!exists)
                            {

                                // AddSubFolder is called here with the name only, unlike in
                                // AddFolderOSTPST, which also passes a container class.
                                folderInfo = folderInfo.AddSubFolder(name);
                            }

                        }
                        catch
                        {
                            // A failure at any segment discards the partial walk, so currentFolder
                            // ends up null instead of pointing at an intermediate folder.
                            folderInfo = null;
                            break;
                        }




                    }
                }
                currentFolder = folderInfo;
            }
            catch
            { }
            // This call sits outside the try, so when currentFolder is null, or reading its path
            // fails, the exception reaches the caller.
            return currentFolder.RetrieveFullPath();
        }
    }
}
