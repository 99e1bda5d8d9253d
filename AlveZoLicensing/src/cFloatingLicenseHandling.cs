using System;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;


namespace AlveZo
{
    /// <summary>
    /// Sends license requests to the floating license server, trying the '|' format first and
    /// falling back to the '_' format.
    /// </summary>
    class cFloatingLicenseHandling
    {
        /// <summary>
        /// Static, so it is shared by all instances: only the first of a run of failures shows a
        /// message box, and any success clears it.
        /// </summary>
        static bool errorFlag = false;

        /// <summary>
        /// Returns the trimmed response body, or null when sending or receiving fails. All callers
        /// put the request in the URI and post an empty body.
        /// </summary>
        string HttpPost(string uri, string parameters)
        {
            // parameters: name1=value1&name2=value2    

            WebRequest req = WebRequest.Create(uri);
            req.ContentType = "application/x-www-form-urlencoded";
            req.Method = "POST";

            // Bypasses any system proxy, so the request goes straight to the server.
            req.Proxy = null;
            
            // ASCII encoding turns any non-ASCII character into '?'.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(parameters);

            Stream os = null;
            try
            { // send the Post
                req.ContentLength = bytes.Length;   //Count bytes to send
                os = req.GetRequestStream();
                os.Write(bytes, 0, bytes.Length);         //Send it
                errorFlag = false;
            }
            catch (WebException ex)
            {
                if (!errorFlag)
                    MessageBox.Show(ex.Message, "Floating License Server: Request error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                errorFlag = true;
            }
            finally
            {
                if (os != null)
                {
                    errorFlag = false;
                    os.Close();
                }
            }

            // Runs even when the send failed.
            try
            { // get the response
                WebResponse resp = req.GetResponse();
                if (resp == null) return null;
                StreamReader sr = new StreamReader(resp.GetResponseStream());
                errorFlag = false;
                return sr.ReadToEnd().Trim();
            }
            catch (WebException ex)
            {
                if (!errorFlag)
                    MessageBox.Show(ex.Message, "Floating License Server: Response error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                errorFlag = true;                
            }

            return null;
        }

        /// <summary>
        /// A field that contains the chosen delimiter cannot be sent in that format, because the
        /// server would split it.
        /// </summary>
        private readonly string _delimiter = "|";
        private readonly string _oldDelimiter = "_";

        /// <summary>
        /// Seven fields: computer name, SID, company, user, expiry as yyyy-MM-dd, creation
        /// timestamp, type. Null when the computer or user name contains the delimiter.
        /// </summary>
        private string GetLicenseRequestString(cAlveZoSigXML Lic, string delimiter)
        {
            if (Lic.getComputerName().Contains(delimiter) || Lic.getUserName().Contains(delimiter))
                return null;

            return
                Lic.getComputerName() + delimiter +
                Lic.getComputerSID() + delimiter +
                Lic.getCompanyName() + delimiter +
                Lic.getUserName() + delimiter +
                Lic.getExpiryDate().ToString("yyyy-MM-dd") + delimiter +
                Lic.FileCreationTimestamp + delimiter +
                Lic.Type;
        }
        
        /// <summary>
        /// Three fields: the fixed command word, the computer name and the SID. Null when the
        /// computer name contains the delimiter.
        /// </summary>
        private string GetLicenseCheckString(cAlveZoSigXML Lic, string delimiter)
        {

            if (Lic.getComputerName().Contains(delimiter))
                return null;

            return 
                "CheckThatLicenseIsNotACopy" + delimiter +
                Lic.getComputerName() + delimiter + 
                Lic.getComputerSID();
        }

        /// <summary>
        /// True only when the decrypted reply is exactly the expected token; a network failure, a
        /// rejection or any other reply gives false.
        /// </summary>
        public bool CheckLicenseValidityWithServer(cAlveZoSigXML Lic)
        {          
            string resultString = "";

            string tmpString = GetLicenseCheckString(Lic, _delimiter);
            if (tmpString != null)
            {
                // The encrypted request travels in the URI, not the body.
                resultString = HttpPost(Lic.ServerURI + RijndaelSimple.Encrypt(tmpString), "");
  
            }
            // Either marker text means the server did not understand the '|' format; a null
            // request means a name contains '|'. A null reply from a network failure does not
            // trigger the retry.
            if ((resultString != null && (resultString.Contains("Incompatible request received") || resultString.Contains("Hello World"))) || tmpString == null)
            {
                // new format failed, might be an old server, try the old format
                tmpString = GetLicenseCheckString(Lic, _oldDelimiter);
                if (tmpString == null)
                {
                    // we cannot create the request with the old format either because the server can't handle a request containing the delimiter char
                    // however, the old format only has this limitation in post 1.2.1 server versions and the clients afterwards use the a new delimiter char
                    MessageBox.Show("illegal character '" + _oldDelimiter + "' found in computer name. Please update to the latest license server.",
                        "Validation failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                resultString = HttpPost(Lic.ServerURI + RijndaelSimple.Encrypt(tmpString), "");
                if (resultString != null && (resultString.Contains("Incompatible request received") || resultString.Contains("Hello World")))
                {
                    MessageBox.Show("Unable to validate license, incompatible request sent to server.",
                        "Validation failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            if (resultString == null)
                return false;

            resultString = RijndaelSimple.Decrypt(resultString);
            // The comparison is exact and case-sensitive.
            return (resultString.Equals("TRUE%#&½§")) ? true : false;
        }

        /// <summary>
        /// Returns the decrypted license file content, an empty string when no reply arrived, or
        /// one of the error texts below.
        /// </summary>
        public string GetLicenseFileFromServer(cAlveZoSigXML Lic)
        {
            string resultString = "";

            string tmpString = GetLicenseRequestString(Lic, _delimiter);
            if(tmpString != null)
            {
                resultString = HttpPost(Lic.ServerURI + RijndaelSimple.Encrypt(tmpString), "");
            }
            if ((resultString != null && (resultString.Contains("Incompatible request received") || resultString.Contains("Hello World"))) || tmpString == null)
            {
                // new format failed, might be an old server, try the old format
                tmpString = GetLicenseRequestString(Lic, _oldDelimiter);
                if (tmpString == null)
                {
                    // we cannot create the request with the old format either because the server can't handle a request containing the delimiter char
                    // however, the old format only has this limitation in post 1.2.1 server versions and the clients afterwards use the a new delimiter char
                    return "illegal character '" + _oldDelimiter + "' found in computer name and/or user name. Please update to the latest license server.";
                }

                resultString = HttpPost(Lic.ServerURI + RijndaelSimple.Encrypt(tmpString), "");
                if (resultString != null && (resultString.Contains("Incompatible request received") || resultString.Contains("Hello World")))
                {
                    return "Incompatible request received";
                }
            }

            // Empty replies also return an empty string here instead of being decrypted.
            if (String.IsNullOrEmpty(resultString))
                return "";

            resultString = RijndaelSimple.Decrypt(resultString);
            return (resultString);
        }

        /// <summary>
        /// Four fields: command word, user name, computer name and expiry as yyyy-MM-dd. Null when
        /// either name contains the delimiter.
        /// </summary>
        public string GetLicenseCheckInString(cAlveZoSigXML Lic, string username, string delimiter)
        {
            if (Lic.getComputerName().Contains(delimiter) || username.Contains(delimiter))
                return null;
            
            return 
                "CheckInLicense" + delimiter + 
                username + delimiter + 
                Lic.getComputerName() + delimiter +
                Lic.getExpiryDate().ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Posts to the given server URI rather than Lic.ServerURI. Returns the decrypted reply, an
        /// error text, or null when no reply arrived.
        /// </summary>
        public string CheckInLicense(string username, string serverURI, cAlveZoSigXML Lic)
        {
            string resultString = "";

            string tmpString = GetLicenseCheckInString(Lic, username, _delimiter);
            if (tmpString != null)
            {
                resultString = HttpPost(serverURI + RijndaelSimple.Encrypt(tmpString), "");
            }
            if ((resultString != null && (resultString.Contains("Incompatible request received") || resultString.Contains("Hello World"))) || tmpString == null)
            {
                // new format failed, might be an old server, try the old format
                tmpString = GetLicenseCheckInString(Lic, username, _oldDelimiter);
                if (tmpString == null)
                {
                    // we cannot create the request with the old format either because the server can't handle a request containing the delimiter char
                    // however, the old format only has this limitation in post 1.2.1 server versions and the clients afterwards use the a new delimiter char
                    return "illegal character '" + _oldDelimiter + "' found in computer name and/or user name. Please update to the latest license server.";
                }
                resultString = HttpPost(serverURI + RijndaelSimple.Encrypt(tmpString), "");
                if (resultString != null && (resultString.Contains("Incompatible request received") || resultString.Contains("Hello World")))
                {
                    return "Incompatible request received";
                }
            }

            if (resultString != null)
                resultString = RijndaelSimple.Decrypt(resultString);
            return resultString;
        }
    }
}
