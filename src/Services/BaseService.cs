/*
 * Wraps the app's HTTP calls to its backend API. Each protected helper creates its own HttpClient,
 * resolves the base address, sends a GET or POST, screens the body with ValidateError and
 * deserializes it with Json.NET into DataResult or SingleDataResult. The base address lives in the
 * shared static App.BaseAPIServiceUrl, which every helper first overwrites with
 * Settings.BaseAPIServiceUrl when that setting is non-empty. Exceptions raised during a request
 * are caught, and the preallocated default result is returned, so callers see an empty list,
 * default Data or an unset status rather than an error. The four POST helpers also show an alert
 * when the transport fails.
 */
using talreZa.Commerce.App.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace talreZa.Commerce.App.Services
{
    public class BaseService : IDisposable
    {
        #region Service Call wrapper methods

        /// <summary>
        /// Returns a DataResult&lt;T&gt; from a GET. A non-success status, an empty body, an HTML
        /// error page or any exception leaves the fresh DataResult with its empty Data list. A body
        /// that is the literal JSON null deserializes to null, so callers can still receive null.
        /// </summary>
        protected async Task<DataResult<T>> GetSingleFromService<T>(string serviceUri)
        {
            var response = new DataResult<T>();
            using (var client = new HttpClient())
            {
                try
                {
                    // A stored setting takes priority over the value already in App. Copying it
                    // into the shared static means this call and any later reader of
                    // App.BaseAPIServiceUrl use the same address.
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }

                    // If both values are empty or null, the Uri constructor throws, the generic
                    // catch absorbs the exception, and the default result is returned. A
                    // serviceUri starting with '/' replaces any path in the base address and keeps
                    // only its scheme and host.
                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);

                    HttpResponseMessage result = await client.GetAsync(serviceUri);

                    if (result.IsSuccessStatusCode)
                    {
                        var modelJson = result.Content.ReadAsStringAsync().Result;
                        // Only non-empty bodies are parsed, so an empty successful reply keeps the
                        // default result.
                        if (modelJson != "")
                        {
                            // ValidateError returns false for an HTML error page, and such a page
                            // is skipped instead of being handed to the JSON parser.
                            if (ValidateError(modelJson))
                            {
                                response = JsonConvert.DeserializeObject<DataResult<T>>(modelJson);
                            }
                        }
                    }

                }
                catch (HttpRequestException)
                {
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception ex)
                {
                }
            }

            return response;
        }

        /// <summary>
        /// Follows the same GET flow as GetSingleFromService but unwraps Data, so the returned list
        /// is never null. For example, any failure, or a body like {"Data":null}, yields an empty
        /// list.
        /// </summary>
        protected async Task<List<T>> GetListFromService<T>(string serviceUri)
        {
            var response = new DataResult<T>();
            var list = new List<T>();
            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }

                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);

                    HttpResponseMessage result = await client.GetAsync(serviceUri);

                    if (result.IsSuccessStatusCode)
                    {
                        var modelJson = result.Content.ReadAsStringAsync().Result;
                        if (modelJson != "")
                        {
                            if (ValidateError(modelJson))
                            {
                                response = JsonConvert.DeserializeObject<DataResult<T>>(modelJson);
                            }
                        }
                    }

                }
                catch (HttpRequestException)
                {
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception ex)
                {
                }
            }

            // response is null when the body was the literal null, so it is checked before Data is
            // read.
            if (response != null && response.Data != null)
            {
                list = response.Data;
            }

            return list;
        }

        /// <summary>
        /// Serializes data to JSON and posts it with a UTF-8 application/json content type, then
        /// reads the reply as DataResult&lt;T&gt;.
        /// </summary>
        protected async Task<DataResult<T>> PostService<T, U>(string serviceUri, U data)
        {
            var response = new DataResult<T>();
            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }

                    var json = JsonConvert.SerializeObject(data);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);

                    HttpResponseMessage result = await client.PostAsync(serviceUri, content);

                    if (result.IsSuccessStatusCode)
                    {
                        var modelJson = result.Content.ReadAsStringAsync().Result;
                        if (modelJson != "")
                        {
                            if (ValidateError(modelJson))
                            {
                                response = JsonConvert.DeserializeObject<DataResult<T>>(modelJson);
                            }

                        }
                    }

                }
                catch (HttpRequestException ex)
                {
                    // Only transport failures raise this alert, and the other exceptions pass
                    // silently. The awaited alert needs App.Current.MainPage to be set at the time
                    // of the call.
                    await App.Current.MainPage.DisplayAlert("Server call", "You have internet outage issue, please try again later or fix the connection problem", "OK");
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception ex)
                {
                }
            }
            return response;
        }

        /// <summary>
        /// Sends the dictionary as form-urlencoded pairs. For example, {a:"1", b:"2"} becomes the
        /// body a=1&amp;b=2.
        /// </summary>
        protected async Task<DataResult<T>> PostService<T>(string serviceUri, IDictionary<string, string> data)
        {
            var response = new DataResult<T>();
            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }

                    var content = new FormUrlEncodedContent(data);

                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);

                    HttpResponseMessage result = await client.PostAsync(serviceUri, content);

                    if (result.IsSuccessStatusCode)
                    {
                        var modelJson = result.Content.ReadAsStringAsync().Result;
                        if (modelJson != "")
                        {
                            if (ValidateError(modelJson))
                            {
                                response = JsonConvert.DeserializeObject<DataResult<T>>(modelJson);
                            }
                        }
                    }

                }
                catch (HttpRequestException ex)
                {
                    await App.Current.MainPage.DisplayAlert("Server call", "You have internet outage issue, please try again later or fix the connection problem", "OK");
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception ex)
                {
                }
            }
            return response;
        }

        /// <summary>
        /// Sends data twice: appended after '?' to the path and as the request body. For example,
        /// "/x" with "a=1" posts to "/x?a=1" with the body "a=1". data is inserted as given, so it
        /// must already be query-encoded.
        /// </summary>
        protected async Task<DataResult<T>> PostService<T>(string serviceUri, string data)
        {
            var response = new DataResult<T>();
            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }

                    // StringContent without an encoding or media type is sent as text/plain in
                    // UTF-8.
                    var content = new StringContent(data);

                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);

                    HttpResponseMessage result = await client.PostAsync(string.Format("{0}?{1}", serviceUri, data), content);

                    if (result.IsSuccessStatusCode)
                    {
                        var modelJson = result.Content.ReadAsStringAsync().Result;
                        if (modelJson != "")
                        {
                            if (ValidateError(modelJson))
                            {
                                response = JsonConvert.DeserializeObject<DataResult<T>>(modelJson);
                            }
                        }
                    }

                }
                catch (HttpRequestException ex)
                {
                    await App.Current.MainPage.DisplayAlert("Server call", "You have internet outage issue, please try again later or fix the connection problem", "OK");
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception ex)
                {
                }
            }
            return response;
        }

        /// <summary>
        /// Does the same as PostService&lt;T,U&gt;, but for endpoints whose Data is one object,
        /// which is read into SingleDataResult&lt;T&gt;.
        /// </summary>
        protected async Task<SingleDataResult<T>> PostServiceSingleResult<T, U>(string serviceUri, U data)
        {
            var response = new SingleDataResult<T>();
            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }

                    var json = JsonConvert.SerializeObject(data);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);

                    HttpResponseMessage result = await client.PostAsync(serviceUri, content);

                    if (result.IsSuccessStatusCode)
                    {
                        var modelJson = result.Content.ReadAsStringAsync().Result;
                        if (modelJson != "")
                        {
                            if (ValidateError(modelJson))
                            {
                                // The body is first parsed into a generic JSON token. The token's
                                // ToString re-serializes it, and that text is read as
                                // SingleDataResult<T>. A literal null body gives a null token, so
                                // the raw text is parsed and the response becomes null.
                                object jsonData = JsonConvert.DeserializeObject<object>(modelJson);
                                if (jsonData != null)
                                {
                                    response = JsonConvert.DeserializeObject<SingleDataResult<T>>(jsonData.ToString());
                                }
                                else
                                {
                                    response = JsonConvert.DeserializeObject<SingleDataResult<T>>(modelJson);
                                }

                            }
                        }
                    }

                }
                catch (HttpRequestException ex)
                {
                    await App.Current.MainPage.DisplayAlert("Single Result Server call", "You have internet outage issue, please try again later or fix the connection problem", "OK");
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception ex)
                {
                }
            }

            return response;
        }

        /// <summary>
        /// GET counterpart of PostServiceSingleResult. Transport errors produce no alert here.
        /// </summary>
        protected async Task<SingleDataResult<T>> GetServiceSingleResult<T>(string serviceUri)
        {
            var response = new SingleDataResult<T>();
            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }

                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);

                    HttpResponseMessage result = await client.GetAsync(serviceUri);

                    if (result.IsSuccessStatusCode)
                    {
                        var modelJson = result.Content.ReadAsStringAsync().Result;
                        if (modelJson != "")
                        {
                            if (ValidateError(modelJson))
                            {
                                object jsonData = JsonConvert.DeserializeObject<object>(modelJson);
                                // A body containing the forced-logout message is not deserialized.
                                // Instead the default result is flagged with InternalServerError,
                                // which LoyaltyService.GetLoyaltyPointAsync turns into a
                                // logged-out LoyaltyPoint. The generic parse runs first, so a body
                                // that is not valid JSON throws, and the catch returns the
                                // unflagged default.
                                if (modelJson.Contains("Customer has been forced logged out."))
                                {
                                    response.HttpStatusCode = HttpStatusCode.InternalServerError;
                                }
                                else if (jsonData != null)
                                {
                                    response = JsonConvert.DeserializeObject<SingleDataResult<T>>(jsonData.ToString());
                                }
                                else
                                {
                                    response = JsonConvert.DeserializeObject<SingleDataResult<T>>(modelJson);
                                }

                            }
                        }
                    }

                }
                catch (HttpRequestException ex)
                {
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception ex)
                {
                }
            }

            return response;
        }

        protected virtual async void Log(string format, params object[] args)
        {
        }
        #endregion

        #region Push Notification

        protected async Task HandleNotification(string messageTitle, string messageBody)
        {
        }

        #endregion

        #region Helper methods



        #region Dispose methods
        public void Dispose()
        {
        }
        #endregion

        /// <summary>
        /// Returns false only when the text holds both the HTML doctype marker and "Error", as a
        /// server error page does. A JSON body that merely mentions "Error" still passes.
        /// </summary>
        protected bool ValidateError(string result)
        {
            bool isValid = true;
            if (result.Contains("!DOCTYPE html") && result.Contains("Error"))
            {
                isValid = false;
            }

            return isValid;
        }
        #endregion
    }

    /// <summary>
    /// List-shaped response envelope. The constructor fills ResultStatus and an empty Data list, so
    /// a failed call still yields something iterable. HttpStatusCode comes only from the JSON body
    /// and is never copied from the HTTP response.
    /// </summary>
    public class DataResult<T>
    {
        public DataResult()
        {
            ResultStatus = new ResultStatus();
            Data = new List<T>();
        }

        public List<T> Data { get; set; }
        public int Count { get; set; }

        public ResultStatus ResultStatus { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
    }

    /// <summary>
    /// Single-object envelope. Data starts as default(T), which is null for classes and false for
    /// bool. HttpStatusCode is set from the body, or by GetServiceSingleResult on a forced logout.
    /// </summary>
    public class SingleDataResult<T>
    {
        public SingleDataResult()
        {
            ResultStatus = new ResultStatus();
        }

        public T Data { get; set; }
        public int Count { get; set; }

        public ResultStatus ResultStatus { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
    }

    /// <summary>
    /// Outcome reported by the server inside the body. LoyaltyService.ForgotPIN treats
    /// StatusCode.Success as success.
    /// </summary>
    public class ResultStatus
    {
        public StatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public string Operation { get; set; }
    }
}
