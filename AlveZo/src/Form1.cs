using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
/*
 * This generates license request files for cAlveZoSigXML
 * License requests are generated with the name of the computer and the user.
 */
namespace AlveZo
{
    public partial class Form1 : Form
    {
		#region member variables and constructor
        /// <summary>
        /// Single license object shared by every handler; its valid flag and loaded file decide
        /// which buttons are enabled and which text the labels show.
        /// </summary>
        private cAlveZoSigXML m_licensing = new cAlveZoSigXML();
        /// <summary>
        /// Path the user picked in the last successful load of a valid license; the store button
        /// copies from it, so it stays null until such a load.
        /// </summary>
        private string m_originalLicenseFile;

		/// <summary>
		/// Folder name under the roaming application data directory where a loaded license is
		/// copied as nodeLicense.xml.
		/// </summary>
		private readonly string m_companyName = "DrasaBex";
		/// <summary>
		/// Registry key segment used by UpdateValidityStatus to find the checked-out license file
		/// under HKEY_CURRENT_USER.
		/// </summary>
		private readonly string m_oldCompanyName = "briberix";

		public Form1()
		{
			InitializeComponent();
			// Clamp the stored duration into the spinner's range before assigning it, because
			// NumericUpDown.Value throws on out-of-range values; with the designer's 1 to 30 days,
			// a stored 45 becomes 30 and a stored 0 becomes 1.
			decimal value = m_licensing.FloatingLicenseCheckOutDuration;
			value = value < numericUpDownFloatingDuration.Minimum ? numericUpDownFloatingDuration.Minimum :
				value > numericUpDownFloatingDuration.Maximum ? numericUpDownFloatingDuration.Maximum : value;
			numericUpDownFloatingDuration.Value = value;
			textBoxLicServIP.Text = m_licensing.LicenseServer;
			textBoxPort.Text = m_licensing.LicenserServerPort.ToString();
            comboBoxFloatingType.Text = m_licensing.AutoCheckOutLicenseType;
            comboBoxAutoCheckOutFloatingType.Text = m_licensing.AutoCheckOutLicenseType;

			// Must run after InitializeComponent, since it rewrites linkLabel1's text and link
			// area.
			UpdateLicenseRequestEmailLink();
		}

        /// <summary>
        /// Builds a three-part text and marks only the e-mail address as clickable. The start
        /// offset is taken from the text length before the address is appended: "Send this file
        /// to\n" is 18 characters, so for a 20-character address the link area spans characters 18
        /// to 37.
        /// </summary>
        private void UpdateLicenseRequestEmailLink()
		{
			var email = m_licensing.LicenseRequestEmail;
			linkLabel1.Text = "Send this file to\n";
			int start = linkLabel1.Text.Length;
			linkLabel1.Text += email + "\nto receive a signed license file.";
			linkLabel1.LinkArea = new LinkArea(start, email.Length);
		}
		#endregion

		#region methods attached to events
        /// <summary>
        /// Loads the license first so UpdateValidityStatus sees the current valid flag and floating
        /// state, then pre-fills the user name used for request files.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            //check if there is a valid license saved in the registry
            RefreshCurrentLicenseInfo();

			UpdateValidityStatus();

            textBox_UserName.Text = GetUserFullName();
        }

		/// <summary>
		/// Returns the display name from GetUserNameEx, cut at the first backslash, so "A\B" yields
		/// "A" and a name without a backslash is returned whole. It returns null off Windows NT and
		/// falls back to Environment.UserName when the call returns 0 or throws.
		/// </summary>
		private static string GetUserFullName()
		{
			try
			{
				if (Environment.OSVersion.Platform != PlatformID.Win32NT)
					return null;

				StringBuilder sb = new StringBuilder(1024);
				int size = sb.Capacity;
				// The buffer holds 1024 characters and size passes that capacity in; a nonzero
				// return means the name was written into sb.
				if (0 != GetUserNameEx((int)EXTENDED_NAME_FORMAT.NameDisplay, sb, ref size))
				{
					char[] separators = new char[] { '\\' };
					string[] strName = sb.ToString().Split(separators);
					return strName[0];
				}
			}
			catch
			{
				return Environment.UserName;
			}
			return Environment.UserName;
		}
		/// <summary>
		/// Win32 export from secur32.dll; returns nonzero on success and takes the buffer size in
		/// characters by reference.
		/// </summary>
		[DllImport("secur32.dll", CharSet = CharSet.Auto)]
		public extern static int GetUserNameEx(int nameFormat, StringBuilder userName, ref int userNameSize);

		/// <summary>
		/// Name formats accepted by GetUserNameEx; only NameDisplay is passed in this form.
		/// </summary>
		private enum EXTENDED_NAME_FORMAT
		{
			NameUnknown = 0,
			NameFullyQualifiedDN = 1,
			NameSamCompatible = 2,
			NameDisplay = 3,
			NameUniqueId = 6,
			NameCanonical = 7,
			NameUserPrincipal = 8,
			NameCanonicalEx = 9,
			NameServicePrincipal = 10,
			NameDnsDomain = 12
		}

        /// <summary>
        /// Replaces, not appends to, the text of the current-license label; every status message in
        /// the form goes through here or to label_LicenseState.
        /// </summary>
        private void writeLog(string msg)
        {   //show the message in the GUI
            label_CurLicenseInfo.Text = msg;
        }

		/// <summary>
		/// Reloads the license through the parameterless LoadLicenseFile, shows the verdict in the
		/// current-license label and returns the same text so callers can show it in a second
		/// label. A failed load yields "No License file found." without running verification.
		/// </summary>
		private string RefreshCurrentLicenseInfo()
		{
		    string curLicenseDesc = "No License file found.";
			if (m_licensing.LoadLicenseFile())
			{	
                curLicenseDesc = VerifyLicense();
                writeLog(curLicenseDesc);
			}
            else
            {
                writeLog(curLicenseDesc);
            }
			return curLicenseDesc;
		}

        /// <summary>
        /// Same as the parameterless version, but loads the given path and returns nothing.
        /// </summary>
        private void RefreshCurrentLicenseInfo(string licFile) {
            if (m_licensing.LoadLicenseFile(licFile)) {
                writeLog(VerifyLicense());
            } else { 
                writeLog("No License file found.");
            }
        }
		
		/// <summary>
		/// Validation order matters: the computer name and SID are filled in first if empty, then
		/// company name, user name, duration and type are checked, and the first missing value
		/// shows a message and aborts before any dialog opens. Values already assigned to
		/// m_licensing before an abort stay set.
		/// </summary>
		private void button_SaveRequestFile_Click(object sender, EventArgs e)
        {
            //get name and comp
            if (textBox_ComputerSID.Text == "")
                get_computer_sid();

            //test if the textCompName is empty. if so, abort
            m_licensing.CompanyName = textBox_CompanyName.Text;
            if (m_licensing.CompanyName == "")
            {
                MessageBox.Show("Please specify company name!", "Company name", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            //test if the textUserName is empty. if so, abort
            m_licensing.UserName = textBox_UserName.Text;
            if (textBox_UserName.Text == "")
            {
                MessageBox.Show("Please enter your username.", "Enter name", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            m_licensing.ComputerSID = textBox_ComputerSID.Text;
            m_licensing.ComputerName = textBox_ComputerName.Text;
            // test if a license duration is choosen
            DateTime dt = DateTime.Now;
            // Only SelectedIndex counts here, so text typed into the combo box that does not match
            // an item gives -1 and hits the default branch. For example, index 2 picked on the
            // 15th of a month sets expiration to the 15th three months later.
            switch (comboBox_Duration.SelectedIndex) {
                case 0: dt = dt.AddDays(7);
                    break;
                case 1: dt = dt.AddMonths(1);
                    break;
                case 2: dt = dt.AddMonths(3);
                    break;
                case 3: dt = dt.AddMonths(6);
                    break;
                case 4: dt = dt.AddYears(1);
                    break;
                // The "unlimited" item is stored as ten years from now.
                case 5: dt = dt.AddYears(10);
                    break;
                default: MessageBox.Show("Please choose license duration!", "License duration", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
            }
            m_licensing.Expiration = dt;
            // test if a license type is choosen
            m_licensing.Type = comboBox_Type.Text;
            // Type comes from Text, not SelectedIndex, so any typed value is accepted as long as
            // it is not empty.
            if (m_licensing.Type == "")
            {
                MessageBox.Show("Please choose a license type!", "License type", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            
            //suggest filename, and store in RequestFileName
            saveFileDialog1.FileName = "LicenceRq " + m_licensing.UserName + ".xml";
            // Cancelling the dialog leaves RequestFileName unchanged and writes nothing; the log
            // line appears only when SaveRequestFile returns true.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                m_licensing.RequestFileName = saveFileDialog1.FileName;
                //save the file to disk, don't add signature to request file
				if (m_licensing.SaveRequestFile())
				{
					writeLog("File saved as " + m_licensing.RequestFileName);
				}
            }
		}
			
		/// <summary>
		/// Runs isValid for its effect on LicenseState, then maps that state to text for the
		/// labels. Expiration, Type, UserName and ComputerName are read after validation, so they
		/// reflect the loaded file.
		/// </summary>
		private string VerifyLicense() {
            //do the verification, this get the "valid" result
            m_licensing.isValid();

			// check if the file is valid (or loaded at all) and if it is a copy
			var licenseState = m_licensing.LicenseState;
			// A license that passes validation but IsLicenseACopy reports as a copy is shown with
			// the same message as a user name mismatch.
			if (licenseState == cAlveZoSigXML.ValidationResult.LicValid && m_licensing.IsLicenseACopy())
			{
				licenseState = cAlveZoSigXML.ValidationResult.LicUsernameDiffers;
			}

			
			// translate state
            string curLicenseDesc = "File " + m_licensing.LicenseFileName + Environment.NewLine;
			switch (licenseState)
			{
			    case cAlveZoSigXML.ValidationResult.LicValid:
				    // Floating licenses get an extra line with the server URI; the node-locked
				    // text ends with a newline instead.
				    if (m_licensing.IsFloating())
                        curLicenseDesc += "Expiration: " + m_licensing.Expiration.ToString("yyyy-MM-dd") + Environment.NewLine +
                                          "Type: " + m_licensing.Type + Environment.NewLine +
                                          "Registered to: " + m_licensing.UserName + Environment.NewLine +
                                          "Computer: " + m_licensing.ComputerName + Environment.NewLine +
                                          "Server: " + m_licensing.ServerURI;
				    else
                        curLicenseDesc += "Expiration: " + m_licensing.Expiration.ToString("yyyy-MM-dd") + Environment.NewLine +
                                          "Type: " + m_licensing.Type + Environment.NewLine +
                                          "Registered to: " + m_licensing.UserName + Environment.NewLine +
                                          "Computer: " + m_licensing.ComputerName + Environment.NewLine;
                    break;
				case cAlveZoSigXML.ValidationResult.LicNotValid:
                    curLicenseDesc += "License contains a invalid signature! Please request a new license.";
					break;
                case cAlveZoSigXML.ValidationResult.LicPublicKeyNotLoaded:
                    curLicenseDesc += "ERROR: could not import public key.";
                    break;
                case cAlveZoSigXML.ValidationResult.LicNoSignatureFound:
                    curLicenseDesc += "License contains no signature! Please request a new license.";
                    break;
                case cAlveZoSigXML.ValidationResult.LicFileCouldNotBeLoaded:
                    curLicenseDesc += "The license file could not be loaded.";
                    break;
				case cAlveZoSigXML.ValidationResult.LicExpired:
                    curLicenseDesc += "Your license expired on " + m_licensing.Expiration.ToString("yyyy-MM-dd") + ". Please request a new license.";
					break;
                case cAlveZoSigXML.ValidationResult.LicTimestampDiffers:
                    curLicenseDesc += "Your license has expired. Please request a new license.";
                    break;
				case cAlveZoSigXML.ValidationResult.LicUsernameDiffers:
					curLicenseDesc += "Your license is not valid. Please request a new license.";
					break;
                // Any state not listed above throws, so a new ValidationResult value needs its own
                // case here or every refresh that reaches it fails.
                default:
					throw new ArgumentOutOfRangeException();
			    }
            return curLicenseDesc;
        }

		/// <summary>
		/// Blocked while a floating license is checked out and not expired; the user is sent to the
		/// floating tab to check it in first. Otherwise the chosen file is loaded, and only if
		/// loading succeeds is it copied and its copy's path recorded in the registry.
		/// </summary>
		private void button_LoadLicenseFile_Click(object sender, EventArgs e)
		{
			if (m_licensing.IsFloating() && !m_licensing.HasExpired())
			{
				if (MessageBox.Show(this, "You have a floating license checked out.\r\nYou have to check in that license to proceed.", "License information", MessageBoxButtons.OK, MessageBoxIcon.Information) == DialogResult.OK)
				{
					tabControl1.SelectTab(tabPage4);
				}
				return;
			}

			//ask the user for a license file, open it and store this path (for LoadLicenseFile)
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				//save the local path for the file
				string srcfile = openFileDialog1.FileName;

				//load the license file and do a signature verification on it
				if (m_licensing.LoadLicenseFile(openFileDialog1.FileName))
				{
					// Fixed target path under roaming application data, e.g.
					// "...\AppData\Roaming\<m_companyName>\nodeLicense.xml"; the folder is created
					// if needed and an existing copy is overwritten.
					string licFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + m_companyName + @"\nodeLicense.xml";

					//make sure it exists
					string licDir = Path.GetDirectoryName(licFile);
					if (!Directory.Exists(licDir))
						Directory.CreateDirectory(licDir);
                    
                    //copy the original loaded file there (make sure that we have the latest)
					File.Copy(srcfile, licFile, true);

					// The registry then points at the copy rather than the picked file, so the
					// parameterless reload below reads the copy.
					m_licensing.SaveLicenseFilenameToRegistry(licFile);
					
					//display whats going on on the GUI
					label_LicenseState.Text = RefreshCurrentLicenseInfo();
				}
				else
				{
					//display whats going on on the GUI
					label_LicenseState.Text = "Error: no valid license file!";
				}

				// If the license is valid, allow the storing function, otherwise disallow it
				if (m_licensing.valid==true)
				{
					// The store button and the remembered source path are set only from the valid
					// flag left by the load and reload above; an invalid file disables the button
					// but keeps any earlier path.
					button_StoreActivate.Enabled = true;
					m_originalLicenseFile = openFileDialog1.FileName;
				}
				else
				{
					button_StoreActivate.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Copies the last valid loaded file to a location the user picks and registers that copy
		/// as the license. If no valid file has been loaded, File.Copy throws on the null source
		/// and the error label is shown.
		/// </summary>
		private void button_StoreActivate_Click(object sender, EventArgs e)
		{
            //get a path for the file...
			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string licFile = saveFileDialog1.FileName;
                    
                //copy the original loaded file there (make sure that we have the latest)
                try
                {
                    File.Copy(m_originalLicenseFile, licFile, true);
                }
                catch (Exception)
                {
                    label_LicenseState.Text = "Error, could not safe file";
                    return;
                }

                // Registration and reload happen only after the copy succeeds; a failed copy
                // returns before the registry is touched.
                m_licensing.SaveLicenseFilenameToRegistry(licFile);
                RefreshCurrentLicenseInfo();
            }
		}

		/// <summary>
		/// Clearing first leaves the label empty if the reload throws before writeLog runs.
		/// </summary>
		private void button_refreshCurLicInfo_Click(object sender, EventArgs e)
		{
			// Clear license info box
			label_CurLicenseInfo.Text = "";
			RefreshCurrentLicenseInfo();
		}
		#endregion

        private void button_OK_Click(object sender, EventArgs e)
        {
			Close();
		}

        /// <summary>
        /// Opens the default mail handler with the request address and a fixed subject.
        /// Win32Exception from Process.Start is reported as a missing mail program; any other
        /// exception is swallowed.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
			try
			{
				System.Diagnostics.Process.Start("mailto:" + m_licensing.LicenseRequestEmail + "?subject=SimTecc License Request");
			}
			catch (System.ComponentModel.Win32Exception)
			{
				MessageBox.Show("No default e-mail program has been specified, please open one manually.",
					"Default e-mail program", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch (Exception)
			{
				// oh well, not much we can do
			}
        }

        /// <summary>
        /// Fills the two read-only text boxes from the license object; the request handler copies
        /// them into the request.
        /// </summary>
        private void get_computer_sid()
        {
            textBox_ComputerName.Text = m_licensing.getComputerName();
            textBox_ComputerSID.Text = m_licensing.getComputerSID();
        }
    
        private void button_computersid_Click(object sender, EventArgs e)
        {
            get_computer_sid();
        }

        /// <summary>
        /// Runs on every repaint of the request tab, so the computer name and SID are queried again
        /// each time that page is drawn.
        /// </summary>
        private void tabPage2_Paint(object sender, PaintEventArgs e)
        {
            get_computer_sid();
        }
        // License Server
        public string GetLicServIP()
        {
            // Turns the server text box into an address. An IP is returned unchanged, a host name
            // resolves to the first address DNS returns, and the value from
            // m_licensing.GetLicServIP is kept only when lookup throws or returns no addresses.
            string serverNameOrIP = textBoxLicServIP.Text;
            string LicServIP = m_licensing.GetLicServIP(serverNameOrIP);


            if (IsIP(serverNameOrIP))
            {
                LicServIP = serverNameOrIP;
            }
            else
            {
                try
                {
                    System.Net.IPAddress[] Lookupip;
                    Lookupip = System.Net.Dns.GetHostAddresses(serverNameOrIP);
                    foreach (System.Net.IPAddress ip in Lookupip)
                    {
                        LicServIP = ip.ToString();
                        break;
                    }
                }
                catch (Exception)
                {
                    // A lookup failure is reported here, and the method still returns the library
                    // value, which callers then test with IsIP.
                    MessageBox.Show(string.Format("Host unknown: {0}", serverNameOrIP), "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            return LicServIP;
        }

        private bool IsIP(string IP)
        {
            string regIP = @"\b((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$\b";
            return System.Text.RegularExpressions.Regex.IsMatch(IP, regIP);
        }

        /// <summary>
        /// Sets the floating tab for one of two states. A valid floating license shows its expiry
        /// and locks the server, port, duration and type inputs while enabling check-in; anything
        /// else, including any exception, shows "No floating license checked out." and reverses
        /// those settings.
        /// </summary>
        private void UpdateValidityStatus() {
            try
            {
                if (m_licensing.IsFloating() && m_licensing.valid == true)
                {
                    XmlDocument xmlDoc = new XmlDocument();

                    RegistryKey rkHKCU = Registry.CurrentUser;
                    // CreateSubKey opens the key, creating it if absent, so a missing key leads to
                    // a null "File" value and Load throws into the catch below.
                    RegistryKey rk = rkHKCU.CreateSubKey(@"SOFTWARE\" + m_oldCompanyName + @"\VELRANEX License");

                    string licenseFile = (string)rk.GetValue("File");
                    xmlDoc.Load(licenseFile);

                    // Reads the first "expires" element; a file without one makes the indexer
                    // return null and the NullReferenceException also falls to the catch.
                    labelValidityStatus.Text = "License checked out and valid until " + xmlDoc.GetElementsByTagName("expires")[0].InnerText + ".";
					label_LicenseState.Text = "";

                    textBoxLicServIP.Enabled = false;
                    textBoxPort.Enabled = false;
                    button_getLicense.Enabled = false;
                    buttonCheckInFloating.Enabled = true;
					numericUpDownFloatingDuration.Enabled = false;
                    comboBoxFloatingType.Enabled = false;
                }
                else
                {
                    labelValidityStatus.Text = "No floating license checked out.";

                    textBoxLicServIP.Enabled = true;
                    textBoxPort.Enabled = true;
                    button_getLicense.Enabled = true;
                    buttonCheckInFloating.Enabled = false;
					numericUpDownFloatingDuration.Enabled = true;
                    comboBoxFloatingType.Enabled = true;
                }
            }
            catch (Exception)
            {
                labelValidityStatus.Text = "No floating license checked out.";

                textBoxLicServIP.Enabled = true;
                textBoxPort.Enabled = true;
                button_getLicense.Enabled = true;
                buttonCheckInFloating.Enabled = false;
				numericUpDownFloatingDuration.Enabled = true;
                comboBoxFloatingType.Enabled = true;
            }
        }

        /// <summary>
        /// Checks out a floating license only when the resolved server is a valid IP and either no
        /// license is valid and a type is chosen, or a valid node-locked license exists and the
        /// user agrees to replace it.
        /// </summary>
        private void button_getLicense_Click(object sender, EventArgs e)
        {
            //get the address of the license server
            string LS = GetLicServIP();
            //If the outcome is not a valid IP adress don't check out a floating license
            bool IPisOk = false;
            // A valid license that is already floating matches neither condition, so clicking
            // again does nothing.
            if(IsIP(LS) && !m_licensing.valid && comboBoxFloatingType.Text != "" ) {
                IPisOk = true;
            }


            if (IsIP(LS) && m_licensing.valid && !m_licensing.IsFloating())
            {
                if (MessageBox.Show(this, "You have a valid node locked license.\r\nDo you want to change this to a floating license?", "Change license model?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    IPisOk = true;
                }
            }

            if (IPisOk)
            {
                
                // Clears the valid flag before the request so a failed checkout does not leave the
                // old license counted as valid.
                m_licensing.valid = false;
                m_licensing.ServerURI = GetServerURI(LS);
                m_licensing.LicenseServer = textBoxLicServIP.Text;

                int port;
                // A port that does not parse leaves the previous port in place while the URI above
                // still uses the raw text.
                if (int.TryParse(textBoxPort.Text, out port))
                {
                    m_licensing.LicenserServerPort = port;
                }

                // Server and port are persisted before the request is sent, so they are kept even
                // if checkout fails.
                m_licensing.SaveCommonApplicationData();

                // The spinner value minus one, plus one more when AutoCheckOutTomorrow is set: 5
                // days gives 4, or 5 with that flag on.
                int duration = ((int)numericUpDownFloatingDuration.Value) - 1;
                bool tomorrow = m_licensing.AutoCheckOutTomorrow;
                // The labels and controls are refreshed only on success; on failure the valid flag
                // stays false and nothing is redrawn here.
                bool getLicenseOutcome = m_licensing.GetLicense(duration + (tomorrow ? 1 : 0), System.Security.Principal.WindowsIdentity.GetCurrent().Name, "Company1", comboBoxFloatingType.Text);
                if(getLicenseOutcome)
                {
                    label_LicenseState.Text = VerifyLicense();
                    UpdateValidityStatus();
                    RefreshCurrentLicenseInfo();
                }
            }

        }

        /// <summary>
        /// Refused while isVelvoDexRunning reports true. A null result means the server did not
        /// answer, and "Incompatible request received" means it refused; both ask whether to remove
        /// the local license anyway. Any other non-null result goes straight to CheckIn.
        /// </summary>
        private void buttonCheckInFloating_Click(object sender, EventArgs e)
        {
            try
            {
                if (!m_licensing.isVelvoDexRunning())
                {
                    string LS = GetLicServIP();

                    string result = m_licensing.CheckInLicense(System.Security.Principal.WindowsIdentity.GetCurrent().Name, GetServerURI(LS), m_licensing);
                    if (result != null)
                    {
						if (result.Equals("Incompatible request received") &&
							MessageBox.Show("Unable to check in license, incompatible request sent to server. Do you want to check in your license anyway?",
							                "Check in failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
							return;
                    }
                    else
                    {
                        if (MessageBox.Show("The server is not responding. Do you want to check in your license anyway?",
                            "Check in failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                    }
                    CheckIn();
                }
                else
                {
                    MessageBox.Show("One or more SimTecc applications are running. Close them before trying check in your license again.",
                        "SimTecc application(s) running", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                // Exceptions go only to the console, so the form shows nothing and the license
                // stays checked out.
                Console.WriteLine("Check In Exception: {0}", ex.Message);
            }
        }

        private string GetServerURI (string ipAddress)
        {
            return "http://" + ipAddress + ":" + textBoxPort.Text + "/";
        }

        private void CheckIn()
        {
            // Check-in removes the checked-out license.xml from the maximatecc folder, falling back
            // to the CrossControl folder, as the library does. FileInfo.Delete does not throw when
            // the file is absent.
            string xmlFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\maximatecc\license.xml";

            // make sure old file exists
            if (!File.Exists(xmlFile))
            {
                xmlFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CrossControl\license.xml";
            }


            FileInfo fi = new FileInfo(xmlFile);

            // After the file is removed, the valid flag is cleared so the refresh and status
            // update below take the no-license paths.
            fi.Delete();
            m_licensing.valid = false;
            RefreshCurrentLicenseInfo();
            UpdateValidityStatus();
            // Set last so this message replaces whatever the refresh calls left in the label.
            label_LicenseState.Text = "No valid license file loaded.";
        }

        /// <summary>
        /// Runs every 5000 ms. Expiry triggers a status update and re-verification, and while the
        /// floating tab (index 3) is shown the status is also refreshed on each tick.
        /// </summary>
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            if (m_licensing.HasExpired())
            {
                UpdateValidityStatus();
                writeLog(VerifyLicense());
            }

            if (tabControl1.SelectedIndex == 3)
                UpdateValidityStatus();
        }

        /// <summary>
        /// Every tab switch reloads the license and recomputes the floating status, so each page
        /// shows fresh state.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e) {
            RefreshCurrentLicenseInfo();
            UpdateValidityStatus();
		}

		/// <summary>
		/// Copies the floating settings into the license object and saves them, so the next start's
		/// constructor shows them.
		/// </summary>
		private void Form1_FormClosing(object sender, FormClosingEventArgs e)
		{
			// With no item chosen, the stored auto checkout type is kept rather than cleared.
			if (comboBoxAutoCheckOutFloatingType.SelectedItem != null)
				m_licensing.AutoCheckOutLicenseType = comboBoxAutoCheckOutFloatingType.SelectedItem.ToString();
			// Casting the decimal truncates; the spinner's range already keeps it between 1 and
			// 30.
			m_licensing.FloatingLicenseCheckOutDuration = (int)numericUpDownFloatingDuration.Value;
			m_licensing.LicenseServer = textBoxLicServIP.Text;
			int port;
			// A non-numeric port is ignored and the previously stored port is saved.
			if (int.TryParse(textBoxPort.Text, out port))
			{
				m_licensing.LicenserServerPort = port;
			}
			m_licensing.AutoCheckOutTomorrow = m_licensing.AutoCheckOutTomorrow;
			m_licensing.SaveCommonApplicationData();
		}

		private void comboBoxAutoCheckOutFloatingType_SelectedIndexChanged(object sender, EventArgs e)
		{

		}
    }
}
