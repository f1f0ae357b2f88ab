/*
 * Loads the user's permits for the permits page and splits them, by the current UK time, into
 * upcoming ones (InactivePermits) and ones running now (ActivePermits); permits that have already
 * ended appear in neither list. Each permit shown is marked Extendable when its VRN matches one of
 * the user's vehicles, and is stamped with the UK time. NoResults tells the view that both lists
 * are empty. HasAnyVehicles and HasAnyCards let the view check, by fetching the full lists,
 * whether the user has any vehicles or cards.
 */
using QuariTor.Helpers;
using QuariTor.Services;
using BelsaDex.Dependency;
using BelsaDex.Tariff;
using BelsaDex.Vehicle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using BelsaDex.CreditCard;

namespace QuariTor.ViewModels
{
    public class PermitsPageViewModel : BaseViewModel
    {

        private readonly IPermitService _permitService;
        private readonly IVehicleService _vehicleService;
        private readonly ICreditCardsService _creditCardsService;
        private ObservableRangeCollection<PermitDisplayModel> _activePermits = new ObservableRangeCollection<PermitDisplayModel>();
        private ObservableRangeCollection<PermitDisplayModel> _inactivePermits = new ObservableRangeCollection<PermitDisplayModel>();
        private bool _noResults;

        #region Properties
        public ObservableRangeCollection<PermitDisplayModel> ActivePermits
        {
            get
            {
                return _activePermits;
            }
            set
            {
                SetProperty(ref _activePermits, value);
            }
        }

        public ObservableRangeCollection<PermitDisplayModel> InactivePermits
        {
            get
            {
                return _inactivePermits;
            }
            set
            {
                SetProperty(ref _inactivePermits, value);
            }
        }

        public bool NoResults
        {
            get
            {
                return _noResults;
            }
            set
            {
                SetProperty(ref _noResults, value);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// A public field assigned once in the constructor; running it refreshes both lists.
        /// </summary>
        public Command LoadCommand;
        #endregion

        #region Events
        public Action<bool> OnAddVehicle;
        public Action<bool> OnAddCreditCard;
        #endregion

        #region Constructor
        public PermitsPageViewModel(IPermitService permitService, IVehicleService vehicleService, ICreditCardsService cardsService)
        {
            _permitService = permitService;
            _vehicleService = vehicleService;
            _creditCardsService = cardsService;

            LoadCommand = new Command(async () => await Load());
        }

        /// <summary>
        /// Fetches the whole vehicle list only to test for at least one; service exceptions go to
        /// the caller.
        /// </summary>
        public async Task<bool> HasAnyVehicles()
        {
            var vehicles = await _vehicleService.GetAll();
            return vehicles.Any();
        }

        /// <summary>
        /// Same check for credit cards, with exceptions likewise left to the caller.
        /// </summary>
        public async Task<bool> HasAnyCards()
        {
            var cards = await _creditCardsService.GetAll();
            return cards.Any();
        }

        #endregion

        /// <summary>
        /// IsBusy makes an overlapping refresh return at once rather than wait.
        /// </summary>
        private async Task Load()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            // A failed read is only logged, and clears IsBusy so that later loads run.
            IEnumerable<PermitDisplayModel> permits;
            IEnumerable<VehicleModel> vehicles;
            try
            {
                permits = await _permitService.GetAll();
                vehicles = await _vehicleService.GetAll();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                IsBusy = false;
                return;
            }
            // Lazy: the VRNs are read again from vehicles on every Contains check, and matching
            // uses exact, case-sensitive string equality.
            IEnumerable<string> vehiclesVrn = vehicles.Select(vehicle => { return vehicle.VRN; });
            // This one snapshot decides which list each permit goes into. Example at 12:00:
            // 13:00–15:00 is upcoming, 10:00–14:00 is active, 08:00–11:00 is dropped, and a permit
            // ending exactly at 12:00 still counts as active.
            DateTime dateTimeNow = DependencyService.Get<UkDateTimeNow>().GetUkDateTimeNow();


            // Both queries sort by StartTime ascending and set Extendable and UkNow on the permit
            // objects the service returned.
            var unActivePermit = permits.Where(model => { return model.StartTime > dateTimeNow; })
                .OrderBy(model => { return model.StartTime; }).Select((PermitDisplayModel permit) =>
                {

                    permit.Extendable = vehiclesVrn.Contains(permit.VRN);
                    permit.UkNow = DependencyService.Get<UkDateTimeNow>().GetUkDateTimeNow();
                    return permit;
                });

            var activePermit = permits.Where(model => {
                return model.StartTime <= dateTimeNow && model.EndTime >= dateTimeNow;
            }).OrderBy(model => { return model.StartTime; }).Select((PermitDisplayModel permit) =>
            {

                permit.UkNow = DependencyService.Get<UkDateTimeNow>().GetUkDateTimeNow();
                permit.Extendable = vehiclesVrn.Contains(permit.VRN);
                return permit;
            });

            // Each list takes its new result, empty or not, so a permit that has ended leaves it.
            // The service is called again for the current time as each query runs.
            InactivePermits.ReplaceRange(unActivePermit);
            ActivePermits.ReplaceRange(activePermit);

            // Worked out from the collections after the updates.
            NoResults = !InactivePermits.Any() && !ActivePermits.Any();
            IsBusy = false;
        }
    }
}
