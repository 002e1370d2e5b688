/*
 * Defines a cases view model that mirrors the assets one but takes its title from TOTAL_CASES; its
 * Success and Failure handlers do nothing. Item is a bindable entity filled from a JSON token by
 * set or Parse, which read different fields and derive its colour in different ways.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using Rendator.Resources;

namespace Rendator
{
	public class CasesViewModel : BaseViewModel, IServiceResponse
	{
		private List<Item> items;

		private int count;

		public CasesViewModel()
		{
		}

		public override string Title
		{
			get { return AppResources.TOTAL_CASES; }
		}

		public List<Item> Items
		{
			get { return items; }
			set
			{
				if (Equals(items, value))
					return;

				items = value;
				OnPropertyChanged();
			}
		}

		public override int Count
		{
			set
			{
				if (count == value)
					return;

				count = value;
				OnPropertyChanged();
			}
			get { return count; }
		}

		public void Success(BaseEntity entity)
		{
		}

		public void Failure(Error error)
		{
		}
	}

	public class Item : BaseEntity
	{
		public string Title { get; set; }
		public int Count { get; set; }
		public int Id { get; set; }
		public int Priority { set; get; }
		public Enum.FilterType Type { get; set; }
		public bool ShouldVisibleBar
		{
			get;
			set;
		}
		public Color Color { get; set; }
		public string Url {get; set;}

		public Item()
		{
			ShouldVisibleBar = true;
		}

		public override string Get()
		{
			// Get always returns an empty string, and Set ignores its input.
			return string.Empty;
		}

		public override void Set(string input)
		{
		}

		/// <summary>
		/// Reads id, name, count and a numeric priority.
		/// </summary>
		public void set(Newtonsoft.Json.Linq.JToken root, Enum.FilterType type)
		{
			Type = type;
			Id = ParseUtils.IntValue(root, "id");
			Title = ParseUtils.StringValue(root, "name");
			Count = ParseUtils.IntValue(root, "count");
			Priority = ParseUtils.IntValue(root, "priority");
			// Priority must be assigned first because the colour is computed from it.
			Color = ColorUtils.GetColorForPriority(Priority); 
		}


		/// <summary>
		/// Reads total rather than count and takes the colour from the priority field read as a
		/// string. Id and Priority are left untouched, and a url is also read.
		/// </summary>
		public void Parse(Newtonsoft.Json.Linq.JToken root, Enum.FilterType type)
		{
			Type = type;
			Title = ParseUtils.StringValue(root, "name");
			Count = ParseUtils.IntValue(root, "total");
			Color = ColorUtils.GetColorFromString(ParseUtils.StringValue(root, "priority"));
			Url = ParseUtils.StringValue(root, "url");	
		}
	}
}
