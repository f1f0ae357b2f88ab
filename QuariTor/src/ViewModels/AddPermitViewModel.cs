/*
 * Backs the add-permit page: the view assigns Location and Vehicle, and their setters refresh the
 * flags and address text the page binds to. LoadCommand fills Vehicle from the vehicle service's
 * default. AddPermitCommand checks both selections, asks the API repository for the time options
 * of that location and vehicle, then passes all three to OpenPayPermitPage so the view can move
 * on.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QuariTor.Services;
using BelsaDex;
using BelsaDex.Location;
using BelsaDex.Portal;
using BelsaDex.ToastMessages;
using BelsaDex.Vehicle;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class AddPermitViewModel : BaseViewModel
    {
        string _vehicleValidation;
        string _locationValidation;

        public Action OnPermitCreated { get; set; }
        public string VehicleValidation
        {
            get => _vehicleValidation;
            set => SetProperty(ref _vehicleValidation, value);
        }

        public string LocationValidation
        {
            get => _locationValidation;
            set => SetProperty(ref _locationValidation, value);
        }

        private bool _isLocationSelected;
        public bool IsLocationSelected
        {
            get => _isLocationSelected;
            set => SetProperty(ref _isLocationSelected, value);
        }

        private bool _isVehicleSelected;
        public bool IsVehicleSelected
        {
            get => _isVehicleSelected;
            set => SetProperty(ref _isVehicleSelected, value);
        }

        private LocationModel _location;
        public LocationModel Location
        {
            get => _location;
            // Every assignment, null included, runs the whole chain of store, validate and
            // refresh, so clearing the location also raises the 'Location is required' toast.
            set {
                SetProperty(ref _location, value);
                // Must follow SetProperty because ValidateLocation reads the Location property,
                // which only now holds the new value.
                ValidateLocation();
                IsLocationSelected = value != null;
                // Blank address lines leave no separating spaces at the ends, so with no location
                // the address is empty and hidden.
                FullAddress = (Location?.AddressLine1?.Trim() + " " + Location?.AddressLine2?.Trim() + " " + Location?.AddressLine3?.Trim()).Trim();
                // Only the outer ends are trimmed, so a null or blank middle line leaves a double
                // space: lines 'A ', null, 'B' give 'A  B'.
                FullAddressVisible = !string.IsNullOrEmpty(FullAddress);
                // Shown only when a location is set and its ImportantParkingInfo is neither null
                // nor empty; whitespace-only text still counts as present.
                ParkingInfoVisible = value != null && (!string.IsNullOrEmpty(value.ImportantParkingInfo));
            }
        }

        private string _fullAddress;

        public string FullAddress
        {
            get
            {
                return _fullAddress;
            }
            set
            {
                SetProperty(ref _fullAddress, value);
            }
        }

        private bool _fullAddressVisible;

        public bool FullAddressVisible
        {
            get
            {
                return _fullAddressVisible;
            }

            set
            {
                SetProperty(ref _fullAddressVisible, value);
            }
        }

        private bool _parkingInfoVisible;

        public bool ParkingInfoVisible
        {
            get
            {
                return _parkingInfoVisible;
            }

            set
            {
                SetProperty(ref _parkingInfoVisible, value);
            }
        }

        private VehicleModel _vehicle;
        public VehicleModel Vehicle
        {
            get => _vehicle;
            set 
            {
                // The flag changes before the backing field, so a handler reacting to
                // IsVehicleSelected still sees the previous Vehicle.
                IsVehicleSelected = value != null;
                SetProperty(ref _vehicle, value);
            }
        }

        public Command LoadCommand { get; }
        public Command AddPermitCommand { get; }

        private readonly IVehicleService _vehicleService;
        private readonly IApiRepository _apiRepository;

        /// <summary>
        /// Invoked once the time options arrive; if it is left unset, AddPermit finishes without
        /// navigating because of the null-conditional call.
        /// </summary>
        public Action<LocationModel, VehicleModel, ChooseTimesModel> OpenPayPermitPage { get; set; }

        public AddPermitViewModel(IVehicleService vehicleService,IApiRepository apiRepository)
        {
            _vehicleService = vehicleService;
            _apiRepository = apiRepository;

            // Each async lambda returns to the command at its first await, so exceptions are
            // caught inside the methods themselves.
            AddPermitCommand = new Command(async () => await AddPermit());
            LoadCommand = new Command(async () => await Load());
        }

        /// <summary>
        /// Reports through the IMessage service from DependencyService and returns nothing, so code
        /// that needs the outcome uses IsVehicleValid.
        /// </summary>
        public void ValidateVehicle()
        {
            if (!IsVehicleValid())
            {
                DependencyService.Get<IMessage>().ShortAlert("Vehicle is required");
            }
        }
        public void ValidateLocation()
        {
            if (!IsLocationValid())
            {
                DependencyService.Get<IMessage>().ShortAlert("Location is required");
            }
        }

        /// <summary>
        /// Lets AddPermit stop before reading Location.Id or Vehicle.Id, which would throw on null.
        /// </summary>
        private bool Validated()
        {
            return IsVehicleValid() && IsLocationValid();
        }

        private bool IsVehicleValid()
        {
            return Vehicle != null;
        }

        private bool IsLocationValid()
        {
            return Location != null;
        }

        private async Task Load()
        {
            try
            {
                // On failure Vehicle keeps its previous value and the error is only written to the
                // console.
                Vehicle = await _vehicleService.GetDefault();
            }
            catch (Exception)
            {
                Console.WriteLine("Failed to get default card!");
            }
        }


        private async Task AddPermit()
        {
            if (!Validated())
            {
                // Both validators run, so the user gets one toast per missing selection, two when
                // neither is chosen.
                ValidateVehicle();
                ValidateLocation();
                return;
            }

            try
            {
                var chooseTimesModel = await _apiRepository.GetChooseTimesModel(new NewPermitModelbase
                {
                    SelectedLocationModel = Location,
                    SelectedLocationId = Location.Id,
                    SelectedVehicleId = Vehicle.Id                    
                });
                OpenPayPermitPage?.Invoke(Location,Vehicle, chooseTimesModel);
            }
            catch (Exception e)
            {
                var errorMessage = e.ToString();
            }
        }
    }
}
