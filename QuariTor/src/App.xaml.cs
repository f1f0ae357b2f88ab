/*
 * Builds the Refit API client and every service once in the constructor and exposes them as static
 * properties, so pages and the static helpers below can reach them. It then shows the launch page
 * and subscribes to two messages. Incoming app links go through one subscription and are routed by
 * path to the reset-password or extend-permit flow. An unauthorized message logs the user out.
 * Each flow inspects the current navigation stacks first so it does not stack duplicate pages.
 */
using System;

using Xamarin.Forms;
using Refit;
using Akavache;
using QuariTor.Services;
using QuariTor.Views;
using QuariTor.ViewModels;
using System.Net.Http;
using QuariTor.Repositories;
using System.Reactive.Linq;
using BelsaDex.Contact;
using System.Threading.Tasks;
using System.Linq;
using BelsaDex.Tariff;
using QuariTor.Helpers;
using QuariTor.Events;
using QuariTor.Net;
using System.Net.Http.Headers;

namespace QuariTor
{
    public partial class App : Application
    {

        public static IApiService ApiService { get; set; }
        public static IApiRepository ApiRepository { get; set; }
        public static IUserService UserService { get; set; }

        public static IVehicleService VehicleService { get; set; }
        public static ICreditCardsService CreditCardsService { get; set; }
        public static IPermitService PermitService { get; set; }

        public static IAdvamIFrameService AdvamIFrameService { get; set; }

        public static ISyncService SyncService { get; set; }

        public static INotificationService NotificationService { get; set; }

        public static MasterDetailPage MasterDetailPage { get; set; }

        public static bool DefaultsLoaded { get; set; }
        public static Color DefaultBackgroundColor { get; set; } = Color.White;

        public App(AppLink appLink = null)
        {
            InitializeComponent();
	
            // The token lambda reads the static UserService when it runs, not when it is created.
            // UserService is assigned further down, so the lambda must not be invoked before then.
            var apiRepository = RestService.For<IApiRepository>(new HttpClient(new AuthenticatedHttpClientHandler(async () =>
            {
                ContactModel user = await UserService.GetUser();
                return user.Token;
            }))
            {
                // When the QUARITOR_API environment variable is unset, the literal default address
                // is used.
                BaseAddress = new Uri(Environment.GetEnvironmentVariable("QUARITOR_API") ?? "https://api.example"),
                Timeout = TimeSpan.FromSeconds(30),
            }, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            ApiRepository = new ApiRepository(apiRepository);

            // Each repository is created once and the same instance is passed to several services
            // below, so those services work on shared repository objects.
            var userRepository = new UserRepository();
            var vehicleRepository = new VehicleRepository();
            var permitsRepository = new PermitsRepository();
            var creditCardRepository = new CreditCardRepository();
            var notificationsRepository = new NotificationsRepository();
            
            UserService = new UserService(userRepository);
            ApiService = new ApiService(ApiRepository, userRepository);
            VehicleService = new VehicleService(vehicleRepository, ApiRepository, userRepository);
            CreditCardsService = new CreditCardsService(creditCardRepository, ApiRepository, userRepository);
            PermitService = new PermitService(permitsRepository, ApiRepository);
            AdvamIFrameService = new AdvamIFrameService(ApiRepository, permitsRepository);
            SyncService = new SyncService(ApiRepository, permitsRepository, vehicleRepository, creditCardRepository, notificationsRepository, userRepository);
            NotificationService = new NotificationService(notificationsRepository, ApiRepository);

            // Akavache uses the application name to locate its storage, so this is set before any
            // cache is used.
            BlobCache.ApplicationName = "Valnelor";

            // This runs after the services exist because the launch page's view model is given
            // UserService.
            SetMainPage(appLink);

            DependencyService.Register<BelsaDex.Dependency.UkDateTimeNow, Dependency.UkDateTimeNowImplementation>();

            // Despite its name, this subscription handles both reset-password and extend links.
            // The path is lowercased so matching ignores case, the reset path is checked first,
            // and any other path is ignored.
            MessagingCenter.Subscribe<App, AppLink>(this, "ResetPasswordEvent", async (sender, args) =>
            {
                string pathAndQuery = args.Link.PathAndQuery.ToLower();

                if (pathAndQuery.Contains("/account/resetpassword"))
                {
                    await OpenResetPassword(args);
                }
                else if (pathAndQuery.Contains("/extend"))
                {
                    await OpenExtendPermit(args);
                }
            });

            // Any unauthorized message from the HTTP handler triggers a logout.
            MessagingCenter.Subscribe<AuthenticatedHttpClientHandler>(this, "UnauthorizedEvent", async (sender) =>
            {
                await LogOut();
            });
        }

        static async Task OpenExtendPermit(AppLink args)
        {
            var query = args.Link.ParseQuery();

            int permitId;

            // A failed lookup or conversion of permitId silently abandons the link.
            try
            {
                permitId = Convert.ToInt32(query["permitId"]);
            }
            catch (Exception)
            {
                return;
            }

            // A permitId of 0 is treated as no permit.
            if (permitId == 0)
                return;

            var currentMainPage = Application.Current.MainPage;

            // When the main page is a MasterDetailPage, its Detail stack is searched, otherwise
            // the main page's own stack. The login check below always uses the main page's stack.
            var isAddPermitPage = ((currentMainPage as MasterDetailPage)?.Detail ?? currentMainPage).Navigation.NavigationStack.Any(page => page is AddPermitPage2);
            var isLoginPage = currentMainPage.Navigation.NavigationStack.Any(page => page is LoginPage);

            if (isLoginPage)
            {
                // The link is stored on the existing login page, and the method then returns
                // without navigating.
                var loginPage = currentMainPage.Navigation.NavigationStack.Where(page => page is LoginPage).First() as LoginPage;
                loginPage.Link = args;
            }

            if (isAddPermitPage || isLoginPage)
            {
                return;
            }

            // This does currently only work when MasterDetail is setup with content
            var addPermitPage = new AddPermitPage2(new AddPermitViewModel2(PermitService, VehicleService, ApiService),
                                                  loadDefaults: false,
                                                  extending: true);

            // A failed lookup leaves permit null, so nothing is pushed.
            PermitDisplayModel permit = null;
            try
            {
                permit = await PermitService.GetById(permitId);
            }
            catch (Exception)
            {

            }

            // Navigation happens only inside a MasterDetailPage; after a save, the detail stack is
            // popped back to its root.
            if (permit != null && currentMainPage is MasterDetailPage)
            {
                addPermitPage.Permit = permit;
                addPermitPage.SetDurations(await ApiService.GetDurationsList(permit));
                var detailPage = (currentMainPage as MasterDetailPage).Detail;
                addPermitPage.PermitSaved += async () =>
                {
                    await detailPage.Navigation.PopToRootAsync();
                };
                await detailPage.Navigation.PushAsync(addPermitPage);
            }
        }

        static async Task OpenResetPassword(AppLink args)
        {
            var query = args.Link.ParseQuery();

            string token;
            string email;
            query.TryGetValue("rt", out token);
            query.TryGetValue("email", out email);

            // Both the rt token and the email must be present, otherwise the link is ignored.
            if (token == null || email == null)
            {
                return;
            }

            var currentMainPage = Application.Current.MainPage;

            // An already open ResetPassword page is not opened again.
            if (currentMainPage.Navigation.NavigationStack.Any(page => page is ResetPassword))
                return;

            // LogOut may replace MainPage, so the code below reads Application.Current.MainPage
            // again instead of reusing currentMainPage.
            await LogOut();

            var resetPasswordPage = new ResetPassword(new ResetPasswordViewModel(ApiService))
            {
                Email = email,
                Token = token
            };

            resetPasswordPage.OnSuccess += async () =>
            {
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            };

            await Application.Current.MainPage.Navigation.PushAsync(resetPasswordPage);
        }

        /// <summary>
        /// Acts only when the main page is a MasterDetailPage whose Detail stack has no LoginPage.
        /// In that case the main page is replaced with a login page only if the Detail stack is
        /// non-empty, and LogOutUser is called either way.
        /// </summary>
        static async Task LogOut()
        {
            var masterDetailPage = Application.Current.MainPage as MasterDetailPage;
            if (masterDetailPage != null)
            {
                if (!masterDetailPage.Detail.Navigation.NavigationStack.Any(page => page is LoginPage))
                {
                    if (masterDetailPage.Detail.Navigation.NavigationStack.Count > 0)
                    {
                        Application.Current.MainPage = new NavigationPage(new LoginPage(new LoginPageViewModel(ApiService, SyncService)));
                    }
                    await ApiService.LogOutUser();
                }
            }
        }

        public static void SetMainPage(AppLink link = null)
        {
            Application.Current.MainPage = new NavigationPage(new LaunchPage(new LaunchPageViewModel(UserService), link))
            {
                // Device.OnPlatform's first argument applies to iOS, so only iOS gets the
                // tab_feed.png icon and other platforms get null.
                Icon = (FileImageSource)Device.OnPlatform("tab_feed.png", null, null)
            };
        }

        /// <summary>
        /// Being async void, callers cannot await this method. Sync failures are caught and written
        /// to the console instead of propagating.
        /// </summary>
        public static async void Sync()
        {
            try
            {
                await SyncService.Sync();

            } catch ( Exception ex)
            {
                System.Console.WriteLine("Failed to sync: " + ex);
            }
        }
    }
}
