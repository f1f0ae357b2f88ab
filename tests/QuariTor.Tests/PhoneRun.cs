using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using QuariTor.Events;
using QuariTor.Phone;
using Xamarin.Forms;

namespace QuariTor.Tests
{
    /// <summary>
    /// Starts the app as the phone stand-in does, with an empty store of its own, and runs a script
    /// on the phone's main thread.
    /// </summary>
    public static class PhoneRun
    {
        static PhoneRun()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "quaritor-tests-" + Guid.NewGuid()));
        }

        public static void Fresh(string api, Func<Phone.Phone, Task> script, string link = null, string platform = Device.Android)
        {
            BlobCache.UserAccount.InvalidateAll().Wait();
            Again(api, script, link, platform);
        }

        /// <summary>
        /// Starts the app again on what the last run stored.
        /// </summary>
        public static void Again(string api, Func<Phone.Phone, Task> script, string link = null, string platform = Device.Android)
        {
            Environment.SetEnvironmentVariable("QUARITOR_API", api);
            var loop = new UiLoop();
            loop.Run(async () => await script(await Phone.Phone.Start(loop, link == null ? null : new AppLink { Link = new Uri(link) }, platform)));
        }
    }
}
