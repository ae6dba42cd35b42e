/*
 * Sends JSON requests to the app's API through WebClient and turns transport failures into the
 * app's own exceptions. Most calls pick a client from the stored personal code: PostClient for
 * requests that send a body, GetClient for reads and DELETE, both aimed at the API base address.
 * Json.NET serializes bodies before the call and parses replies after it. In most methods an
 * AggregateException goes through GetSpecificException, which maps connection failures and 404,
 * 401 and 400 responses. A timeout becomes NoInternetConnectionException or the app's own
 * TimeoutException, depending on the connection type the recognizer last reported.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using VELLATIA.BL.Static;
using VELLATIA.BL.Static.Extensions;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.Models.CustomExceptions;
using Newtonsoft.Json;
using TimeoutException = System.TimeoutException;

namespace VELLATIA.Adapters.Android
{
    public class HttpClient : IHttpClient
    {
        /// <summary>
        /// Read once in the constructor and set as BaseAddress on every pooled client, so callers
        /// pass paths relative to it. A later change to the configured URL does not reach an
        /// existing instance.
        /// </summary>
        private readonly string _apiAddress;
        /// <summary>
        /// Consulted only in the timeout handlers, to tell a lost connection from a slow server.
        /// Its ConnectionType is not refreshed here, so the value is whatever the recognizer last
        /// computed.
        /// </summary>
        private readonly IInternetConnectionTypeRecognizer _internetConnectionTypeRecognizer;
        /// <summary>
        /// The client factories assign a new WebClient to these fields on every call, so each field
        /// holds only the most recently built client and no client is reused between requests.
        /// </summary>
        private WebClient _nonAuthorizedWebClient;
        private WebClient _nonAuthorizedDownloadWebClient;
        private WebClient _authorizedWebClient;
        private WebClient _authorizedDownloadWebClient;

        /// <summary>
        /// Takes the connection recognizer and reads the API URL once; no WebClient is built until
        /// the first request.
        /// </summary>
        public HttpClient(IInternetConnectionTypeRecognizer internetConnectionTypeRecognizer)
        {
            _internetConnectionTypeRecognizer = internetConnectionTypeRecognizer;
            _apiAddress = GlobalVariables.GetApiUrl();
        }

        /// <summary>
        /// Sends an HTTP DELETE with an empty body and discards the reply; nothing is returned on
        /// success.
        /// </summary>
        public async Task Delete(string address, int timeout)
        {
            try
            {
                // UploadStringTaskAsync with an explicit method is used because WebClient has no
                // dedicated DELETE call. It goes through the download client, so it carries Accept
                // rather than Content-Type.
                var content = await GetClient().UploadStringTaskAsync(address, "DELETE", "").TimeoutAfter(timeout);
            }
            catch (AggregateException aggregateException)
            {
                throw GetSpecificException(aggregateException, address);
            }
            catch (TimeoutException ex)
            {
                // NoneDetected means the last refresh found no active network, so the timeout is
                // reported as a lost connection. Any other state is treated as a slow or
                // unresponsive server.
                if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
                {
                    throw new NoInternetConnectionException("No internet connection or server is down.", ex);
                }

                throw new Models.CustomExceptions.TimeoutException("Sending new package api call time out.", ex);
            }
        }

        /// <summary>
        /// Serializes content to JSON and sends it as a PUT body through the upload client; the
        /// reply is not parsed.
        /// </summary>
        public async Task Put(string address, object content, int timeout)
        {
            try
            {
                var serializedContent = JsonConvert.SerializeObject(content);
                var json = await PostClient().UploadStringTaskAsync(address, "PUT", serializedContent).TimeoutAfter(timeout);
            }
            catch (AggregateException aggregateException)
            {
                throw GetSpecificException(aggregateException, address);
            }
            catch (TimeoutException ex)
            {
                if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
                {
                    throw new NoInternetConnectionException("No internet connection or server is down.", ex);
                }

                throw new Models.CustomExceptions.TimeoutException("Sending new package api call time out.", ex);
            }
        }

        /// <summary>
        /// Returns the untyped Json.NET result, so callers get Json.NET's own object model (for
        /// example a JObject for a JSON object) rather than a model class.
        /// </summary>
        public async Task<object> Get(string address, int timeout)
        {
            try
            {
                var json = await GetClient().DownloadStringTaskAsync(address).TimeoutAfter(timeout);
                return JsonConvert.DeserializeObject(json);
            }
            catch (AggregateException aggregateException)
            {
                throw GetSpecificException(aggregateException, address);
            }
            catch (TimeoutException ex)
            {
                if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
                {
                    throw new NoInternetConnectionException("No internet connection or server is down.", ex);
                }

                throw new Models.CustomExceptions.TimeoutException("Sending new package api call time out.", ex);
            }
        }

        /// <summary>
        /// Downloads the reply and deserializes it straight into T; a reply that does not fit T
        /// throws from Json.NET and is not mapped by the catches below.
        /// </summary>
        public async Task<T> Get<T>(string address, int timeout)
        {
            try
            {
                var json = await GetClient().DownloadStringTaskAsync(address).TimeoutAfter(timeout);
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (AggregateException aggregateException)
            {
                throw GetSpecificException(aggregateException, address);
            }
            catch (TimeoutException ex)
            {
                if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
                {
                    throw new NoInternetConnectionException("No internet connection or server is down.", ex);
                }

                throw new Models.CustomExceptions.TimeoutException("Sending new package api call time out.", ex);
            }
        }

        /// <summary>
        /// POSTs content as JSON (UploadStringTaskAsync without a method uses POST) and
        /// deserializes the reply into T.
        /// </summary>
        public async Task<T> Post<T>(string address, object content, int timeout)
        {
            try
            {
                var serializedContent = JsonConvert.SerializeObject(content);
                var json = await PostClient().UploadStringTaskAsync(address, serializedContent).TimeoutAfter(timeout);

                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (AggregateException aggregateException)
            {
                throw GetSpecificException(aggregateException, address);
            }
            catch (TimeoutException ex)
            {
                if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
                {
                    throw new NoInternetConnectionException("No internet connection or server is down.", ex);
                }

                throw new Models.CustomExceptions.TimeoutException("Sending new package api call time out.", ex);
            }
        }

        /// <summary>
        /// Same POST as Post&lt;T&gt;, but the reply is only written to the log, not parsed or
        /// returned.
        /// </summary>
        public async Task Post(string address, object content, int timeout)
        {
            try
            {
                var serializedContent = JsonConvert.SerializeObject(content);
                var json =
                    await PostClient().UploadStringTaskAsync(address, serializedContent).TimeoutAfter(timeout);

                Logger.Append("[HttpClient.Post] " + address + " result: " + json + ".");
            }
            catch (AggregateException aggregateException)
            {
                throw GetSpecificException(aggregateException, address);
            }
            catch (TimeoutException ex)
            {
                if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
                {
                    throw new NoInternetConnectionException("No internet connection or server is down.", ex);
                }

                throw new Models.CustomExceptions.TimeoutException("Sending new package api call time out.", ex);
            }
        }

        /// <summary>
        /// Lets the caller turn a failed request into a value of T instead of an exception. Only
        /// AggregateException goes to the handler; timeouts are still thrown as below.
        /// </summary>
        public async Task<T> Post<T>(string address, object content, int timeout, Func<Exception, T> exceptionHandling)
        {
            try
            {
                var serializedContent = JsonConvert.SerializeObject(content);
                var json = await PostClient().UploadStringTaskAsync(address, serializedContent).TimeoutAfter(timeout);
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (AggregateException ex)
            {
                // The handler gets the wrapped cause when there is one, so it sees for example the
                // WebException rather than the wrapper; otherwise it gets the AggregateException
                // itself.
                if (ex.InnerException != null)
                {
                    return exceptionHandling.Invoke(ex.InnerException);
                }
                Logger.Append("aggregateException.InnerException were null!");
                return exceptionHandling.Invoke(ex);
            }
            catch (TimeoutException ex)
            {
                // Timeouts bypass exceptionHandling, so callers of this overload must still catch
                // the two timeout exceptions.
                if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
                {
                    throw new NoInternetConnectionException("No internet connection or server is down.", ex);
                }

                throw new Models.CustomExceptions.TimeoutException("Sending new package api call time out.", ex);
            }
        }

        /// <summary>
        /// Uploads in two requests: the metadata is POSTed first and the server replies with an id,
        /// then the stream is written to address/id. Only the metadata request is wrapped in
        /// TimeoutAfter; opening, copying and closing the upload stream run without that limit.
        /// </summary>
        public async Task StreamUpload(string address, object metadata, Stream stream, int timeout)
        {
            // Starting with the source stream means the finally below always has a non-null stream
            // to close, even when the failure comes before the upload stream is opened.
            Stream serverEndpointStream = stream;
            try
            {
                //create a container for the metadata
                var metadataSerialized = JsonConvert.SerializeObject(metadata);
                var id =
                    await PostClient().UploadStringTaskAsync(address, metadataSerialized).TimeoutAfter(timeout);

                //get a new stream for file
                id = id.Replace("\"", "");
                // The id arrives as a JSON string, so its quotes are stripped first: a reply of
                // "42" in quotes opens address + "/42". OpenWriteTaskAsync uses WebClient's
                // default upload method, POST.
                serverEndpointStream = await PostClient().OpenWriteTaskAsync(address + "/" + id);

                // Copies from the source stream's current position to its end; the caller must
                // position it before the call.
                await stream.CopyToAsync(serverEndpointStream);
                await serverEndpointStream.FlushAsync();
                // Closing the upload stream sends the request. It is closed once: from here the
                // finally below closes only the source stream.
                var uploadStream = serverEndpointStream;
                serverEndpointStream = stream;
                uploadStream.Close();
                stream.Close();
            }
            catch (Exception exception) when (exception is AggregateException || exception is WebException)
            {
                try
                {
                    // Rethrowing the inner exception lets the catch clauses below sort it by type;
                    // anything that is not a WebException leaves here unmapped. The stream steps
                    // after the metadata throw their WebException as it is.
                    throw (exception as AggregateException)?.InnerException ?? exception;
                }
                catch (WebException webException)
                {
                    // Only a connect failure or an inner HttpRequestException with no response
                    // counts as a lost connection here.
                    if (webException.Response == null && (webException.Status == WebExceptionStatus.ConnectFailure ||
                        webException.InnerException is System.Net.Http.HttpRequestException))
                    {
                        throw new NoInternetConnectionException("No internet connection or server is down.",
                            webException);
                    }
                    // Any other failure without a response, such as a name lookup failure, leaves
                    // as the original WebException.
                    if (webException.Response == null)
                        throw;

                    // A response exists, so its status code and body are logged before the status
                    // is mapped to an app exception.
                    var errorResponse = (HttpWebResponse)webException.Response;
                    Logger.Append("[HttpClient.Post] " + address + " response status code: " + errorResponse.StatusCode);
                    LogErrorResponse(errorResponse.GetResponseStream());

                    if (errorResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        throw new NoInternetConnectionException("No internet connection or server is down.",
                            webException);
                    }

                    if (errorResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new WrongCredentialsException("Personal code or device id is incorrect.", webException);
                    }

                    if (errorResponse.StatusCode == HttpStatusCode.BadRequest)
                    {
                        throw new BadRequestException("Bad Request.", webException);
                    }
                    throw;
                }
                finally
                {
                    // On success both streams are closed in the try above.
                    serverEndpointStream.Close();
                    stream.Close();
                }
            }
            catch (TimeoutException ex)
            {
                // Same timeout mapping as the other methods: no detected network gives
                // NoInternetConnectionException, otherwise the app's TimeoutException.
                if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
                {
                    throw new NoInternetConnectionException("No internet connection or server is down.", ex);
                }

                throw new Models.CustomExceptions.TimeoutException("Sending new package api call time out.", ex);
            }
        }

        /// <summary>
        /// Fetches raw text from any absolute URL with no JSON parsing and no API headers. Timeouts
        /// and AggregateException are mapped as in the other methods.
        /// </summary>
        public async Task<string> GetRawStringFromAbsoluteAdress(string address, int timeout)
        {
            try
            {
                // A fresh client with no base address, Code or DeviceId header, so nothing from
                // the API's authorization is sent to the outside address.
                WebClient webclient = new WebClient();
                // The Uri constructor throws UriFormatException for a relative or malformed
                // address; that exception is not caught below.
                Uri url = new Uri(address);
                var content = await webclient.DownloadStringTaskAsync(url).TimeoutAfter(timeout);
                return content;
            }
            catch (AggregateException aggregateException)
            {
                throw GetSpecificException(aggregateException, address);
            }
            catch (TimeoutException ex)
            {
                if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
                {
                    throw new NoInternetConnectionException("No internet connection or server is down.", ex);
                }

                throw new Models.CustomExceptions.TimeoutException("Sending new package api call time out.", ex);
            }
        }

        /// <summary>
        /// Turns the cause inside an AggregateException into an app exception and returns it for
        /// the caller to throw. A cause that is not a WebException is thrown from here unmapped,
        /// not returned.
        /// </summary>
        private Exception GetSpecificException(AggregateException aggregateException, string address)
        {
            try
            {
                // Rethrowing the inner exception lets the catch clause sort it by type.
                throw aggregateException.InnerException;
            }
            catch (WebException webException)
            {
                // Without a response the request never got an HTTP answer, so only the transport
                // status can be examined.
                if (webException.Response == null)
                {
                    // A refused connection can also arrive as a failed request with no response.
                    if (webException.Status == WebExceptionStatus.ConnectFailure ||
                        webException.Status == WebExceptionStatus.NameResolutionFailure ||
                        webException.InnerException is System.Net.Http.HttpRequestException)
                    {
                        return new NoInternetConnectionException("No internet connection or server is down.",
                            webException);
                    }
                    return webException;
                }
                // With a response, the status code decides the mapping: 404 counts as a lost
                // connection, 401 as wrong credentials and 400 as a bad request.
                var errorResponse = (HttpWebResponse)webException.Response;
                Logger.Append("[HttpClient.Post] " + address + " response status code: " + errorResponse.StatusCode);
                LogErrorResponse(errorResponse.GetResponseStream());

                if (errorResponse.StatusCode == HttpStatusCode.NotFound)
                {
                    return new NoInternetConnectionException("No internet connection or server is down.",
                        webException);
                }

                if (errorResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return new WrongCredentialsException("Personal code or device id is incorrect.", webException);
                }

                if (errorResponse.StatusCode == HttpStatusCode.BadRequest)
                {
                    return new BadRequestException("Bad Request.", webException);
                }
                // Any other status, for example a 500 response, has its status and body logged and
                // is returned as the original WebException.
                return webException;
            }
        }

        /// <summary>
        /// Chooses the client for requests with a body. PersonalCode takes precedence over
        /// PersonalCodeCandidate: with PersonalCode empty and a candidate stored, the candidate
        /// goes into the Code header. With both empty, an unauthorized client is used.
        /// </summary>
        private WebClient PostClient()
        {
            var personalCode = Settings.Read<string>(SettingsKeys.PersonalCode);
            var personalCodeCandidate = Settings.Read<string>(SettingsKeys.PersonalCodeCandidate);

            string code = String.Empty;

            if (personalCode != string.Empty)
            {
                code = personalCode;
            }
            else if (personalCodeCandidate != string.Empty)
            {
                code = personalCodeCandidate;
            }

            if (code != String.Empty)
            {
                return GetAuthorizedWebClient(code);
            }
            return GetNonAuthorizedWebClient();
        }

        /// <summary>
        /// The download counterpart of PostClient, with the same precedence of PersonalCode over
        /// PersonalCodeCandidate; it returns clients that set Accept instead of Content-Type.
        /// </summary>
        private WebClient GetClient()
        {
            var personalCode = Settings.Read<string>(SettingsKeys.PersonalCode);
            var personalCodeCandidate = Settings.Read<string>(SettingsKeys.PersonalCodeCandidate);

            string code = String.Empty;

            if (personalCode != string.Empty)
            {
                code = personalCode;
            }
            else if (personalCodeCandidate != string.Empty)
            {
                code = personalCodeCandidate;
            }

            if (code != string.Empty)
            {
                return GetAuthorizedDownloadWebClient(code);
            }
            return GetNonAuthorizedDownloadWebClient();
        }

        /// <summary>
        /// Builds a new unauthorized upload client that sends JSON and accepts any reply type.
        /// </summary>
        private WebClient GetNonAuthorizedWebClient()
        {
            _nonAuthorizedWebClient = new WebClient();
            _nonAuthorizedWebClient.Headers[HttpRequestHeader.ContentType] = "application/json";
            _nonAuthorizedWebClient.Headers[HttpRequestHeader.Accept] = "*/*";
            _nonAuthorizedWebClient.BaseAddress = _apiAddress;
            return _nonAuthorizedWebClient;
        }

        /// <summary>
        /// Builds a new unauthorized download client that asks for JSON and sends no Content-Type.
        /// </summary>
        private WebClient GetNonAuthorizedDownloadWebClient()
        {
            _nonAuthorizedDownloadWebClient = new WebClient();
            _nonAuthorizedDownloadWebClient.Headers[HttpRequestHeader.Accept] = "application/json";
            _nonAuthorizedDownloadWebClient.BaseAddress = _apiAddress;
            return _nonAuthorizedDownloadWebClient;
        }

        /// <summary>
        /// Builds a new upload client that sends the personal code in a custom Code header with
        /// JSON bodies.
        /// </summary>
        private WebClient GetAuthorizedWebClient(string personalCode)
        {
            if (!String.IsNullOrEmpty(personalCode))
            {
                _authorizedWebClient = new WebClient();
                _authorizedWebClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                _authorizedWebClient.Headers["Code"] = personalCode;
                // DeviceId is added only when the application runs as the Delivery model, so other
                // models authenticate by code alone.
                if (ApplicationConfiguration.ApplicationModel == ApplicationModel.Delivery)
                {
                    _authorizedWebClient.Headers["DeviceId"] = GlobalVariables.UniqueDeviceId;
                }
                _authorizedWebClient.BaseAddress = _apiAddress;
                return _authorizedWebClient;
            }
            return null;
        }

        /// <summary>
        /// Download counterpart of GetAuthorizedWebClient: Accept instead of Content-Type, with the
        /// same Code and DeviceId headers.
        /// </summary>
        private WebClient GetAuthorizedDownloadWebClient(string personalCode)
        {
            if (personalCode != string.Empty)
            {
                _authorizedDownloadWebClient = new WebClient();
                _authorizedDownloadWebClient.Headers[HttpRequestHeader.Accept] = "application/json";
                _authorizedDownloadWebClient.Headers["Code"] = personalCode;
                if (ApplicationConfiguration.ApplicationModel == ApplicationModel.Delivery)
                {
                    _authorizedDownloadWebClient.Headers["DeviceId"] = GlobalVariables.UniqueDeviceId;
                }
                _authorizedDownloadWebClient.BaseAddress = _apiAddress;
                return _authorizedDownloadWebClient;
            }
            return null;
        }

        /// <summary>
        /// async void: callers cannot wait for the log write. .NET's WebClient aborts the request
        /// before it throws, so the body may be cut off; that is logged instead.
        /// </summary>
        private async void LogErrorResponse(Stream responseStream)
        {
            try
            {
                var result = await new StreamReader(responseStream).ReadToEndAsync();
                Logger.Append("[HttpClient.LogErrorResponse] response: " + result);
            }
            catch (IOException e) { Logger.Append("[HttpClient.LogErrorResponse] response cut off: " + e.Message); }
        }
    }
}
