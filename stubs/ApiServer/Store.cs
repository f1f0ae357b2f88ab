// In-memory state and rules of the ApiServer stand-in: sites (seed.json), users, tokens, vehicles, cards, permits, Advam sessions, printed lines.
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using BelsaDex;
using BelsaDex.Advam;
using BelsaDex.Anprv2.Tariff;
using BelsaDex.Contact;
using BelsaDex.CreditCard;
using BelsaDex.Duration;
using BelsaDex.Enums;
using BelsaDex.Location;
using BelsaDex.Login;
using BelsaDex.Permit;
using BelsaDex.Tariff;
using BelsaDex.Vehicle;

namespace ApiServer
{
    // Seed form of a site: each of Slots stands for one SiteTariffSlotModel per day in Days (every day when null).
    public record Site(LocationModel Location, int MaxStayMinutes, List<SeedSlot> Slots)
    {
        public List<Block> Blocks { get; init; } = new List<Block>();
        [JsonIgnore] public SiteTariffModel Tariff { get; set; }
    }

    public class SeedSlot : SiteTariffSlotModel
    {
        public int[] Days { get; set; }
    }

    public record Block(int Id, int Days, int Months, decimal Cost);

    public record Login(User User, string Access, string Refresh);

    public class User
    {
        public int Id;
        public string Phone, Email, Salt, PasswordHash, ResetToken;
        public int? VehicleId, CardId;
        public NotificationSettingsModel Notifications;
        public List<VehicleModel> Vehicles = new List<VehicleModel>();
        public List<CreditCardModel> Cards = new List<CreditCardModel>();
    }

    // An extension adds a tariff item, so StartTime, EndTime and Cost follow.
    public class StoredPermit : PermitModel
    {
        public List<int> CardIds = new List<int>();
    }

    // A card-insert session (CardOnly; Card once entered) or a payment session (only Store.MarkPaid sets Paid).
    public class PaymentSession
    {
        public string Id, PanId;
        public int UserId;
        public bool CardOnly, Paid, Used;
        public decimal Amount;
        public CreditCardModel Card;
    }

    public class Store
    {
        public static readonly TimeZoneInfo UkZone = TimeZoneInfo.FindSystemTimeZoneById("Europe/London");
        int _lastId;

        public Store(string seedPath)
        {
            Sites = JsonSerializer.Deserialize<List<Site>>(File.ReadAllText(seedPath), new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });
            foreach (var site in Sites)
            {
                var slots = site.Slots.SelectMany(x => (x.Days ?? new[] { 0, 1, 2, 3, 4, 5, 6 }).Select(day => new SiteTariffSlotModel
                {
                    Active = true, DayOfTheWeek = day, StartTime = x.StartTime, EndTime = x.EndTime, EndTimeIsNextDay = x.EndTimeIsNextDay,
                    LatestPurchaseTime = x.LatestPurchaseTime, StartDayMustBeSameAsDayOfWeek = x.StartDayMustBeSameAsDayOfWeek, Tariff = x.Tariff
                }));
                site.Tariff = new SiteTariffModel { SiteId = site.Location.Id, SiteTariffSlotsModel = new SiteTariffSlotsModel { SlotItems = slots.ToList() } };
            }
        }

        // UK local time (Unspecified kind); a test may replace it.
        public Func<DateTime> Now { get; set; } = () => TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, UkZone);
        // Held by every request: the state and the shared tariff slots serve one request at a time.
        public SemaphoreSlim Gate { get; } = new SemaphoreSlim(1, 1);
        public List<Site> Sites { get; }
        public List<User> Users { get; } = new List<User>();
        public List<Login> Logins { get; } = new List<Login>();
        public List<StoredPermit> Permits { get; } = new List<StoredPermit>();
        public List<PaymentSession> Sessions { get; } = new List<PaymentSession>();
        // Every line printed: password reset links and Advam return URLs.
        public List<string> Lines { get; } = new List<string>();

        public void Print(string line)
        {
            lock (Lines)
                Lines.Add(line);
            Console.WriteLine(line);
        }

        // The only way a payment session becomes paid; false for an unknown or card-insert session.
        public bool MarkPaid(string sessionId)
        {
            Gate.Wait();
            try
            {
                var session = Sessions.Find(x => x.Id == sessionId && !x.CardOnly);
                return session != null && (session.Paid = true);
            }
            finally
            {
                Gate.Release();
            }
        }

        public int NextId() => ++_lastId;
        public Site FindSite(int? id) => Sites.Find(x => x.Location.Id == id);
        public static string Vrn(string vrn) => (vrn ?? "").Replace(" ", "").ToUpperInvariant();
        public static string Digits(string text) => Regex.Replace(text ?? "", @"\s", "");
        // A time sent with an offset or as UTC becomes UK local time.
        public static DateTime Uk(DateTime d) => d.Kind == DateTimeKind.Unspecified ? d : TimeZoneInfo.ConvertTime(d, UkZone);

        public static T Fail<T>(T model, string error) where T : ModelBase
        {
            model.ErrorText = error;
            return model;
        }

        #region Accounts

        static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
        static string Hash(string salt, string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + password)));
        static bool Matches(User user, string password) => password != null && Hash(user.Salt, password) == user.PasswordHash;
        public User FindByEmail(string email) => Users.Find(x => string.Equals(x.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public static string PasswordError(string password, string confirm) => !Regex.IsMatch(password ?? "", @"^(?=.*[a-z])(?=.*[A-Z]).{6,100}$")
            ? "The Password must be at least 6 Characters with 1 Uppercase and 1 Lowercase letters!"
            : password != confirm ? "The password and confirmation password do not match." : null;

        void SetPassword(User user, string password)
        {
            user.Salt = NewToken();
            user.PasswordHash = Hash(user.Salt, password);
            Logins.RemoveAll(x => x.User == user);
        }

        // Null once the user is created, else the ModelState errors (keys model.X).
        public Dictionary<string, string[]> Register(RegisterBindingModel m)
        {
            var errors = new Dictionary<string, string[]>();
            var phone = Digits(m.PhoneNumber);
            var email = m.Email?.Trim();
            if (phone.Length < 11 || Users.Exists(x => x.Phone == phone))
                errors[phone.Length < 11 ? "model.PhoneNumber" : "model.Name"] = new[] { phone.Length < 11 ? "The Mobile phone must be at least 11 digits long!" : $"Name {phone} is already taken." };
            if (!MailAddress.TryCreate(email, out _) || FindByEmail(email) != null)
                errors["model.Email"] = new[] { FindByEmail(email) == null ? "The Email field is not a valid e-mail address." : $"Email {email} is already taken." };
            if (PasswordError(m.Password, m.ConfirmPassword) is string passwordError)
                errors["model.Password"] = new[] { passwordError };
            if (errors.Count > 0)
                return errors;
            var user = new User { Id = NextId(), Phone = phone, Email = email };
            user.Notifications = new NotificationSettingsModel
            {
                ContactId = user.Id, Email = email, PhoneNumber = phone, EmailReminders = true, ExpiryReminderSMS = m.EnableSms, ConfirmationSMS = m.EnableSms
            };
            SetPassword(user, m.Password);
            Users.Add(user);
            return null;
        }

        public Login Issue(User user)
        {
            var login = new Login(user, NewToken(), NewToken());
            Logins.Add(login);
            return login;
        }

        public Login LogIn(string phone, string password) => Users.Find(x => x.Phone == Digits(phone)) is User user && Matches(user, password) ? Issue(user) : null;

        public Login Refresh(string refreshToken) => Logins.Find(x => refreshToken != null && x.Refresh == refreshToken) is Login login && Logins.Remove(login) ? Issue(login.User) : null;

        public Login LoginOf(string authorization) => authorization?.Split(' ', 2, StringSplitOptions.TrimEntries) is [var scheme, var token]
            && scheme.Equals("Bearer", StringComparison.OrdinalIgnoreCase) ? Logins.Find(x => x.Access == token) : null;

        public ChangePasswordResponseModel ChangePassword(User user, ChangePasswordBindingModel m)
        {
            var result = new ChangePasswordResponseModel { ContactId = user.Id };
            var error = Matches(user, m.OldPassword) ? PasswordError(m.NewPassword, m.ConfirmPassword) : "The current password is incorrect.";
            if (error != null)
                return Fail(result, error);
            SetPassword(user, m.NewPassword);
            var login = Issue(user);
            (result.AccessToken, result.RefreshToken) = (login.Access, login.Refresh);
            return result;
        }

        public ForgotPasswordModel LostPassword(ForgotPasswordModel m, string baseUrl)
        {
            if (FindByEmail(m.Email) is not User user)
                return Fail(m, "No account is registered with that email address.");
            user.ResetToken = NewToken();
            Print($"password reset link: {baseUrl}/account/resetpassword?rt={Uri.EscapeDataString(user.ResetToken)}&email={Uri.EscapeDataString(user.Email)}");
            return m;
        }

        public ResetPasswordModel ResetPassword(ResetPasswordModel m)
        {
            var user = FindByEmail(m.Email);
            var error = user?.ResetToken == null || user.ResetToken != m.ReturnToken ? "The reset link is invalid or has already been used." : PasswordError(m.NewPassword, m.ConfirmPassword);
            if (error != null)
                return Fail(m, error);
            SetPassword(user, m.NewPassword);
            user.ResetToken = null;
            return m;
        }

        #endregion

        #region Cards and Advam

        // A card from its number (Luhn) and expiry with its type (0 Visa, 1 MasterCard, 2 Maestro, 4 unknown), or null and the error.
        public CreditCardModel Card(string number, int month, int year, out string error)
        {
            error = !Regex.IsMatch(number, @"^\d{13,19}$") || number.Reverse().Select((c, i) => (c - '0') * (i % 2 + 1)).Sum(d => d % 10 + d / 10) % 10 != 0 ? "Card number is not valid!"
                : month < 1 || month > 12 || year < 2000 || year > 2099 ? "Expiry date is not valid!"
                : new DateTime(year, month, 1).AddMonths(1) <= Now() ? "Expiry date must be in the future" : null;
            if (error != null)
                return null;
            int two = int.Parse(number[..2]), four = int.Parse(number[..4]);
            var type = number[0] == '4' ? 0 : two >= 51 && two <= 55 || four >= 2221 && four <= 2720 ? 1 : two == 50 || two >= 56 && two <= 69 ? 2 : 4;
            return new CreditCardModel { LastFourDigits = number[^4..], ExpireyMonth = month, ExpireyYear = year, CardTypeId = type };
        }

        public CreditCardModel AddCard(User user, CreditCardModel card)
        {
            (card.Id, card.ContactId, card.Active) = (NextId(), user.Id, true);
            user.Cards.Add(card);
            user.CardId ??= card.Id;
            return card;
        }

        public AdvamWebBankSessionInitResponse OpenSession(User user, AdvamWebBankSessionInitParams p, bool cardOnly, bool storedCard, string baseUrl)
        {
            var response = new AdvamWebBankSessionInitResponse();
            if (!cardOnly && p.Amount <= 0)
                return Fail(response, "The amount must be greater than zero.");
            if (storedCard && !user.Cards.Exists(x => x.Active && x.AdelanteToken != null && x.AdelanteToken == p.PanId))
                return Fail(response, "Unknown card token.");
            var session = new PaymentSession { Id = Guid.NewGuid().ToString("N"), UserId = user.Id, CardOnly = cardOnly, Amount = cardOnly ? 0 : p.Amount, PanId = storedCard ? p.PanId : null };
            Sessions.Add(session);
            response.SessionId = response.WebBankSession = response.EncodedSessionID = session.Id;
            response.RowIFrameUrlWithEncodedSessionID = $"{baseUrl}/advam/page?sessionId={session.Id}";
            return response;
        }

        // The card page's post for a card-insert session (expiry MM/YY): the error, or null once the card is kept.
        public string EnterCard(PaymentSession session, string number, string expiry)
        {
            var match = Regex.Match(expiry ?? "", @"^\s*(\d\d)/(\d\d)\s*$");
            var card = Card(Digits(number), match.Success ? int.Parse(match.Groups[1].Value) : 0, match.Success ? 2000 + int.Parse(match.Groups[2].Value) : 0, out var error);
            if (card != null)
                (session.Card, session.PanId) = (card, NewToken());
            return error;
        }

        public AdvamSessionQueryResultModel Query(User user, string sessionId)
        {
            var session = Sessions.Find(x => x.Id == sessionId && x.UserId == user.Id);
            var ok = session != null && (session.CardOnly ? session.Card != null : session.Paid);
            var card = session?.Card;
            return new AdvamSessionQueryResultModel
            {
                SessionId = sessionId, Success = ok, SuccessField = ok, AuthorisationComplete = ok, PanId = session?.PanId, Amount = session?.Amount.ToString("0.00"),
                SessionStatus = ok ? "Completed" : session?.CardOnly == true ? "Cancelled" : "Failed", Error = session == null ? "Unknown session." : null,
                PartCardNumber = card == null ? null : "************" + card.LastFourDigits, ExpiryMonth = card?.ExpireyMonth.ToString("00"),
                ExpiryYear = card == null ? null : (card.ExpireyYear % 100).ToString("00"), CardType = card == null ? null : new[] { "VISA", "MASTERCARD", "MAESTRO", "", "UNKNOWN" }[card.CardTypeId]
            };
        }

        public AdvamInsertCreditCardResultModel SaveInsertedCard(User user, AdvamSessionQueryResultModel m)
        {
            var session = Sessions.Find(x => x.Id == m.SessionId && x.UserId == user.Id && x.CardOnly);
            if (session?.Card == null || session.Used)
                return new AdvamInsertCreditCardResultModel { ErrorMessage = session?.Used == true ? "This card has already been saved." : "Unknown or incomplete card session." };
            var query = Query(user, session.Id);
            session.Used = true;
            var card = AddCard(user, session.Card);
            card.AdelanteToken = session.PanId;
            return new AdvamInsertCreditCardResultModel
            {
                ContactId = user.Id, SavedCreditCardId = card.Id, PanId = card.AdelanteToken, PartCardNumber = query.PartCardNumber, ExpiryMonth = query.ExpiryMonth, ExpiryYear = query.ExpiryYear
            };
        }

        #endregion

        #region Permits

        // Tariff items (not blocks) of that VRN's permits at the site on the day of the given time.
        List<TariffItemModel> UsedOn(int siteId, string vrn, DateTime at) => Permits.Where(p => p.SiteId == siteId && p.VRN == vrn).SelectMany(p => p.Tariffs)
            .Where(t => t.Id != null && t.PermitStartTime < at.Date.AddDays(1) && t.PermitEndTime > at.Date).ToList();

        static List<SimpleTariffItemModel> Simple(List<TariffItemModel> items) => items.Select(t => new SimpleTariffItemModel
        {
            TariffItemId = t.Id.Value, OnlyOncePerDay = t.OnlyOncePerDay, NumberOfMinutesBetweenUse = t.MinutesBetweenUse, FromExistingPermit = true, EndDateTime = t.PermitEndTime
        }).ToList();

        // What the site sells at that time: its slot's available tariff items, then its blocks (not for an extension).
        public List<DurationModel> Durations(Site site, DateTime at, string vrn, bool forExtend)
        {
            var slot = site.Tariff.SiteTariffSlotsModel.GetCalendarItemByDateTime(at);
            var items = slot?.Tariff.GetAvailableItems(at, forExtend, Simple(UsedOn(site.Location.Id, vrn, at))) ?? Enumerable.Empty<TariffItemModel>();
            var list = items.Select(x => new DurationModel { MinutesToAdd = x.NumberOfMinutes, ValidTillMidnight = x.ValidTillMidnight }).ToList();
            if (!forExtend)
                list.AddRange(site.Blocks.Select(x => new DurationModel { IsBlock = true, BlockId = x.Id, BlockDays = x.Days, BlockMonths = x.Months }));
            list.ForEach(x => x.IndexNumber = list.IndexOf(x));
            return list;
        }

        // Prices a stay with the site's tariff (a block: its cost and length), held to what is left of the site's max stay
        // that day (maxStay.ErrorFound: the request was cut). Answers the error, or null.
        public string Price(Site site, string vrn, DateTime start, DateTime end, int? blockId, StoredPermit extends, out TariffItemModel item, out MaxStayModel maxStay)
        {
            (item, maxStay) = (null, null);
            if (blockId != null)
            {
                if (site.Blocks.Find(x => x.Id == blockId) is not Block block || extends != null)
                    return extends == null ? "That block is not sold at this location." : "A block cannot extend a permit.";
                item = new TariffItemModel { Cost = block.Cost, PermitStartTime = start, PermitEndTime = start.AddDays(block.Days).AddMonths(block.Months) };
                return null;
            }
            if (end <= start)
                return "End time must be after the start time";
            var used = UsedOn(site.Location.Id, vrn, start);
            var (dayStart, dayEnd) = (start.Date, start.Date.AddDays(1));
            var usedMinutes = used.Sum(t => ((t.PermitEndTime < dayEnd ? t.PermitEndTime : dayEnd) - (t.PermitStartTime > dayStart ? t.PermitStartTime : dayStart)).TotalMinutes);
            var allowed = site.MaxStayMinutes - (int)Math.Round(usedMinutes);
            maxStay = new MaxStayModel { MaxStayMinutes = site.MaxStayMinutes, ValidPark = allowed > 0 };
            if (Math.Round((end - start).TotalMinutes) > allowed)
            {
                maxStay.ErrorFound = true;
                maxStay.OrigEndDate = end = start.AddMinutes(Math.Max(allowed, 0));
                if (allowed <= 0)
                {
                    item = new TariffItemModel { PermitStartTime = start, PermitEndTime = start };
                    return null;
                }
            }
            try
            {
                site.Tariff.IsForExtend = extends != null;
                item = site.Tariff.GetTariffItemByStartTimeEndTime(start, end, Simple(used), extends?.StartTime).TarrTariffItemModel;
            }
            catch (NullReferenceException)
            {
                return "No parking can be bought at this location for that time.";
            }
            if (item.PermitEndTime > start.AddMinutes(allowed))
                item.PermitEndTime = start.AddMinutes(allowed);
            return null;
        }

        // GetNewPermit: an extension continues the VRN's permit at the site that ends when the stay starts.
        public PermitModel NewPermit(User user, NewPermitRequestModel r)
        {
            var result = new PermitModel { Tariffs = { new TariffItemModel() } };
            var site = FindSite(r.LocationId);
            var vehicle = user.Vehicles.Find(x => x.Id == r.VehicleId && x.Active);
            var vrn = vehicle?.VRN ?? Vrn(r.VRN);
            var start = Uk(r.StartDateTime);
            if (site == null || vrn == "" || (r.VehicleId != null && vehicle == null))
                return Fail(result, site == null ? "Location not found." : "Vehicle not found.");
            var extends = !r.IsForExtend ? null : Permits.Where(p => p.ContactId == user.Id && p.SiteId == site.Location.Id && p.VRN == vrn && p.EndTime > Now()
                && Math.Abs((p.EndTime - start).TotalMinutes) <= 1).OrderByDescending(p => p.EndTime).FirstOrDefault();
            if (r.IsForExtend && extends == null)
                return Fail(result, $"No active permit for {vrn} at this location ends at that time.");
            if (Price(site, vrn, extends?.EndTime ?? start, Uk(r.EndDateTime), r.SelectedBlockId, extends, out var item, out var maxStay) is string error)
                return Fail(result, error);
            result.Tariffs[0] = item;
            (result.MaxStayModel, result.Id, result.SiteId, result.VehicleId, result.VRN, result.ContactId) = (maxStay, extends?.Id, site.Location.Id, vehicle?.Id, vrn, user.Id);
            return result;
        }

        // Re-prices and saves a new permit, or an extension of PermitIdToExtend; pay gets the price and answers an error, or null.
        public NewPermitModelbase Save(User user, NewPermitModelbase m, Func<decimal, string> pay)
        {
            var site = FindSite(m.SelectedLocationId);
            var vehicle = user.Vehicles.Find(x => x.Id == m.SelectedVehicleId && x.Active);
            var permit = Permits.Find(x => x.Id == m.PermitIdToExtend && x.ContactId == user.Id);
            var error = site == null ? "Location not found." : vehicle == null ? "Vehicle not found."
                : m.SelectedCreditCardId != null && !user.Cards.Exists(x => x.Id == m.SelectedCreditCardId && x.Active) ? "Credit card not found."
                : m.PermitStartDate == null || m.PermitEndDate == null ? "The start and end times are required."
                : m.PermitIdToExtend != null && permit == null ? "Permit not found."
                : permit != null && (permit.SiteId != site.Location.Id || permit.VRN != vehicle.VRN) ? "That permit is for another location or vehicle."
                : permit != null && permit.EndTime <= Now() ? "This permit has already ended."
                : m.SelectedBlockId == null && Uk(m.PermitEndDate.Value) <= Now() ? "End time must be in the future" : null;
            TariffItemModel item = null;
            MaxStayModel maxStay = null;
            error ??= Price(site, vehicle.VRN, permit?.EndTime ?? Uk(m.PermitStartDate.Value), Uk(m.PermitEndDate.Value), m.SelectedBlockId, permit, out item, out maxStay)
                ?? (maxStay?.ErrorFound == true ? maxStay.ToString() : pay(item.Cost));
            if (error != null)
                return Fail(m, error);
            if (permit == null)
                Permits.Add(permit = new StoredPermit { Id = NextId(), ContactId = user.Id, SiteId = site.Location.Id, VehicleId = vehicle.Id, VRN = vehicle.VRN, Active = true });
            permit.Tariffs.Add(item);
            (permit.PaidDateTime, permit.CreditCardId) = (Now(), m.SelectedCreditCardId ?? permit.CreditCardId);
            if (m.SelectedCreditCardId is int cardId)
                permit.CardIds.Add(cardId);
            (m.SavedPermitId, m.PermitStartDate, m.PermitEndDate, m.ErrorText) = (permit.Id, permit.StartTime, permit.EndTime, null);
            return m;
        }

        // Active: not yet ended (UK now), soonest start first; else all, newest first.
        public PermitDisplayListModel PermitList(User user, bool activeOnly)
        {
            var permits = Permits.Where(p => p.ContactId == user.Id && (!activeOnly || p.EndTime > Now()));
            permits = activeOnly ? permits.OrderBy(p => p.StartTime) : permits.OrderByDescending(p => p.Id);
            return new PermitDisplayListModel { ContactId = user.Id, ListOfPermits = permits.Select(p => Display(user, p)).ToList() };
        }

        PermitDisplayModel Display(User user, StoredPermit p)
        {
            var location = FindSite(p.SiteId).Location;
            return new PermitDisplayModel
            {
                PermitId = p.Id.Value, ContactId = user.Id, Cost = p.Cost, LocationId = location.Id, LocationCode = location.LocationCode, LocationName = location.Name,
                Latitude = location.Latititude, Longitude = location.Longitude, StartTime = p.StartTime, EndTime = p.EndTime, VRN = p.VRN, PaidDate = p.PaidDateTime,
                VehicleType = user.Vehicles.Find(x => x.Id == p.VehicleId)?.VehicleType ?? VehicleTypeEnum.Car, Extendable = p.EndTime > Now(),
                CreditCardsUsed = string.Join(", ", p.CardIds.Distinct().Select(id => "**** " + user.Cards.Find(x => x.Id == id)?.LastFourDigits))
            };
        }

        // Every site (nearest first, with DistanceInMiles, when a position is given) and the sites of the user's permits, most recent first.
        public LocationListModel Locations(User user, LocationModel near)
        {
            var all = Sites.Select(x => JsonSerializer.Deserialize<LocationModel>(JsonSerializer.Serialize(x.Location))).ToList();
            if (near?.Latititude is decimal lat && near.Longitude is decimal lon)
            {
                double Rad(decimal? degrees) => (double)degrees * Math.PI / 180;
                all.ForEach(l => l.DistanceInMiles = 7917.6 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin((Rad(l.Latititude) - Rad(lat)) / 2), 2)
                    + Math.Cos(Rad(lat)) * Math.Cos(Rad(l.Latititude)) * Math.Pow(Math.Sin((Rad(l.Longitude) - Rad(lon)) / 2), 2))));
                all = all.OrderBy(x => x.DistanceInMiles).ToList();
            }
            var recent = Permits.Where(p => p.ContactId == user.Id).OrderByDescending(p => p.PaidDateTime).Select(p => p.SiteId).Distinct();
            return new LocationListModel { ListOfLocations = all, RecentLocations = recent.Select(id => all.Find(x => x.Id == id)).ToList() };
        }

        #endregion
    }
}
