// Stands in for the phone itself: `dotnet run --project stubs/Phone` starts the app as its Android
// head would, prints the screen, and reads the user's commands from standard input.
using System;

namespace Rendator.Phone
{
    /// <summary>
    /// The start. Settings: RENDATOR_API_URL (else the server stand-in runs in-process),
    /// RENDATOR_DATA (data folder, default .phone-data), RENDATOR_THEME (Rendator, Ellazo,
    /// Torronix) and RENDATOR_TOKEN_LIFETIME (seconds, read by the server stand-in).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var phone = PhoneApp.Start(
                Environment.GetEnvironmentVariable("RENDATOR_API_URL"),
                Environment.GetEnvironmentVariable("RENDATOR_DATA"),
                Environment.GetEnvironmentVariable("RENDATOR_THEME"),
                System.Console.WriteLine);
            phone.Show();
            string line;
            while ((line = System.Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                System.Console.WriteLine("> " + line.Trim());
                phone.Do(line);
            }
            phone.Stop();
        }
    }
}
