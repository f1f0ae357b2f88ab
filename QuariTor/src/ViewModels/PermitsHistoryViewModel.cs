/*
 * Loads the permit history from the API service into Permits, sorted newest first by StartTime.
 * NoResults is set for the view when the list comes back empty. Failures are reported through
 * OnLoadPermitHistoryFailed, which must be set before LoadCommand runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuariTor.Helpers;
using QuariTor.Services;
using BelsaDex.Tariff;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class PermitsHistoryViewModel : BaseViewModel
    {
        private readonly IApiService _apiService;
        private bool _noResults;

        public Command LoadCommand;

        public Action<string> OnLoadPermitHistoryFailed { get; set; }

        public bool NoResults
        {
            get => _noResults;
            set => SetProperty(ref _noResults, value);
        }

        private ObservableRangeCollection<PermitDisplayModel> _permits = new ObservableRangeCollection<PermitDisplayModel>();
        public ObservableRangeCollection<PermitDisplayModel> Permits
        {
            get => _permits;
            set => SetProperty(ref _permits, value);
        }

        public PermitsHistoryViewModel(IApiService apiService)
        {
            _apiService = apiService;
            // Replaces the collection created at the field and raises a change for Permits. Load
            // later refills this same instance instead of swapping it.
            Permits = new ObservableRangeCollection<PermitDisplayModel>();
            LoadCommand = new Command(async () => await Load());
        }

        private async Task Load()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                var allPermits = await _apiService.GetAllPermits();
                Permits.Clear();
                // Sorting is done here rather than by the service. For example, start times 10:00,
                // 08:00 and 09:00 are shown as 10:00, 09:00, 08:00.
                Permits.ReplaceRange(allPermits.OrderByDescending(model => model.StartTime));
                NoResults = !Permits.Any();
            }
            catch (ApiException e)
            {
                OnLoadPermitHistoryFailed(e.Message);
            }
            catch (Exception e)
            {
                OnLoadPermitHistoryFailed("Failed to load permit history.");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
