/*
 * Declares the contract that the COM-visible AlveZoenseControl implements, with its own fixed
 * GUID. LoadLicenseFile and isValid each come in two overloads, one with an explicit filename and
 * one without.
 */
using System.Runtime.InteropServices;

namespace AlveZo
{
    [Guid("3E15AF1E-0F86-4ca3-A854-F93F07838BEA")]
    public interface IManagedInterface
    {
        bool LoadRequestFile();
        bool SaveRequestFile();
        bool LoadLicenseFile(string filename);
        bool LoadLicenseFile();
        void SaveLicenseFilenameToRegistry(string filename);
        string SignXMLString(string xml);
        bool isValid(string filename);
        bool isValid();
        string getComputerSID();
        string getComputerName();
        string getCompanyName();
        string getUserName();
    }
}
