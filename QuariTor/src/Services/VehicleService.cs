/*
 * Manages the user's vehicles by writing to the API first and the local repository second. It then
 * refreshes the user's last-used vehicle from the server's default settings and posts
 * "VehiclesUpdated" on the main thread. GetDefault looks up the Id-only last-used vehicle among
 * the locally stored vehicles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuariTor.Repositories;
using BelsaDex.Vehicle;
using Xamarin.Forms;

namespace QuariTor.Services
{
    public class VehicleService : IVehicleService
    {
        private readonly IVehiclesRepository _vehicleRepository;
        private readonly IApiRepository _apiRepository;
        private readonly IUserRepository _userRepository;

        public VehicleService(IVehiclesRepository vehicleRepository, IApiRepository apiRepository,IUserRepository userRepository)
        {
            _vehicleRepository = vehicleRepository;
            _apiRepository = apiRepository;
            _userRepository = userRepository;
        }

        public Task<IEnumerable<VehicleModel>> GetAll()
        {
           return _vehicleRepository.GetAll();
        }

        public Task<VehicleModel> GetById(int id)
        {
            return _vehicleRepository.GetById(id);
        }

        public async Task Save(VehicleModel vehicle)
        {
            // Api operation
            var newVehicle = await _apiRepository.AddVehicle(vehicle);

            // Update Db
            await _vehicleRepository.Save(newVehicle);
            // This call is not wrapped in a try, so a failure reading defaults propagates and
            // skips the update message, whereas Remove logs the failure and continues.
            await SyncDefaultVehicle();

            Device.BeginInvokeOnMainThread(() =>
            {
                MessagingCenter.Send<IVehicleService>(this, "VehiclesUpdated");
            });
        }

        /// <summary>
        /// vehicle.Id must have a value. The API delete also carries the vehicle's ContactId and
        /// runs before the local removal, so an API failure leaves the local copy untouched.
        /// </summary>
        public async Task<DeleteVehicleModel> Remove(VehicleModel vehicle)
        {
            var response =
                await _apiRepository.DeleteVehicle(new DeleteVehicleModel {VehicleId = vehicle.Id.Value, ContactId = vehicle.ContactId});
                

            // Update Db
            await _vehicleRepository.Remove(vehicle);

            try
            {
                await SyncDefaultVehicle();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                MessagingCenter.Send<IVehicleService>(this, "VehiclesUpdated");
            });

            return response;
        }
        
        private async Task SyncDefaultVehicle()
        {
            var defaults = await _apiRepository.GetDefaultSettings();
            var user = await _userRepository.GetUser();
            // Replaces the last-used vehicle with a model holding only the server's selected Id,
            // dropping any other fields.
            user.LastUsedVehicle = new VehicleModel() { Id = defaults.SelectedVehicleId };
            await _userRepository.SaveUser(user);
        }

        public async Task SetLastUsed(VehicleModel vehicle)
        {
            var user = await _userRepository.GetUser();
            // Stores only the Id, the same shape SyncDefaultVehicle writes, so GetDefault must
            // look the full vehicle up locally.
            user.LastUsedVehicle = new VehicleModel() {Id = vehicle.Id};
            await _userRepository.SaveUser(user);
        }

        public async Task<VehicleModel> GetDefault()
        {
            var user = await _userRepository.GetUser();
            var vehicle = user.LastUsedVehicle;
            var vehicles = await _vehicleRepository.GetAll();

            // A stored Id that no longer matches a local vehicle gives null. Only a missing
            // last-used entry or Id falls back to the first vehicle in repository order, or to
            // null when there are none.
            if (vehicle?.Id != null)
            {
                return vehicles.FirstOrDefault(model => model.Id == vehicle.Id);
            }
            
            return vehicles.FirstOrDefault();
        }
    }
}
