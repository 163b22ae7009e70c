// Stand-in for the phone, on the command line: starts the app and prints its screen; each input
// line is a touch (tap, type, date, back, yes, no, offline, online) and the screen is printed after
// it, with each address the app opened in the browser; quit ends. BRALANIX_API sets
// App.BaseAddress, BRALANIX_DATA the app's data folder.
using System;
using System.IO;
using System.Linq;

namespace Android.Device
{
    static class Program
    {
        static int Main()
        {
            string api = Environment.GetEnvironmentVariable("BRALANIX_API");
            string data = Environment.GetEnvironmentVariable("BRALANIX_DATA");
            if (string.IsNullOrEmpty(data))
                data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BralaNix.Device", "files");
            using (var phone = Phone.Start(string.IsNullOrEmpty(api) ? null : api, data))
            {
                Console.WriteLine(phone.Screen());
                string line;
                while (!phone.Ended && (line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0)
                        continue;
                    if (line == "quit")
                        break;
                    Console.WriteLine();
                    try
                    {
                        int opened = phone.OpenedUris().Count;
                        Console.WriteLine(phone.Execute(line));
                        foreach (var uri in phone.OpenedUris().Skip(opened))
                            Console.WriteLine($"(browser: {uri})");
                    }
                    catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
                    {
                        Console.WriteLine("! " + e.Message);
                    }
                }
                return phone.Crash == null ? 0 : 1;
            }
        }
    }
}
