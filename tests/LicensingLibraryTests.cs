/*
 * Tests the licensing library through cAlveZoSigXML, RijndaelSimple and CommonApplicationData. It
 * covers saving and reading request files, signing checked against the machine's key container,
 * validation states, the order in which a licence file is searched for, and the requests sent to a
 * licence server. The tests share registry values, licence folders and the settings file, so
 * several start with ClearLicenses or wrap their body in KeepSettings. Server tests talk either to
 * the refusing LicenseServer program or to RecordingServer, which keeps each decrypted request for
 * the assertions.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using AlveZo;
using Microsoft.Win32;
using Xunit;
using static Tests.Support;

namespace Tests
{
    public class LicensingLibraryTests
    {
        /// <summary>
        /// Round trip of a request: a fresh object reading the saved file must recover all six
        /// values, the expiry included as a DateTime.
        /// </summary>
        [Fact]
        public void RequestFileKeepsTheRequestThroughSaveAndLoad()
        {
            string file = Path.GetTempFileName();
            cAlveZoSigXML request = new cAlveZoSigXML { RequestFileName = file, ComputerName = "pc1", ComputerSID = "S-1-5-21-7",
                UserName = "jane", CompanyName = "Acme", Expiration = new DateTime(2027, 3, 1), Type = "User" };
            Assert.True(request.SaveRequestFile());

            XmlDocument saved = new XmlDocument();
            saved.Load(file);
            // Saving stamps a FileDate of today and writes the expiry as yyyy-MM-dd, so 1 March
            // 2027 appears as 2027-03-01.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), saved.SelectSingleNode("/license/FileDate").InnerText);
            Assert.Equal("2027-03-01", saved.SelectSingleNode("/license/expires").InnerText);

            cAlveZoSigXML loaded = new cAlveZoSigXML { RequestFileName = file };
            Assert.True(loaded.LoadRequestFile());
            Assert.Equal(new object[] { "pc1", "S-1-5-21-7", "jane", "Acme", new DateTime(2027, 3, 1), "User" },
                new object[] { loaded.ComputerName, loaded.ComputerSID, loaded.UserName, loaded.CompanyName, loaded.Expiration, loaded.Type });
        }

        /// <summary>
        /// LoadRequestFileString returns the text it accepted, or an empty string when the text is
        /// not XML or lacks the request's fields.
        /// </summary>
        [Fact]
        public void RequestTextIsReadLikeAFileAndWhatIsNoRequestIsRefused()
        {
            cAlveZoSigXML lic = new cAlveZoSigXML();
            // The type element is dropped to check that a request without one is read as a
            // Developer request.
            string withoutType = License("pc2").Replace("<type>User</type>", "");
            Assert.Equal(withoutType, lic.LoadRequestFileString(withoutType));
            Assert.Equal("pc2", lic.ComputerName);
            Assert.Equal("Developer", lic.Type);

            // A license element holding only a computer name is refused just like text that is not
            // XML at all.
            Assert.Equal("", lic.LoadRequestFileString("<license><computerName>pc3</computerName></license>"));
            Assert.Equal("", lic.LoadRequestFileString("not xml"));
            // A fresh object has no RequestFileName, so there is nothing to load, and a document
            // whose root is not license is refused as a licence file.
            Assert.False(new cAlveZoSigXML().LoadRequestFile());
            Assert.False(lic.LoadLicenseFile(WriteTemp("<settings/>")));
        }

        /// <summary>
        /// Both ways of signing, to a file and to a string, must verify against the RSA signature
        /// key in the machine-store container named AlveZo. Both must also stop verifying once a
        /// signed element changes.
        /// </summary>
        [Fact]
        public void SigningUsesTheMachinesAlveZoKey()
        {
            string file = Path.GetTempFileName();
            cAlveZoSigXML lic = new cAlveZoSigXML { LicenseFileName = file, ComputerName = "pc1", ComputerSID = "S-1-5-21-7",
                UserName = "jane", CompanyName = "Acme", Expiration = new DateTime(2027, 3, 1), Type = "User" };
            lic.SaveSignLicenseFile();

            XmlDocument fromFile = new XmlDocument();
            fromFile.Load(file);
            XmlDocument fromString = new XmlDocument();
            fromString.LoadXml(lic.SignXMLString(License("pc2")));
            // Opened only after the library has signed: Mono makes the container's key on first use.
            CspParameters parameters = new CspParameters(1) { Flags = CspProviderFlags.UseMachineKeyStore, KeyContainerName = "AlveZo", KeyNumber = (int)KeyNumber.Signature };
            RSACryptoServiceProvider key = new RSACryptoServiceProvider(parameters);
            foreach (XmlDocument doc in new[] { fromFile, fromString })
            {
                SignedXml signed = new SignedXml(doc);
                // The first Signature element in the XML-DSig namespace is the one the library
                // added when signing.
                signed.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
                Assert.True(signed.CheckSignature(key));
                // Changing the company name after signing must make the check fail, which shows
                // the signature covers the licence's content.
                doc.SelectSingleNode("/license/companyName").InnerText = "Other";
                Assert.False(signed.CheckSignature(key));
            }
        }

        /// <summary>
        /// One object loads each file in turn, so LicenseState must reflect only the latest load
        /// and never keep the state of the case before.
        /// </summary>
        [Fact]
        public void ValidationGivesEachBrokenLicenseItsState()
        {
            cAlveZoSigXML lic = new cAlveZoSigXML();
            string here = lic.getComputerName();
            // A licence for another computer is reported as LicNotValid rather than
            // LicNoSignatureFound, although it is unsigned too; an unclosed element cannot be
            // parsed at all.
            var cases = new[]
            {
                (License("another-computer"), cAlveZoSigXML.ValidationResult.LicNotValid),
                (License(here), cAlveZoSigXML.ValidationResult.LicNoSignatureFound),
                (lic.SignXMLString(License(here)), cAlveZoSigXML.ValidationResult.LicNotValid),
                ("<license>", cAlveZoSigXML.ValidationResult.LicFileCouldNotBeLoaded),
            };
            foreach (var c in cases)
            {
                lic.LoadLicenseFile(WriteTemp(c.Item1));
                Assert.False(lic.isValid());
                Assert.Equal(c.Item2, lic.LicenseState);
            }
        }

        /// <summary>
        /// Both the isValid and the two-argument IsValid check of an unsigned file ask the floating
        /// server for a licence, hence exactly two recorded requests.
        /// </summary>
        [Fact]
        public void InvalidLicenseFileAsksTheServerForAOneDayLicense()
        {
            ClearLicenses();
            RecordingServer server = RecordingServer.Start();
            // With AutoCheckOutTomorrow off, the requested date is today, which is what a one-day
            // licence means here.
            cAlveZoSigXML lic = new cAlveZoSigXML { LicenseServer = "127.0.0.1", LicenserServerPort = RecordingPort, AutoCheckOutTomorrow = false };
            string file = WriteTemp(License(lic.getComputerName()));

            Assert.False(lic.isValid(file));
            Assert.Equal(cAlveZoSigXML.LicenseStatus.NotOk, lic.IsValid(file, true));

            Assert.Equal(2, server.Requests.Count);
            // Requests are fields joined by '|'; field 4 holds a date and field 6 the licence
            // type.
            string[] request = server.Requests[0].Split('|');
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), request[4]);
            Assert.Equal(lic.AutoCheckOutLicenseType, request[6]);
            // RecordingServer's default reply does not decrypt, so no checked-out licence may
            // appear in the AppData folder where one would be kept.
            Assert.False(File.Exists(Path.Combine(AppData, "maximatecc", "license.xml")));
        }

        [Fact]
        public void LicenseFileIsSearchedInTheRegistryThenTheFallbackFolders()
        {
            // With no file anywhere, the search goes on to the application's parent folder and
            // the system folder before it gives up.
            ClearLicenses();
            // Nothing is registered and no folder holds a file, so the search must fail.
            Assert.False(new cAlveZoSigXML().LoadLicenseFile());

            string registered = WriteTemp(License("pc1"));
            var places = new[]
            {
                Tuple.Create(Path.Combine(AppData, "CrossControl", "license.xml"), AppData + @"\CrossControl\license.xml"),
                Tuple.Create(Path.Combine(AppData, "maximatecc", "license.xml"), AppData + @"\maximatecc\license.xml"),
                Tuple.Create(registered, registered),
            };
            // Each pass adds one more file and keeps the earlier ones. The expected name moves
            // from the first folder's file to the second's and then to the registered file, which
            // shows that the second folder outranks the first and a registry entry outranks both.
            foreach (var place in places)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(place.Item1));
                File.WriteAllText(place.Item1, License("pc1"));
                if (place.Item1 == registered)
                    new cAlveZoSigXML().SaveLicenseFilenameToRegistry(registered);

                cAlveZoSigXML lic = new cAlveZoSigXML();
                Assert.True(lic.LoadLicenseFile());
                Assert.Equal(place.Item2, lic.LicenseFileName);
            }
            // Clearing again stops the registry entry and the folder files from steering later
            // tests' searches.
            ClearLicenses();
        }

        /// <summary>
        /// The SID comes from the user's Group0 membership value with its last part cut off, so
        /// S-1-5-21-11-22-33-513 gives S-1-5-21-11-22-33.
        /// </summary>
        [Fact]
        public void ComputerSidIsTheGroupSidWithoutItsLastPart()
        {
            RegistryKey groups = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Group Policy\GroupMembership");
            groups.SetValue("Group0", "S-1-5-21-11-22-33-513");
            Assert.Equal("S-1-5-21-11-22-33", new cAlveZoSigXML().getComputerSID());
            groups.DeleteValue("Group0");
            // With the Group0 value gone, a fixed default SID is returned instead.
            Assert.Equal("S-1-5-21-0123456789-0800579910", new cAlveZoSigXML().getComputerSID());
        }

        /// <summary>
        /// Both the private floating helper and CheckInLicense must hand back the server's reply
        /// decrypted, here the refusal LicenseServer sends to every request.
        /// </summary>
        [Fact]
        public void FloatingRequestsGetTheServersDecryptedReply()
        {
            StartStandIn();
            string uri = "http://127.0.0.1:" + StandInPort + "/";
            cAlveZoSigXML lic = new cAlveZoSigXML { ServerURI = uri, CompanyName = "Company1", UserName = "jane", Type = "Developer" };
            // floating is a private field, so Support.Field reads it and Support.Call invokes its
            // method by name.
            object floating = Field<object>(lic, "floating");

            Assert.Equal("No license of the requested type is available", Call(floating, "GetLicenseFileFromServer", lic));
            Assert.Equal("No license of the requested type is available", lic.CheckInLicense("jane", uri, lic));
        }

        /// <summary>
        /// An unencrypted 'Incompatible request received' reply makes the client resend the same
        /// request with '_' in place of '|', and the reply to that retry is returned as it stands.
        /// </summary>
        [Fact]
        public void IncompatibleReplyMakesTheClientRetryWithTheOldDelimiter()
        {
            RecordingServer server = RecordingServer.Start("Incompatible request received");
            cAlveZoSigXML lic = new cAlveZoSigXML { Expiration = new DateTime(2027, 3, 1) };
            string computer = lic.getComputerName();
            Assert.Equal("Incompatible request received", lic.CheckInLicense("jane", "http://127.0.0.1:" + RecordingPort + "/", lic));
            // Both requests carry the command, user, this computer and the expiry as yyyy-MM-dd in
            // that order, and no third request follows.
            Assert.Equal(new[] { "CheckInLicense|jane|" + computer + "|2027-03-01", "CheckInLicense_jane_" + computer + "_2027-03-01" },
                server.Requests);
        }

        /// <summary>
        /// The text mixes ASCII punctuation with ½ and §, so the round trip also checks that
        /// characters outside ASCII survive.
        /// </summary>
        [Fact]
        public void RijndaelSimpleDecryptsWhatItEncrypts()
        {
            Assert.Equal("TRUE%#&½§", RijndaelSimple.Decrypt(RijndaelSimple.Encrypt("TRUE%#&½§")));
        }

        /// <summary>
        /// Deleting Settings.xml first starts from an empty store, and KeepSettings puts the real
        /// file back afterwards.
        /// </summary>
        [Fact]
        public void SettingsKeepTheirTypedValuesThroughSaveAndLoad()
        {
            KeepSettings(() =>
            {
                File.Delete(SettingsFile);
                CommonApplicationData settings = new CommonApplicationData(@"briberix\SimTecc", "Licensing");
                // With no file nothing is loaded, and Save refuses while nothing has been added.
                Assert.False(settings.IsLoaded);
                Assert.False(settings.Save());
                Assert.True(settings.Add("Flag", true));
                // Add refuses an existing key and keeps the first value, so Flag stays true;
                // SetValue is what replaces a value.
                Assert.False(settings.Add("Flag", false));
                settings.Add("Ratio", 1.5);
                settings.Add("Count", 7);
                settings.Add("Name", "first");
                settings.SetValue("Name", "server");
                settings.Add("Gone", 1);
                Assert.True(settings.Remove("Gone"));
                Assert.True(settings.Save());

                CommonApplicationData loaded = new CommonApplicationData(@"briberix\SimTecc", "Licensing");
                bool flag;
                double ratio;
                int count, notANumber;
                string name, gone;
                Assert.True(loaded.IsLoaded);
                Assert.True(loaded.GetValue("Flag", out flag) && flag);
                Assert.True(loaded.GetValue("Ratio", out ratio) && ratio == 1.5);
                Assert.True(loaded.GetValue("Count", out count) && count == 7);
                Assert.True(loaded.GetValue("Name", out name) && name == "server");
                // A typed read that does not convert, such as Name's 'server' read as int, fails
                // and hands back the default given; a removed key does the same.
                Assert.False(loaded.GetValue("Name", out notANumber, 5));
                Assert.Equal(5, notANumber);
                Assert.False(loaded.GetValue("Gone", out gone, "default"));
                Assert.Equal("default", gone);
            });
        }
    }
}
