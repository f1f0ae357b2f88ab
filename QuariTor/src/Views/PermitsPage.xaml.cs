/*
 * Shows the user's parking permits in one list that switches between the view model's active and
 * inactive collections, and refreshes each permit's UK current time every minute while the page is
 * visible. OnAppearing marks the page visible, starts the timer, subscribes to the sync service's
 * "synced" message so each one reloads the view model, and calls App.Sync; OnDisappearing undoes
 * these steps. Adding a permit first checks for a vehicle and then a card, prompting for whichever
 * is missing. Extend and OpenLocation, exposed as commands, push follow-up pages for one permit.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuariTor.Dependency;
using QuariTor.Helpers;
using QuariTor.Services;
using QuariTor.ViewModels;
using BelsaDex.Dependency;
using BelsaDex.Location;
using BelsaDex.Tariff;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PermitsPage : ContentPage
	{
		private PermitsPageViewModel _viewModel;
		private Action<bool> _onAddVehicle;
		private Action<bool> _onAddCreditCard;

		public Command<PermitDisplayModel> ExtendCommand { get; private set; }
		public Command<PermitDisplayModel> OpenLocationCommand { get; private set; }

		private bool Inpage { get; set; }
		private Timer _timer;

		private void StartTimer()
		{
			// A due time of 0 makes the first tick fire at once, then every 60,000 ms on a
			// thread-pool thread, which is why OnTick marshals its work to the main thread.
			_timer = new Timer(OnTick, null, 0, (int) TimeSpan.FromMinutes(1).TotalMilliseconds);
		}

		private void EndTimer()
		{
			// The null-conditional lets EndTimer run when no timer exists, as after OnTick or
			// OnAddPermitClicked has already stopped it.
			_timer?.Dispose();
			_timer = null;
		}

		public PermitsPage(PermitsPageViewModel viewModel)
		{
        
            // Pages pushed from here show a back button with no title text.
            NavigationPage.SetBackButtonTitle(this, "");
			InitializeComponent();
			Title = "Parking";
			ExtendCommand = new Command<PermitDisplayModel>(async  (permit)=> await Extend(permit));
			OpenLocationCommand = new Command<PermitDisplayModel>(async (permit)=> await OpenLocation(permit));

			BindingContext = _viewModel = viewModel;
			// OnAppearing repeats this load only when both permit lists are still empty.
			_viewModel.LoadCommand.Execute(null);

			// The Active tab starts selected; the click handlers below keep exactly one of the two
			// buttons in the Selected state.
			VisualStateManager.GoToState(Active, "Selected");
			VisualStateManager.GoToState(Prepaid, "Normal");
			Active.Clicked += (sender, args) =>
			{
				// UkNow is refreshed before the list is swapped, so the newly shown permits
				// display the current time at once.
				SetNowDateForPermits(viewModel.ActivePermits);
				PermitsList.ItemsSource = viewModel.ActivePermits;
				VisualStateManager.GoToState(Prepaid, "Normal");
				VisualStateManager.GoToState(Active, "Selected");
			};

			Prepaid.Clicked += (sender, args) =>
			{
				SetNowDateForPermits(viewModel.InactivePermits);
				PermitsList.ItemsSource = viewModel.InactivePermits;
				VisualStateManager.GoToState(Prepaid, "Selected");
				VisualStateManager.GoToState(Active, "Normal");
			};
		}

		private  void OnTick(object state)
		{
			// Inpage is cleared in OnDisappearing, so a tick that fires after the page is hidden
			// does nothing.
			if (!Inpage)
				return;
			Device.BeginInvokeOnMainThread(() =>
			{
				SetNowDateForPermits(_viewModel.ActivePermits);
				SetNowDateForPermits(_viewModel.InactivePermits);
				// If any active permit has passed its end time, the timer stops and "synced" is
				// sent as the sync service sends it, so the lists reload. Ticks stay stopped until
				// OnAppearing starts a new timer.
				var now = DependencyService.Get<UkDateTimeNow>().GetUkDateTimeNow();
				if (_viewModel.ActivePermits.Any(x => x.EndTime < now))
				{
					
					_timer?.Dispose();
					_timer = null;
					MessagingCenter.Send(App.SyncService, "synced");

				}
			});
		}

		private void SetNowDateForPermits(ObservableRangeCollection<PermitDisplayModel> permits)
		{
			foreach (var permit in permits)
			{
				// The time is fetched once per permit, so permits in one pass may get slightly
				// different values.
				permit.UkNow = DependencyService.Get<UkDateTimeNow>().GetUkDateTimeNow();
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			Inpage = true;
			StartTimer();
			
			_viewModel.OnAddVehicle += _onAddVehicle;
			_viewModel.OnAddCreditCard += _onAddCreditCard;
			if (!_viewModel.ActivePermits.Any() && !_viewModel.InactivePermits.Any())
			{
				_viewModel.LoadCommand.Execute(null);
			}
				
			// Messages sent while the page is hidden are not handled, because OnDisappearing
			// unsubscribes.
			MessagingCenter.Subscribe<ISyncService>(this, "synced", (sender) =>
			{
				_viewModel.LoadCommand.Execute(null);
			});
			App.Sync();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			Inpage = false;
			MessagingCenter.Unsubscribe<ISyncService>(this, "synced");
			_viewModel.OnAddVehicle -= _onAddVehicle;
			_viewModel.OnAddCreditCard -= _onAddCreditCard;
			EndTimer();
		}

		private async void OnAddPermitClicked(object sender, EventArgs e)
		{
			var addPermitPage =
				new AddPermitPage(new AddPermitViewModel(App.VehicleService, App.ApiRepository));
			// After saving, the list reloads and every page above the root is popped.
			addPermitPage.PermitSaved += async () =>
			{
				_viewModel.LoadCommand.Execute(null);
				await Navigation.PopToRootAsync();
			};


			// Vehicles are checked before cards, so a user with neither sees only the vehicle
			// prompt.
			if (await _viewModel.HasAnyVehicles())
			{
				if (await _viewModel.HasAnyCards())
				{
					// The timer stops before navigating on; an alert leaves it running on this
					// page. OnAppearing starts it again when the page returns.
					EndTimer();
					await Navigation.PushAsync(addPermitPage);
				}
				else
				{
					AlertView.Title = "No credit card!";
					AlertView.IsCancelable = true;
					AlertView.Description = "You need to add a credit card.";
					AlertView.SetNeutralButton("Continue",
						async () =>
						{
							var addCreditCard =
								new AddCreditCard(new AddCreditCardViewModel(App.CreditCardsService), false);
							// Saving the card returns here; the user must tap add again to start
							// the permit.
							addCreditCard.OnCardSaved += async () => { await Navigation.PopAsync(); };
							await Navigation.PushAsync(addCreditCard);
						});
					AlertView.Show(AlertView.Type.Info);
				}
			}
			else
			{
				// Only this branch skips showing an alert when one is already on screen.
				if(AlertView.IsShown)
					return;
				AlertView.Title = "No vehicle";
				AlertView.IsCancelable = true;
				AlertView.Description = "You need to add a vehicle";
				AlertView.SetNeutralButton("Continue",
					async () =>
					{
						var addVehiclePage = new AddNewVehicle(new AddVehicleViewModel(App.VehicleService), false);
						addVehiclePage.OnVehicleSaved += async () =>
						{
							await Navigation.PopAsync();
						};
						await Navigation.PushAsync(addVehiclePage);
					});

				AlertView.Show(AlertView.Type.Info);
			}
		}


		private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			((ListView)sender).SelectedItem = null;
		}

		public async Task OpenLocation(PermitDisplayModel permit)
		{
			var page = new MapPage(new LocationModel()
			{
				Latititude = permit.Latitude,
				Longitude = permit.Longitude,
				Name = permit.LocationName
			});
			await Navigation.PushAsync(page);
		}

		public async Task Extend(PermitDisplayModel permit)
		{
			// The durations are awaited before the page is built, so a failed fetch throws before
			// any navigation.
			var durations = await App.ApiService.GetDurationsList(permit);
			

			var page = new AddPermitPage2(
				new AddPermitViewModel2(App.PermitService, App.VehicleService, App.ApiService),
				false, true)
			{
				Permit = permit
			};

			page.SetDurations(durations);
			page.PermitSaved += async () =>
			{
				_viewModel.LoadCommand.Execute(null);
				// Two unanimated pops remove the top two pages of the navigation stack after the
				// list reload starts.
				await Navigation.PopAsync(false);
				await Navigation.PopAsync(false);

			};
			try
			{
				await Navigation.PushAsync(page);
			}
			catch (Exception e)
			{
				// The exception is written to the console and then rethrown unchanged.
				Console.WriteLine(e);
				throw;
			}

		}
	}
}
