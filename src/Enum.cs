/*
 * Groups the app's enums: message kinds, navigation targets, themes with fixed numeric values,
 * note read state and list filter targets.
 */
using System;

namespace Rendator
{
    public class Enum
    {
		public Enum()
		{}

		public enum MessageType
		{
			MESSAGE,
			EVENT,
			ALERT
		}

		public enum NavigateTo
		{
			CASE,
			ASSET,
            NOTE,
            ESTIMATE,
            SERVICE_REQUEST
		}

        public enum ThemeType  {
            Rendator = 0,
            Ellazo = 1,
            Torronix = 2
        }

		public enum NoteType
		{
			Read,
			Unread
		}

		public enum FilterType
		{
			Asset,
			Case
		}
	}
}
