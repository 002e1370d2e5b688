/*
 * Holds one page of messages parsed from a JSON array, together with the total count and page
 * number read from response headers, and can filter that page by message type.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class MessageModel : BaseEntity, IHeaderProvider
    {
        public int Count { get; set; }

        public List<Message> Messages { get; set; }

        public int CurrentPage { get; set; }

        public MessageModel()
            : base()
        {

        } 

		public void Parse(string input)
		{
			// A fresh list on each parse replaces earlier messages rather than extending them.
			Messages = new List<Message>();
			JArray jsonContainer = JArray.Parse(input);

			foreach (JToken token in jsonContainer.Children())
			{
				var message = new Message();
				message.Parse(token);
				Messages.Add(message);
			}
		}

		public override string Get()
		{
			return string.Empty;
		}

		public override void Set(string input)
		{
            Parse(input);
		}

		public void Set(string input, Dictionary<string, string> header)
        {
            // Missing headers default to 0; a present value goes through int.Parse, which throws
            // on non-numeric text.
            Count = !header.ContainsKey("X-Total-Count")? 0 : int.Parse(header["X-Total-Count"]);
            CurrentPage = !header.ContainsKey("X-Page") ? 0 : int.Parse(header["X-Page"]);
			Parse(input);
		}

		/// <summary>
		/// Returns a new list and leaves Messages unchanged.
		/// </summary>
		public List<Message> getMessages(Enum.MessageType messageType)
		{
			var results = new List<Message>();
			foreach (var message in Messages)
			{
				if (message.MessageType == messageType)
				{
					results.Add(message);
				}
			}
            return results;
		}
    }
}
