/*
 * Declares the contract for fetching text from an HTTP endpoint built from a host path, query
 * parameters and a scheme flag, in credentialed sync and async forms and an anonymous form.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PRISATEC.CommonLibrary.Interface
{
    internal interface IServiceHelper
    {
        void SetCredential(string userName, string password, string domain);

        string GetData(string baseUrl, Dictionary<string, string> parameters, bool isHttps);

        Task<string> GetDataAsync(string baseUrl, Dictionary<string, string> parameters, bool isHttps);

        string GetDataAnonymous(string baseUrl, Dictionary<string, string> parameters, bool isHttps);
    }
}
