// Stand-in for the QuariTor app's REST server and for the Advam hosted card page: every route of IApiRepository, state in memory (Store).
using System.Net.Mail;
using BelsaDex;
using BelsaDex.Account;
using BelsaDex.Advam;
using BelsaDex.Contact;
using BelsaDex.CreditCard;
using BelsaDex.Enums;
using BelsaDex.Location;
using BelsaDex.Login;
using BelsaDex.Portal;
using BelsaDex.Tariff;
using BelsaDex.Vehicle;

namespace ApiServer
{
    public static class Server
    {
        public const string CardMarker = "mockendpointinsercardcompleteredde";
        public const string PaymentMarker = "mockendpointpaymentcompleteredde";

        /// <summary>
        /// The store of the server built last; each server's own is in its app.Services.
        /// </summary>
        public static Store Store { get; private set; }

        public static WebApplication Build(params string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var s = Store = new Store(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(s);
            var app = builder.Build();

            var root = app.MapGroup("").AddEndpointFilter(async (c, next) =>
            {
                await s.Gate.WaitAsync();
                try
                {
                    return await next(c);
                }
                finally
                {
                    s.Gate.Release();
                }
            });
            // Routes the app sends with "Authorization: Bearer": 401 without a live token.
            var api = root.MapGroup("").AddEndpointFilter(async (c, next) =>
            {
                if (s.LoginOf(c.HttpContext.Request.Headers.Authorization) is not Login login)
                    return Results.Unauthorized();
                c.HttpContext.Items[typeof(Login)] = login;
                return await next(c);
            });
            static User U(HttpContext c) => ((Login)c.Items[typeof(Login)]).User;
            static string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}";

            #region Account

            root.MapPost("/token", async (HttpRequest r) =>
            {
                var form = r.HasFormContentType ? await r.ReadFormAsync() : null;
                var grant = form?["grant_type"].ToString();
                var login = grant == "password" ? s.LogIn(form["username"], form["password"]) : grant == "refresh_token" ? s.Refresh(form["refresh_token"]) : null;
                if (login == null)
                    return Results.BadRequest(new
                    {
                        error = grant == "password" || grant == "refresh_token" ? "invalid_grant" : "unsupported_grant_type",
                        error_description = grant == "password" ? "The user name or password is incorrect." : grant == "refresh_token" ? "The refresh token is invalid." : "The grant type is not supported."
                    });
                return Results.Json(new Dictionary<string, object>
                {
                    ["access_token"] = login.Access, ["token_type"] = "bearer", ["expires_in"] = 86399, ["userName"] = login.User.Phone, ["refresh_token"] = login.Refresh
                });
            });
            root.MapPost("/api/account/register", (RegisterBindingModel m) => s.Register(m) is { } errors
                ? Results.BadRequest(new Dictionary<string, object> { ["Message"] = "The request is invalid.", ["ModelState"] = errors }) : Results.Ok());
            root.MapPost("/api/Account/LostPassword", (ForgotPasswordModel m, HttpRequest r) => s.LostPassword(m, Base(r)));
            root.MapPost("/api/Account/ResetPassword", (ResetPasswordModel m) => s.ResetPassword(m));
            api.MapGet("/api/Account/Logout", (HttpContext c) =>
            {
                s.Logins.Remove((Login)c.Items[typeof(Login)]);
                return Results.Ok();
            });
            api.MapPost("/api/Account/ChangePasswordValnelor", (ChangePasswordBindingModel m, HttpContext c) => s.ChangePassword(U(c), m));

            #endregion

            #region Contact, vehicles and cards

            api.MapGet("/api/Contact/GetDefaultSettings", (HttpContext c) =>
                new DefaultSettingsModel { ContactId = U(c).Id, SelectedVehicleId = U(c).VehicleId, SelectedCreditCardId = U(c).CardId });
            api.MapPost("/api/Contact/SaveDefaultSettings", (DefaultSettingsModel m, HttpContext c) =>
            {
                var u = U(c);
                if (m.SelectedVehicleId != null && !u.Vehicles.Exists(x => x.Id == m.SelectedVehicleId && x.Active))
                    return Store.Fail(m, "Vehicle not found.");
                if (m.SelectedCreditCardId != null && !u.Cards.Exists(x => x.Id == m.SelectedCreditCardId && x.Active))
                    return Store.Fail(m, "Credit card not found.");
                (u.VehicleId, u.CardId, m.ContactId) = (m.SelectedVehicleId, m.SelectedCreditCardId, u.Id);
                return m;
            });
            api.MapGet("/api/Contact/GetNotificationSettings", (HttpContext c) => U(c).Notifications);
            api.MapPost("/api/Contact/SaveNotificationSettings", (NotificationSettingsModel m, HttpContext c) =>
            {
                if (!string.IsNullOrEmpty(m.Email) && !MailAddress.TryCreate(m.Email, out _))
                    return Store.Fail(m, "The Email is in the wrong format!");
                if (!string.IsNullOrEmpty(m.PhoneNumber) && m.PhoneNumber.Length < 11)
                    return Store.Fail(m, "The Mobile phone must be at least 11 digits long!");
                (m.ContactId, m.ErrorText) = (U(c).Id, null);
                return U(c).Notifications = m;
            });

            api.MapPost("/api/vehicle/savevehicle", (VehicleModel m, HttpContext c) =>
            {
                var u = U(c);
                var vrn = Store.Vrn(m.VRN);
                if (vrn == "" || u.Vehicles.Exists(x => x.Active && x.VRN == vrn))
                    return Store.Fail(m, vrn == "" ? "License plate is required" : $"Vehicle {vrn} has already been added.");
                var vehicle = new VehicleModel
                {
                    Id = s.NextId(), ContactId = u.Id, VRN = vrn, VehicleType = Enum.IsDefined(m.VehicleType) ? m.VehicleType : VehicleTypeEnum.Car,
                    Description = m.Description, Make = m.Make, Color = m.Color, Active = true
                };
                u.Vehicles.Add(vehicle);
                u.VehicleId ??= vehicle.Id;
                return vehicle;
            });
            api.MapGet("/api/vehicle/getallvehicles", (HttpContext c) => new VehicleListModel { ContactId = U(c).Id, ListOfVehicles = U(c).Vehicles.Where(x => x.Active).ToList() });
            api.MapPost("/api/Vehicle/DeactivateVehicle", (DeleteVehicleModel m, HttpContext c) =>
            {
                var u = U(c);
                if (u.Vehicles.Find(x => x.Id == m.VehicleId && x.Active) is not VehicleModel vehicle)
                    return Store.Fail(m, "Vehicle not found.");
                vehicle.Active = false;
                if (u.VehicleId == vehicle.Id)
                    u.VehicleId = u.Vehicles.Find(x => x.Active)?.Id;
                return m;
            });

            // A typed card: only its last four digits are kept, never the number; it has no token.
            api.MapPost("/api/CreditCard/SaveCreditCard", (CreditCardModel m, HttpContext c) =>
            {
                var card = s.Card(Store.Digits(m.CardNumber), m.ExpireyMonth, m.ExpireyYear < 100 ? 2000 + m.ExpireyYear : m.ExpireyYear, out var error);
                m.CardNumber = null;
                return card == null ? Store.Fail(m, error) : s.AddCard(U(c), card);
            });
            api.MapGet("/api/CreditCard/GetCreditCardList", (HttpContext c) => new CreditCardListModel { ContactId = U(c).Id, ListOfCreditCards = U(c).Cards.Where(x => x.Active).ToList() });
            api.MapPost("/api/CreditCard/DeactivateCreditCard", (DeleteCreditCardModel m, HttpContext c) =>
            {
                var u = U(c);
                if (u.Cards.Find(x => x.Id == m.CreditCardId && x.Active) is not CreditCardModel card)
                    return Store.Fail(m, "Credit card not found.");
                card.Active = false;
                if (u.CardId == card.Id)
                    u.CardId = u.Cards.Find(x => x.Active)?.Id;
                return m;
            });

            #endregion

            #region Locations and permits

            foreach (var route in new[] { "GetAllLocations", "GetAllLocationsWithRecent" })
                api.MapGet("/api/Location/" + route, (HttpContext c) => s.Locations(U(c), null));
            api.MapPost("/api/Location/GetAllLocationsByProximity", (LocationModel m, HttpContext c) => s.Locations(U(c), m));
            api.MapPost("/api/user/GetChooseTimesModel", (NewPermitModelbase m, HttpContext c) =>
            {
                var result = new ChooseTimesModel();
                m.Copy(result);
                if (s.FindSite(m.SelectedLocationId ?? m.SelectedLocationModel?.Id) is not Site site)
                    return Store.Fail(result, "Location not found.");
                (result.SelectedLocationId, result.SelectedLocationModel) = (site.Location.Id, site.Location);
                result.Durations = s.Durations(site, s.Now(), U(c).Vehicles.Find(x => x.Id == m.SelectedVehicleId)?.VRN, false);
                return result.Durations.Count > 0 ? result : Store.Fail(result, "No parking can be bought at this location now.");
            });
            // The durations that can extend the permit, from its end.
            api.MapPost("/api/user/GetDurationList", (PermitDisplayModel m, HttpContext c) => s.Permits.Find(x => x.Id == m.PermitId && x.ContactId == U(c).Id) is { } p
                ? Results.Ok(s.Durations(s.FindSite(p.SiteId), p.EndTime, p.VRN, true)) : Results.NotFound());
            api.MapPost("/api/permit/GetNewPermit", (NewPermitRequestModel m, HttpContext c) => s.NewPermit(U(c), m));
            // A saved card charged with its CVV: the billing stand-in never takes a payment.
            api.MapPost("/api/permit/savenewpermit", (NewPermitModelbase m, HttpContext c) => m.SelectedCreditCardId == null ? Store.Fail(m, "No credit card selected")
                : s.Save(U(c), m, cost => cost > 0 ? "The payment was declined by the card processor." : null));
            api.MapGet("/api/permit/GetAllActivePermits", (HttpContext c) => s.PermitList(U(c), true));
            api.MapGet("/api/permit/GetAllPermits", (HttpContext c) => s.PermitList(U(c), false));

            #endregion

            #region Advam

            // Payment sessions (IFrameSessionIDLoad: a stored card's token as PanId) and the card-insert session.
            foreach (var (route, cardOnly, storedCard) in new[] { ("IFrameSessionID", false, false), ("IFrameSessionIDLoad", false, true), ("InsertCreditCardOnly", true, false) })
                api.MapPost("/api/AdvamWrapper/" + route, (AdvamWebBankSessionInitParams m, HttpContext c) => s.OpenSession(U(c), m, cardOnly, storedCard, Base(c.Request)));
            api.MapPost("/api/AdvamWrapper/AdvamIFrameSessionQuery", (AdvamIFrameSessionQueryRequestModel m, HttpContext c) => s.Query(U(c), m.SessionId));
            api.MapPost("/api/AdvamWrapper/SaveCreditCardAfterAdvamCardInsert", (AdvamSessionQueryResultModel m, HttpContext c) => s.SaveInsertedCard(U(c), m));
            api.MapPost("/api/AdvamWrapper/SavePermitWithNoPayment", (NewPermitModelbase m, HttpContext c) =>
                s.Save(U(c), m, cost => cost > 0 ? "This permit has a charge and must be paid." : null));
            api.MapPost("/api/AdvamWrapper/SavePermitOnSuccessfulPayment", (NewPermitModelbase m, HttpContext c) =>
            {
                var session = s.Sessions.Find(x => x.Id == m.IFrameSessionId && x.UserId == U(c).Id && !x.CardOnly);
                var error = session == null ? "Unknown payment session." : !session.Paid ? "The payment was not completed." : session.Used ? "This payment has already been used." : null;
                if (error != null)
                    return Store.Fail(m, error);
                var result = s.Save(U(c), m, cost => cost != session.Amount ? $"The amount paid ({session.Amount:0.00}) is not the price of the permit ({cost:0.00})." : null);
                session.Used = result.Succeeded;
                return result;
            });

            // The hosted card page: its form's post redirects to the marker URL the app's page waits for.
            root.MapGet("/advam/page", (string sessionId) => s.Sessions.Find(x => x.Id == sessionId) is { } session ? CardPage(session, null) : Results.NotFound());
            root.MapPost("/advam/page", async (string sessionId, HttpRequest r) =>
            {
                if (s.Sessions.Find(x => x.Id == sessionId) is not PaymentSession session || !r.HasFormContentType)
                    return Results.NotFound();
                var form = await r.ReadFormAsync();
                if (session.CardOnly && s.EnterCard(session, form["cardNumber"], form["expiry"]) is string error)
                    return CardPage(session, error);
                var url = $"{Base(r)}/advam/{(session.CardOnly ? CardMarker : PaymentMarker)}?sessionId={session.Id}";
                s.Print($"advam return: {url}");
                return Results.Redirect(url);
            });
            foreach (var marker in new[] { CardMarker, PaymentMarker })
                root.MapGet("/advam/" + marker, () => Results.Content("<html><body><p>Done</p></body></html>", "text/html"));

            #endregion

            return app;
        }

        static IResult CardPage(PaymentSession session, string error) => Results.Content("<html><body>"
            + (session.CardOnly ? "<h3>Add a card</h3>" : $"<h3>Pay &pound;{session.Amount:0.00}</h3>") + (error == null ? "" : $"<p>{error}</p>")
            + "<form method='post'><input name='cardNumber' placeholder='Card number'><input name='expiry' placeholder='MM/YY'><button type='submit'>Submit</button></form></body></html>", "text/html");
    }
}
