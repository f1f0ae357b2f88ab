/*
 * Drives the app end to end through PhoneRun.Fresh against the test Api. Each test creates a user
 * on the server and signs in on a fresh store. It then steps through screens with text commands,
 * checks the text each step renders, and afterwards checks what the Api's Store kept. PayPage and
 * PostCardPage are shared helpers: the first navigates to the Pay page of a QT03 stay, the second
 * plays the browser on the card page by posting its form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace QuariTor.Tests
{
    public class VehicleAndCardJobTests
    {
        [Fact]
        public void A_vehicle_is_added_from_the_no_vehicle_alert()
        {
            // The new user has no vehicles, so the first tap on normal.png raises the No vehicle
            // alert instead of a parking form.
            var user = Api.NewUser();
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                Assert.Contains("No vehicle\nYou need to add a vehicle\n<Continue>", await phone.Do("tap normal.png"));
                Assert.StartsWith("== Add vehicle ==", await phone.Do("tap Continue"));
                // Submitting the empty form is refused with a toast before anything is saved.
                Assert.Contains("toast: License plate is required", await phone.Do("tap ADD NEW VEHICLE"));
                // Typed text is upper-cased and the space dropped, so "ab12 cde" shows as AB12CDE.
                Assert.Contains("[VRN: AB12CDE]", await phone.Do("type VRN ab12 cde"));
                Assert.Contains("Success!\nVehicle has been Added.", await phone.Do("tap ADD NEW VEHICLE"));
                Assert.StartsWith("== Parking ==", await phone.Do("tap Continue"));
                await phone.Do("menu");
                Assert.Contains("== Vehicles ==\n- AB12CDE", await phone.Do("tap Vehicles"));
            });
            // The server kept exactly one vehicle for this user, stored under the upper-cased
            // plate.
            Assert.Equal("AB12CDE", Api.Store.Users.Single(x => x.Phone == user).Vehicles.Single().VRN);
        }

        [Fact]
        public void The_vehicles_page_lists_them_and_as_a_picker_returns_the_one_tapped()
        {
            // Seeds two vehicles and one card, the card given as its number followed by its
            // expiry.
            var user = Api.NewUser(new[] { "AB12CDE", "XY99ZZZ" }, "4111111111111111 12/30");
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                await phone.Do("menu");
                Assert.Contains("- AB12CDE\n- XY99ZZZ", await phone.Do("tap Vehicles"));
                // Opened from the menu, the list stays put when a vehicle is tapped; opened from
                // the permit form, it acts as a picker.
                Assert.StartsWith("== Vehicles ==", await phone.Do("tap XY99ZZZ"));

                await phone.Do("menu");
                await phone.Do("tap Park");
                // The new permit starts with the first vehicle, AB12CDE.
                Assert.Contains("Vehicle\nAB12CDE", await phone.Do("tap normal.png"));
                await phone.Do("tap Vehicle");
                // Picking XY99ZZZ returns to the New Parking form with that vehicle filled in.
                Assert.Contains("== New Parking ==\nVehicle\nXY99ZZZ", await phone.Do("tap XY99ZZZ"));
            });
        }

        [Fact]
        public void A_typed_card_is_checked_then_saved_and_listed_and_a_scanned_card_fills_the_form()
        {
            var user = Api.NewUser(new[] { "AB12CDE" });
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                await phone.Do("menu");
                await phone.Do("tap Payment Options");
                Assert.StartsWith("== Add Credit Card ==", await phone.Do("tap normal.png"));
                // The number field groups the digits in fours as they are typed.
                Assert.Contains("[Card number: 4111 1111 1111 1112 ]", await phone.Do("type Card number 4111111111111112"));
                Assert.Contains("[mm/yy: 13/30]", await phone.Do("type mm/yy 1330"));
                // Neither this 16-digit number nor the 12-digit one below passes the number check.
                Assert.Contains("toast: Card number is not valid!", await phone.Do("tap ADD PAYMENT CARD"));
                await phone.Do("type Card number 411111111111");
                Assert.Contains("toast: Card number is not valid!", await phone.Do("tap ADD PAYMENT CARD"));
                // With dashes the number is accepted, so the next error is about month 13.
                await phone.Do("type Card number 4111-1111-1111-1111");
                Assert.Contains("toast: Month is not valid!", await phone.Do("tap ADD PAYMENT CARD"));
                // Letters in the expiry give a format error; 01/20 is well formed but in the past.
                await phone.Do("type mm/yy ab12");
                Assert.Contains("toast: Expiry date is not valid!", await phone.Do("tap ADD PAYMENT CARD"));
                await phone.Do("type mm/yy 0120");
                Assert.Contains("toast: Expiry date must be in the future", await phone.Do("tap ADD PAYMENT CARD"));
                // Pasting a valid expiry into the field lets the card be saved.
                await phone.Do("paste mm/yy 1230");
                Assert.Contains("Success!\nCredit card has been Added.", await phone.Do("tap ADD PAYMENT CARD"));
                // The list shows only the last four digits and the expiry.
                Assert.Contains("Cards on File\n- **** **** **** 1111 | 12/30", await phone.Do("tap Continue"));

                await phone.Do("tap normal.png");
                // The camera icon opens the scanner, and the scanned number and expiry land in the
                // form without digit grouping.
                Assert.Contains("camera: hold a card up", await phone.Do("tap photocamera_lg.png"));
                var screen = await phone.Do("scan 5500000000000004 11/29");
                Assert.Contains("[Card number: 5500000000000004]", screen);
                Assert.Contains("[mm/yy: 11/29]", screen);
                await phone.Do("tap ADD PAYMENT CARD");
                Assert.Contains("- **** **** **** 0004 | 11/29", await phone.Do("tap Continue"));
            });
            // The server holds both cards, in the order they were added.
            Assert.Equal(new[] { "1111", "0004" }, Api.Store.Users.Single(x => x.Phone == user).Cards.Select(x => x.LastFourDigits));
        }

        /// <summary>
        /// Opens the Pay page of a one hour stay at QT03 (priced above 0).
        /// </summary>
        public static async Task<string> PayPage(Phone.Phone phone)
        {
            await phone.Do("menu");
            await phone.Do("tap Park");
            await phone.Durations("QT03");
            return await phone.Do("tap Next");
        }

        /// <summary>
        /// Posts the card form of the card page the screen shows and answers where it sends the
        /// browser.
        /// </summary>
        public static string PostCardPage(string screen, string number, string expiry)
        {
            // The card page URL is the text between "(web: " and the next ")" on the screen;
            // indexing throws if the screen has no such text.
            var page = screen.Split("(web: ")[1].Split(')')[0];
            // Redirects are not followed, so the reply's Location header is the address the page
            // sends the browser to.
            var answer = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
                .PostAsync(page, new FormUrlEncodedContent(new Dictionary<string, string> { ["cardNumber"] = number, ["expiry"] = expiry })).Result;
            return answer.Headers.Location.ToString();
        }

        [Fact]
        public void Pay_with_a_card_without_a_token_adds_one_through_the_card_page()
        {
            var user = Api.NewUser(new[] { "AB12CDE" }, "4111111111111111 12/30");
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                await PayPage(phone);
                var screen = await phone.Do("tap Pay By Card");
                // Parsed the same way as in PostCardPage; the page is served by the test Api under
                // /advam/page with a session id.
                var page = screen.Split("(web: ")[1].Split(')')[0];
                Assert.StartsWith(Api.Url + "/advam/page?sessionId=", page);
                Assert.Contains($"(web: {page})", await phone.Do("web " + page));
                // Opening the completion endpoint, built from the card page's base path, without
                // posting the form reports that saving was not continued.
                Assert.Contains("You did not continue with the credit card saving", await phone.Do("web " + screen.Split("(web: ")[1].Split("page?")[0] + "mockendpointinsercardcompleteredde"));
                await phone.Do("tap Continue");
                await phone.Do("tap Pay By Card");
                // Offline runs the step with no connection, so the completion page gives the
                // saving-failed message.
                Assert.Contains("Card saving Failed - Error in Saving Credit Card", await phone.Offline("web " + Api.Url + "/mockendpointinsercardcompleteredde"));
                await phone.Do("tap Continue");

                screen = await phone.Do("tap Pay By Card");
                // Posting the form answers with a redirect to the completion endpoint, and opening
                // that in the web view finishes the save.
                var completed = PostCardPage(screen, "5500000000000004", "11/29");
                Assert.Contains("mockendpointinsercardcompleteredde", completed);
                Assert.Contains("Success!\nCredit card details saved", await phone.Do("web " + completed));
                await phone.Do("tap Continue");
                await phone.Do("menu");
                Assert.Contains("- **** **** **** 0004 | 11/29", await phone.Do("tap Payment Options"));
            });
            // A card saved through the card page has a token on the server.
            Assert.NotNull(Api.Store.Users.Single(x => x.Phone == user).Cards.Single(x => x.LastFourDigits == "0004").AdelanteToken);
        }

        [Fact]
        public void A_card_deleted_from_payment_options_is_gone_here_and_on_the_server()
        {
            var user = Api.NewUser(new[] { "AB12CDE" }, "4111111111111111 12/30", "5500000000000004 11/29");
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                await phone.Do("menu");
                Assert.Contains("- **** **** **** 1111 | 12/30 | <ic_clear_black_24dp.png>\n- **** **** **** 0004 | 11/29", await phone.Do("tap Payment Options"));
                // The confirmation names the card ending 1111, the row that shows the clear icon
                // first.
                Assert.Contains("Confirm delete?\nAre you sure you want to delete credit card ending 1111?\n<Cancel>\n<Delete>", await phone.Do("tap ic_clear_black_24dp.png"));
                Assert.Contains("The credit card will no longer be associated with your account.", await phone.Do("tap Delete"));
                var screen = await phone.Do("tap Continue");
                Assert.DoesNotContain("1111", screen);
                Assert.Contains("- **** **** **** 0004", screen);
            });
            // Only the card ending 0004 is still active for this user on the server.
            Assert.Equal("0004", Api.Store.Users.Single(x => x.Phone == user).Cards.Single(x => x.Active).LastFourDigits);
        }

        [Fact]
        public void Default_settings_choose_the_vehicle_and_card_the_next_permit_starts_with()
        {
            var user = Api.NewUser(new[] { "AB12CDE", "XY99ZZZ" }, "4111111111111111 12/30", "5500000000000004 11/29");
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                await phone.Do("menu");
                await phone.Do("tap Settings");
                // The defaults start at the first vehicle and the first card.
                Assert.Contains("AB12CDE\nDefault Credit Card\n**** **** **** 1111", await phone.Do("tap Default Settings"));
                await phone.Do("tap Vehicle");
                await phone.Do("tap XY99ZZZ");
                // Tapping the current card opens the card choice, and tapping 0004 picks that
                // card.
                await phone.Do("tap 1111");
                Assert.Contains("XY99ZZZ\nDefault Credit Card\n**** **** **** 0004", await phone.Do("tap 0004"));
                Assert.Contains("Success!\nSettings Saved", await phone.Do("tap Save"));
                await phone.Do("tap Continue");
                await phone.Do("menu");
                await phone.Do("tap Park");
                // The new permit form starts with the saved default vehicle.
                Assert.Contains("Vehicle\nXY99ZZZ", await phone.Do("tap normal.png"));
            });
            var stored = Api.Store.Users.Single(x => x.Phone == user);
            // The server's user record refers to the chosen vehicle and card by id.
            Assert.Equal(("XY99ZZZ", "0004"), (stored.Vehicles.Single(x => x.Id == stored.VehicleId).VRN, stored.Cards.Single(x => x.Id == stored.CardId).LastFourDigits));
        }

        [Fact]
        public void Notification_settings_come_from_the_sync_and_are_checked_and_saved()
        {
            var user = Api.NewUser();
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                await phone.Do("menu");
                await phone.Do("tap Settings");
                // The email and mobile number shown come from sign-in: the test user's phone
                // number and its example.com address.
                Assert.Contains($"[Your email: {user}@example.com]\n[Mobile number: {user}]", await phone.Do("tap Notification Settings"));
                await phone.Do("type Your email bad");
                Assert.Contains("toast: The Email is in the wrong format!", await phone.Do("tap Save Settings"));
                await phone.Do("type Your email new@example.com");
                await phone.Do("type Mobile number 0770");
                // A number shorter than 11 digits is refused with a toast.
                Assert.Contains("toast: The Mobile phone must be at least 11 digits long!", await phone.Do("tap Save Settings"));
                await phone.Do("type Mobile number 07000000001");
                // Toggling smsReceipt turns SMS confirmation off, which the server shows as
                // ConfirmationSMS false.
                await phone.Do("toggle smsReceipt");
                Assert.Contains("Success!\nNotification Settings Saved.", await phone.Do("tap Save Settings"));
            });
            var saved = Api.Store.Users.Single(x => x.Phone == user).Notifications;
            Assert.Equal(("new@example.com", "07000000001", false), (saved.Email, saved.PhoneNumber, saved.ConfirmationSMS));
        }
    }
}
