/*
 * Starts the app on a fresh store under each platform name, against an address where login fails.
 * It checks that the sign-in form shows its two fields and two buttons, and that tapping Sign In
 * shows the login error dialog.
 */
using Xunit;

namespace QuariTor.Tests
{
    public class StartTests
    {
        [Theory]
        [InlineData("Android")]
        [InlineData("iOS")]
        public void A_new_user_starts_on_sign_in_and_a_failed_sign_in_shows_the_error(string platform)
        {
            PhoneRun.Fresh("http://127.0.0.1:1", async phone =>
            {
                var screen = phone.Screen();
                Assert.Contains("[Phone: ]", screen);
                Assert.Contains("[Password: ]", screen);
                Assert.Contains("<Sign In>", screen);
                Assert.Contains("<Register>", screen);

                screen = await phone.Do("tap Sign In");
                Assert.Contains("Error!\nFailed to login. Please try again\n<Continue>", screen);
            }, platform: platform);
        }
    }
}
