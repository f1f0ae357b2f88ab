/*
 * Checks service rules without the app's screens. A Refit-built ApiRepository is pointed at the
 * in-memory JsonServer, so each test controls the reply and can count requests. The offline case
 * is driven through CrossConnectivity, and the AuthenticatedHttpClientHandler runs against the
 * test Api on a UiLoop so MessagingCenter delivery can be awaited. CardTypeHelper is checked
 * against sample numbers. The offline test changes shared connectivity state and restores it in
 * finally, so later tests still see a connected device.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity;
using QuariTor.Helpers;
using QuariTor.Net;
using QuariTor.Phone;
using QuariTor.Services;
using Refit;
using Xamarin.Forms;
using Xunit;

namespace QuariTor.Tests
{
    public class ServiceRulesTests
    {
        /// <summary>
        /// A server that answers every request with one JSON body and counts the requests.
        /// </summary>
        class JsonServer : HttpMessageHandler
        {
            /// <summary>
            /// Returned as the body of every reply whatever the request asks, so one server
            /// instance stands for one fixed answer.
            /// </summary>
            readonly string _json;
            /// <summary>
            /// Incremented once per SendAsync, so a test can prove a call never reached the
            /// network.
            /// </summary>
            public int Requests;

            public JsonServer(string json) => _json = json;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests++;
                // The status is always 200 with a JSON content type, so any failure the repository
                // reports must come from the body.
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(_json, Encoding.UTF8, "application/json") });
            }
        }

        /// <summary>
        /// A new HttpClient and repository on each call; the base address is never contacted
        /// because JsonServer answers in-process.
        /// </summary>
        static ApiRepository Repository(JsonServer server) =>
            new ApiRepository(RestService.For<IApiRepository>(new HttpClient(server) { BaseAddress = new Uri("http://server.test") }));

        [Fact]
        public async Task A_model_with_error_text_fails_with_that_text_and_one_without_passes()
        {
            // The reply has status 200, so the exception comes only from the errorText field, and
            // its message is that text unchanged.
            var failed = await Assert.ThrowsAsync<ApiException>(() => Repository(new JsonServer("{\"errorText\":\"Vehicle not found\"}")).AddVehicle(new BelsaDex.Vehicle.VehicleModel()));
            Assert.Equal("Vehicle not found", failed.Message);

            // Without errorText the same call returns the parsed model, and id 7 in the JSON
            // becomes vehicle.Id.
            var vehicle = await Repository(new JsonServer("{\"id\":7,\"vrn\":\"AB12CDE\"}")).AddVehicle(new BelsaDex.Vehicle.VehicleModel());
            Assert.Equal(7, vehicle.Id);
        }

        [Fact]
        public async Task Offline_calls_fail_before_a_request_is_sent()
        {
            var server = new JsonServer("{}");
            // Connectivity is global state; with it false the repository refuses the call, and
            // Requests staying 0 shows no request was sent.
            CrossConnectivity.Current.IsConnected = false;
            try
            {
                var offline = await Assert.ThrowsAsync<ApiException>(() => Repository(server).GetVehicles());
                Assert.Equal("No Internet connection! Please check internet connection", offline.Message);
                Assert.Equal(0, server.Requests);
            }
            finally
            {
                // Restored even when an assertion fails, so later tests that reach the server are
                // not treated as offline.
                CrossConnectivity.Current.IsConnected = true;
            }
        }

        [Fact]
        public void The_handler_puts_the_token_only_into_bearer_requests_and_reports_a_refusal()
        {
            // A real token from the test Api for a new user, fetched by blocking on Result before
            // the UI loop starts.
            var token = Api.Token(Api.NewUser()).Result;
            var loop = new UiLoop();
            loop.Run(async () =>
            {
                // Installs the headless platform on this loop before any Forms messaging happens.
                HeadlessPlatform.Install(loop);
                var asked = 0;
                var refused = 0;
                MessagingCenter.Subscribe<AuthenticatedHttpClientHandler>(this, "UnauthorizedEvent", _ => refused++);
                // The token getter gives the real token on its first call and "ended" on every
                // later one. That way asked counts the handler's token fetches, and the second
                // bearer request carries a token the server refuses.
                var http = new HttpClient(new AuthenticatedHttpClientHandler(() => Task.FromResult(asked++ == 0 ? token : "ended"))) { BaseAddress = new Uri(Api.Url) };
                // Builds a request whose Authorization header is an empty Bearer value, the form
                // the handler fills with the fetched token.
                HttpRequestMessage Bearer()
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, "/api/vehicle/getallvehicles");
                    request.Headers.TryAddWithoutValidation("Authorization", "Bearer ");
                    return request;
                }

                (await http.PostAsync("/api/Account/LostPassword", new StringContent("{}", Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
                // A request without a Bearer header goes through without the handler asking for a
                // token.
                Assert.Equal(0, asked);
                (await http.SendAsync(Bearer())).EnsureSuccessStatusCode();
                // The first bearer request fetched the token once and succeeded, so no refusal was
                // reported.
                Assert.Equal((1, 0), (asked, refused));

                Assert.Equal(HttpStatusCode.Unauthorized, (await http.SendAsync(Bearer())).StatusCode);
                // The refusal message is delivered through the loop, so the count is checked only
                // after pending work has run.
                await loop.Idle();
                Assert.Equal(1, refused);
                // Unsubscribing keeps this test's counter from receiving messages sent by later
                // tests.
                MessagingCenter.Unsubscribe<AuthenticatedHttpClientHandler>(this, "UnauthorizedEvent");
            });
        }

        /// <summary>
        /// Each row pairs a number with the type GetCardType must return; the 15-digit number and
        /// the empty string both give Unknown.
        /// </summary>
        [Theory]
        [InlineData("4111111111111111", CardTypeValidation.VISA)]
        [InlineData("5500000000000004", CardTypeValidation.MasterCard)]
        [InlineData("2223000048400011", CardTypeValidation.MasterCard)]
        [InlineData("6759649826438453", CardTypeValidation.Maestro)]
        [InlineData("378282246310005", CardTypeValidation.Unknown)]
        [InlineData("", CardTypeValidation.Unknown)]
        public void The_card_type_comes_from_the_first_digits(string number, CardTypeValidation type)
        {
            Assert.Equal(type, new CardTypeHelper().GetCardType(number));
        }
    }
}
