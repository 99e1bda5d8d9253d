// Uses AlveZoenseControl as a COM client does: identity, a request loaded from its text and
// signed, and what isValid() says of a licence file.
using System;
using System.IO;
using AlveZo;

namespace LicensingExample
{
    static class Program
    {
        static void Main()
        {
            AlveZoenseControl control = new AlveZoenseControl();
            Console.WriteLine("Computer name: " + control.getComputerName());
            Console.WriteLine("Computer SID: " + control.getComputerSID());
            Console.WriteLine("User: " + control.getUserName());

            // The request is built by hand from this machine's identity with an expiry one year
            // ahead in yyyy-MM-dd form; SignXMLString signs what LoadRequestFileString returns for
            // it.
            string request = "<license><Product>SimTecc</Product>" +
                "<computerName>" + control.getComputerName() + "</computerName>" +
                "<computerSID>" + control.getComputerSID() + "</computerSID>" +
                "<userName>" + control.getUserName() + "</userName>" +
                "<companyName>Example Company</companyName>" +
                "<expires>" + DateTime.Now.AddYears(1).ToString("yyyy-MM-dd") + "</expires>" +
                "<type>Developer</type></license>";
            string signed = control.SignXMLString(control.LoadRequestFileString(request));
            Console.WriteLine("Signed request: " + signed);

            // The signed text goes to a temp file because LoadLicenseFile reads from a path, and
            // isValid() then reports on that loaded file.
            string licenseFile = Path.Combine(Path.GetTempPath(), "ExampleLicense.xml");
            File.WriteAllText(licenseFile, signed);
            control.LoadLicenseFile(licenseFile);
            Console.WriteLine("isValid() for " + licenseFile + ": " + control.isValid());
        }
    }
}
