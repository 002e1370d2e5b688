/*
 * Display entity for a notification row with a fixed title color and a unit label. Its Get and Set
 * perform no serialization.
 */
using System;
using Xamarin.Forms;

namespace Rendator
{
	public class Notification : BaseEntity
	{
		public Notification()
			: base()
		{

		}

		public virtual string Title { get; set; }
		public virtual Color TitleColor { get { return Color.FromHex("#0375a8"); } }
		public string Status { get; set; }
		public string Type { get; set; }
		/// <summary>
		/// Plain concatenation: UnitId "12" gives "Unit #12", and a null UnitId gives "Unit #".
		/// </summary>
		public string Unit { get { return "Unit #" + UnitId; } }
		public string DateTime { get; set; }
		public string UnitId { get; set; }
		public string ServiceProvider { get; set; }
		public Color PriorityColor { get; set; }

		public override string Get()
		{
			return string.Empty;
		}

		public override void Set(string input)
		{
		}
    }
}
