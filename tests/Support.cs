/*
 * Holds what the test classes share: a licence XML builder, temp files, clearing registered and
 * checked-out licences, keeping Settings.xml around a test, reflection access to private members,
 * and two local licence servers. StartStandIn runs LicenseServer.Program.Main on a background
 * thread on its own port. RecordingServer answers on another port with a reply each test chooses
 * and records every decrypted request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using AlveZo;
using Microsoft.Win32;
using Xunit;

// The tests share the registry, the licence folders and Settings.xml, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Support
    {
        /// <summary>
        /// The two servers need distinct ports, since each binds its own HttpListener prefix and a
        /// prefix can be held by one listener at a time.
        /// </summary>
        public const int StandInPort = 5061;
        public const int RecordingPort = 5062;
        public static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Must match the file CommonApplicationData writes for the tests' company, product and
        /// Licensing names, or KeepSettings would save and restore the wrong file.
        /// </summary>
        public static readonly string SettingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "briberix/SimTecc/Licensing/Settings.xml");
        /// <summary>
        /// Main never returns, so the server is started once per run and this flag stops a second
        /// thread from binding the same port.
        /// </summary>
        static bool standInStarted;

        /// <summary>
        /// An unsigned licence with a far-off expiry; only the computer name varies, so validity
        /// turns on the computer and the signature.
        /// </summary>
        public static string License(string computerName)
        {
            return "<license><Product>SimTecc</Product><computerName>" + computerName + "</computerName>" +
                "<computerSID>S-1-5-21-1-2</computerSID><userName>jane</userName><companyName>Acme</companyName>" +
                "<expires>2099-01-01</expires><type>User</type></license>";
        }

        public static string WriteTemp(string text)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>No licence registered and none checked out.</summary>
        public static void ClearLicenses()
        {
            // CreateSubKey opens the key or makes it, so DeleteValue has a key to work on, and
            // passing false makes a missing File value no error.
            foreach (string company in new[] { "briberix", "DrasaBex" })
                Registry.CurrentUser.CreateSubKey(@"SOFTWARE\" + company + @"\VELRANEX License").DeleteValue("File", false);
            foreach (string folder in new[] { "maximatecc", "CrossControl" })
                if (File.Exists(Path.Combine(AppData, folder, "license.xml")))
                    File.Delete(Path.Combine(AppData, folder, "license.xml"));
        }

        /// <summary>
        /// Keeps the settings file's text, or notes that there was none, and in finally restores it
        /// or deletes what the body made, even when an assertion throws.
        /// </summary>
        public static void KeepSettings(Action body)
        {
            string saved = File.Exists(SettingsFile) ? File.ReadAllText(SettingsFile) : null;
            try
            {
                body();
            }
            finally
            {
                if (saved == null)
                    File.Delete(SettingsFile);
                else
                    File.WriteAllText(SettingsFile, saved);
            }
        }

        /// <summary>
        /// Reads a private instance field by name; an unknown name makes GetField return null, and
        /// the call then throws.
        /// </summary>
        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Finds a method by name alone, public or not, and invokes it; an exception inside
        /// surfaces wrapped in TargetInvocationException.
        /// </summary>
        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(o, args);
        }

        public static void StartStandIn()
        {
            if (standInStarted)
                return;
            standInStarted = true;
            // IsBackground lets the test process end although Main loops forever.
            new Thread(() => LicenseServer.Program.Main(new[] { StandInPort.ToString() })) { IsBackground = true }.Start();
            // Polls with a TCP connection up to 50 times, 100 ms apart, about five seconds, and
            // returns as soon as the listener accepts.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", StandInPort).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }

    /// <summary>
    /// A licence server for the tests: records each decrypted request and gives one reply. One
    /// instance serves all tests, as the client keeps its connection to the port open.
    /// </summary>
    class RecordingServer
    {
        /// <summary>
        /// One listener serves the whole run; Start reuses it and only resets the reply and the
        /// log.
        /// </summary>
        static RecordingServer instance;
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> Requests = new List<string>();
        string reply;

        RecordingServer()
        {
            listener.Prefixes.Add("http://127.0.0.1:" + Support.RecordingPort + "/");
            listener.Start();
            // Receiving is asynchronous: OnRequest handles one request and then asks for the next.
            listener.BeginGetContext(OnRequest, null);
        }

        /// <summary>
        /// The default reply does not decrypt, so a check-out gives up without a message box. (An
        /// empty reply would hold its connection under Mono.)
        /// </summary>
        public static RecordingServer Start(string reply = "?")
        {
            if (instance == null)
                instance = new RecordingServer();
            instance.Requests.Clear();
            instance.reply = reply;
            return instance;
        }

        void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context = listener.EndGetContext(result);
            // The request is the URL path without its leading slash, decrypted with the same
            // RijndaelSimple the client uses.
            Requests.Add(RijndaelSimple.Decrypt(context.Request.RawUrl.Substring(1)));
            byte[] bytes = Encoding.ASCII.GetBytes(reply);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            // Asking for the next context only after replying handles requests one at a time, in
            // arrival order.
            listener.BeginGetContext(OnRequest, null);
        }
    }
}
