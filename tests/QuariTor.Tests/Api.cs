using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using ApiServer;
using Plugin.Connectivity;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json;
using Xunit;

namespace QuariTor.Tests
{
    /// <summary>
    /// The server stand-in, started once in this process, and users registered on it through its
    /// routes.
    /// </summary>
    public static class Api
    {
        static readonly Lazy<WebApplication> s_app = new(() =>
        {
            var app = Server.Build("--urls", "http://127.0.0.1:0");
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        });
        static int s_users;

        public static string Url => s_app.Value.Urls.First();
        public static Store Store => s_app.Value.Services.GetRequiredService<Store>();

        static HttpClient Http => new HttpClient { BaseAddress = new Uri(Url) };

        /// <summary>
        /// Registers a new user and answers its phone number; its email is PHONE@example.com.
        /// </summary>
        public static string NewUser(string password = "Secret1")
        {
            var phone = $"0770090{Interlocked.Increment(ref s_users):0000}";
            Http.PostAsJsonAsync("/api/account/register", new { PhoneNumber = phone, Email = phone + "@example.com", Password = password, ConfirmPassword = password, EnableSms = true })
                .Result.EnsureSuccessStatusCode();
            return phone;
        }

        public static async Task<string> Token(string phone, string password = "Secret1")
        {
            var answer = await Http.PostAsync("/token", new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = phone, ["password"] = password })).ConfigureAwait(false);
            return (await answer.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<Dictionary<string, object>>().ConfigureAwait(false))["access_token"].ToString();
        }

        /// <summary>
        /// Sends one of the app's routes for the user, as another phone of theirs would; it may be
        /// waited for on the phone's main thread.
        /// </summary>
        public static async Task<T> Post<T>(string phone, string route, object body)
        {
            var http = Http;
            http.DefaultRequestHeaders.Authorization = new("Bearer", await Token(phone).ConfigureAwait(false));
            return await (await http.PostAsJsonAsync(route, body).ConfigureAwait(false)).EnsureSuccessStatusCode().Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
        }

        /// <summary>
        /// A new user with these vehicles and typed cards ("NUMBER MM/YY"), stored on the server.
        /// </summary>
        public static string NewUser(string[] vehicles, params string[] cards)
        {
            var phone = NewUser();
            foreach (var vrn in vehicles)
                Post<object>(phone, "/api/vehicle/savevehicle", new { Vrn = vrn, VehicleType = 1, Active = true }).Wait();
            foreach (var card in cards)
                Post<object>(phone, "/api/CreditCard/SaveCreditCard", new
                {
                    CardNumber = card[..16], LastFourDigits = card[12..16], ExpireyMonth = int.Parse(card[17..19]), ExpireyYear = 2000 + int.Parse(card[20..22]), Active = true
                }).Wait();
            return phone;
        }

        /// <summary>
        /// A new user with one vehicle of its own, VRN(phone), and one card stored through the card
        /// page, so with a token. Sites limit a VRN's stays, so each test has its own.
        /// </summary>
        public static string NewUserWithTokenCard(string number = "4111111111111111", string expiry = "12/30")
        {
            var phone = NewUser();
            Post<object>(phone, "/api/vehicle/savevehicle", new { Vrn = VRN(phone), VehicleType = 1, Active = true }).Wait();
            var session = Post<JsonElement>(phone, "/api/AdvamWrapper/InsertCreditCardOnly", new { Amount = 0 }).Result;
            Http.PostAsync(session.GetProperty("rowIFrameUrlWithEncodedSessionID").GetString(),
                new FormUrlEncodedContent(new Dictionary<string, string> { ["cardNumber"] = number, ["expiry"] = expiry })).Wait();
            var card = Post<JsonElement>(phone, "/api/AdvamWrapper/AdvamIFrameSessionQuery", new { SessionId = session.GetProperty("sessionId").GetString() }).Result;
            Post<object>(phone, "/api/AdvamWrapper/SaveCreditCardAfterAdvamCardInsert", card).Wait();
            return phone;
        }

        public static string VRN(string phone) => "QT" + phone[^5..];

        /// <summary>
        /// Buys a stay for the user's first vehicle as another phone of theirs would: free, or paid
        /// with their first card through a payment session that is marked paid.
        /// </summary>
        public static void Permit(string phone, int site, DateTime start, DateTime end)
        {
            var user = Store.Users.Single(x => x.Phone == phone);
            var vehicle = user.Vehicles[0];
            var cost = Post<JsonElement>(phone, "/api/permit/GetNewPermit", new { LocationId = site, StartDateTime = start, EndDateTime = end, VehicleId = vehicle.Id, vehicle.VRN })
                .Result.GetProperty("cost").GetDecimal();
            var session = cost == 0 ? null : Post<JsonElement>(phone, "/api/AdvamWrapper/IFrameSessionIDLoad", new { Amount = cost, PanId = user.Cards[0].AdelanteToken })
                .Result.GetProperty("sessionId").GetString();
            if (session != null)
                Store.MarkPaid(session);
            var saved = Post<JsonElement>(phone, "/api/AdvamWrapper/" + (session == null ? "SavePermitWithNoPayment" : "SavePermitOnSuccessfulPayment"), new
            {
                SelectedLocationId = site, SelectedVehicleId = vehicle.Id, PermitStartDate = start, PermitEndDate = end, IFrameSessionId = session
            }).Result;
            Assert.Equal(JsonValueKind.Null, saved.GetProperty("errorText").ValueKind);
        }

        /// <summary>
        /// From the permit list: Add Permit, the site with that code, Next: the site's durations.
        /// </summary>
        public static async Task<string> Durations(this Phone.Phone phone, string site)
        {
            await phone.Do("tap normal.png");
            await phone.Do("tap Location");
            await phone.Do("tap " + site);
            return await phone.Do("tap Next");
        }

        /// <summary>
        /// Runs one action with the phone offline.
        /// </summary>
        public static async Task<string> Offline(this Phone.Phone phone, string action)
        {
            CrossConnectivity.Current.IsConnected = false;
            try
            {
                return await phone.Do(action);
            }
            finally
            {
                CrossConnectivity.Current.IsConnected = true;
            }
        }

        public static async Task<string> SignIn(this Phone.Phone phone, string user, string password = "Secret1")
        {
            await phone.Do($"type Phone {user}");
            await phone.Do($"type Password {password}");
            return await phone.Do("tap Sign In");
        }
    }
}
