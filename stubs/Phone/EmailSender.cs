// Stands in for the Android head's IEmailSender (a mail intent with the app's logs attached): the
// mail is written to a file in the data folder and its path printed.
using System;
using System.IO;
using System.Linq;

namespace Rendator.Phone
{
    /// <summary>
    /// Writes the support mail with the app's log rows as CSV to mail.txt.
    /// </summary>
    public class EmailSender : IEmailSender
    {
        readonly string path;
        readonly Action<string> print;

        public EmailSender(string dataFolder, Action<string> print)
        {
            path = Path.Combine(dataFolder, "mail.txt");
            this.print = print;
        }

        public void Send()
        {
            var rows = LogDb.Instance.GetAll().Select(log => log.GetCSVString());
            File.WriteAllLines(path, new[] { "Subject: Rendator logs", string.Empty }.Concat(rows));
            print("MAIL written to " + path);
        }
    }
}
