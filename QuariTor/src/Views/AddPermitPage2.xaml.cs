/*
 * A Xamarin.Forms page where the user sets a parking permit's start and end date and time, either
 * from fixed durations or a custom range, and then moves on to payment. The page passes picker and
 * button input to the view model and reacts to its events. Those events show alert popups or push
 * a PayPermitPage, whose PermitSaved is relayed outward. Setting Permit prefills the form to
 * extend an existing permit from its end time. The constructor wires every handler, and
 * OnAppearing finishes setup only on the first appearance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariTor.ViewModels;
using BelsaDex.Duration;
using BelsaDex.Location;
using BelsaDex.Tariff;
using BelsaDex.Vehicle;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPermitPage2 : ContentPage
    {
        private readonly List<string> Buttons = new List<string> { "_1", "_2", "_3", "_4", "_5", "_6" };
        private readonly AddPermitViewModel2 _viewModel;
        private PermitDisplayModel _permit;
        private AlertViewPopup AlertViewPopup;
        /// <summary>
        /// Raised when the pushed PayPermitPage raises its own PermitSaved, so the caller of this
        /// page learns of a save made two pages deep.
        /// </summary>
        public Action PermitSaved { get; set; }

        /// <summary>
        /// Write-only, forwarding straight to the view model; the page keeps no copy.
        /// </summary>
        public LocationModel Location
        {
            set => _viewModel.Location = value;
        }

        public void SetDurations(List<DurationModel> durations)
        {
            _viewModel.Durations = durations;
        }

        public VehicleModel Vehicle
        {
            set => _viewModel.Vehicle = value;
        }

        /// <summary>
        /// Prefills the form to extend a permit: the new start is the old end, and the end is five
        /// minutes later. For example, a permit ending at 14:00 gives start 14:00 and end 14:05. A
        /// null value throws here, because its members are read at once.
        /// </summary>
        public PermitDisplayModel Permit
        {
            get => _permit;
            set
            {
                _permit = value;
                _viewModel.Vehicle = new VehicleModel { VRN = value.VRN };
                _viewModel.Location = new LocationModel { Name = value.LocationName, LocationCode = value.LocationCode };
                _viewModel.StartDate = value.EndTime;
                _viewModel.StartTime = value.EndTime.TimeOfDay;
                _viewModel.EndDate = value.EndTime.AddMinutes(5);
                _viewModel.EndTime = value.EndTime.AddMinutes(5).TimeOfDay;
                _viewModel.ExtendPermitId = value.PermitId;

                // Keeps the end picker from offering dates before the prefilled end.
                _endDatePicker.MinimumDate = value.EndTime.AddMinutes(5);
            }
        }

        /// <summary>
        /// loadDefaults only picks the title here, while extending is passed to ResetStartDate.
        /// </summary>
        public AddPermitPage2(AddPermitViewModel2 viewModel, bool loadDefaults = true, bool extending = false)
        {
            NavigationPage.SetBackButtonTitle(this, "");
            InitializeComponent();

            AlertViewPopup = new AlertViewPopup();

            // The view model is assigned before any handler or property setter can run, since they
            // all forward to it.
            BindingContext = _viewModel = viewModel;
            Title = loadDefaults ? "Parking Duration" : "Extend Permit";
            _viewModel.StartDateIsInTheFuture += StartDateIsInTheFuture;
            // The subscription above comes first, so if the reset raises StartDateIsInTheFuture,
            // the warning popup still appears.
            _viewModel.ResetStartDate(extending);

            SetDatePickerVisibility(_startDatePicker);
            SetDatePickerVisibility(_endDatePicker);
            SetTimePickerVisibility(StartTimePicker);
            SetTimePickerVisibility(EndTimePicker);

            // Builds the payment view model from the app-wide services plus the permit data the
            // view model supplies.
            _viewModel.OpenPayPermitPage += async (permit, location, vehicle, endDateTime, blockId) =>
            {
                var page = new PayPermitPage(new PayPermitViewModel(App.PermitService, App.CreditCardsService,
                    App.AdvamIFrameService,
                    permit, location, vehicle, endDateTime, blockId));
                page.PermitSaved += () => PermitSaved?.Invoke();
                await Navigation.PushAsync(page);
            };

            // The width is known once the frame is laid out, which may come after OnAppearing.
            durationFrame.SizeChanged += (sender, args) => SetDurationItemWidth();

            // Only the picked date is pushed to the view model; time of day comes from the
            // separate time pickers.
            _endDatePicker.DateSelected += (sender, args) =>
            {
                _viewModel.EndDate = args.NewDate;
            };
            _startDatePicker.DateSelected += (sender, args) =>
            {
                _viewModel.StartDate = args.NewDate;
            };

            // Starting bound only; the Permit setter and the end dropdown's tap handler replace
            // it.
            _endDatePicker.MinimumDate = DateTime.Now;

            _startDateDropdown.OnDropdownTapped += () =>
            {
                // Both branches refresh the minimum to now on every tap, so a page left open
                // doesn't allow past dates. On iOS, Focus is queued on the main thread instead of
                // called inline.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    _startDatePicker.MinimumDate = DateTime.Now;
                    Device.BeginInvokeOnMainThread(() => { _startDatePicker.Focus(); });
                }
                else
                {
                    _startDatePicker.MinimumDate = DateTime.Now;
                    _startDatePicker.Focus();
                }
            };

            _endDateDropdown.OnDropdownTapped += () =>
            {
                if (Device.RuntimePlatform == Device.iOS)
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The end must be at least five minutes after the start. A start at 23:58
                        // gives 00:03 the next day, so today can no longer be picked.
                        _endDatePicker.MinimumDate = _viewModel.StartDate.AddMinutes(5);
                        _endDatePicker.Focus();
                    });
                else
                {
                    _endDatePicker.MinimumDate = _viewModel.StartDate.AddMinutes(5);
                    _endDatePicker.Focus();
                }
            };

            _startTimeDropdown.OnDropdownTapped += () =>
            {
                if (Device.RuntimePlatform == Device.iOS)
                    Device.BeginInvokeOnMainThread(() => { StartTimePicker.Focus(); });
                else
                    StartTimePicker.Focus();
            };
            _endTimeDropdown.OnDropdownTapped += () =>
            {
                if (Device.RuntimePlatform == Device.iOS)
                    Device.BeginInvokeOnMainThread(() => { EndTimePicker.Focus(); });
                else
                    EndTimePicker.Focus();
            };
            
            // Failure and max-stay results come back from the view model as events, and each one
            // opens a popup.
            viewModel.OnPermitFailed += OnPermitFailed;
            viewModel.OnPermitMaxStayLimitation += OnPermitMaxStayLimitation;
        }

        /// <summary>
        /// On iOS the picker is hidden. Elsewhere it is shrunk to 1×1 with transparent text, so it
        /// stays focusable while the dropdown control stands in for it visually.
        /// </summary>
        private void SetDatePickerVisibility(DatePicker datePicker)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                datePicker.IsVisible = false;
            }
            else
            {
                datePicker.HeightRequest = 1;
                datePicker.WidthRequest = 1;
                datePicker.Margin = 0;
                datePicker.HorizontalOptions = LayoutOptions.Center;
                datePicker.TextColor = Color.Transparent;
            }
        }

        private void SetTimePickerVisibility(TimePicker timePicker)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                timePicker.IsVisible = false;
            }
            else
            {
                timePicker.HeightRequest = 1;
                timePicker.WidthRequest = 1;
                timePicker.Margin = 0;
                timePicker.HorizontalOptions = LayoutOptions.Center;
                timePicker.TextColor = Color.Transparent;
            }
        }

        private async void OnPermitFailed(string error)
        {
            var alert = new AlertViewPopup();
            alert.ShowAlert("Error!", error);
            alert.SetNeutralButton("Cancel", null);
            LoadPopup(alert);
        }

        /// <summary>
        /// Continue hands the adjusted permit from the view model to LoadPayPermitPageFromOutside,
        /// and Cancel just closes the alert.
        /// </summary>
        private async void OnPermitMaxStayLimitation(PermitModel newPermitModel)
        {
            var alert = new AlertViewPopup();
            alert.ShowAlert("Information!", newPermitModel.MaxStayModel.ToString());
            alert.SetPositiveButton("Continue", () =>
            {
                _viewModel.LoadPayPermitPageFromOutside(newPermitModel);
            });
            alert.SetNegativeButton("Cancel", null);
            LoadPopup(alert);
        }
        
        private async void StartDateIsInTheFuture()
        {
            var alert = new AlertViewPopup();
            alert.ShowAlert("Warning!",
                "Your start time is in the future. Your permit begins: " +
                _viewModel.StartDate.ToString("dd-MM-yyyy hh:mm tt"));
            // Continue lets the view model go ahead with the future start time via ProcessTimes.
            alert.SetPositiveButton("Continue", async () => { await _viewModel.ProcessTimes(); });
            alert.SetNegativeButton("Cancel", null);
            LoadPopup(alert);
        }

        /// <summary>
        /// Any open popups are removed without animation before the new one is pushed, so alerts
        /// don't stack.
        /// </summary>
        public async void LoadPopup(PopupPage popupPage)
        {
            if (PopupNavigation.PopupStack.Any())
            {
                PopupNavigation.PopAllAsync(false);
            }

            await PopupNavigation.Instance.PushAsync(popupPage);
        }

        /// <summary>
        /// A button whose ClassId is "_custom" selects custom mode, and any other selects fixed
        /// mode. Switching mode reselects duration 0, while tapping the active tab adds 30 minutes
        /// to the start date. ExpertMode is compared before it is updated.
        /// </summary>
        private void OnTabClicked(object sender, EventArgs e)
        {
            var isExpert = ((Button) sender).ClassId == "_custom";
            _viewModel.ResetStartDate(false);
            
            if (_viewModel.ExpertMode != isExpert)
            {
                _viewModel.SelectDuration(0);
            }
            else
            {
                _viewModel.AddMinutesToSTartDate(30, false);
            }

            _viewModel.ExpertMode = isExpert;

            Highlight(isExpert);
        }
        
        private void OnHourClicked(object sender, EventArgs e)
        {
            // The button's ClassId must parse as an integer duration index, or int.Parse throws
            // FormatException.
            _viewModel.SelectDuration(int.Parse(((Button) sender).ClassId));
        }
        
        /// <summary>
        /// The active tab gets the #025EE8 border and text. The inactive tab gets the PrimaryDark
        /// resource border and gray text. The named elements are looked up with "as", so a missing
        /// name gives null.
        /// </summary>
        private void Highlight(bool isExpert)
        {
            if (isExpert)
            {
                _viewModel.ChangedToCustom();
            }
            var customButton = FindByName("_custom") as Button;
            var customBorder = FindByName("_customBorder") as BoxView;
            var fixedButton = FindByName("_fixed") as Button;
            var fixedBorder = FindByName("_fixedBorder") as BoxView;

            customBorder.Color = !isExpert ? Color.FromHex(Application.Current.Resources["PrimaryDark"].ToString()) : Color.FromHex("#025EE8");
            customButton.TextColor = !isExpert ? Color.FromHex("#77868d") : Color.FromHex("#025EE8");

            fixedBorder.Color = isExpert ? Color.FromHex(Application.Current.Resources["PrimaryDark"].ToString()) : Color.FromHex("#025EE8");
            fixedButton.TextColor = isExpert ? Color.FromHex("#77868d") : Color.FromHex("#025EE8");
        }

        private void SetDurationItemWidth()
        {
            // Width is only known after layout, so this runs from OnAppearing and again when the
            // frame's size changes. It reads -1 if the frame has not been measured yet.
            var parentWidth = durationFrame.Width;
            var spacing = 10.0;
            var numberOfItemsPerLine = 3.0;

            // Three items per row, each with 10 of spacing on both sides. A width of 360 gives
            // (360 − 60) / 3 = 100. An unmeasured width of −1 gives a negative value of about
            // −20.3.
            var itemWidth = (parentWidth - (numberOfItemsPerLine * spacing * 2)) / numberOfItemsPerLine;

            _viewModel.DurationItemWidth = itemWidth;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The FirstAppearance flag lives on the view model, so later appearances, such as
            // returning from the payment page, keep the user's choices.
            if (!_viewModel.FirstAppearance)
                return;
            _viewModel.FirstAppearance = false;
            SetDurationItemWidth();
            Highlight(false);
            _viewModel.Loading = false;
            _viewModel.SelectDuration(0);
        }
    }
}
