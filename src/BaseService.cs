/*
 * Sends typed JSON requests to the API and turns each reply into a DataTransferObject, retrying
 * once with refreshed OAuth tokens after a 401. Each public verb method serializes its body in
 * camelCase and calls Execute, which builds the request, fills the caller's entity from the reply
 * and maps failures to Error codes. RefreshTokenAndSendReponse then checks for a 401, refreshes
 * the tokens, stores both in device storage and reruns Execute. Device storage holds the access
 * and refresh tokens, which CustomHeaders, RefreshToken and UpdateAccessToken all read or write.
 * In test mode Execute loads canned JSON instead of calling the service.
 */
using ModernHttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Rendator
{
    /// <summary>
    /// Base service.
    /// </summary>
    public class BaseService
    {
        #region Properties

        /// <summary>
        /// In test mode, true fetches canned JSON over HTTP and false reads an embedded resource;
        /// the shown code only reads it.
        /// </summary>
        private bool isRemoteCall = true;

        /// <summary>
        /// Client id and secret are chosen by App.ThemeType and joined as "id:secret", the form
        /// Basic authentication expects before Base64 encoding.
        /// </summary>
        string BasicAuthCredentials
        {
            get
            {
                return string.Format("{0}:{1}", Constant.OAUTH2_CLIENT_ID[App.ThemeType], Constant.OAUTH2_SECRET[App.ThemeType]);
            }
        }

        /// <summary>
        /// Builds a new dictionary on every read, so it always reflects the stored access token at
        /// that moment: Bearer when one is stored, otherwise Basic with the encoded client
        /// credentials.
        /// </summary>
        protected Dictionary<string, string> CustomHeaders
        {
            get
            {
                string accessToken = DeviceUtils.GetString("66CIYCDj36ghGA2R");
                if (!string.IsNullOrEmpty(accessToken))
                {
                    return new Dictionary<string, string>
                    {
                        { "Authorization", string.Format("{0} {1}", "Bearer", accessToken) }
                    };
                }

                return new Dictionary<string, string>
                {
                    { "Authorization", string.Format("Basic {0}", EncodingHelper.Base64Encode(BasicAuthCredentials)) }    
                };
            }
        }

        #endregion

        public BaseService() { }

        #region HTTP Operations

        /// <summary>
        /// Signed HTTP PUT.
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="param">Body content for the request</param>
        public async Task<DataTransferObject<T>> PutAsync<T>(string url, Dictionary<string, string> customHeaders, object param, BaseEntity entity, IServiceResponse listener)
        {
            // The serialized string is passed on to the refresh step as well, so a retry sends the
            // same body.
            var postBody = this.JsonSerializeData(param);

            var response = await Execute<T>(url, customHeaders, HttpMethod.Put, postBody, listener, entity);

            return await RefreshTokenAndSendReponse<T>(HttpMethod.Put, customHeaders, response, url, postBody, entity, listener);
        }

        /// <summary>
        /// Signed HTTP GET.
        /// </summary>
        /// <param name="url">URL</param>
        public async Task<DataTransferObject<T>> GetAsync<T>(string url, Dictionary<string, string> customHeaders, BaseEntity entity, IServiceResponse listener)
        {
            // An empty body string tells Execute to attach no content.
            var response = await Execute<T>(url, customHeaders, HttpMethod.Get, string.Empty, listener, entity);
            return await RefreshTokenAndSendReponse<T>(HttpMethod.Get, customHeaders, response, url, string.Empty, entity, listener);
        }

        /// <summary>
        /// Signed HTTP POST.
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="param">Raw body content for POST</param>
        public async Task<DataTransferObject<T>> PostAsync<T>(string url, Dictionary<string, string> customHeaders, object param, BaseEntity entity, IServiceResponse listener)
        {
            var postBody = this.JsonSerializeData(param);

            var response = await Execute<T>(url, customHeaders, HttpMethod.Post, postBody, listener, entity);
            return await RefreshTokenAndSendReponse<T>(HttpMethod.Post, customHeaders, response, url, postBody, entity, listener);
        }

        /// <summary>
        /// Signed HTTP PATCH.
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="param">Raw body content for the patch request</param>
        public async Task<DataTransferObject<T>> PatchAsync<T>(string url, Dictionary<string, string> customHeaders, object param, BaseEntity entity, IServiceResponse listener)
        {
            var postBody = this.JsonSerializeData(param);

            // A new HttpMethod with the name "PATCH" is created for each call, once for the first
            // attempt and again for a possible retry.
            var response = await Execute<T>(url, customHeaders, new HttpMethod("PATCH"), postBody, listener, entity);
            return await RefreshTokenAndSendReponse<T>(new HttpMethod("PATCH"), customHeaders, response, url, postBody, entity, listener);
        }

        /// <summary>
        /// Signed HTTP DELETE.
        /// </summary>
        /// <param name="url">URL</param>
        public async Task<DataTransferObject<T>> DeleteAsync<T>(string url, Dictionary<string, string> customHeaders, BaseEntity entity, IServiceResponse listener)
        {
            var response = await Execute<T>(url, customHeaders, HttpMethod.Delete, string.Empty, listener, entity);
            return await RefreshTokenAndSendReponse<T>(HttpMethod.Delete, customHeaders, response, url, string.Empty, entity, listener);
        }

        /// <summary>
        /// Refreshes device's access token using saved refresh token on device.
        /// </summary>
        /// <returns>The token as <see cref="DataTransferObject{User}"/>.</returns>
        public async Task<DataTransferObject<User>> RefreshToken(IServiceResponse listener, Dictionary<String, String> customHeaders)
        {
            // Reads the stored refresh token and wraps it in a request with grant type
            // "refresh_token".
            string refreshToken = DeviceUtils.GetString("Ysj2jHSenSXhSq6y");
            var tokenRequest = new AccessTokenRequest(refreshToken, "refresh_token");

            // This goes through PostAsync and so through RefreshTokenAndSendReponse, but that
            // method skips refreshing for the "oauth/token" URL, so a failed refresh cannot
            // trigger another refresh.
            return await PostAsync<User>("oauth/token", customHeaders, tokenRequest, new User(), listener);
        }

        /// <summary>
        /// Executes HTTP request.
        /// </summary>
        /// <returns>The response.</returns>
        /// <param name="url">URL.</param>
        /// <param name="customHeaders">Custom headers.</param>
        /// <param name="verb">Verb.</param>
        /// <param name="postBody">Post body.</param>
        /// <param name="entity">Entity.</param>
        /// <param name="listener">Listener.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        async Task<DataTransferObject<T>> Execute<T>(string url, Dictionary<string, string> customHeaders, HttpMethod verb, string postBody, IServiceResponse listener, BaseEntity entity = null)
        {
            // The elapsed time is sent to analytics only on the live path, after the reply
            // arrives.
            Stopwatch requestTimer = Stopwatch.StartNew();

            // Starts with default data and no Error; when entity is null on the live path, neither
            // success nor error is set before it is returned.
            DataTransferObject<T> response = new DataTransferObject<T>(default(T));

            // Client, 90-second timeout and base address are set up anew for every call.
            var http = new HttpClient(new NativeMessageHandler(true, true));

            // Strips the API base from absolute URLs so they resolve against BaseAddress, e.g.
            // API_URL + "users/1" becomes "users/1".
            url = url.Replace(Constant.API_URL, string.Empty);
            http.Timeout = TimeSpan.FromSeconds(90);

            http.BaseAddress = new Uri(Constant.API_URL);

            // append dynamic content type
            var request = new HttpRequestMessage(verb, url);
            // The JSON body added later carries its own application/json content type.
            request.Headers.TryAddWithoutValidation("Content-Type", "application/json");

            // add the request headers.
            foreach (var kvp in customHeaders)
            {
                // These additions run before the try block, so an exception thrown by Headers.Add
                // reaches the caller instead of becoming an Error.
                request.Headers.Add(kvp.Key, kvp.Value);
            }

            // Compared with string.Empty, which GET and DELETE pass, to decide whether to attach a
            // body.
            if ((postBody != string.Empty))
            {
                request.Content = new StringContent(postBody, Encoding.UTF8, "application/json");
            }

            try
            {
                // local testing with no access to service.
                if (App.testMode)
                {
                    string json = string.Empty;
                    string[] filter = url.Split('?');
                    // Maps the path without its query to a file name, e.g. "account/profile?x=1"
                    // with GET becomes "account-profile-get.json".
                    string resourceID = (filter[0].Replace('/', '-').Replace("}", string.Empty) + "-" + verb.Method + ".json").ToLowerInvariant();

                    if (isRemoteCall)
                    {
                        var uri = string.Format("http://172.16.21.211:8888/data/" + resourceID);
                        json = await http.GetStringAsync(uri);
                    }
                    else
                    {
                        // Embedded files are looked up as "Rendator.Data." plus the resource name
                        // in the assembly holding BaseViewModel.
                        Assembly assembly = typeof(BaseViewModel).GetTypeInfo().Assembly;

                        using (Stream manifestResourceStream = assembly.GetManifestResourceStream("Rendator.Data." + resourceID))
                        using (var sr = new StreamReader(manifestResourceStream))
                        {
                            json = sr.ReadToEnd();
                        }

                    }

                    // The test path calls entity without a null check, so callers in test mode
                    // must pass an entity.
                    entity.Set(json);
                    response.Data = entity.ConvertToType<T>();
                    response.IsSuccess = true;
                }
                else
                {
                    // send to service.
                    var result = await http.SendAsync(request);

                    // Capture GA Event
                    requestTimer.Stop();
                    // The timer stops once the reply is received, so the logged time excludes
                    // reading the body.
                    GASConnect.TrackAppEvent(url, string.Format("{0} ms", requestTimer.ElapsedMilliseconds));

                    var responseContent = await result.Content.ReadAsStringAsync();

                    if (entity != null)
                    {
                        if (result.IsSuccessStatusCode)
                        {
                            // return headers.
                            if (entity is IHeaderProvider)
                            {
                                // Only the first value of each response header is kept.
                                var headers = result.Headers.ToDictionary(l => l.Key, k => k.Value.First());

                                // Removing the braces makes "" and "{}" count as empty, so such
                                // replies leave the entity unchanged; it is still converted and
                                // marked successful below.
                                if (!string.IsNullOrEmpty(responseContent.Replace("{", string.Empty).Replace("}", string.Empty))) { (entity as IHeaderProvider).Set(responseContent, headers); }
                            }
                            else
                            {
                                // Same emptiness check as above for entities without header
                                // support.
                                if (!string.IsNullOrEmpty(responseContent.Replace("{", string.Empty).Replace("}", string.Empty))) { entity.Set(responseContent); }
                            }

                            response.Data = entity.ConvertToType<T>();
                            response.IsSuccess = true;
                        }
                        else
                        {
                            // The numeric status is kept so a 401 here is what
                            // RefreshTokenAndSendReponse looks for.
                            response.Error = new Error
                            {
                                Message = result.ReasonPhrase,
                                Code = (int)result.StatusCode
                            };
                        }
                    }
                }
            }
            catch (WebException)
            {
                // Network failures get code 599 and are sent to analytics; unlike the other
                // catches, this one does not call the listener.
                var err = new Error();
                err.Code = 599;
                err.Message = Resources.AppResources.MODAL_MESSAGE_NETWORK;

                response.Error = err;
                GASConnect.TrackAppEvent(GAEventCategory.NetworkErrorCategory, err.Message);
            }
            catch (TaskCanceledException)
            {
                // Reached on cancellation, which includes the 90-second timeout; listener must be
                // non-null here and in the catches below.
                var err = new Error();
                err.Code = 500;
                err.Message = Resources.AppResources.ERROR_REQUEST_TIMED_OUT;

                response.Error = err;

                // make sure RESPONSE is still passed back to caller..
                listener.Failure(err);
            }
            catch(System.IO.IOException)
            {
                // I/O failures on the connection are reported with the same 599 code and message
                // as WebException.
                var err = new Error();
                err.Code = 599;
                err.Message = Resources.AppResources.MODAL_MESSAGE_NETWORK;

                response.Error = err;
                listener.Failure(err);
            }
            catch (Exception ex)
            {
                // Any other failure becomes code 500 carrying the exception's own message.
                var err = new Error();
                err.Code = 500;
                err.Message = ex.Message;
                response.Error = err;

                // make sure RESPONSE is still passed back to caller..
                listener.Failure(err);
            }

            return response;
        }

        #endregion

        #region utils

        string JsonSerializeData(object param)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            // Property names are camel-cased, e.g. AccessToken is written as "accessToken".
            return JsonConvert.SerializeObject(param, settings);
        }

        /// <summary>
        /// Gets the formatted API URL.
        /// </summary>
        /// <returns>The formatted API URL.</returns>
        /// <param name="rawUrl">Raw URL.</param>
        /// <param name="kvp">Kvp.</param>
        public string GetFormattedApiUrl(string rawUrl, Dictionary<string, string> kvp)
        {
            // Each key is replaced wherever it appears, in dictionary order, e.g. "users/{id}"
            // with {"{id}": "7"} gives "users/7"; keys that overlap depend on that order.
            string apiEndpoint = rawUrl;

            foreach (var kv in kvp)
            {
                apiEndpoint = apiEndpoint.Replace(kv.Key, kv.Value);
            }

            return apiEndpoint;
        }

        /// <summary>
        /// Refreshes the token and send reponse.
        /// </summary>
        /// <returns>The token and send reponse.</returns>
        /// <param name="verb">Verb.</param>
        /// <param name="customHeaders">Custom headers.</param>
        /// <param name="response">Response.</param>
        /// <param name="url">URL.</param>
        /// <param name="postBody">Post body.</param>
        /// <param name="entity">Entity.</param>
        /// <param name="listener">Listener.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        async Task<DataTransferObject<T>> RefreshTokenAndSendReponse<T>(HttpMethod verb, Dictionary<string, string> customHeaders, DataTransferObject<T> response, string url, string postBody, BaseEntity entity, IServiceResponse listener)
        {
            // Refresh happens only for a 401 from an endpoint other than the exact "oauth/token"
            // path, and only when an access token is stored.
            if (!url.Equals("oauth/token") && response.Error != null &&
                response.Error.Code == (int)HttpStatusCode.Unauthorized &&
                !string.IsNullOrEmpty(DeviceUtils.GetString("66CIYCDj36ghGA2R")))
            {
                // The refresh request reuses the caller's original headers, while the retry below
                // reads CustomHeaders afresh, so it carries the access token just saved.
                var newToken = await RefreshToken(listener, customHeaders);

                if (newToken.IsSuccess)
                {
                    // Both tokens are stored before the retry because CustomHeaders reads the
                    // access token from storage.
                    DeviceUtils.SetString("66CIYCDj36ghGA2R", newToken.Data.AccessToken);
                    DeviceUtils.SetString("Ysj2jHSenSXhSq6y", newToken.Data.RefreshToken);

                    // retry with new access token.
                    return await Execute<T>(url, CustomHeaders, verb, postBody, listener, entity);
                }
            }

            // Returned unchanged when no refresh applies or the refresh fails; a retried call is
            // never refreshed again.
            return response;
        }

        /// <summary>
        /// Updates the access token.
        /// </summary>
        public async Task UpdateAccessToken(IServiceResponse listener)
        {
            // Sends the stored access token as a Bearer header on the refresh request.
            var strAccess = DeviceUtils.GetString("66CIYCDj36ghGA2R");
            var customHeaders = new Dictionary<string, string>
            {
                { "Authorization", string.Format("{0} {1}", "Bearer", strAccess) }
            };
            

            // On failure nothing is stored; Execute has already passed some failures to the
            // listener.
            var dto = await RefreshToken(listener, customHeaders);
            if (dto.IsSuccess)
            {
                DeviceUtils.SetString("66CIYCDj36ghGA2R", dto.Data.AccessToken);
                DeviceUtils.SetString("Ysj2jHSenSXhSq6y", dto.Data.RefreshToken);
            }

        }

        /// <summary>
        /// Any exception from the logger is swallowed, so logging can never break the caller's
        /// request path.
        /// </summary>
        protected void Log<T>(DataTransferObject<T> response, string apiEndPoint)
        {
            try
            {
                App.Logger.Insert<T>(response, apiEndPoint);
            }
            catch (Exception) { }
        }

        #endregion
    }
}
