using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace PrisaTec.Portable
{
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    internal class AppResources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal AppResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("PrisaTec.Portable.AppResources", typeof(AppResources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AnonymousLogin
        {
            get
            {
                return ResourceManager.GetString("AnonymousLogin", resourceCulture);
            }
        }

        internal static string AnonymousLoginError
        {
            get
            {
                return ResourceManager.GetString("AnonymousLoginError", resourceCulture);
            }
        }

        internal static string AuthError
        {
            get
            {
                return ResourceManager.GetString("AuthError", resourceCulture);
            }
        }

        internal static string BtnClear
        {
            get
            {
                return ResourceManager.GetString("BtnClear", resourceCulture);
            }
        }

        internal static string BtnLogin
        {
            get
            {
                return ResourceManager.GetString("BtnLogin", resourceCulture);
            }
        }

        internal static string Cancel
        {
            get
            {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        internal static string chkFullScreenMode
        {
            get
            {
                return ResourceManager.GetString("chkFullScreenMode", resourceCulture);
            }
        }

        internal static string InternetError
        {
            get
            {
                return ResourceManager.GetString("InternetError", resourceCulture);
            }
        }

        internal static string LicenseError
        {
            get
            {
                return ResourceManager.GetString("LicenseError", resourceCulture);
            }
        }

        internal static string Password
        {
            get
            {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }

        internal static string RequiredErrorMessage
        {
            get
            {
                return ResourceManager.GetString("RequiredErrorMessage", resourceCulture);
            }
        }

        internal static string searchsymbol
        {
            get
            {
                return ResourceManager.GetString("searchsymbol", resourceCulture);
            }
        }

        internal static string ServerError
        {
            get
            {
                return ResourceManager.GetString("ServerError", resourceCulture);
            }
        }

        internal static string ServerErrorMessage
        {
            get
            {
                return ResourceManager.GetString("ServerErrorMessage", resourceCulture);
            }
        }

        internal static string ServerName
        {
            get
            {
                return ResourceManager.GetString("ServerName", resourceCulture);
            }
        }

        internal static string TokenError
        {
            get
            {
                return ResourceManager.GetString("TokenError", resourceCulture);
            }
        }

        internal static string UserAccessError
        {
            get
            {
                return ResourceManager.GetString("UserAccessError", resourceCulture);
            }
        }

        internal static string UserName
        {
            get
            {
                return ResourceManager.GetString("UserName", resourceCulture);
            }
        }

        internal static string WebSiteName
        {
            get
            {
                return ResourceManager.GetString("WebSiteName", resourceCulture);
            }
        }

        internal static string WelcomeText
        {
            get
            {
                return ResourceManager.GetString("WelcomeText", resourceCulture);
            }
        }
    }
}
