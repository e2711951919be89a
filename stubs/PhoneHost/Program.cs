// Stand-in for the phone: no phone platform can run here. It starts the real App on Xamarin.Forms
// with the phone's part played by Phone (platform services, main thread, alerts, page changes,
// web views, dialer, picker dialog, trust store) and lets a person use the pages from a terminal
// through Screen's commands, read one per line.
using System;
using PrisaTec.Portable;

namespace PrisaTec.PhoneHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (Phone phone = Phone.Start(() => new App(), Console.Out))
            {
                var screen = new Screen(phone);
                Console.WriteLine("commands: " + Screen.Commands);
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (Console.IsInputRedirected)
                    {
                        Console.WriteLine("> " + line);
                    }
                    screen.Run(line);
                }
            }
        }
    }
}
