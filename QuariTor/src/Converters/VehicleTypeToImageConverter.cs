/*
 * Picks an icon file name for a bound vehicle type, with the car icon as the fallback.
 */
using System;
using System.Globalization;
using BelsaDex.Enums;
using Xamarin.Forms;

namespace QuariTor.Converters
{
    /// <summary>
    /// The icon of a vehicle type; a car for any type it does not know.
    /// </summary>
    public class VehicleTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast yields null for null or a non-VehicleTypeEnum value, so those, like
            // unlisted types, get the car icon.
            switch (value as VehicleTypeEnum?)
            {
                case VehicleTypeEnum.Motorcycle:
                    return "vt_moto.png";
                case VehicleTypeEnum.ElectricMotorcycle:
                    return "vt_scooter.png";
                case VehicleTypeEnum.HeavyGoodsVehicle:
                    return "vt_truck.png";
                default:
                    return "vt_car.png";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
