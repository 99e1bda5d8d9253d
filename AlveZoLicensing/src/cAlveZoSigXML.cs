/*
 * Reads, checks, requests and signs XML license files for the current machine and Windows user.
 * isValid(filename) serializes work across processes with a named semaphore. It then loads the
 * file through loadlicensefile and loadxmlfile, which fill the shared xmldoc field and the string
 * fields, and runs Validate. If validation fails it falls back to GetOneDayLicense and GetLicense,
 * which get license XML from a server through cFloatingLicenseHandling (passed this object) and
 * write it to the per-user application data folder. Because Validate and IsValid read whatever
 * xmldoc and expiration last received, a load must come before any validation. Server host, port
 * and checkout defaults come from a lazily created CommonApplicationData store, and the signing
 * methods build license XML and sign it with a machine-store RSA key.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml;
using System.Diagnostics; 
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;

namespace AlveZo
{
    [Guid("DFD347BD-9944-418a-936F-37170AE22122")]
    public class cAlveZoSigXML : IManagedInterface
    {
        /// <summary>
        /// Validate returns these, and isValid/isValid() store the result in m_licensestate.
        /// Validate reports a past expiry date as LicTimestampDiffers and a failed server check as
        /// LicUsernameDiffers, so callers must map values by code path rather than by name.
        /// </summary>
        public enum ValidationResult
        {
            LicValid = 0,
            LicNotValid = 1,
            LicPublicKeyNotLoaded = 2,
            LicNoSignatureFound = 3,
            LicFileCouldNotBeLoaded = 4,
            LicExpired = 5,
            LicTimestampDiffers = 6,
            LicUsernameDiffers = 7
        }
        
        /// <summary>
        /// Result of IsValid(filename, isCallerDebug): NoDebug means the license checked out but a
        /// debug caller holds a type other than "Developer".
        /// </summary>
        public enum LicenseStatus
        {
            Ok = 0,
            NotOk = 1,
            NoDebug = 2
        }
        
        private const int LicenseTimerIntervall = 15;
        /// <summary>
        /// Validate sets this to false on entry and to true only on its LicValid path, and
        /// HasExpired clears it. While it is true, GetLicense returns true without contacting the
        /// server.
        /// </summary>
        public bool valid;
        
        /// <summary>
        /// Keeps the handle to the named "process running" semaphore open for this object's
        /// lifetime after a successful isValid, so other code can detect it by name.
        /// </summary>
        private Semaphore LicensSem;

        
        
        /// <summary>
        /// Last Validate result. Before any validation it holds the enum default 0, which is
        /// LicValid.
        /// </summary>
        private ValidationResult m_licensestate;
        public ValidationResult LicenseState
        {
            get { 
                return m_licensestate; 
            }
        }

        /// <summary>
        /// Filled from the expires element by loadxmlfile or set to now plus days by GetLicense.
        /// Validate and HasExpired compare only its Date part, and SaveXMLFile writes it as
        /// yyyy-MM-dd.
        /// </summary>
        private DateTime expiration;
        public DateTime Expiration
        {
            get { return expiration; }
            set { expiration = value; }
        }


        
        /// <summary>
        /// Set from the first /license/type element, or "Developer" when that element is absent.
        /// IsValid re-reads the node from xmldoc rather than using this field.
        /// </summary>
        private string type;
        public string Type
        {
            get { return type; }
            set { type = value; }
        }


        /// <summary>
        /// Written into request files by SaveXMLFile. Validate compares the document's computerName
        /// element, not this field, against the running machine.
        /// </summary>
        private string computername;
        public string ComputerName
        {
            get { return computername; }
            set { computername = value; }
        }
        
        private string username;
        public string UserName
        {
            get { return username; }
            set { username = value; }
        }
        
        private string computerSID;
        public string ComputerSID
        {
            get { return computerSID; }
            set { computerSID = value; }
        }

        
        private string companyname;
        public string CompanyName
        {
            get { return companyname; }
            set { companyname = value; }
        }

        private string m_serverURI;
        public string ServerURI
        {
            get { return m_serverURI; }
            set { m_serverURI = value; }
        }
        
        /// <summary>
        /// Target of SaveSignLicenseFile. loadlicensefile sets it before loading, and
        /// getLicenseFileName sets it only when its search succeeds.
        /// </summary>
        private string licensefilename;
        public string LicenseFileName
        {
            get { return licensefilename; }
            set { licensefilename = value; }
        }
        
        /// <summary>
        /// Empty until a caller assigns it. LoadRequestFile treats an empty name as failure.
        /// </summary>
        private string requestfilename;
        public string RequestFileName
        {
            get { return requestfilename; }
            set { requestfilename = value; }
        }

        private const string licenseRequestEmail = "license.request@example.com";
        public string LicenseRequestEmail
        {
            get { return licenseRequestEmail; }
        }

        /// <summary>
        /// Created on the first isValid call. Its name makes it a single system-wide semaphore with
        /// count 1, so license loading and checkout run one at a time across processes.
        /// </summary>
        private Semaphore licenseCheckOutSemaphore = null;
        /// <summary>
        /// Set by GetLicense to the creation time of the freshly created license file, formatted
        /// "yyyy-MM-dd HH:mm:ss", and exposed for code that receives this object.
        /// </summary>
        private string fileCreationTimestamp = null;
        public string FileCreationTimestamp
        {
            get { return fileCreationTimestamp; }
            set { fileCreationTimestamp = value; }
        }

        
        /// <summary>
        /// Null until ValidateCommonApplicationData first runs. Every settings property goes
        /// through that method before touching it.
        /// </summary>
        private CommonApplicationData commonAppData;
        /// <summary>
        /// Shared parsed document. loadxmlfile and IsLicenseACopy replace it with a new instance.
        /// GetLicense calls LoadXml on the existing instance, so it must already be non-null there.
        /// </summary>
        private XmlDocument xmldoc;
        /// <summary>
        /// Each member's ordinal indexes defaultCommonAppData, so the member order must match the
        /// array order and a new setting needs an entry at the same position in both.
        /// </summary>
        private enum CommonApplicationDataName
        {
            AutoCheckOutLicenseType,
            AutoCheckOutTomorrow,
            FloatingCheckOutDuration,
            Server,
            ServerPort,
        }
        /// <summary>
        /// Defaults for the settings store, keyed by the enum names. Value types are string, bool,
        /// int, string and int, matching the conversions in the property getters.
        /// </summary>
        private readonly KeyValuePair<string, object>[] defaultCommonAppData = new KeyValuePair<string, object>[]
        { 
            new KeyValuePair<string, object>((CommonApplicationDataName.AutoCheckOutLicenseType.ToString()), "Developer"),
            new KeyValuePair<string, object>((CommonApplicationDataName.AutoCheckOutTomorrow.ToString()), false),
            new KeyValuePair<string, object>((CommonApplicationDataName.FloatingCheckOutDuration.ToString()), 1),
            new KeyValuePair<string, object>((CommonApplicationDataName.Server.ToString()), "127.0.0.1"),
            new KeyValuePair<string, object>((CommonApplicationDataName.ServerPort.ToString()), 5050)
        };
        /// <summary>
        /// Carries out the server protocol. It is always handed this object, so the properties set
        /// just before each call form its input.
        /// </summary>
        private cFloatingLicenseHandling floating = new cFloatingLicenseHandling();
        /// <summary>
        /// 20000 ms, so isValid waits at most 20 seconds for another process to release the
        /// checkout semaphore.
        /// </summary>
        private readonly int LicenseCheckoutSemaphoreTimeout = 20000; // ms

        /// <summary>
        /// Empty strings rather than null keep LoadRequestFile's Length check from throwing.
        /// </summary>
        public cAlveZoSigXML()
        {
            licensefilename = "";
            requestfilename = "";
            valid = false;
        }

        /// <summary>
        /// Creates the store on first use. If it did not load, it either seeds every default
        /// (getters and setters) or returns false (the save path). The load check only runs on the
        /// call that creates the store; after that every call returns true, even when an earlier
        /// false left an unloaded store without defaults.
        /// </summary>
        private bool ValidateCommonApplicationData(bool defaultOnFailure=true)
        {
            if (commonAppData == null)
            {
                commonAppData = new CommonApplicationData(@"briberix\SimTecc", "Licensing", true);
                if (!commonAppData.IsLoaded)
                {
                    if (defaultOnFailure)
                    {
                        foreach (KeyValuePair<string, object> kvp in defaultCommonAppData)
                        {
                            commonAppData.Add(kvp.Key, kvp.Value);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Writes one flat license element whose child names must match those loadxmlfile reads. No
        /// XML declaration is written, it always returns true, and any I/O failure surfaces as an
        /// exception.
        /// </summary>
        private bool SaveXMLFile(string filename)
        {
            XmlTextWriter textWriter = new XmlTextWriter(filename, null);
            // opens the document
            textWriter.Formatting = Formatting.Indented;

            // creates the document
            textWriter.WriteStartElement("license");
            textWriter.WriteElementString("Product", "SimTecc");
            textWriter.WriteElementString("computerName", computername);
            textWriter.WriteElementString("computerSID", computerSID);
            textWriter.WriteElementString("userName", username);
            textWriter.WriteElementString("companyName", companyname);
            textWriter.WriteElementString("ServerURI", ServerURI);
            textWriter.WriteElementString("FileDate", DateTime.Now.ToString("yyyy-MM-dd"));
            // Same yyyy-MM-dd format that Convert.ToDateTime in loadxmlfile parses back, so a
            // round trip keeps the date and drops the time.
            textWriter.WriteElementString("expires", expiration.ToString("yyyy-MM-dd"));
            textWriter.WriteElementString("type", type);
            textWriter.WriteEndElement();
            textWriter.Close();
            return true;
        }

        /// <summary>
        /// When isXmlText is true, the filename argument holds XML text instead of a path.
        /// XmlResolver is null so no external resources are fetched. A missing required element
        /// makes the [0] index return null and InnerText throw, so the method returns false; fields
        /// assigned before that element keep their new values and the rest keep older ones.
        /// </summary>
        private bool loadxmlfile(string filename, bool isXmlText = false) 
        {
            bool retVal = true;
            try
            {
                xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                if (isXmlText)
                    xmldoc.LoadXml(filename);
                else
                    xmldoc.Load(filename);
                computername = xmldoc.GetElementsByTagName("computerName")[0].InnerText;
                computerSID = xmldoc.GetElementsByTagName("computerSID")[0].InnerText;
                username = xmldoc.GetElementsByTagName("userName")[0].InnerText;
                companyname = xmldoc.GetElementsByTagName("companyName")[0].InnerText;
                expiration = Convert.ToDateTime(xmldoc.GetElementsByTagName("expires")[0].InnerText);

                // Absolute path: the root element must be named license, and only its first type
                // child is read.
                XmlNode node = xmldoc.SelectSingleNode("/license/type[1]");
                if (node != null)
                    type = node.InnerText;
                else
                    type = "Developer";
            }
            catch (Exception)
            {
                retVal = false;
            }
            // ServerURI is optional and handled apart from the required elements, so its absence
            // does not fail the load. After a failed Load, xmldoc is an empty document and this
            // step also falls back to "1".
            try
            {
                ServerURI = xmldoc.GetElementsByTagName("ServerURI")[0].InnerText;
            }
            catch
            {
                ServerURI = "1";
            }
            return retVal;
        }

        /// <summary>
        /// The path is recorded before loading, so licensefilename names the file even when the
        /// load fails.
        /// </summary>
        private bool loadlicensefile(string filename)
        {
            licensefilename = filename;
            return loadxmlfile(licensefilename);
        }

        // Get license filename from windows registry
        private string GetLicenseFilenameFromRegistry()
        {
            // CreateSubKey opens or creates the key, so reading also creates an empty key when
            // none exists. Convert.ToString(null) gives "", so when neither the newer nor the
            // older key holds File the result is an empty string.
            RegistryKey currentUser = Registry.CurrentUser;
            // first look at new path
            RegistryKey licenseKey = currentUser.CreateSubKey(@"SOFTWARE\briberix\VELRANEX License");
            Object myVal = licenseKey.GetValue("File");
            if (myVal != null)
            {
                return Convert.ToString(myVal);
            }
            else
            {
                // try old path
                licenseKey = currentUser.CreateSubKey(@"SOFTWARE\DrasaBex\VELRANEX License");
                return Convert.ToString(licenseKey.GetValue("File"));
            }
        }


        // Get name of license file

        private string getLicenseFileName() 
        {
                // Search order: the registry path if it is non-empty and exists, then license.xml
                // in two application-data subfolders, the application directory, its parent and
                // the system directory. When none exists it returns "" without updating
                // licensefilename.
                string filename;
                string path = "";
                // Try to resolve where to found license.xml from the registry

                filename = GetLicenseFilenameFromRegistry();

                if (filename == "" || !(File.Exists(filename)))
                {
                    filename = "license.xml";
                    
                    path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\maximatecc\";

                    if (!(File.Exists(path + filename)))
                    {
                        path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CrossControl\";
                        if (!(File.Exists(path + filename)))
                        {
                            
                            // look in application dir
                            path = AppDomain.CurrentDomain.BaseDirectory;

                            if (!(File.Exists(path + filename)))
                            {

                                // look in parent dir of application
                                path = path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar));
                                // Example: a base directory of C:\App\bin\ loses its trailing
                                // separator to become C:\App\bin, then this line keeps everything
                                // up to and including the last separator, giving C:\App\.
                                path = path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                                if (!(File.Exists(path + filename)))
                                {
                                    // look in system dir
                                    path = Environment.SystemDirectory + @"\";
                                    if (!(File.Exists(path + filename)))
                                    {
                                        // App is running as a service and no license file can be found
                                        return "";
                                    }
                                }
                            }
                        }

                    }

                }
            // path stays "" when the registry file was found, so the result is the registry value
            // unchanged.
            licensefilename = path + filename;
            return licensefilename;
        }



        // Sign the xml file with the private key which is kept in the key container
        private XmlDocument SignXMLDoc(XmlDocument xmldoc)
        {
            // Set up CSP parameters to access the key container
            CspParameters cspParams = new CspParameters(1);
            // Provider type 1 is the full RSA provider. Using the machine store and a fixed
            // container name means every user on the machine signs with the same key container,
            // and without UseExistingKey a missing container is created with a new key pair.
            cspParams.Flags = CspProviderFlags.UseMachineKeyStore;

            cspParams.KeyContainerName = "AlveZo";
            cspParams.KeyNumber = (int)KeyNumber.Signature;
            


            // Create RSA crypto provider to sign the doc
            RSACryptoServiceProvider Key = new RSACryptoServiceProvider(cspParams);
            
            // Create a SignedXml object
            SignedXml signedXml = new SignedXml(xmldoc);
            
            // Add the key to the SignedXml document.
            signedXml.SigningKey = Key;
            // Inclusive canonical XML without comments. The verifier reads this method from the
            // signature, so it must stay a method SignedXml supports.
            signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
            // Create a reference to be signed.
            
            Reference reference = new Reference("");
            // The empty URI covers the whole document, and the enveloped transform leaves out the
            // Signature element itself, so appending it below does not break the digest.
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform(false));
            signedXml.AddReference(reference);
            
            // Compute the signature.
            signedXml.ComputeSignature();

            // Get the XML representation of the signature 
            // and save it to an XmlElement object.
            XmlElement xmlDigitalSignature = signedXml.GetXml();
            
            // Append the element to the XML document.
            xmldoc.DocumentElement.AppendChild(xmlDigitalSignature);
            
            // The same instance passed in, now with the Signature element as the last child of the
            // root.
            return xmldoc;
        }


        // sign the xml file with the private key which is kept in the key container
        private void SignXMLFile(string licensefilename)
        {

            // load the file
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            // The file must already exist and parse. SaveSignLicenseFile writes it first.
            xmldoc.Load(licensefilename);
            
            xmldoc = SignXMLDoc(xmldoc);
            XmlTextWriter textWriter = new XmlTextWriter(licensefilename, null);
            textWriter.Formatting = Formatting.Indented;
            // The writer overwrites the file just read. Flush and Close in finally release the
            // file even if WriteTo throws.
            try
            {
                xmldoc.WriteTo(textWriter);
            }
            finally
            {
                textWriter.Flush();
                textWriter.Close();
            }
            return;
        }
 

        /// <summary>
        /// Shifts printable ASCII 33..126 by 47 with wraparound over 94 values, which makes it its
        /// own inverse: 'A' (65) becomes 112 'p', and 112+47=159 wraps to 65 'A'. Characters
        /// outside that range, such as a newline, are also shifted but do not round-trip.
        /// </summary>
        char Rot47(char chr)
        {
            int num;
            if (chr == ' ') return ' ';
            num = (int)chr;
            num += 47;
            if (num > 126) num = num - 94;
            if (num < 33) num = num + 94;
            return (char)num;
        }

        /// <summary>
        /// Applies the character version to each character in order, so applying it twice restores
        /// any string made only of printable ASCII and spaces.
        /// </summary>
        private string Rot47(string str)
        {

            // to encrypt the key is transformed using the self-inverse transform ROT47.
            //see http://msdn2.microsoft.com/en-us/library/system.security.cryptography.xml.rsakeyvalue.aspx
            // The inverse transform has to be applied when using the key

            string str47 = "";
            char[] chr = str.ToCharArray();
            foreach (char c in chr)
            {
                str47 += Rot47(c).ToString();
            }

            return str47;
        }


        // method to check validity of IP address
        private bool IsIP(string IP)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(IP, @"\b((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$\b");
        }


        /// <summary>
        /// With AutoCheckOutTomorrow false, days is 0 and the expiry is today, which Validate still
        /// accepts because it compares dates with &gt;=. A value of 1 lasts through tomorrow.
        /// </summary>
        private bool GetOneDayLicense()
        {
            int days = AutoCheckOutTomorrow ? 1 : 0;
            return GetLicense(days, "User1", "Company1", AutoCheckOutLicenseType);            
        }


        /// <summary>
        /// Only runs the server check when the configured host resolves to a dotted IPv4 string. An
        /// "Unknown host" result or an IPv6 first address makes it return false.
        /// </summary>
        private bool CheckLicenseValiditiyWithServer()
        {
            string licenseFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\maximatecc\license.xml";
            if (!(File.Exists(licenseFilePath)))
            {
                licenseFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CrossControl\license.xml";
            }

            string ip = GetLicServIP();
            if (IsIP(ip))
            {
                // ServerURI and CompanyName are set on this object first because floating receives
                // the object itself.
                string port = LicenserServerPort.ToString();
                // temporay set URI, time critical function, test server will reject this request due to no abbility to validate...
                ServerURI = GetServerURI(ip, port);
                // temporary fix...
                CompanyName = "Company1";

                string filename = licenseFilePath;

                try
                {
                    return this.floating.CheckLicenseValidityWithServer(this);
                }
                catch (Exception)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when license.xml exists in the first subfolder (or in the second when the
        /// first has none) and the registry path is exactly that string. Equals is case-sensitive,
        /// so a path differing only in case gives false.
        /// </summary>
        public bool IsFloating()
        {
            string licenseFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\maximatecc\license.xml";
            string actualPath = GetLicenseFilenameFromRegistry();

            bool isTenantLicense = File.Exists(licenseFilePath);
            if (!(isTenantLicense))
            {
                licenseFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CrossControl\license.xml";
                isTenantLicense = File.Exists(licenseFilePath);
            }
            return licenseFilePath.Equals(actualPath) && isTenantLicense;
        }

        /// <summary>
        /// A license expiring today is not expired. Only the expired branch changes state, by
        /// clearing valid.
        /// </summary>
        public bool HasExpired()
        { 
            if (this.expiration.Date >= DateTime.Now.Date)
            {
                return false;
            }
            else
            {
                valid = false;
                return true;
            }
        }

        // Validates the license xmldoc file. 
        // The licensed file must be verified with the public keyfile
        // The key values in the licensed file must be compared with the
        // actual values of the runtime system where the program are executed
        private ValidationResult Validate(bool checkWithServer)
        {
            // Cleared first so that every early return leaves the object marked invalid.
            valid = false;

            string str47 = "k#$pz6J'2=F6mk|@5F=FDmK#>Epv5y27{D`9t^9y4s\"GhF`*$K:&d=%GB2{}7Ex2H^f23_?r=)^KHBBt4K(=a5+bGs_Ddzb?3|FBbB{J7wce_<=!>*cap?E~_5z`;%x{s\"4{99uHC~>y89Ia#d|2=#<AJ;HIAa:c~f\"=*`a*!`EI({d`$B)uEb4p+&>#h9@@|lk^|@5F=FDmktIA@?6?Emp\"pqk^tIA@?6?Emk^#$pz6J'2=F6m";
            // The transformed string is the RSA public key in XML form loaded below. Applying
            // Rot47 here undoes the transform used to store it.
            str47 = Rot47(str47);

            string computername, xmlString;

            RSACryptoServiceProvider Key = new RSACryptoServiceProvider();
            SignedXml signedXml;

            try
            {

                // Check computername of the license file
                computername = getComputerName().ToLower();
                xmlString = xmldoc.GetElementsByTagName("computerName")[0].InnerText.ToLower();
                if (computername != xmlString)
                {
                    return ValidationResult.LicNotValid;
                }
            }
            catch (Exception)
            {
                return ValidationResult.LicFileCouldNotBeLoaded;
            }


            // If FromXmlString rejects the key text, the result is LicPublicKeyNotLoaded.
            try
            {
                // Load the FromXmlString string into the Key object.
                Key.FromXmlString(str47);
                // Create a new SignedXml object/ to check the file
                signedXml = new SignedXml(xmldoc);
            }
            catch (Exception)
            {
                return ValidationResult.LicPublicKeyNotLoaded;
            }

            try
            {
                // Get the XML Signature node/signed node and load it into the signedXml and find the reference node
                XmlNode nodeList = xmldoc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0];
                signedXml.LoadXml((XmlElement)nodeList);
            }
            catch (Exception)
            {
                return ValidationResult.LicNoSignatureFound;
            }

            // Verify the signature of the signed XML.
            if (signedXml.CheckSignature(Key))
            {
                // check the date
                if (this.expiration.Date >= DateTime.Now.Date)
                {
                    // Both callers in this class pass false, so the server check is skipped on
                    // those paths.
                    if (checkWithServer && this.IsFloating())
                    {
                        if(!CheckLicenseValiditiyWithServer())
                        {
                            return ValidationResult.LicUsernameDiffers;
                        }
                    }
                    
                    valid = true;
                    // Save filename in registry
                    string filename = getLicenseFileName();
                    SaveLicenseFilenameToRegistry(filename);

                    return ValidationResult.LicValid;
                }
                else
                    return ValidationResult.LicTimestampDiffers;
            }
            else
                return ValidationResult.LicNotValid;
        }

        /// <summary>
        /// Sets Expiration and ensures the folder before the valid check, so those side effects
        /// happen even when it returns early. Every server failure path that it handles deletes the
        /// placeholder file before returning false.
        /// </summary>
        public bool GetLicense(int days, string userName, string companyName, string type)
        {
            Expiration = DateTime.Now.AddDays(days);
            DirectoryInfo dir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\maximatecc");
            // Folder creation errors are ignored here. A folder that still does not exist makes
            // the Create call below throw instead.
            try
            {
                if (!dir.Exists)
                {
                    dir.Create();
                }
            }
            catch (Exception)
            {
            }

            // Create the license file, or rewrite over a present one

            // Create a checked-out timestamp
            string filename = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\maximatecc\license.xml";
            FileInfo file = new FileInfo(filename);
            

            if (valid)
            {
                return true;
            }

            // Create truncates any existing license to zero bytes so its creation time can be
            // captured. IsLicenseACopy deletes a zero-length file it finds.
            using (FileStream licstream = file.Create())
            {
                DateTime fileDate = file.CreationTime;
                FileCreationTimestamp = fileDate.ToString(@"yyyy-MM-dd HH:mm:ss");
                // Closed at once so the XmlTextWriter below can open the same path. The using
                // block still disposes the stream.
                licstream.Close();
                filename = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\maximatecc\license.xml";


                // Request new license from the server                
                string ip = GetLicServIP();
                // A null host setting or a failed DNS lookup means no server can be reached.
                if (String.IsNullOrEmpty(ip) || string.Equals(ip, "Unknown host"))
                {
                    file.Delete();
                    return false;
                }
                // A host whose first resolved address is not dotted IPv4 takes the else branch and
                // returns false.
                if (IsIP(ip))
                {
                    string port = LicenserServerPort.ToString();
                    ServerURI = GetServerURI(ip, port);
                    UserName = userName;
                    CompanyName = companyName;
                    Type = type;
                    string xmlResponse = filename;

                    try
                    {
                        // null or an empty reply, or any exception from the request, counts as a
                        // failed checkout.
                        xmlResponse = floating.GetLicenseFileFromServer(this);
                        if (String.IsNullOrEmpty(xmlResponse))
                        {
                            file.Delete();
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        file.Delete();
                        return false;
                    }
                    // The server's known error replies are compared as exact, case-sensitive text.
                    // Each shows a blocking message box, so this path needs an interactive
                    // session.
                    if (xmlResponse.Equals("No license of the requested type is available"))
                    {
                        MessageBox.Show("No '" + Type + "' license is available. Please contact your retailer for additional licenses or choose another type.",
                           "Check out failed",
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Hand);
                        file.Delete();
                        return false;
                    }
                    if (xmlResponse.Equals("Incompatible request received"))
                    {
                        MessageBox.Show("Unable to check out license, incompatible request sent to server.",
                           "Check out failed",
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Hand);
                        file.Delete();
                        return false;
                    }
                    if (xmlResponse.StartsWith("illegal character"))
                    {
                        MessageBox.Show("Unable to check out license, " + xmlResponse,
                           "Check out failed",
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Hand);
                        file.Delete();
                        return false;
                    }
                    // Reuses the existing xmldoc instance. Text that is not well-formed XML makes
                    // LoadXml throw out of this method to the caller.
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(xmlResponse);
                    // Overwrites the zero-length placeholder with the indented server document.
                    XmlTextWriter textWriter = new XmlTextWriter(filename, null);
                    textWriter.Formatting = Formatting.Indented;
                    try
                    {
                        xmldoc.WriteTo(textWriter);
                    }
                    finally
                    {
                        textWriter.Flush();
                        textWriter.Close();
                    }

                    try
                    {
                        Thread.Sleep(1000); // Ensuring file timestamps
                    }
                    catch (Exception) {}
                    
                    try
                    {
                        // Reloading fills the fields and licensefilename from the written file.
                        // Errors here are swallowed and the method still returns true, so the
                        // result does not confirm the file validated.
                        LoadLicenseFile(filename);

                        SaveLicenseFilenameToRegistry(filename);
                    }
                    catch(Exception)
                    {

                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Delegates to floating, passing an explicit user, URI and license object rather than this
        /// object's fields.
        /// </summary>
        public string CheckInLicense(string username, string serverURI, cAlveZoSigXML lic)
        {
            
            return this.floating.CheckInLicense(username, serverURI, lic);
        }

        private string GetServerURI(string ipAddress, string port)
        {
            return "http://" + ipAddress + ":" + port + "/";
        }

        /// <summary>
        /// Reads the setting by the enum ordinal's key and falls back to the stored default
        /// "Developer" when the store has no value. The setter only calls SetValue, and
        /// SaveCommonApplicationData is the method here that calls Save.
        /// </summary>
        public string AutoCheckOutLicenseType
        {
            get
            {
                ValidateCommonApplicationData();

                string type;
                commonAppData.GetValue(defaultCommonAppData[(int)CommonApplicationDataName.AutoCheckOutLicenseType].Key, out type, defaultCommonAppData[(int)CommonApplicationDataName.AutoCheckOutLicenseType].Value.ToString());
                return type;
            }

            set
            {
                ValidateCommonApplicationData();
                commonAppData.SetValue(defaultCommonAppData[(int)CommonApplicationDataName.AutoCheckOutLicenseType].Key, value);
            }
        }

        /// <summary>
        /// Same pattern as above. The bool default is converted with Convert.ToBoolean, and
        /// GetOneDayLicense turns true into 1 day.
        /// </summary>
        public bool AutoCheckOutTomorrow
        {
            get
            {
                ValidateCommonApplicationData();

                bool tomorrow;
                commonAppData.GetValue(defaultCommonAppData[(int)CommonApplicationDataName.AutoCheckOutTomorrow].Key, out tomorrow, Convert.ToBoolean(defaultCommonAppData[(int)CommonApplicationDataName.AutoCheckOutTomorrow].Value));
                return tomorrow;
            }

            set
            {
                ValidateCommonApplicationData();
                commonAppData.SetValue(defaultCommonAppData[(int)CommonApplicationDataName.AutoCheckOutTomorrow].Key, value);
            }
        }

        /// <summary>
        /// Checkout length in days, defaulting to 1 through Convert.ToInt32 on the stored default.
        /// </summary>
        public int FloatingLicenseCheckOutDuration
        {
            get
            {
                ValidateCommonApplicationData();

                int days;
                commonAppData.GetValue(defaultCommonAppData[(int)CommonApplicationDataName.FloatingCheckOutDuration].Key, out days, Convert.ToInt32(defaultCommonAppData[(int)CommonApplicationDataName.FloatingCheckOutDuration].Value));
                return days;
            }

            set
            {
                ValidateCommonApplicationData();
                commonAppData.SetValue(defaultCommonAppData[(int)CommonApplicationDataName.FloatingCheckOutDuration].Key, value);
            }
        }

        /// <summary>
        /// Host name or IP of the license server, defaulting to 127.0.0.1. GetLicServIP resolves
        /// it.
        /// </summary>
        public string LicenseServer
        {
            get
            {
                ValidateCommonApplicationData();

                string server;
                commonAppData.GetValue(defaultCommonAppData[(int)CommonApplicationDataName.Server].Key, out server, defaultCommonAppData[(int)CommonApplicationDataName.Server].Value.ToString());
                return server;
            }

            set
            {
                ValidateCommonApplicationData();
                commonAppData.SetValue(defaultCommonAppData[(int)CommonApplicationDataName.Server].Key, value);
            }
        }

        /// <summary>
        /// Defaults to 5050. Callers turn it to text and pass it to GetServerURI.
        /// </summary>
        public int LicenserServerPort
        {
            get
            {
                ValidateCommonApplicationData();
                int port;
                commonAppData.GetValue(defaultCommonAppData[(int)CommonApplicationDataName.ServerPort].Key, out port, Convert.ToInt32(defaultCommonAppData[(int)CommonApplicationDataName.ServerPort].Value));
                return port;
            }

            set
            {
                ValidateCommonApplicationData();
                commonAppData.SetValue(defaultCommonAppData[(int)CommonApplicationDataName.ServerPort].Key, value);
            }
        }

        /// <summary>
        /// Passes defaultOnFailure false so that, when this call creates the store, an unloaded
        /// store is not saved.
        /// </summary>
        public bool SaveCommonApplicationData()
        {
            return ValidateCommonApplicationData(false) ? commonAppData.Save() : false;
        }

        /// <summary>
        /// Returns null when no server host is configured. Otherwise it returns the resolved
        /// address text.
        /// </summary>
        public string GetLicServIP()
        {
            string hostName = LicenseServer;

            if (String.IsNullOrEmpty(hostName))
            {
                return null;
            }

            string ip = GetLicServIP(hostName);
            return ip;
        }
        /// <summary>
        /// An IPv4 string is returned unchanged. A host name gives its first DNS address (possibly
        /// IPv6), "" for an empty address list, or "Unknown host" when the lookup throws.
        /// </summary>
        public string GetLicServIP(string hostName)
        {

            string foundip = "";
            string myHost = hostName;
            System.Net.IPAddress[] iP = null;
            if (!IsIP(myHost))
            {
                try
                {
                    iP = System.Net.Dns.GetHostAddresses(myHost);
                    foreach (System.Net.IPAddress ip in iP)
                    {
                        foundip = ip.ToString();
                        break;// with the first, as there may be mulitple ip adresses connected to the hostname
                    }
                
                }
                catch (Exception)
                {                
                    return "Unknown host";
                }
            }
            else
            {
                foundip = myHost;
            }
            return foundip;

        }
        public string GetHostName(string ip)
        {
            try
            {
                int index = ip.IndexOf(':');

                ip = ip.Remove(index);
                System.Net.IPAddress hostIP = System.Net.IPAddress.Parse(ip);
                System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry(hostIP);
                return host.HostName;
            }
            catch (Exception)
            {
                return "Unknown host";
            }
        }

        /// <summary>
        /// Signs in memory with the machine key container and returns the whole document, Signature
        /// included, as unindented text.
        /// </summary>
        public string SignXMLString(string xml)
        {
            // load the file
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xml);
            xmldoc = SignXMLDoc(xmldoc);
            return xmldoc.InnerXml;
        }
        /// <summary>
        /// Writes only the newer registry location, creating the key if needed.
        /// GetLicenseFilenameFromRegistry reads that location first.
        /// </summary>
        public void SaveLicenseFilenameToRegistry(string filename)
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey licenseKey = currentUser.CreateSubKey(@"SOFTWARE\briberix\VELRANEX License");
            licenseKey.SetValue("File", filename);
        }

        /// <summary>
        /// Writes the current fields to requestfilename. An empty name makes the XmlTextWriter
        /// constructor throw.
        /// </summary>
        public bool SaveRequestFile()
        {
            return SaveXMLFile(requestfilename);
        }

        /// <summary>
        /// When the search finds nothing, licensefilename keeps its previous value and that file is
        /// loaded instead. An empty value fails to load and returns false.
        /// </summary>
        public bool LoadLicenseFile()
        {
            getLicenseFileName();

            return LoadLicenseFile(licensefilename);
        }

        public bool LoadLicenseFile(string filename)
        {
            return loadlicensefile(filename);
        }

        public bool LoadRequestFile()
        {
            if (requestfilename.Length == 0)
                return false;
            return loadxmlfile(requestfilename);
        }

        /// <summary>
        /// Parses the given XML text and returns the document's OuterXml, or "" if a required
        /// element is missing. On that partial failure xmldoc still holds the parsed document.
        /// </summary>
        public string LoadRequestFileString(string xml)
        {
            if (!loadxmlfile(xml, true))
                return "";
            return xmldoc.OuterXml;
        }

        /// <summary>
        /// Order matters: the fields are written first, then the file is re-read and signed, so the
        /// signature covers exactly the values just written.
        /// </summary>
        public void SaveSignLicenseFile()
        {
            SaveXMLFile(licensefilename);
            SignXMLFile(licensefilename);
        }

        /// <summary>
        /// Returns true only when the first-subfolder license.xml exists, is non-empty, parses, and
        /// names a different machine or Windows user (compared case-insensitively). It replaces
        /// xmldoc, computername, username and ServerURI as a side effect.
        /// </summary>
        public bool IsLicenseACopy()
        {
            string username, computername, filename;

            computername = getComputerName();
            username = getUserName();

            filename = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\maximatecc\license.xml";

            if (!(File.Exists(filename))) return false;

            FileInfo fileinfo = new FileInfo(filename);
            // A zero-length file is what GetLicense leaves behind if it is interrupted, so it is
            // deleted and not treated as a copy.
            if (fileinfo.Length == 0)
            {
                File.Delete(filename);
                return false;
             }
            
            // check who the license was send to
            try
            {
                xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(@filename);
                this.computername = xmldoc.GetElementsByTagName("computerName")[0].InnerText;
                this.username = xmldoc.GetElementsByTagName("userName")[0].InnerText;
                ServerURI = LicenseServer;
            }
            catch
            {                
                return false;
            }
            if ((this.computername.ToLower() == computername.ToLower()) && (this.username.ToLower() == username.ToLower())) return false;
            return true;
        }

        public bool isValid(string filename)
        {
            bool semaphoreAccessed, retVal;
            // Shares one named semaphore with max count 1 among all instances and processes that
            // use this name.
            if (licenseCheckOutSemaphore == null)
               licenseCheckOutSemaphore = new Semaphore(1, 1, "SIMTECC_LICENSE_CHECKOUT");
            
            semaphoreAccessed = licenseCheckOutSemaphore.WaitOne(this.LicenseCheckoutSemaphoreTimeout);
            // Returns before the try block, so finally only releases a semaphore this call
            // actually acquired.
            if (!semaphoreAccessed)
            {
                MessageBox.Show("Failed to access license file, it is used by another process.",
                           "Error",
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Hand);
                return false;
            }

            try
            {

                // Load the license file
                LoadLicenseFile(filename);
                m_licensestate = Validate(false);              
              
                if (m_licensestate == ValidationResult.LicValid)
                {

                    // create a named semaphore that exists during the session to check
                    // that the app is running
                    LicensSem = new Semaphore(0, 1, "VELRANEX_License_SimTech_Process_Running");
            

                    return true;
                }

		        // The checkout result is returned directly without running Validate again, so
		        // m_licensestate keeps the failed result.
		        retVal = GetOneDayLicense();
                
                return retVal;
               

            }
            catch (Exception e)
            {
                string message = string.Format("Exception validate license.\n");
                message += string.Format("FileName: {0}\n", filename);
                message += string.Format("License state: {0}\n", m_licensestate);
                message += string.Format("Exception: \n{0}\n", e.Message);
                message += string.Format("Stack trace: \n{0}", e.StackTrace);
                MessageBox.Show(message,
                           "Error",
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Hand);
               return false;
            }
            finally
            {
                licenseCheckOutSemaphore.Release();
            }
        }

        /// <summary>
        /// Maps validity to a status. Example: a debug caller with type "Developer" or no type
        /// element gets Ok, and with type "Tester" gets NoDebug. The node is read from xmldoc,
        /// which after a fallback checkout holds the server's reply.
        /// </summary>
        public LicenseStatus IsValid(string filename, bool isCallerDebug)
        {
            if (isValid(filename))
            {
                if (!isCallerDebug)
                    return LicenseStatus.Ok;

                XmlNode node = xmldoc.SelectSingleNode("/license/type[1]");

                if (node != null)
                {
                    if (node.InnerText == "Developer")
                        return LicenseStatus.Ok;
                }
                else
                    return LicenseStatus.Ok;

                return LicenseStatus.NoDebug;
            }
            return LicenseStatus.NotOk;
        }
        /// <summary>
        /// Validates whatever is already loaded, without loading a file or taking the checkout
        /// semaphore.
        /// </summary>
        public bool isValid()
        {
            m_licensestate = Validate(false);
            if (m_licensestate == ValidationResult.LicValid)
                return true;
            else
                return false;
        }

        /// <summary>
        /// createdNew comes back false when any handle to this name is open, including this
        /// process's own LicensSem. The probe handle is closed at once so the check leaves nothing
        /// behind.
        /// </summary>
        public bool isVelvoDexRunning()
        {
            bool semaphoreAccessed;
            Semaphore Sem = new Semaphore(0, 1, "VELRANEX_License_SimTech_Process_Running", out semaphoreAccessed);
            Sem.Close();
            return !semaphoreAccessed;
        }



        /// <summary>
        /// The NetBIOS name, which Validate lowercases before comparing with the license.
        /// </summary>
        public string getComputerName()
        {
            // Return the SimTecc license computer name issued for.
            // For efficiency it should be locally cached...
            return SystemInformation.ComputerName;
        }

        public string getCompanyName()
        {            
            return CompanyName;
        }

        public string getUserName()
        {
            // Return the SimTecc license user name issued for.
            // For efficiency it should be locally cached...
            return System.Security.Principal.WindowsIdentity.GetCurrent().Name;
        }

        public DateTime getExpiryDate()
        {
            return Expiration;
        }

        /// <summary>
        /// Method to extract the computer SID used in the signature of generated license files.
        /// </summary>
        /// <returns></returns>
        public String getComputerSID()
        {
            // First source is the Group0 value under the current user's group-policy membership
            // key. A missing key makes OpenSubKey return null and the dereference throws into the
            // fallback.
            string sid = "";
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                RegistryKey policyKey = currentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Group Policy\GroupMembership");
                sid = policyKey.GetValue("Group0").ToString();
            }
            catch
            {
                try
                {
                    // Fallback: translate the machine account (host name plus "$") in the user's
                    // domain to its SID.
                    string domainName = System.Environment.UserDomainName;
                    string hostName = getComputerName();
                    System.Security.Principal.NTAccount acc = new System.Security.Principal.NTAccount(domainName, hostName + "$");
                    System.Security.Principal.SecurityIdentifier si = (System.Security.Principal.SecurityIdentifier)acc.Translate(typeof(System.Security.Principal.SecurityIdentifier));
                    sid = si.ToString();
                }
                catch
                {
                    sid = "S-1-5-21-0123456789-0800579910-3780556680";
                }
            }
            // Drops the last dash-separated part, so "S-1-5-21-1-2-3-1001" gives "S-1-5-21-1-2-3".
            // A SID string without a dash makes Substring throw, and that exception is not caught
            // here.
            string res = sid.Substring(0, sid.LastIndexOf("-"));
            return res;
        }
    }
}
