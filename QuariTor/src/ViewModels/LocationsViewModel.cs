/*
 * Loads locations and recently used locations from the API service and shows one of the two lists,
 * chosen by ShowAllLocations. With location permission it reads the device position and asks for
 * locations by proximity; without it, it fetches all locations. Each list is kept twice: a plain
 * list holds the full result of the last load, and an observable list is bound to the view. This
 * lets the search filter narrow the visible all-locations list and later widen it again from the
 * full copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using QuariTor.Helpers;
using QuariTor.Services;
using BelsaDex.Location;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class LocationsViewModel : BaseViewModel
    {
        /// <summary>
        /// Full result of the last load; Filter searches these lists, not the visible collection.
        /// </summary>
        private readonly List<LocationModel> _allLocations = new List<LocationModel>();
        private readonly List<LocationModel> _allRecentLocations = new List<LocationModel>();
        private readonly IApiService _apiService;
        private ObservableRangeCollection<LocationModel> _locations = new ObservableRangeCollection<LocationModel>();

        public Command LoadCommand;

        private ObservableRangeCollection<LocationModel> _recentLocations =
            new ObservableRangeCollection<LocationModel>();

        public Action<string> OnLoadLocationsFailed { get; set; }
        public Action Checkpermission { get; set; }

        public Command<string> FilterCommand;
        public System.Windows.Input.ICommand AllLocationsComand { get; private set; }
        public System.Windows.Input.ICommand RecentLocationsCommand { get; private set; }

        private bool _showAllLocations;

        /// <summary>
        /// Points at one of the two observable lists, so switching tabs swaps the binding source
        /// instead of copying items.
        /// </summary>
        public ObservableRangeCollection<LocationModel> Locations => ShowAllLocations ? _locations : _recentLocations;

        /// <summary>
        /// Distances are shown only in the all-locations list, and only when the device position
        /// was used to load it.
        /// </summary>
        public bool ShowDistance => HasLocationPermission && ShowAllLocations;

        public bool ShowAllLocations
        {
            get => _showAllLocations;
            // Also raises change events for Locations and ShowDistance, because both are computed
            // from this flag.
            set
            {
                _showAllLocations = value;
                OnPropertyChanged("ShowAllLocations");
                OnPropertyChanged("Locations");
                OnPropertyChanged("ShowDistance");
            }
        }

        private bool HasLocationPermission { get; set; }

        public string SearchTerm
        {
            // Write-only: each new search text runs the filter at once.
            set => FilterCommand.Execute(value);
        }

        /// <summary>
        /// Permission is fixed here; nothing else in the class changes it.
        /// </summary>
        public LocationsViewModel(IApiService apiService, bool hasPermission = false)
        {
            HasLocationPermission = hasPermission;
            _apiService = apiService;
            LoadCommand = new Command(async () => await Load());
            FilterCommand = new Command<string>(Filter);
            AllLocationsComand = new Command(AllLocationsClicked);
            RecentLocationsCommand = new Command(RecentLocationsClicked);
        }

        private void RecentLocationsClicked()
        {
            ShowAllLocations = false;
        }

        public void AllLocationsClicked()
        {
            ShowAllLocations = true;
        }

        public async Task<Position> GetGeolocation()
        {
            var locator = CrossGeolocator.Current;
            // The Geolocator plugin takes accuracy in metres. The position is requested with a 10
            // second timeout and without heading.
            locator.DesiredAccuracy = 50;
            return await locator.GetPositionAsync(TimeSpan.FromMilliseconds(10000), null, false);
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
                if (HasLocationPermission)
                {
                    var position = await GetGeolocation();

                    var coordinates = new LocationModel
                    {
                        Longitude = (decimal?)position.Longitude,
                        Latititude = (decimal?)position.Latitude
                    };

                    var locations = await _apiService.GetLocationByProximity(coordinates);
                    AddLocations(locations.ListOfLocations.AsEnumerable());
                    AddRecentLocations(locations.RecentLocations.AsEnumerable());
                }
                else
                {
                    var locations = await _apiService.GetAllLocationsWithRecent();
                    AddLocations(locations.ListOfLocations.AsEnumerable());
                    AddRecentLocations(locations.RecentLocations.AsEnumerable());
                }

                // Reached only after a successful load, so the view opens on all locations. On
                // failure the previous selection stays.
                ShowAllLocations = true;

            }
            catch (ApiException e)
            {
                OnLoadLocationsFailed(e.Message);
            }
            catch (Exception e)
            {
                OnLoadLocationsFailed("Failed to load locations!");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Both copies are cleared first, so a repeated load replaces the entries instead of
        /// duplicating them.
        /// </summary>
        private void AddLocations(IEnumerable<LocationModel> locations)
        {
            _locations.Clear();
            _allLocations.Clear();
            _allLocations.AddRange(locations);
            _locations.AddRange(_allLocations);
        }

        private void AddRecentLocations(IEnumerable<LocationModel> locations)
        {
            _allRecentLocations.Clear();
            _allRecentLocations.AddRange(locations);
            _recentLocations.Clear();
            _recentLocations.AddRange(_allRecentLocations);
        }


        /// <summary>
        /// Matches DisplayName as a case-insensitive substring: for example, "north" matches "North
        /// Gate", and an empty filter matches every entry, which restores the full list. The view
        /// switches to all locations first, because recent locations are never filtered.
        /// </summary>
        private void Filter(string filter)
        {
            ShowAllLocations = true;
            string lowerCaseFilter = filter.ToLower();

            var results = _allLocations.Where(x => x.DisplayName.ToLower().Contains(lowerCaseFilter));
            _locations.ReplaceRange(results);
        }
    }
}
