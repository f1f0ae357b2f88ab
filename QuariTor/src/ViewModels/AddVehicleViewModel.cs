/*
 * Backs a form for adding a vehicle. The view edits fields of VehicleModel, and AddVehicleCommand
 * first re-runs the licence plate check; if VRN is empty it shows a short alert and stops,
 * otherwise it sends a fresh model with Active set to true to the vehicle service. IsBusy,
 * inherited from BaseViewModel, stops a second tap from starting a parallel save while one is
 * pending. Results leave through OnVehicleSaved and OnVehicleFailed, which the owning page must
 * assign before the command runs, because both are invoked without a null check.
 */
using System;
using System.Threading.Tasks;
using QuariTor.Services;
using BelsaDex.Enums;
using BelsaDex.ToastMessages;
using BelsaDex.Vehicle;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class AddVehicleViewModel : BaseViewModel
    {
        public Action OnVehicleSaved { get; set; }
        public Action<string> OnVehicleFailed { get; set; }
        public Command AddVehicleCommand { get; }

        private readonly IVehicleService _vehicleService;
        /// <summary>
        /// Reflects the licence plate only; vehicle type plays no part in this flag.
        /// </summary>
        private bool _isValidated;
        private string _licencePlateValidation;
        private string _vehicleTypeValidation;
        private string _errorMessage;
        private bool _isReadOnly;
        private VehicleModel _vehicleModel;

        public bool IsValidated
        {
            get => _isValidated;
            private set => SetProperty(ref _isValidated, value);
        }

        public string LicencePlateValidation
        {
            get => _licencePlateValidation;
            set => SetProperty(ref _licencePlateValidation, value);
        }

        public string VehicleTypeValidation
        {
            get => _vehicleTypeValidation;
            set => SetProperty(ref _vehicleTypeValidation, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            private set => SetProperty(ref _isReadOnly, value);
        }

        /// <summary>
        /// Reads and writes through whatever VehicleModel currently holds. There is no backing
        /// field here, so the change event is raised by hand.
        /// </summary>
        public VehicleTypeEnum VehicleType
        {
            get => VehicleModel.VehicleType;

            set
            {
                VehicleModel.VehicleType = value;
                OnPropertyChanged("VehicleType");
            }
        }

        public VehicleModel VehicleModel
        {
            get => _vehicleModel;

            set
            {
                SetProperty(ref _vehicleModel, value);
                // Assigning a model sets IsReadOnly, and nothing in this class clears it again;
                // the blank model of the constructor is set on the field, so the form stays open.
                IsReadOnly = true;
            }
        }

        /// <summary>
        /// Called by the view as the plate is edited and again at the start of every save. For
        /// example, VRN "AB12" gives an empty message and IsValidated true, while a null or empty
        /// VRN gives the required text and false.
        /// </summary>
        public void ValidateLicencePlate()
        {
            LicencePlateValidation = IsLicencePlateValid() ? "" : "License plate is required";
            Validate();
        }

        private void Validate()
        {
            IsValidated = IsLicencePlateValid();
        }

        private bool IsLicencePlateValid()
        {
            return !string.IsNullOrEmpty(VehicleModel.VRN);
        }

        public AddVehicleViewModel(IVehicleService vehicleService)
        {
            _vehicleService = vehicleService;
            // Nothing has set IsReadOnly yet during construction, so this branch always runs.
            if (!IsReadOnly) {
                _vehicleModel = new VehicleModel();
            }
            AddVehicleCommand = new Command(async () => await AddVehicle());
        }

        private async Task AddVehicle()
        {
            ValidateLicencePlate();
            // ValidateLicencePlate has just filled LicencePlateValidation, so the alert shows that
            // text.
            if (!IsLicencePlateValid())
            {
                DependencyService.Get<IMessage>().ShortAlert(LicencePlateValidation);
                return;
            }
            
            // The busy check follows validation, so an invalid plate still raises its alert while
            // a save is pending.
            if (IsBusy)
            {
                return;
            }
            
            IsBusy = true;
            ErrorMessage = "";

            try
            {
                ActivityMessage = "Adding vehicle, please wait...";
                // Builds a new model rather than sending VehicleModel itself. It copies only VRN,
                // type and description, and forces Active to true.
                await _vehicleService.Save(new VehicleModel
                {
                    VRN = VehicleModel.VRN,
                    Active = true,
                    VehicleType = VehicleModel.VehicleType,
                    Description = VehicleModel.Description
                });
                OnVehicleSaved();
                ErrorMessage = "";
            }
            catch (ApiException e)
            {
                // API errors pass their own message to the page; any other exception is replaced
                // by a fixed text.
                OnVehicleFailed(e.Message);
            }
            catch (Exception e)
            {
                OnVehicleFailed("Failed to save vehicle! Please try again.");
            }
            finally
            {
                // Runs after success and after both kinds of failure, so the command can be used
                // again.
                IsBusy = false;
            }
        }
    }
}
