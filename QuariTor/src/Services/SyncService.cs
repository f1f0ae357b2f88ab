using System.Linq;
using System.Threading.Tasks;
using QuariTor.Repositories;
using BelsaDex.CreditCard;
using BelsaDex.Vehicle;
using Xamarin.Forms;

namespace QuariTor.Services
{
    /// <summary>
    /// Pulls defaults, vehicles, permits, cards and notification settings from the server into
    /// local storage, then sends "synced".
    /// </summary>
    public class SyncService : ISyncService
    {
        private readonly IApiRepository _apiRepository;
        private readonly IPermitsRepository _permitsRepository;
        private readonly IVehiclesRepository _vehicleRepository;
        private readonly ICreditCardRepository _cardRepository;
        private readonly INotificationsRepository _notificationsRepository;
        private readonly IUserRepository _userRepository;

        public SyncService(IApiRepository apiRepository, IPermitsRepository permitsRepository,
            IVehiclesRepository vehicleRepository, ICreditCardRepository cardRepository,
            INotificationsRepository notificationsRepository, IUserRepository userRepository)
        {
            _apiRepository = apiRepository;
            _permitsRepository = permitsRepository;
            _vehicleRepository = vehicleRepository;
            _cardRepository = cardRepository;
            _notificationsRepository = notificationsRepository;
            _userRepository = userRepository;
        }

        /// <summary>
        /// Steps run one after another; any exception stops the rest and "synced" is not sent.
        /// </summary>
        public async Task Sync()
        {
            // Sync defaults
            await SyncDefaults();

            // Sync vehicles
            await SyncVehicles();
            await SyncPermits();
            await SyncCards();
            await SyncSettings();

            Device.BeginInvokeOnMainThread(() => { MessagingCenter.Send<ISyncService>(this, "synced"); });
        }

        public async Task SyncPermits()
        {
            // Remote permits
            var remotePermits = await _apiRepository.GetPermits();
            // Lazy query: Contains re-enumerates the id list for every local item checked below.
            var remotePermitsId = remotePermits.ListOfPermits.Select(model => model.PermitId);

            // Local permits
            var localPermits = await _permitsRepository.GetAll();

            // Items not present in the remote response should be deleted from db
            var deletedPermits = localPermits.Where(permit => !remotePermitsId.Contains(permit.PermitId));

            // Update values
            foreach (var model in remotePermits.ListOfPermits)
            {
                // Save is called for every server permit, so new and changed items are both
                // written.
                await _permitsRepository.Save(model);
            }

            // Delete items that are stored in database but not in the server
            foreach (var model in deletedPermits)
            {
                await _permitsRepository.Remove(model);
            }
        }

        protected async Task SyncVehicles()
        {
            // Remote vehicle
            var remoteVehicles = await _apiRepository.GetVehicles();
            // Lazy query, like the permit ids above.
            var remoteVehiclesId = remoteVehicles.ListOfVehicles.Select(model => model.Id);

            // Local vehicle
            var localVehicles = await _vehicleRepository.GetAll();

            // Items not present in the remote response should be deleted from db
            var deletedVehicles = localVehicles.Where(vehicle => !remoteVehiclesId.Contains(vehicle.Id));

            // Update values
            foreach (var model in remoteVehicles.ListOfVehicles)
            {
                await _vehicleRepository.Save(model);
            }

            // Delete items that are stored in database but not in the server
            foreach (var model in deletedVehicles)
            {
                await _vehicleRepository.Remove(model);
            }
        }

        public async Task SyncCards()
        {
            // Remote cards
            var remoteCards = await _apiRepository.GetCreditCards();
            // Lazy query, like the permit ids above.
            var remoteCardsId = remoteCards.ListOfCreditCards.Select(model => model.Id);

            // Local cards
            var localCards = await _cardRepository.GetAll();

            // Items not present in the remote response should be deleted from db
            var deletedCards = localCards.Where(card => !remoteCardsId.Contains(card.Id));

            // Update values
            foreach (var model in remoteCards.ListOfCreditCards)
            {
                await _cardRepository.Save(model);
            }

            // Delete items that are stored in database but not in the server
            foreach (var model in deletedCards)
            {
                await _cardRepository.Remove(model);
            }
        }

        protected async Task SyncSettings()
        {
            var settings = await _apiRepository.GetNotificationSettings();
            await _notificationsRepository.Save(settings);
        }
        
        /// <summary>
        /// Overwrites the local last-used card and vehicle with the server's choices, discarding
        /// any pick made only on the device.
        /// </summary>
        protected async Task SyncDefaults()
        {
            var defaults = await _apiRepository.GetDefaultSettings();
            var user = await _userRepository.GetUser();
            user.LastUsedCreditCard = new CreditCardModel() { Id = defaults.SelectedCreditCardId };
            user.LastUsedVehicle = new VehicleModel() { Id = defaults.SelectedVehicleId };
            await _userRepository.SaveUser(user);
        }
    }
}
