/*
 * Centres the map on the model's coordinates and drops one place pin labelled with its non-null
 * address lines joined by commas.
 */
using BelsaDex.Location;
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        public MapPage(LocationModel location)
        {
            //Remove "Back" from back button on the navigation bar
            NavigationPage.SetBackButtonTitle(this, "");

            InitializeComponent();

            // Only the given location matters, so the device's own position stays hidden.
            Map.IsShowingUser = false;
            Title = "Location";

            // Both coordinates must hold values, since reading Value on an empty nullable throws.
            var position = new Position((double)location.Latititude.Value, (double)location.Longitude.Value);
            Map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(0.1)));

            String address = "";

            // Present lines are appended in order, so "1 Main St" and "Suite 2" give "1 Main St,
            // Suite 2".
            if(location.AddressLine1 != null)
            {
                address += location.AddressLine1;
            }
            if (location.AddressLine2 != null)
            {
                address += ", " + location.AddressLine2;
            }
            if (location.AddressLine3 != null)
            {
                address += ", " + location.AddressLine3;
            }

            // Label holds the joined address, while Address keeps only the first line.
            var pin = new Pin
            {
                Type = PinType.Place,
                Position = position,
                Label = address,
                Address = location.AddressLine1
            };

            Map.Pins.Add(pin);
        }
    }
}
