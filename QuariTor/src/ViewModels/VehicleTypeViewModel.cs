/*
 * Supplies the fixed list of vehicle types for selection, each pairing an icon file, a display
 * label and the VehicleTypeEnum value it stands for. The list is built once in the constructor and
 * does not come from any service.
 */
using System;
using QuariTor.Helpers;
using BelsaDex.Enums;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class VehicleTypeViewModel : BaseViewModel
    {
        private ObservableRangeCollection<VehicleTypeModel> _vehicleTypes = new ObservableRangeCollection<VehicleTypeModel>();
        public ObservableRangeCollection<VehicleTypeModel> VehicleTypes
        {
            get => _vehicleTypes;
            set => SetProperty(ref _vehicleTypes, value);
        }

        public Command LoadCommand;

        public VehicleTypeViewModel()
        {
            // Entries keep this order in the collection, so a bound list shows them as written.
            // Adding a type means adding an entry with its enum member, label and icon file.
            VehicleTypes = new ObservableRangeCollection<VehicleTypeModel>
            {
                new VehicleTypeModel {Icon = "vt_car.png" , Label = "Car", Type = VehicleTypeEnum.Car},
                new VehicleTypeModel {Icon = "vt_moto.png" , Label = "Motorcycle", Type = VehicleTypeEnum.Motorcycle},
                new VehicleTypeModel {Icon = "vt_scooter.png" , Label = "Electric Motorcycle", Type = VehicleTypeEnum.ElectricMotorcycle},
                new VehicleTypeModel {Icon = "vt_truck.png" , Label = "Heavy Goods Vehicle", Type = VehicleTypeEnum.HeavyGoodsVehicle}
            };

        }
    }

    /// <summary>
    /// Plain data item for one entry. It raises no change notifications, so edits made after
    /// binding are not pushed to the view.
    /// </summary>
    public class VehicleTypeModel
    {
        public string Icon { get; set; }
        public VehicleTypeEnum Type { get; set; }
        public string Label { get; set; }
    }
}
