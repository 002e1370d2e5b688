/*
 * Deserializes note and recipient JSON with Json.NET into plain classes whose property names are
 * the JSON keys. Sender and Recipient each pair an optional user with an optional group, and
 * NoteData keeps sentAt as an unparsed string. Case.ConvertToObject uses Recepient to turn its
 * defaultRecipient string into a selected group.
 */
using System;
using System.Collections.Generic;
using Rendator.Resources;
using Newtonsoft.Json;

namespace Rendator.Converter
{
    public class NotesDataConverter
    {
        public NotesDataConverter()
        {
        }

        /// <summary>
        /// Invalid JSON makes Json.NET throw instead of returning a value.
        /// </summary>
        public static NoteData Convert(string json)
        {
            // Deserialize json to NoteData
            return JsonConvert.DeserializeObject<NoteData>(json);
        }

        public static Recipient Recepient(string json)
        {
            // Deserialize json to Recipient
            return JsonConvert.DeserializeObject<Recipient>(json);
        }

        public static List<Recipient> AllRecepients(string json)
        {
            // Deserialize json to a list of Recipient
            return JsonConvert.DeserializeObject<List<Recipient>>(json);
        }
    }

    public class User
    {
        public User()
        {
        }

        public int id { get; set; }

        public string firstName { get; set; }

        public string lastName { get; set; }

        public string email { get; set; }

        /// <summary>
        /// Gives "first last"; a missing name leaves an extra space.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", firstName, lastName);
        }
    }

    public class Group
    {
        public Group()
        {

        }
        public int id { get; set; }

        public string companyName { get; set; }
    }

    public class Sender
    {
        public Sender()
        {

        }
        public User user { get; set; }
        public Group group { get; set; }
    }

    public class Recipient
    {
        public Recipient()
        {

        }
        public User user { get; set; }
        public Group group { get; set; }
    }

    public class NoteData
    {
        public NoteData()
        {

        }
        public int id { get; set; }
        public Sender sender { get; set; }
        public List<Recipient> recipients { get; set; }
        public string message { get; set; }
        public string sentAt { get; set; }
    }
}
