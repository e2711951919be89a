/*
 * Static helpers for runtime permissions, the default thread culture and stored language
 * preferences. CheckPermissions asks the Permissions plugin for a status, requests the permission
 * when it is not granted, and offers to open the app settings through an alert on the main page.
 * SetCulture maps a language name to a default culture, and getUserLanguageSettings copies two
 * SecureStorage entries into Constants.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PrisaTec.CommonLibrary;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace PrisaTec.Portable
{
    public static class Utils
    {
        /// <summary>
        /// On iOS, a Denied status shows the alert and returns at once, with no request. In every
        /// other non-granted case the permission is requested, and the alert appears if it is still
        /// not granted. The result is the request's status when a request was made and the checked
        /// status otherwise. Without a main page the alert is skipped.
        /// </summary>
        public static async Task<PermissionStatus> CheckPermissions(Permission permission)
        {
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status == PermissionStatus.Denied)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var title = $"{permission} Permission";
                    var question = $"To use this plugin the {permission} permission is required. Please go into Settings and turn on {permission} for the app.";
                    var positive = "Settings";
                    var negative = "Maybe Later";
                    var task = Application.Current?.MainPage?.DisplayAlert(title, question, positive, negative);
                    if (task == null)
                        return status;

                    var result = await task;
                    if (result)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }

                    return status;
                }
            }

            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });

                //Best practice to always check that the key exists
                if (!results.ContainsKey(permission))
                    return status;

                status = results[permission];
                if (status != PermissionStatus.Granted)
                {
                    var title = $"{permission} Permission";
                    var question = $"To use the plugin the {permission} permission is required.";
                    var positive = "Settings";
                    var negative = "Maybe Later";
                    var task = Application.Current?.MainPage?.DisplayAlert(title, question, positive, negative);
                    if (task == null)
                        return status;

                    var result = await task;
                    if (result)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }

                    return status;
                }
            }

            return status;
        }

        /// <summary>
        /// Checks substrings in order, so a name containing both Chinese and German gets zh-CN, and
        /// any unmatched name falls back to neutral "en". A null name throws. Only
        /// DefaultThreadCurrentCulture changes, which affects threads that have not set their own
        /// culture.
        /// </summary>
        public static void SetCulture(string culturename)
        {
            if (culturename.Contains("Chinese"))
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("zh-CN");
            }
            else if (culturename.Contains("German"))
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            }
            else if (culturename.Contains("French"))
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fr-FR");
            }
            else if (culturename.Contains("Japanese"))
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("ja-JP");
            }
            else
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en");
            }
        }

        /// <summary>
        /// Being async void, it cannot be awaited, so Constants may still hold old values right
        /// after the call returns. Missing or empty entries leave the existing values, and storage
        /// exceptions are caught and ignored.
        /// </summary>
        public static async void getUserLanguageSettings()
        {
            try
            {
                var retrievedLcidFromSecureStore = await SecureStorage.GetAsync(MainPage.LCID);
                if (!string.IsNullOrEmpty(retrievedLcidFromSecureStore))
                {
                    Constants.UserConfiguredLangLcid = retrievedLcidFromSecureStore;
                }
                var retrievedLanguageContentFromSecureStorageForUser = await SecureStorage.GetAsync(MainPage.USER_CONFIGURED_LANGUAGE);
                if (!string.IsNullOrEmpty(retrievedLanguageContentFromSecureStorageForUser))
                {
                    Constants.UserConfiguredLanguage = retrievedLanguageContentFromSecureStorageForUser;
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }
    }
}
