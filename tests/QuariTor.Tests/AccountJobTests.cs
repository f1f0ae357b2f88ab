/*
 * Drives the app's sign-in, registration, password reset, password change and log-out screens end
 * to end against the server started by Api. Each test registers its own user through Api.NewUser,
 * so phone numbers never clash. It then scripts a phone inside PhoneRun.Fresh or PhoneRun.Again
 * with text commands passed to phone.Do, whose answer is the text of the screen that follows.
 * Results are checked on that text, on the server's Store, and on the "user" entry that the app
 * keeps in BlobCache.UserAccount. Error and success dialogs stay up until "tap Continue", so each
 * one is dismissed before the next step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using BelsaDex.Contact;
using Xunit;

namespace QuariTor.Tests
{
    public class AccountJobTests
    {
        [Fact]
        public void Sign_in_refuses_a_wrong_password_and_opens_the_permits_with_the_menu()
        {
            var user = Api.NewUser();
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                // The wrong password still has six characters with upper and lower case letters,
                // so only the credentials are wrong.
                Assert.Contains("Error!\nThe user name or password is incorrect.", await phone.SignIn(user, "Wrong1x"));
                await phone.Do("tap Continue");

                // SignIn's default password is the one NewUser registered with, and a new user has
                // no permits yet.
                Assert.Contains("== Parking ==\nNo permits added", await phone.SignIn(user));
                Assert.Contains("Park\nVehicles\nPayment Options\nPermit History\nSettings\nLog Out", await phone.Do("menu"));
            });
        }

        [Fact]
        public void A_signed_in_user_starts_on_the_permits()
        {
            var user = Api.NewUser();
            // The first run only signs in, and the second run asserts the opening screen without
            // any command, so the sign-in has to last from one run to the next.
            PhoneRun.Fresh(Api.Url, async phone => await phone.SignIn(user));
            PhoneRun.Again(Api.Url, phone =>
            {
                Assert.StartsWith("== Parking ==", phone.Screen());
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void Register_checks_each_field_then_adds_a_vehicle_and_a_card()
        {
            var taken = Api.NewUser();
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.Do("tap Register");
                await phone.Do("type Phone 0770");
                await phone.Do("type Email bad");
                // Each field shows its message as soon as it is typed, so after the third field
                // all three messages are on one screen: "0770" has four digits, "bad" is no email
                // address, and "secret" has no uppercase letter.
                var screen = await phone.Do("type Password secret");
                Assert.Contains("The Mobile phone must be at least 11 digits long!", screen);
                Assert.Contains("The Email is in the wrong format!", screen);
                Assert.Contains("The Password must be at least 6 Characters with 1 Uppercase and 1 Lowercase letters!", screen);

                // The taken number has the right length and the email is new, so only the phone
                // number can clash.
                await phone.Do($"type Phone {taken}");
                await phone.Do("type Email new-" + taken + "@example.com");
                // With every field valid, the button stays disabled until the terms switch is on.
                Assert.Contains("<Register> (disabled)", await phone.Do("type Password Secret1"));
                await phone.Do("toggle termsSwitch");
                // The clash is found by the server only after the tap, and its message names the
                // number.
                Assert.Contains($"Failed to register. Please try again.\n\nPhone number {taken} is already taken.", await phone.Do("tap Register"));
                await phone.Do("tap Continue");

                // Swapping the first three characters keeps eleven digits but gives a number
                // NewUser never hands out, since all of its numbers start with 0770: 07700900012
                // becomes 07800900012.
                var user = "078" + taken[3..];
                await phone.Do($"type Phone {user}");
                // Only the phone field changes; the email and password typed earlier are kept, and
                // registration moves on to the vehicle step.
                Assert.StartsWith("== Add vehicle - Step 2 of 3 ==", await phone.Do("tap Register"));
                await phone.Do("type VRN ab 12 cde");
                Assert.StartsWith("== Add Credit Card - Step 3 of 3 ==", await phone.Do("tap ADD NEW VEHICLE"));
                await phone.Do("type Card number 4111111111111111");
                await phone.Do("type mm/yy 1230");
                Assert.Contains("Registration is complete. You can now start parking!", await phone.Do("tap ADD PAYMENT CARD"));
                Assert.StartsWith("== Parking ==", await phone.Do("tap Continue"));

                var stored = Api.Store.Users.Single(x => x.Phone == user);
                // The typed "ab 12 cde" is stored upper-cased and without spaces.
                Assert.Equal("AB12CDE", stored.Vehicles.Single().VRN);
                // Only the last four digits of the typed number are compared.
                Assert.Equal("1111", stored.Cards.Single().LastFourDigits);
            });
        }

        [Fact]
        public void The_terms_label_opens_the_privacy_page()
        {
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.Do("tap Register");
                // The screen text records the address that the label asks the device to open.
                Assert.Contains("open: http://parking-portal.example/Website/PrivacyPolicy", await phone.Do("tap I agree to Terms of service and Privacy"));
            });
        }

        [Fact]
        public void Forgot_password_mails_the_reset_link()
        {
            var user = Api.NewUser();
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.Do("tap Reset Password");
                await phone.Do($"type Email {user}@example.com");
                Assert.Contains($"Success!\nYour reset password has been sent to {user}@example.com", await phone.Do("tap Reset your password"));
                // Continue returns to the sign-in screen, which has an empty title and an empty
                // phone field.
                Assert.StartsWith("==  ==\n[Phone: ]", await phone.Do("tap Continue"));
            });
            // Checked after the run on the lines the server recorded: the link carries a token
            // after rt= and the email with @ encoded as %40.
            Assert.Contains(Api.Store.Lines, line => line.Contains($"/account/resetpassword?rt=") && line.Contains($"email={user}%40example.com"));
        }

        /// <summary>
        /// Asks for a reset link by posting to LostPassword directly, then returns the newest
        /// recorded line for this user from its first "http" on. It blocks on Result, so it works
        /// both before a run starts and inside one. Matching "email=" + user holds because the user
        /// is all digits and is unchanged by URL encoding.
        /// </summary>
        static string ResetLink(string user)
        {
            new HttpClient().PostAsJsonAsync(Api.Url + "/api/Account/LostPassword", new { Email = user + "@example.com" }).Result.EnsureSuccessStatusCode();
            var line = Api.Store.Lines.Last(x => x.Contains("email=" + user));
            return line.Substring(line.IndexOf("http"));
        }

        [Fact]
        public void Reset_password_from_the_link_at_start_and_while_signed_in()
        {
            var user = Api.NewUser();
            // The link passed to PhoneRun.Fresh is fetched before the phone starts, so the app
            // opens straight on Reset Password; a second link is fetched later for the signed-in
            // case.
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                Assert.StartsWith("== Reset Password ==", phone.Screen());
                await phone.Do("type New Password Reset12x");
                // The mismatch is caught whichever of the two fields is typed last, in both
                // orders.
                Assert.Contains("The New Password and Confirmation Password do not match!", await phone.Do("type Confirm Password Reset12y"));
                await phone.Do("type Confirm Password Reset12x");
                Assert.Contains("The New Password and Confirmation Password do not match!", await phone.Do("type New Password Reset12z"));
                await phone.Do("type New Password Reset12x");
                Assert.Contains("Success!\nYour password was reset.", await phone.Do("tap Reset"));
                await phone.Do("tap Continue");
                Assert.StartsWith("== Parking ==", await phone.SignIn(user, "Reset12x"));

                // Following a new link while signed in opens the reset page again.
                Assert.StartsWith("== Reset Password ==", await phone.Do("link " + ResetLink(user)));
                await phone.Do("type New Password Again12x");
                await phone.Do("type Confirm Password Again12x");
                await phone.Do("tap Reset");
                // After a reset made while signed in, Continue lands on the sign-in screen, and
                // only the newest password signs in.
                Assert.StartsWith("==  ==\n[Phone: ]", await phone.Do("tap Continue"));
                Assert.StartsWith("== Parking ==", await phone.SignIn(user, "Again12x"));
            }, link: ResetLink(user));
        }

        [Fact]
        public void Change_password_checks_the_old_one_and_stores_the_new_tokens()
        {
            var user = Api.NewUser();
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                // The token the app cached before the change, kept to compare with the one after
                // it.
                var token = (await BlobCache.UserAccount.GetObject<ContactModel>("user")).Token;
                await phone.Do("menu");
                await phone.Do("tap Settings");
                await phone.Do("tap Change password");
                await phone.Do("type Old Password Wrong1x");
                await phone.Do("type New Password Newpass1");
                // With Confirm still empty, the mismatch is caught on the phone as a toast, before
                // anything is sent.
                Assert.Contains("toast: New password and Confirm Password do not match", await phone.Do("tap Save Password"));
                await phone.Do("type Confirm Password Newpass1");
                // The new fields now agree, so the request reaches the server, which refuses the
                // wrong old password.
                Assert.Contains("Error!\nThe current password is incorrect.", await phone.Do("tap Save Password"));
                await phone.Do("tap Continue");

                await phone.Do("type Old Password Secret1");
                Assert.Contains("Success!\nPassword has been changed succesfully", await phone.Do("tap Save Password"));
                // A successful change replaces the token cached on the phone.
                Assert.NotEqual(token, (await BlobCache.UserAccount.GetObject<ContactModel>("user")).Token);
                await phone.Do("tap Continue");
                await phone.Do("menu");
                // Opening Payment Options afterwards shows that the app still works with the new
                // token.
                Assert.StartsWith("== Payment options ==", await phone.Do("tap Payment Options"));
            });
            // A second fresh phone proves the new password signs in from an empty start.
            PhoneRun.Fresh(Api.Url, async phone => Assert.StartsWith("== Parking ==", await phone.SignIn(user, "Newpass1")));
        }

        [Fact]
        public void Log_out_from_the_menu_and_when_the_server_ends_the_session()
        {
            var user = Api.NewUser();
            PhoneRun.Fresh(Api.Url, async phone =>
            {
                await phone.SignIn(user);
                await phone.Do("menu");
                Assert.StartsWith("==  ==\n[Phone: ]", await phone.Do("tap Log Out"));
                // Log Out removes the cached user, so reading it throws KeyNotFoundException.
                await Assert.ThrowsAsync<KeyNotFoundException>(async () => await BlobCache.UserAccount.GetObject<ContactModel>("user"));

                await phone.SignIn(user);
                // A second client with its own token acts as another device of the same user.
                var other = new HttpClient { BaseAddress = new Uri(Api.Url) };
                other.DefaultRequestHeaders.Authorization = new("Bearer", await Api.Token(user));
                (await other.PostAsJsonAsync("/api/Account/ChangePasswordValnelor", new { OldPassword = "Secret1", NewPassword = "Other12x", ConfirmPassword = "Other12x" })).EnsureSuccessStatusCode();
                // After the other client changes the password, the phone's next request sends it
                // back to the sign-in screen instead of opening Park.
                await phone.Do("menu");
                Assert.StartsWith("==  ==\n[Phone: ]", await phone.Do("tap Park"));
            });
        }
    }
}
