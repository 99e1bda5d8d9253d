// Stand-in for the floating licence server, which can't be had here. It listens on 127.0.0.1 at
// the port given on the command line (default 5050), prints each request that it decrypts with
// the protocol's own RijndaelSimple, and refuses every request: it never grants a licence.
using System;
using System.Net;
using System.Text;
using AlveZo;

namespace LicenseServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5050;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Licence server stand-in on 127.0.0.1:{0}, refusing every request", port);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string request = context.Request.RawUrl.Substring(1);
                string reply;
                try
                {
                    Console.WriteLine("Request: " + RijndaelSimple.Decrypt(request));
                    reply = RijndaelSimple.Encrypt("No license of the requested type is available");
                }
                catch (Exception)
                {
                    Console.WriteLine("Request that does not decrypt: " + request);
                    reply = "Incompatible request received";
                }
                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
