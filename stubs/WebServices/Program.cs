// Stand-in: a loopback SOAP 1.1 service that answers for the maker's support, interactive content,
// update and licence web services, which can't be had. Usage: WebServicesStandIn <port> <data folder>
using System;
using System.IO;

namespace WebServicesStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: WebServicesStandIn <port> <data folder>");
                return 2;
            }
            using (SoapServer server = new SoapServer(int.Parse(args[0]), new DirectoryInfo(args[1])))
            {
                server.Start();
                Console.WriteLine("Listening on " + server.Prefix);
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
