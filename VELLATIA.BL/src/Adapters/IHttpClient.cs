/*
 * Declares the JSON calls the app makes to its API, each with a timeout in milliseconds as
 * Configuration.DefaultApiTimeout gives.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// JSON calls to the API; addresses are relative to the API address unless absolute.
    /// </summary>
    public interface IHttpClient
    {
        Task Delete(string address, int timeout);
        Task Put(string address, object content, int timeout);
        /// <summary>
        /// The untyped Get returns the reply as dynamic, for callers that read fields without a
        /// model class.
        /// </summary>
        Task<dynamic> Get(string address, int timeout);
        Task<T> Get<T>(string address, int timeout);
        Task<T> Post<T>(string address, object content, int timeout);
        Task Post(string address, object content, int timeout);
        /// <summary>
        /// The delegate turns a failed call into the value returned, instead of the failure
        /// reaching the caller.
        /// </summary>
        Task<T> Post<T>(string address, object content, int timeout, Func<Exception, T> exceptionHandling);
        Task StreamUpload(string address, object metadata, Stream stream, int timeout);
        Task<string> GetRawStringFromAbsoluteAdress(string address, int timeout);
    }
}
