// The phone's part: starts FenbeTec as the phone does, then takes the user's touches and keys
// (host commands, one a line) from standard input and prints the screen after each.
using System;
using System.IO;
using PhoneStandIn;

namespace FenbeTecPhone
{
    public static class Program
    {
        public static void Main()
        {
            PhoneHost host = new PhoneHost(Console.Out);
            string startPage = PhoneHost.ReadStartPage(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml"));
            host.Launch(new FenbeTec.App(), startPage);
            Console.Write(host.Screen());
            string line;
            while (!host.Ended && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                host.Run(line);
                Console.Write(host.Screen());
            }
        }
    }
}
