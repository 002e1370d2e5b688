/*
 * Plain data holders for the map. There is a bare coordinate pair, a list item with count, title,
 * type, pin color and untyped Data and list members, and a CustomPin that pairs a
 * Xamarin.Forms.Maps Pin with title, count, color and a selection flag. None of them has logic, so
 * consumers must cast Data and list themselves.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Rendator
{
    public class Location
    {
        public Location()
        {
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class MapListItem
    {
        public MapListItem()
        {
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int Count { get; set; }

        public string Title { get; set; }

        public int Type { get; set; }

        public object Data { get; set; }

        public object list { get; set; }

        public Color PinColor { get; set; }
    }

    public class CustomPin
    {
        public CustomPin()
        {
        }

        public Pin Pin { get; set; }

        public string Title { get; set; }

        public int Count { get; set; }

        public Color PiroityColor { get; set; }

        public bool IsPinSelected { get; set; }
    }
}
