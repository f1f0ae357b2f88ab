/*
 * Gathers a location, vehicle, start and end for a new or extended permit, asks the permit service
 * to price it, and hands the result to the page through callbacks. Date and time of day are held
 * in separate properties; every start or end setter re-checks the interval, and the start setters
 * also push the end forward when it falls behind the start. Choosing a duration writes the end
 * from that stay and records a block id only for blocks. AddPermitCommand validates, stops starts
 * 10 or more minutes ahead of UK time, then ProcessTimes resolves the vehicle and location when
 * extending, requests the permit and routes to the max-stay, pay or failure callback. Loading
 * silences the interval alert while the page sets up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QuariTor.Services;
using Xamarin.Forms;
using BelsaDex.Dependency;
using BelsaDex.ToastMessages;
using BelsaDex.Tariff;
using BelsaDex.Vehicle;
using BelsaDex.Location;
using BelsaDex.Duration;

namespace QuariTor.ViewModels
{
    public class AddPermitViewModel2 : BaseViewModel
    {
        private string _timeValidation;

        /// <summary>
        /// Block id of the chosen block duration, sent with the request and passed to the pay page;
        /// null after a minute duration or ChangedToCustom.
        /// </summary>
        private int? _selectedBlockId = null;
        private bool _expertMode = false;
        /// <summary>
        /// Non-null while extending an existing permit; it flags the request as an extension and
        /// becomes the Id of the returned permit.
        /// </summary>
        private int? _extendPermitId = null;

        private LocationModel _location;
        private VehicleModel _vehicle;

        /// <summary>
        /// StartDateIsInTheFuture is optional because it is invoked with ?., while
        /// OpenPayPermitPage, OnPermitMaxStayLimitation and OnPermitFailed must be set before
        /// AddPermitCommand runs, since ProcessTimes calls them directly.
        /// </summary>
        public Action StartDateIsInTheFuture { get; set; }
        public Action OnPermitCreated { get; set; }
        public Action<string> OnPermitFailed { get; set; }
        public Action<PermitModel> OnPermitMaxStayLimitation { get; set; }

        public string TimeValidation {
            get => _timeValidation;
            set => SetProperty(ref _timeValidation, value);
        }

        public bool IsExtending => ExtendPermitId != null;
        /// <summary>
        /// Raises a change notice on every set, even when the value is unchanged.
        /// </summary>
        public bool ExpertMode {
            get => _expertMode;
            set
            {
                this._expertMode = value;
                OnPropertyChanged(nameof(ExpertMode));
            }
        }

        /// <summary>
        /// Has no change notice of its own; the ExtendPermitId setter raises one for IsExtending
        /// only.
        /// </summary>
        public bool QuickMode => !IsExtending;

        public int? ExtendPermitId {
            get => _extendPermitId;
            set
            {
                SetProperty(ref _extendPermitId, value);
                OnPropertyChanged(nameof(IsExtending));
            }
        }

        public LocationModel Location {
            get => _location;
            set => SetProperty(ref _location, value);
        }

        public VehicleModel Vehicle {
            get => _vehicle;
            set => SetProperty(ref _vehicle, value);
        }

        private DateTime _minimumEndDate;
        /// <summary>
        /// Kept at the start's date by StartDateHasChanged as the earliest end day.
        /// </summary>
        public DateTime MinimumEndDate
        {
            get => _minimumEndDate;
            set => SetProperty(ref _minimumEndDate, value);
        }

        private TimeSpan _minimumEndTime;
        public TimeSpan MinimumEndTime
        {
            get => _minimumEndTime;
            set => SetProperty(ref _minimumEndTime, value);
        }

        private DateTime _startDate;
        public DateTime StartDate {
            get => _startDate;
            // Only the date part is used, combined with StartTime, until AddPermit stores the full
            // start here; ProcessTimes then reads StartDate whole as the start.
            set
            {
                // The value is stored first so StartDateHasChanged sees the new start when it
                // moves the end, then the interval is checked; both run even if SetProperty found
                // no change.
                SetProperty(ref _startDate, value);
                StartDateHasChanged();
                ValidateTimeInterval();
            }
        }

        private DateTime _endDate;
        public DateTime EndDate {
            get => _endDate;
            set
            {
                SetProperty(ref _endDate, value);
                ValidateTimeInterval();
            }
        }

        private TimeSpan _startTime;
        public TimeSpan StartTime {
            get => _startTime;
            set
            {
                // Same order as the StartDate setter: store, push the end forward if needed, then
                // check.
                SetProperty(ref _startTime, value);
                StartDateHasChanged();
                ValidateTimeInterval();
            }
        }

        private TimeSpan _endTime;
        public TimeSpan EndTime {
            get => _endTime;
            set
            {
                SetProperty(ref _endTime, value);
                ValidateTimeInterval();
            }
        }

        public Command AddPermitCommand { get; }
        public Command OnShortTermCommand { get; }
        public Command OnLongTermCommand { get; }

        /// <summary>
        /// Receives the priced permit, location, vehicle, the end (full date and time once
        /// AddPermit has run) and the block id.
        /// </summary>
        public Action<PermitModel, LocationModel, VehicleModel, DateTime, int?> OpenPayPermitPage { get; set; }

        private readonly IPermitService _permitService;
        private readonly IApiService _apiService;
        private readonly IVehicleService _vehicleService;

        private List<DurationModel> _durations;
        public List<DurationModel> Durations {
            // While unset, each read returns a new empty list, so items added to it are not kept;
            // assign the whole list instead.
            get => _durations ?? new List<DurationModel>();
            set
            {
                _durations = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// index must be within Durations. Every Selected flag is cleared first, then both Add
        /// methods run, but each returns early for the other kind, so only one sets the end.
        /// </summary>
        public void SelectDuration(int index)
        {
            Durations.ForEach(x => x.Selected = false);
            Durations[index].Selected = true;
            AddTariffDate(Durations[index]);
            AddBlockDate(Durations[index]);
        }

        /// <summary>
        /// Days are added before months, and AddMonths keeps the day within the target month.
        /// Example: 30 Jan 09:00 with 2 days and 1 month gives 1 Feb, then 1 Mar 09:00; 31 Jan with
        /// 1 month alone gives the last day of February.
        /// </summary>
        private void AddBlockDate(DurationModel durationModel)
        {
            if (!durationModel.IsBlock) return;

            _selectedBlockId = durationModel.BlockId;

            // Start is rebuilt from the date part plus StartTime because the two pickers are
            // stored apart.
            var startDate = StartDate.Date + StartTime;
            var endDate = startDate;

            if (durationModel.BlockDays > 0) {
                endDate = endDate.AddDays(durationModel.BlockDays);
            }

            if (durationModel.BlockMonths > 0) {
                endDate = endDate.AddMonths(durationModel.BlockMonths);
            }

            EndDate = endDate.Date;
            EndTime = endDate.TimeOfDay;
        }

        private void AddTariffDate(DurationModel durationModel)
        {
            if (durationModel.IsBlock) return;

            // Clearing the block id keeps a minute duration from going out with a block chosen
            // earlier.
            _selectedBlockId = null;
            AddMinutesToSTartDate(durationModel.MinutesToAdd, durationModel.ValidTillMidnight);
        }

        /// <summary>
        /// Example: a start of 14 Mar 22:30 with 90 minutes ends 15 Mar 00:00; with
        /// validTilMidnight it ends 14 Mar 23:59:59 whatever the minutes.
        /// </summary>
        public void AddMinutesToSTartDate(int minutesToAdd, bool validTilMidnight)
        {
            var startDate = StartDate.Date + StartTime;
            var endDate = startDate.AddMinutes(minutesToAdd);

            if (validTilMidnight)
            {
                endDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 23, 59, 59);
            }

            // Each setter re-runs ValidateTimeInterval, so the check runs once with the new date
            // and the old time, then again with both new.
            EndDate = endDate.Date;
            EndTime = endDate.TimeOfDay;
        }

        public ICommand DurationChosenCommand { get; set; }

        private void DurationChosen(object durationModel)
        {
        }

        private double _durationWidth;

        public double DurationItemWidth {
            get => _durationWidth;
            set
            {
                _durationWidth = value;
                OnPropertyChanged(nameof(DurationItemWidth));
            }
        }

        /// <summary>
        /// Field initializers have already run, so Loading is true before the setters below fire.
        /// </summary>
        public AddPermitViewModel2(IPermitService permitService, IVehicleService vehicleService, IApiService apiService)
        {
            _apiService = apiService;
            _permitService = permitService;
            _vehicleService = vehicleService;

            // The async work runs inside the command's action; exceptions escaping AddPermit are
            // not caught here.
            AddPermitCommand = new Command(async () => await AddPermit());
            DurationChosenCommand = new Command(DurationChosen);

            // Date Selection
            StartDate = DateTime.Now;
            // The StartDate set just above moved the end to the start day at 00:10; once StartTime
            // is set the end is moved to start plus 10 minutes, and the last line leaves it at
            // about now plus 5 minutes. These defaults use device time, not UK time.
            EndDate = DateTime.Now.AddMinutes(5);
            StartTime = DateTime.Now.TimeOfDay;
            EndTime = DateTime.Now.AddMinutes(5).TimeOfDay;

            // ExtendPermitId is still null here, so ExpertMode starts false.
            ExpertMode = !QuickMode;
        }

        /// <summary>
        /// While true, ValidateTimeInterval shows no alert; this class never clears it.
        /// </summary>
        public bool Loading { get; set; } = true;
        public bool FirstAppearance { get; set; } = true;

        #region Validation
        /// <summary>
        /// Only alerts and never blocks; a zero-length interval counts as valid.
        /// </summary>
        public void ValidateTimeInterval()
        {
            if (!Loading && !IsTimeIntervalValid())
            {
                DependencyService.Get<IMessage>().ShortAlert("End time must be after the start time");
            }
        }

        /// <summary>
        /// Validate time that user has set
        /// </summary>
        /// <returns></returns>
        private bool Validated()
        {
            // Checks short-circuit in this order; of the four, only IsEndDateValid shows a
            // message, so a missing vehicle or location fails without one from this class.
            return IsVehicleValid() && IsLocationValid() && IsTimeIntervalValid() && IsEndDateValid();
        }

        private void StartDateHasChanged()
        {
            // Example: start 10:00 and end 09:30 the same day gives -30, so the end becomes 10:10;
            // equal times give 0 and the end stays.
            double minutes = (EndDate.Date + EndTime).Subtract((StartDate.Date + StartTime)).TotalMinutes;
            if (minutes < 0)
            {
                var start = StartDate.Date + StartTime;
                var end = start.AddMinutes(10);
                EndDate = end.Date;
                EndTime = end.TimeOfDay;
            }

            MinimumEndDate = StartDate.Date;
        }

        private bool IsTimeIntervalValid()
        {
            return (EndDate.Date + EndTime).Subtract((StartDate.Date + StartTime)).TotalMinutes >= 0;
        }

        private bool IsEndDateValid()
        {
            // Compares against UK time, so the end must be later than now in the UK.
            DateTime ukDateTimeNow = DependencyService.Get<UkDateTimeNow>().GetUkDateTimeNow();

            if (EndDate.Date + EndTime < ukDateTimeNow)
            {
                DependencyService.Get<IMessage>().ShortAlert("End time must be in the future");
                return false;
            }

            return true;
        }

        private bool IsVehicleValid()
        {
            return Vehicle != null;
        }

        private bool IsLocationValid()
        {
            return Location != null;
        }
        #endregion Validation


        private async Task AddPermit()
        {

            if (!Validated())
            {
                ValidateTimeInterval();
                return;
            }

            // Do not proceed if pay is already loading
            if (IsBusy) return;
            // From here StartDate and EndDate hold full date and time; rebuilding them as .Date
            // plus the time fields still gives the same value, and the setters' checks run again.
            StartDate = StartDate.Date + StartTime;
            EndDate = EndDate.Date + EndTime;

            // Minimum START DATE can be 10 minutes ahead of UK time, which the start is reset from
            if (StartDate >= DependencyService.Get<UkDateTimeNow>().GetUkDateTimeNow().AddMinutes(10))
            {
                // Example: with UK time 12:00, a start at 12:10 or later stops here; 12:09:59 goes
                // on to pricing.
                this.StartDateIsInTheFuture?.Invoke();
                return;
            }

            await ProcessTimes();
        }


        public async Task ProcessTimes() {
            // Set before any work; the finally clause clears it on every exit, including the
            // returns inside the try.
            IsBusy = true;

            try {

                // we need to check (fetch) for vehicle and location to make them valid
                if (ExtendPermitId != null && (Vehicle.Id == null || Location.Id == 0))
                {
                    // When extending, a vehicle without an Id or a location with Id 0 is looked up
                    // by VRN or LocationCode in the full lists. DefaultIfEmpty adds a single null
                    // to an empty list, which the null guard skips, so no match gives null and
                    // throws ApiException. A faulted GetAll makes task.Result throw, which reaches
                    // the generic message.
                    var vehicle = await _vehicleService.GetAll().ContinueWith(task =>
                        task.Result.DefaultIfEmpty().FirstOrDefault(model => model != null && model.VRN == Vehicle.VRN));
                    if (vehicle != null)
                    {
                        Vehicle = vehicle;
                    }
                    else
                    {
                        throw new ApiException("Car not found!");
                    }

                    // Matched by LocationCode, the same way as the vehicle.
                    var location = (await _apiService.GetLocations())
                        .DefaultIfEmpty().FirstOrDefault(model => model != null && model.LocationCode == Location.LocationCode);
                    if (location != null)
                    {
                        Location = location;
                    }
                    else
                    {
                        throw new ApiException("Location not found!");
                    }
                }

                // Get Permit model
                var newPermitRequestModel = new NewPermitRequestModel
                {
                    LocationId = Location.Id,
                    // UK times, sent without the device's zone
                    StartDateTime = DateTime.SpecifyKind(StartDate, DateTimeKind.Unspecified),
                    EndDateTime = DateTime.SpecifyKind(EndDate, DateTimeKind.Unspecified),
                    IsForExtend = ExtendPermitId != null,
                    TimeType = 0,
                    StartTimeForBlock = DateTime.Now,
                    SelectedBlockId = _selectedBlockId,
                    VehicleId = Vehicle.Id,
                    VRN = Vehicle.VRN
                };

                // A MaxStayModel that is null counts as no limit.
                PermitModel model = await _permitService.GetNewPermit(newPermitRequestModel);

                // validate success of getting permit
                if (model.MaxStayModel?.ErrorFound ?? false) {

                    // No time left today ends the flow as a failure with MaxStayModel's
                    // explanation text.
                    if (!model.MaxStayModel.ValidPark) {
                        throw new ApiException(model.MaxStayModel.ToString());
                    }

                    // The extended permit's Id, or null for a new one, and the resolved vehicle
                    // and site are stamped before the cut stay goes to OnPermitMaxStayLimitation.
                    model.Id = ExtendPermitId;
                    model.VehicleId = Vehicle.Id;
                    model.VRN = Vehicle.VRN;
                    model.SiteId = Location.Id;

                    // The page can carry on to payment later through LoadPayPermitPageFromOutside.
                    this.OnPermitMaxStayLimitation.Invoke(model);
                    return;
                }

                // Key Technical Information
                model.Id = ExtendPermitId;
                // Same stamping as the max-stay branch, here before going straight to payment.
                model.VehicleId = Vehicle.Id;
                model.VRN = Vehicle.VRN;
                model.SiteId = Location.Id;

                // Navigate to Payment VM
                this.OpenPayPermitPage.Invoke(model, Location, Vehicle, EndDate, _selectedBlockId);
            }
            catch (ApiException ex) {
                // ApiException text is shown to the user as it is.
                this.OnPermitFailed.Invoke(ex.Message);
            }
            catch (Exception ex) {
                // Any other exception, such as a null reference or a faulted service call, gets
                // this generic text instead.
                this.OnPermitFailed.Invoke("An error occured! Please try again.");
            }
            finally {
                IsBusy = false;
            }
        }

        /// <summary>
        /// By default there is one button (pay permit / extend permit), but we need 2 buttons,
        /// so when we get maxStayLimitation error, we need to open new modal, and we need to call this method
        /// </summary>
        /// <param name="permitModel"></param>
        public void LoadPayPermitPageFromOutside(PermitModel permitModel)
        {
            // Passes the view model's current Location, Vehicle, EndDate and block id rather than
            // values from permitModel, so these should not change between the max-stay callback
            // and this call.
            this.OpenPayPermitPage.Invoke(permitModel, Location, Vehicle, EndDate, _selectedBlockId);
        }

        /// <summary>
        /// Add hours in the future using custom picker
        /// </summary>
        /// <param name="seconds"></param>
        public void AddHours(long seconds)
        {
            // The end is measured from device now, not from the chosen start; its date moves with
            // it past midnight.
            var end = DateTime.Now.AddSeconds(seconds);
            // Example: at device time 23:30, 3600 seconds gives an end of tomorrow 00:30.
            EndDate = end.Date;
            EndTime = end.TimeOfDay;
        }

        public void ChangedToCustom() {
            // A custom end goes out without a block id.
            this._selectedBlockId = null;
        }

        public void ResetStartDate(bool extending = false)
        {
            // An extension keeps its start. StartDate is set with the full UK time but only its
            // date counts; StartTime then supplies the time of day, and each setter may push the
            // end forward.
            if (!IsExtending && !extending) {
                StartDate = DependencyService.Get<UkDateTimeNow>().GetUkDateTimeNow();
            }

            if (!IsExtending && !extending) {
                StartTime = DependencyService.Get<UkDateTimeNow>().GetUkDateTimeNow().TimeOfDay;
            }
        }
    }

    /// <summary>
    /// Pairs a location block with a selection flag; Selected raises no change notice.
    /// </summary>
    public class LocationTermBlockModel {
        public bool Selected { get; set; }
        public LocationBlockModel Block { get; set; }

        public LocationTermBlockModel() {
        }
    }
}
