/*
 * Holds the vehicle list shown on the page and handles deletion. Load replaces the list's contents
 * with what the vehicle service returns and sets NoResults when it is empty; RemoveVehicle asks
 * the service to delete one vehicle and reports back through OnDeleted or OnDeleteError, which the
 * page assigns.
 */
using System;
using Xamarin.Forms;
using QuariTor.Helpers;
using QuariTor.Services;
using System.Collections.Generic;
using Splat;
using BelsaDex.Vehicle;
using System.Threading.Tasks;
using Refit;

namespace QuariTor.ViewModels
{
    public class VehiclesViewModel : BaseViewModel, IEnableLogger
    {
        private readonly IVehicleService _vehicleService;
        private bool _isReadonly;
        private bool _noResults;
        public Command LoadCommand;

        ObservableRangeCollection<VehicleModel> _vehicles = new ObservableRangeCollection<VehicleModel>();
        public ObservableRangeCollection<VehicleModel> Vehicles
        {
            get => _vehicles;
            set => SetProperty(ref _vehicles, value);
        }
        public bool IsReadonly
        {
            get => _isReadonly;
            set => SetProperty(ref _isReadonly, value);
        }

        public bool NoResults
        {
            get => _noResults;
            set => SetProperty(ref _noResults, value);
        }

        public Action<VehicleModel, string> OnDeleteError { get; set; }
        public Action<VehicleModel> OnDeleted { get; set; }

        public Command<VehicleModel> DeleteVehicleCommand;

        public VehiclesViewModel(IVehicleService vehicleService)
        {
            _vehicleService = vehicleService;
            Vehicles = new ObservableRangeCollection<VehicleModel>();

            LoadCommand = new Command(async () => await Load());
            DeleteVehicleCommand = new Command<VehicleModel>(async (vehicle) => await RemoveVehicle(vehicle));
            // The list starts read-only; nothing in this class changes IsReadonly afterwards.
            IsReadonly = true;
        }

        public async Task RemoveVehicle(VehicleModel item)
        {
            // Ignores a delete while another is running; the flag is reset in finally on every
            // path.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                await _vehicleService.Remove(item);
                // IsBusy is cleared before OnDeleted runs, so the handler can start another
                // delete; an exception thrown by the handler lands in the catch blocks below and
                // is reported through OnDeleteError.
                IsBusy = false;
                OnDeleted(item);
            }
            catch(ApiException apiex)
            {
                OnDeleteError?.Invoke(item, apiex.Message);
            }
            catch
            {
                OnDeleteError?.Invoke(item, "Failed to delete vehicle!");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task Load()
        {
            IEnumerable<VehicleModel> newVehicles;
            try
            {
                newVehicles = await _vehicleService.GetAll();
            }
            catch (Exception e)
            {
                // On failure the exception is only written to the console and the current list is
                // left as it was, so a failed refresh does not empty the page.
                Console.WriteLine(e);
                return;
            }

            _vehicles.Clear();
            Vehicles.Clear();
            Vehicles.AddRange(newVehicles);
            // NoResults is computed after the new items are added, so it reflects the fresh list.
            NoResults = Vehicles.Count == 0;
            OnPropertyChanged(nameof(Vehicles));
        }
    }
}
