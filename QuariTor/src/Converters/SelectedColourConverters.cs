using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuariTor.Converters
{
    /// <summary>
    /// A colour for a selected or unselected item: the first for true, the second for false.
    /// </summary>
    public abstract class SelectedColourConverter : IValueConverter
    {
        private readonly Color _selected;
        private readonly Color _unselected;

        protected SelectedColourConverter(string selected, string unselected)
        {
            _selected = Color.FromHex(selected);
            _unselected = Color.FromHex(unselected);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (bool)value ? _selected : _unselected;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Duration buttons: the chosen one is filled blue with white text.
    /// </summary>
    public class DurationSelectedToTextColour : SelectedColourConverter
    {
        public DurationSelectedToTextColour() : base("#FFFFFF", "#025EE8") { }
    }

    public class DurationSelectedToBackgroundColour : SelectedColourConverter
    {
        public DurationSelectedToBackgroundColour() : base("#025EE8", "#FFFFFF") { }
    }

    /// <summary>
    /// The "All Locations" tab: blue text and underline while all locations show, grey otherwise.
    /// The inverse pair colours the "Recent" tab.
    /// </summary>
    public class AllLocationsSelectedToTextColour : SelectedColourConverter
    {
        public AllLocationsSelectedToTextColour() : base("#025EE8", "#77868D") { }
    }

    public class AllLocationsSelectedToBackgroundColour : SelectedColourConverter
    {
        public AllLocationsSelectedToBackgroundColour() : base("#025EE8", "#F6F7F9") { }
    }

    public class InverseAllLocationsSelectedToTextColour : SelectedColourConverter
    {
        public InverseAllLocationsSelectedToTextColour() : base("#77868D", "#025EE8") { }
    }

    public class InverseAllLocationsSelectedToBackgroundColour : SelectedColourConverter
    {
        public InverseAllLocationsSelectedToBackgroundColour() : base("#F6F7F9", "#025EE8") { }
    }
}
