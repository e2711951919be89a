using System;
using System.Globalization;
using System.IO;
using PrisaTec.CommonLibrary;
using PrisaTec.PhoneHost;
using PrisaTec.Portable;
using Xamarin.Forms;

namespace PrisaTec.Tests
{
    /// <summary>
    /// The app started on the phone stand-in, with its saved settings in a folder of the test's
    /// own, driven through the terminal's commands.
    /// </summary>
    public sealed class PhoneSession : IDisposable
    {
        private readonly string storage = Path.Combine(Path.GetTempPath(), "prisatec-" + Guid.NewGuid().ToString("N"));
        private readonly StringWriter output = new StringWriter();
        private Phone phone;
        private Screen screen;

        public PhoneSession()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", storage);
        }

        /// <summary>
        /// Starts the app with what was saved so far.
        /// </summary>
        public PhoneSession Start()
        {
            phone = Phone.Start(() => new App(), output);
            screen = new Screen(phone);
            return this;
        }

        /// <summary>
        /// Runs the commands and gives what the phone wrote meanwhile.
        /// </summary>
        public string Run(params string[] commands)
        {
            int start = output.ToString().Length;
            foreach (string command in commands)
            {
                screen.Run(command);
            }
            return output.ToString().Substring(start);
        }

        public T On<T>(Func<T> read)
        {
            return phone.Invoke(read);
        }

        public void Save(string key, string value)
        {
            Xamarin.Essentials.SecureStorage.SetAsync(key, value).Wait();
        }

        public string Saved(string key)
        {
            return Xamarin.Essentials.SecureStorage.GetAsync(key).Result;
        }

        public string SignInAnonymously()
        {
            return Run("type entryServerName localhost", "tap chkAllowAnynomus", "tap btnOK");
        }

        public void Dispose()
        {
            phone?.Dispose();
            Constants.UserConfiguredLanguage = "English";
            Constants.UserConfiguredLangLcid = "1033";
            CultureInfo.DefaultThreadCurrentCulture = null;
            Environment.SetEnvironmentVariable("PHONE_LOCATION", null);
            if (Directory.Exists(storage))
            {
                Directory.Delete(storage, true);
            }
        }
    }
}
