using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using ApiServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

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
            var answer = await Http.PostAsync("/token", new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = phone, ["password"] = password }));
            return (await answer.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<Dictionary<string, object>>())["access_token"].ToString();
        }

        /// <summary>
        /// Sends one of the app's routes for the user, as another phone of theirs would.
        /// </summary>
        public static async Task<T> Post<T>(string phone, string route, object body)
        {
            var http = Http;
            http.DefaultRequestHeaders.Authorization = new("Bearer", await Token(phone));
            return await (await http.PostAsJsonAsync(route, body)).EnsureSuccessStatusCode().Content.ReadFromJsonAsync<T>();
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

        public static async Task<string> SignIn(this Phone.Phone phone, string user, string password = "Secret1")
        {
            await phone.Do($"type Phone {user}");
            await phone.Do($"type Password {password}");
            return await phone.Do("tap Sign In");
        }
    }
}
