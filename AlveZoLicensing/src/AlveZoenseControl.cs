/*
 * Exposes license request, signing, loading and validation calls to COM clients under a fixed GUID
 * by passing each call unchanged to a single cAlveZoSigXML instance. That instance lives in a
 * field for the whole life of the object, so whatever it keeps between calls is shared by every
 * method on one control.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace AlveZo
{
    [Guid("57438838-2f50-4ce0-a4c2-fc5d21c5c0ac")]
    [ComVisible(true)]

    public partial class AlveZoenseControl : IManagedInterface
    {
        /// <summary>
        /// This object is created with the control and never replaced, so every forwarding method
        /// below works on this same object.
        /// </summary>
        private cAlveZoSigXML Lic = new cAlveZoSigXML();

        /// <summary>
        /// COM activation needs this public parameterless constructor to create the class.
        /// </summary>
        public AlveZoenseControl()
        {
        }

        public bool LoadRequestFile()
        {
            return Lic.LoadRequestFile();
        }

        /// <summary>
        /// This method is public but not declared in IManagedInterface, unlike the methods around
        /// it.
        /// </summary>
        public string LoadRequestFileString(string xml)
        {
            return Lic.LoadRequestFileString(xml);
        }

        public bool SaveRequestFile()
        {
            return Lic.SaveRequestFile();
        }
        public string SignXMLString(string xml)
        {
            return Lic.SignXMLString(xml);
        }

        public bool LoadLicenseFile(string filename)
        {
            return Lic.LoadLicenseFile(filename);
        }

        public bool LoadLicenseFile()
        {
            return Lic.LoadLicenseFile();
        }
    
        public void SaveLicenseFilenameToRegistry (string filename)
        {
            Lic.SaveLicenseFilenameToRegistry(filename);
        }

        public bool isValid(string filename)
        {
            return Lic.isValid(filename);
        }
        
        public bool isValid()
        {
            return Lic.isValid();
        }
        
        public string getComputerName()
        {
            return Lic.getComputerName();
        }

        public string getComputerSID()
        {
            return Lic.getComputerSID();
        }

        public string getUserName()
        {
            return Lic.getUserName();
        }

        public string getCompanyName()
        {
            return Lic.getCompanyName();
        }
    }
}
