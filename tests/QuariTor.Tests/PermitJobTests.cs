/*
 * Drives buying, listing, extending and reviewing parking permits on the phone against the server
 * started by Api. Times come from Api.Store.Now, so expected values match the server's clock.
 * Permits can be created on the server with Api.Permit, as another phone of the user would, after
 * which the phone must reload to show them. Paid steps go through a card page: PayOnCardPage marks
 * that page's payment session paid in the store before posting it, and a session left unmarked
 * ends in a failed payment. UkClock replaces the app's UK time through DependencyService when a
 * test needs the app's clock moved, and QT02 is the site with id 2 that the tests pass to
 * Api.Permit.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace QuariTor.Tests
{
    public class PermitJobTests
    {
        /// <summary>
        /// Reading the server's clock keeps expected times in step with the times the server
        /// stores.
        /// </summary>
        static DateTime Now => Api.Store.Now();
        /// <summary>
        /// Nine in the morning of the next day on the server's date: at 14:20 today it gives 09:00
        /// tomorrow, so it always lies in the future.
        /// </summary>
        static DateTime Tomorrow9 => Now.Date.AddDays(1).AddHours(9);

        /// <summary>
        /// The HH:mm shown after the given text.
        /// </summary>
        static TimeSpan Time(string screen, string after) => TimeSpan.Parse(screen.Split(after)[1][..5]);

        /// <summary>
        /// Posts the card page of the screen, marks the payment session paid when asked, and takes
        /// the phone's web view to where the page sends it.
        /// </summary>
        static async Task<string> PayOnCardPage(Phone.Phone phone, string screen, bool paid)
        {
            // The session id is read from the card page on screen, as the text between
            // "sessionId=" and the next ")". MarkPaid must know that id, and it is marked before
            // the page is posted so that the app finds it paid.
            if (paid)
                Assert.True(Api.Store.MarkPaid(screen.Split("sessionId=")[1].Split(')')[0]));
            // The posted page answers with where it sends the browser, and "web" takes the phone's
            // web view there.
            return await phone.Do("web " + VehicleAndCardJobTests.PostCardPage(screen, "", ""));
        }

        /// <summary>
        /// The UK time that the app reads, set by a test.
        /// </summary>
        class UkClock : BelsaDex.Dependency.UkDateTimeNow
        {
            /// <summary>
            /// Returned whenever the app asks for UK time, so setting At moves the app's clock
            /// without touching the server's.
            /// </summary>
            public DateTime At;
            public DateTime GetUkDateTimeNow() => At;
        }

        [Fact]
        public void The_permit_list_shows_active_and_prepaid_permits_after_the_sync_until_they_end()
        {
            // The user has only a vehicle and no card, so adding a permit is refused later.
            var user = Api.NewUser();
            var vrn = Api.VRN(user);
            Api.Post<object>(user, "/api/vehicle/savevehicle", new { Vrn = vrn, VehicleType = 1, Active = true }).Wait();
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                // The stays are bought after sign-in, so the list starts empty and must reload to
                // show them.
                Assert.Contains("== Parking ==\nNo permits added", await phone.SignIn(user));
                var start = Now;
                Api.Permit(user, 2, start, start.AddMinutes(30));
                Api.Permit(user, 2, Tomorrow9, Tomorrow9.AddMinutes(30));
                await phone.Do("menu");
                // Reaching Park through the menu reloads the list from the server.
                var screen = await phone.Do("tap Park");
                // A 30-minute stay that began a few seconds ago shows 29m, not 30m.
                Assert.Contains($"- {vrn} | 29m | Start | {start:HH:mm}", screen);
                // Tomorrow's stay is left off the active tab and shown only under Prepaid.
                Assert.DoesNotContain(Tomorrow9.ToString("dd MMM yyyy"), screen);
                Assert.Contains($"- {vrn} | 30m | Start | 09:00 | {Tomorrow9:dd MMM yyyy} | End | 09:30", await phone.Do("tap Prepaid"));

                await phone.Do("tap Active");
                // Adding a permit without a card raises an alert, and tapping the alert closes it.
                Assert.Contains("No credit card!", await phone.Do("tap normal.png"));
                Assert.DoesNotContain("No credit card!", await phone.Do("tap AlertView"));
                // Moves the app's UK clock a minute past the end of the 30-minute stay, while the
                // server's clock stays where it is.
                DependencyService.RegisterSingleton<BelsaDex.Dependency.UkDateTimeNow>(new UkClock { At = start.AddMinutes(31) });
                // After 61 seconds on the phone, the ended stay is gone and the tab shows only its
                // buttons.
                screen = await phone.Do("wait 61");
                Assert.Contains("<Prepaid>\n<normal.png>", screen);
                Assert.DoesNotContain(vrn, screen);
            });
        }

        [Fact]
        public void Buying_asks_for_a_card_then_picks_a_site_and_checks_the_times()
        {
            var user = Api.NewUser();
            var vrn = Api.VRN(user);
            Api.Post<object>(user, "/api/vehicle/savevehicle", new { Vrn = vrn, VehicleType = 1, Active = true }).Wait();
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                // The card check comes before the site picker, so a user with only a vehicle stops
                // here.
                Assert.Contains("No credit card!\nYou need to add a credit card.", await phone.Do("tap normal.png"));
                // The card is saved on the server, and the list is then reopened so the app sees
                // it.
                Api.Post<object>(user, "/api/CreditCard/SaveCreditCard", new { CardNumber = "4111111111111111", LastFourDigits = "1111", ExpireyMonth = 12, ExpireyYear = 2030, Active = true }).Wait();
                await phone.Do("menu");
                await phone.Do("tap Park");
                Assert.Contains($"Vehicle\n{vrn}\nLocation\n<button_on.png>", await phone.Do("tap normal.png"));

                Assert.Contains("- QT01 | Riverside Multi-Storey | Bristol\n- QT02", await phone.Do("tap Location"));
                // A new user has no recent sites.
                Assert.DoesNotContain("- QT", await phone.Do("tap Recent"));
                // The lower-case "sea" still finds Seafront, and sites that don't match, such as
                // QT01, drop out.
                var screen = await phone.Do("type Search Location... sea");
                Assert.Contains("- QT03 | Seafront Pay and Display | Clevedon", screen);
                Assert.DoesNotContain("QT01", screen);
                Assert.Contains("QT03\nMarine Parade Clevedon BS21 7QS\nTap for directions\nDay ticket valid until midnight.", await phone.Do("tap QT03"));

                screen = await phone.Do("tap Next");
                Assert.StartsWith("== Parking Duration ==", screen);
                Assert.Contains("<1h>", screen);
                screen = await phone.Do("tap 1h");
                // Compared as hh:mm, which drops whole days, so a start of 23:30 and an end of
                // 00:30 still match.
                Assert.Equal((Time(screen, "Start\n") + TimeSpan.FromHours(1)).ToString(@"hh\:mm"), Time(screen, "End\n").ToString(@"hh\:mm"));
                await phone.Do("tap Custom");
                // An end of midnight on the start day lies before the start, so it is refused.
                Assert.Contains("toast: End time must be after the start time", await phone.Do("time EndTimePicker 00:00"));
                await phone.Do($"date _startDatePicker {Tomorrow9:yyyy-MM-dd}");
                await phone.Do("time StartTimePicker 09:00");
                await phone.Do("time EndTimePicker 11:00");
                // The end date is set after both times, giving an end tomorrow at 11:00.
                await phone.Do($"date _endDatePicker {Tomorrow9:yyyy-MM-dd}");
                // A start in the future is allowed after a warning.
                Assert.Contains($"Warning!\nYour start time is in the future. Your permit begins: {Tomorrow9:dd-MM-yyyy} 09:00 AM", await phone.Do("tap Next"));
                screen = await phone.Do("tap Continue");
                Assert.Contains($"== Pay permit ==\n{vrn}\nStart\n09:00\n{Tomorrow9:dd MMM yyyy}\nEnd\n12:00\n{Tomorrow9:dd MMM yyyy}\nSame as if paid Until {Tomorrow9:dd/MM/yyyy} 11:00", screen);
                Assert.Contains("QT03 Seafront Pay and Display\nTotal charges:\n£ 4.50", screen);

                // On a phone whose zone is behind the UK, the start is still UK time and not in
                // the future.
                var zone = Environment.GetEnvironmentVariable("TZ");
                // ClearCachedData makes TimeZoneInfo read TZ again, so the local zone becomes New
                // York for the steps below.
                Environment.SetEnvironmentVariable("TZ", "America/New_York");
                TimeZoneInfo.ClearCachedData();
                try
                {
                    // Two steps back leave the phone where Next opens the duration screen again,
                    // with a newly proposed start.
                    await phone.Do("back");
                    await phone.Do("back");
                    var start = Time(await phone.Do("tap Next"), "Start\n");
                    await phone.Do("tap 1h");
                    screen = await phone.Do("tap Next");
                    // Next goes straight to the pay screen with no future-start warning, keeping
                    // the start and an end one hour later.
                    Assert.Contains($"== Pay permit ==\n{vrn}\nStart\n{start:hh\\:mm}\n", screen);
                    Assert.Contains($"End\n{start + TimeSpan.FromHours(1):hh\\:mm}\n", screen);
                }
                finally
                {
                    // Restores the zone even when an assertion fails, because all tests share the
                    // process; null removes the variable if it was unset before.
                    Environment.SetEnvironmentVariable("TZ", zone);
                    TimeZoneInfo.ClearCachedData();
                }
            });
        }

        [Fact]
        public void The_maximum_stay_cuts_a_stay_and_refuses_one_with_no_time_left()
        {
            // Half an hour is already used today at QT02, and the site allows three hours.
            var user = Api.NewUserWithTokenCard();
            var vrn = Api.VRN(user);
            Api.Permit(user, 2, Now, Now.AddMinutes(30));
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                await phone.Durations("QT02");
                // Three hours plus the half hour already used would go past the maximum, so the
                // app cuts the stay.
                await phone.Do("tap 3h");
                var screen = await phone.Do("tap Next");
                Assert.Contains("Information!\nThe maximum stay at this location is 3h. Your permit will end at ", screen);
                // Takes the five characters after the first eleven of the text that follows "will
                // end at", the HH:mm that the pay screen must show as End.
                var end = screen.Split("will end at ")[1].Substring(11, 5);
                Assert.Contains($"End\n{end}", await phone.Do("tap Continue"));

                // The second stay, from 30 to 180 minutes, uses up the rest of the three hours.
                Api.Permit(user, 2, Now.AddMinutes(30), Now.AddMinutes(180));
                await phone.Do("back");
                // Asking again for a stay at the same site is now refused outright.
                Assert.Contains("Error!\nThe maximum stay at this location is 3h, and it has already been used today.", await phone.Do("tap Next"));
            });
        }

        [Theory]
        [InlineData("Android")]
        [InlineData("iOS")]
        public void Pay_saves_a_free_stay_and_a_paid_one_only_once_the_payment_is_made(string platform)
        {
            var user = Api.NewUserWithTokenCard();
            var vrn = Api.VRN(user);
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                await phone.Durations("QT02");
                var screen = await phone.Do("tap Next");
                // The default stay at QT02 costs nothing, and the stored card is shown by its last
                // digits and expiry.
                Assert.Contains("£ 0.00\nNote: Your settings include SMS charges\n**** **** **** 1111\n12/30", screen);
                // A free stay is saved at once, with no card page.
                Assert.Contains("Success!\nNew permit has been Added.", await phone.Do("tap Pay By Card"));
                Assert.Contains($"- {vrn} | 29m", await phone.Do("tap Continue"));

                await VehicleAndCardJobTests.PayPage(phone);
                // This time the stay has a charge, so Pay By Card opens the card page.
                screen = await phone.Do("tap Pay By Card");
                Assert.StartsWith("== Pay by Card ==", screen);
                // The card page's address is the text between "(web: " and the next ")", and
                // loading it keeps the phone on that page.
                var page = screen.Split("(web: ")[1].Split(')')[0];
                Assert.Contains($"(web: {page})", await phone.Do("web " + page));
                // Reaching the completion address while offline ends in the payment-failure
                // dialog.
                Assert.Contains("Error!\nPayment Failed - Error in Processing the Payment", await phone.Offline("web " + Api.Url + "/mockendpointpaymentcompleteredde"));
                await phone.Do("tap Continue");
                screen = await phone.Do("tap Pay By Card");
                // The session is not marked paid, so posting the card page also fails.
                Assert.Contains("Error!\nPayment Failed - Error in Processing the Payment", await PayOnCardPage(phone, screen, paid: false));
                // After a failure, Continue returns to the pay screen, ready for another try.
                Assert.StartsWith("== Pay permit ==", await phone.Do("tap Continue"));
                Assert.Contains("Success!\nNew permit has been Added.", await PayOnCardPage(phone, await phone.Do("tap Pay By Card"), paid: true));
                Assert.Contains("Seafront Pay and Display", await phone.Do("tap Continue"));
            }, platform: platform);
            // Exactly two stays are stored for this VRN, in order, the free one and then the paid
            // one, so neither failed attempt stored a permit.
            Assert.Equal(new[] { false, true }, Api.Store.Permits.Where(x => x.VRN == vrn).Select(x => x.Cost > 0));
        }

        [Fact]
        public void A_block_is_paid_and_saved_as_that_block()
        {
            var user = Api.NewUserWithTokenCard();
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                // QT01 offers blocks of days and months among its durations.
                Assert.Contains("<7 Days>\n<1 Month>", await phone.Durations("QT01"));
                await phone.Do("tap 7 Days");
                Assert.Contains("£ 35.00", await phone.Do("tap Next"));
                Assert.Contains("Success!\nNew permit has been Added.", await PayOnCardPage(phone, await phone.Do("tap Pay By Card"), paid: true));
            });
            // Tests run one at a time, so the newest stored permit is the block just bought: it
            // costs 35 and ends exactly seven days after its start.
            var permit = Api.Store.Permits.Last();
            Assert.Equal((35m, permit.StartTime.AddDays(7)), (permit.Cost, permit.EndTime));
        }

        [Fact]
        public void Extend_from_the_list_pays_and_moves_the_end()
        {
            var user = Api.NewUserWithTokenCard();
            var vrn = Api.VRN(user);
            var start = Now;
            Api.Permit(user, 2, start, start.AddMinutes(30));
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                // EXTEND on the listed stay opens its extension, which starts where the stay ends,
                // 30 minutes after its start.
                var screen = await phone.Do("tap EXTEND");
                Assert.StartsWith("== Extend Permit ==", screen);
                Assert.Contains($"Start\n{start.AddMinutes(30):HH:mm}", screen);
                await phone.Do("tap 1h");
                await phone.Do("tap Next");
                // Adding one hour to that moves the end to 90 minutes after the first start.
                Assert.Contains($"End\n{start.AddMinutes(90):HH:mm}", await phone.Do("tap Continue"));
                Assert.Contains("Success!\nPermit was extended!", await PayOnCardPage(phone, await phone.Do("tap Pay By Card"), paid: true));
                // The list then shows a single stay running to the new end, with 1h29m left
                // because a few seconds have passed.
                Assert.Contains($"- {vrn} | 1h29m | Start | {start:HH:mm} | {start:dd MMM yyyy} | End | {start.AddMinutes(90):HH:mm}", await phone.Do("tap Continue"));
            });
        }

        [Fact]
        public void An_extend_link_opens_the_extension_at_start_after_sign_in_and_while_running()
        {
            var user = Api.NewUserWithTokenCard();
            var vrn = Api.VRN(user);
            var start = Now;
            Api.Permit(user, 2, start, start.AddMinutes(30));
            // The link names the stored id of the stay just bought.
            var link = $"https://app.example/extend?permitId={Api.Store.Permits.Last().Id}";
            void IsExtension(string screen)
            {
                Assert.StartsWith("== Extend Permit ==\n<Fixed Duration>\n<Custom>\n<1h>", screen);
                Assert.Contains($"Start\n{start.AddMinutes(30):HH:mm}", screen);
            }

            // With the link given at launch, the extension opens right after sign-in.
            PhoneRun.Fresh(Api.Url, async phone => IsExtension(await phone.SignIn(user)), link);
            // A second launch with the link, already signed in, opens the extension without any
            // command.
            PhoneRun.Again(Api.Url, phone =>
            {
                IsExtension(phone.Screen());
                return Task.CompletedTask;
            }, link);
            PhoneRun.Again(Api.Url, async phone =>
            {
                // A link with id 0, an id that isn't a number or a different parameter name leaves
                // the running app on the permit list.
                foreach (var ignored in new[] { "permitId=0", "permitId=abc", "id=1" })
                    Assert.StartsWith("== Parking ==", await phone.Do("link https://app.example/extend?" + ignored));
                IsExtension(await phone.Do("link " + link));
            });
        }

        [Fact]
        public void History_lists_every_permit_newest_first_and_offers_a_retry()
        {
            var user = Api.NewUserWithTokenCard();
            var vrn = Api.VRN(user);
            var start = Now;
            Api.Permit(user, 2, start, start.AddMinutes(30));
            Api.Permit(user, 2, Tomorrow9, Tomorrow9.AddMinutes(30));
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                await phone.Do("menu");
                // Offline, History shows a dialog with Retry, and Offline restores the connection
                // afterwards, so Retry loads the list.
                Assert.Contains("Error!\nNo Internet connection! Please check internet connection\n<Cancel>\n<Retry>", await phone.Offline("tap Permit History"));
                var screen = await phone.Do("tap Retry");
                Assert.Contains($"- {vrn} | £ 0.00 | Start | 09:00 | {Tomorrow9:dd MMM yyyy}", screen);
                // Tomorrow's stay has the later start and is listed above today's.
                Assert.True(screen.IndexOf(Tomorrow9.ToString("dd MMM yyyy")) < screen.IndexOf($"Start | {start:HH:mm}"));
                // History offers no extension.
                Assert.DoesNotContain("EXTEND", screen);
            });
        }

        [Fact]
        public void The_map_shows_the_site_of_a_permit_and_of_a_chosen_location()
        {
            var user = Api.NewUserWithTokenCard();
            var vrn = Api.VRN(user);
            Api.Permit(user, 2, Now, Now.AddMinutes(30));
            // The expected centre and address come from the stored site with id 2, the site of the
            // stay.
            var site = Api.Store.Sites.Single(x => x.Location.Id == 2).Location;
            var centre = $"(map: centre {site.Latititude}, {site.Longitude}; pins: ";
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                // The pin on the listed stay opens the map centred on that stay's site.
                Assert.Contains("== Location ==\n" + centre, await phone.Do("tap pin_svg.png"));
                await phone.Do("back");
                await phone.Do("tap normal.png");
                await phone.Do("tap Location");
                await phone.Do("tap QT02");
                // Directions from a chosen site centre the map on it and pin it with its three
                // address lines.
                Assert.Contains(centre + $"'{site.AddressLine1}, {site.AddressLine2}, {site.AddressLine3}' at {site.Latititude}, {site.Longitude})", await phone.Do("tap Tap for directions"));
            });
        }
    }
}
