/*
 * Sends the app's REST calls and turns each reply into a RestResponse. Every method builds its URL
 * as App.BaseAddress plus the given path and reads the reply body as text, whatever the status
 * code. It then copies the body, its character count and the numeric status into the result. The
 * methods differ in verb, body and headers. PostData and PostDataWithurlencoded put the customer
 * code, location id, token and UTC offset on the request itself, and GetDashboardData puts the
 * same four on the client. GetLocationData sends the token and customer code,
 * PostDataWith_XCustomerCode sends only the customer code, and GetData sends none of them.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BralaNix.Models;
using BralaNix.Models.RestResponse;

namespace BralaNix.Services
{
    /// <summary>
    /// Static HTTP helpers shared by the whole app. Every call creates a Client of its own, then
    /// disposes it before returning, so calls running at once never share one. If anything throws,
    /// the caller gets a default RestResponse with status_code 0 and a null body.
    /// </summary>
    public class WebServices
    {
        // Each call declares a Client of its own, which hides this field.
        public static HttpClient Client;
        /// <summary>
        /// Copied into every result's content_type as-is; the server's actual Content-Type header
        /// is never read.
        /// </summary>
        public static string encoding = "application/json";
        public static string urlencoded = "application/x-www-form-urlencoded";
        /// <summary>
        /// Serializes body with Json.NET and POSTs it with a 45-second timeout. A timeout surfaces
        /// as TaskCanceledException, which the catch swallows.
        /// </summary>
        public static async Task<RestResponse> PostData(object body, string methodUrl)
        {
            var resp = new RestResponse();
            HttpClient Client = null;
            try
            {
                string json = " ";
                if (Client == null)
                {
                    Client = new HttpClient
                    {
                        Timeout = TimeSpan.FromSeconds(45),
                    };
                }

                // A null body becomes the JSON text "null", which is still sent.
                json = JsonConvert.SerializeObject(body);
                // new Uri needs an absolute address. If App.BaseAddress plus methodUrl is not one,
                // the resulting UriFormatException lands in the catch.
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(App.BaseAddress + methodUrl),
                    Method = HttpMethod.Post,
                };

                // Uses the offset for the current moment, so daylight saving is included. It is
                // sent in minutes: UTC+5:30 gives "330" and UTC-5 gives "-300".
                TimeSpan _offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage response = null;
                // The Accept header goes on the call's client, while the identity headers below go
                // on this request only.
                Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The values are read from App at the moment of the call, so a changed location or
                // token applies from the next request on.
                request.Headers.Add("X-Customer-Code", App.CustomerCode);
                request.Headers.Add("X-Location-Id", App.LocationId);
                request.Headers.Add("X-Authentication-Token", App.AccessToken);
                request.Headers.Add("utcOffset", _offset.TotalMinutes.ToString());
                response = await Client.SendAsync(request);

                // SendAsync does not throw on error statuses, so a 401 or 500 still yields its
                // body and status_code here.
                string result = await response.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(result))
                {
                    // Counts UTF-16 characters, not bytes: the body "é" gives 1, though its UTF-8
                    // form is 2 bytes.
                    resp.content_length = result.Length;
                }
                else
                {
                    resp.content_length = 0;
                }
                resp.content_type = encoding;
                resp.response_body = result;
                // The cast gives the numeric code, so NotFound becomes 404. It is set last, so
                // status_code stays 0 if anything earlier threw.
                resp.status_code = (int)response.StatusCode;


            }
            catch (Exception)
            {
            }
            // The call's own client is disposed, so the next call always starts with a fresh
            // HttpClient.
            Client.Dispose();
            Client = null;
            return resp;
        }

        /// <summary>
        /// GET with only an Accept header and a 120-second timeout; no token, customer code or
        /// location id is sent.
        /// </summary>
        public static async Task<RestResponse> GetData(string methodUrl)
        {

            var resp = new RestResponse();
            HttpClient Client = null;
            try
            {
                string URL = string.Empty;
                URL = App.BaseAddress + methodUrl;

                if (Client == null)
                {
                    Client = new HttpClient
                    {
                        Timeout = TimeSpan.FromSeconds(120),
                    };
                }

                Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Waits up to 120 seconds. On timeout, the TaskCanceledException is caught and the
                // result keeps status_code 0.
                HttpResponseMessage response = await Client.GetAsync(URL);
                var result = await response.Content.ReadAsStringAsync();

                if (!string.IsNullOrEmpty(result))
                {
                    resp.content_length = result.Length;
                }
                else
                {
                    resp.content_length = 0;
                }
                resp.content_type = encoding;
                resp.response_body = result;
                resp.status_code = (int)response.StatusCode;


            }
            catch (Exception)
            {
            }
            Client.Dispose();
            Client = null;
            return resp;
        }

        /// <summary>
        /// POST with no body, whose four identity headers ride on the client's default headers.
        /// </summary>
        public static async Task<RestResponse> GetDashboardData(string methodUrl)
        {

            var resp = new RestResponse();
            HttpClient Client = null;
            try
            {
                string URL = string.Empty;
                URL = App.BaseAddress + methodUrl;
                // The call's client is new, so its default headers start empty and are not added on
                // top of headers left from an earlier call.
                if (Client != null)
                {
                    Client.Dispose();
                }
                Client = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(120),
                };
                // Same minutes format as PostData's utcOffset header.
                TimeSpan _offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);

                Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                Client.DefaultRequestHeaders.Add("X-Customer-Code", App.CustomerCode);
                Client.DefaultRequestHeaders.Add("X-Location-Id", App.LocationId);
                Client.DefaultRequestHeaders.Add("X-Authentication-Token", App.AccessToken);
                Client.DefaultRequestHeaders.Add("utcOffset", _offset.TotalMinutes.ToString());
                // Passing null content sends the POST without a body.
                HttpResponseMessage response = await Client.PostAsync(URL, null);

                var result = await response.Content.ReadAsStringAsync();

                if(!string.IsNullOrEmpty(result))
                {
                    resp.content_length = result.Length;
                }
                else
                {
                    resp.content_length = 0;
                }
                resp.content_type = encoding;
                resp.response_body = result;
                resp.status_code = (int)response.StatusCode;


            }
            catch (Exception)
            {
            }
            Client.Dispose();
            Client = null;
            return resp;
        }

        /// <summary>
        /// JSON POST with a 120-second timeout that carries only the customer code header; no token
        /// or location id is sent.
        /// </summary>
        public static async Task<RestResponse> PostDataWith_XCustomerCode(object body, string methodUrl)
        {

            var resp = new RestResponse();
            HttpClient Client = null;
            try
            {
                if (Client == null)
                {
                    Client = new HttpClient
                    {
                        Timeout = TimeSpan.FromSeconds(120),
                    };
                }

                string url = App.BaseAddress + methodUrl;
                var json = JsonConvert.SerializeObject(body);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The header is added to a client made for this call only, so it appears once.
                Client.DefaultRequestHeaders.Add("X-Customer-Code", App.CustomerCode);
                HttpResponseMessage response = await Client.PostAsync(url, content);


                var result = await response.Content.ReadAsStringAsync();

                if (!string.IsNullOrEmpty(result))
                {
                    resp.content_length = result.Length;
                }
                else
                {
                    resp.content_length = 0;
                }
                resp.content_type = encoding;
                resp.response_body = result;
                resp.status_code = (int)response.StatusCode;
            }
            catch (Exception)
            {
            }
            Client.Dispose();
            Client = null;
            return resp;
        }

        /// <summary>
        /// Sends the body text unchanged as form data with a 45-second timeout, so the caller must
        /// pass it already encoded, such as "a=1&amp;b=2". Its identity headers match PostData's.
        /// </summary>
        public static async Task<RestResponse> PostDataWithurlencoded(string body, string methodUrl)
        {
            var resp = new RestResponse();
            HttpClient Client = null;
            try
            {
                string json = " ";
                if (Client == null)
                {
                    Client = new HttpClient
                    {
                        Timeout = TimeSpan.FromSeconds(45),
                    };
                }

                json = JsonConvert.SerializeObject(body);
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(App.BaseAddress + methodUrl),
                    Method = HttpMethod.Post,
                };

                TimeSpan _offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
                // StringContent rejects a null body with ArgumentNullException, which ends up in
                // the catch.
                request.Content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
                HttpResponseMessage response = null;
                Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                request.Headers.Add("X-Customer-Code", App.CustomerCode);
                request.Headers.Add("X-Location-Id", App.LocationId);
                request.Headers.Add("X-Authentication-Token", App.AccessToken);
                request.Headers.Add("utcOffset", _offset.TotalMinutes.ToString());
                response = await Client.SendAsync(request);

                var result = await response.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(result))
                {
                    resp.content_length = result.Length;
                }
                else
                {
                    resp.content_length = 0;
                }
                resp.content_type = encoding;
                resp.response_body = result;
                resp.status_code = (int)response.StatusCode;


            }
            catch (Exception)
            {
            }
            Client.Dispose();
            Client = null;
            return resp;
        }

        /// <summary>
        /// GET with the token and customer code headers but no location id or UTC offset, with a
        /// 120-second timeout.
        /// </summary>
        public static async Task<RestResponse> GetLocationData(string methodUrl)
        {

            var resp = new RestResponse();
            HttpClient Client = null;
            try
            {
                string URL = string.Empty;
                URL = App.BaseAddress + methodUrl;
                if (Client == null)
                {
                    Client = new HttpClient
                    {
                        Timeout = TimeSpan.FromSeconds(120),
                    };
                }

                Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                Client.DefaultRequestHeaders.Add("X-Authentication-Token", App.AccessToken);
                Client.DefaultRequestHeaders.Add("X-Customer-Code", App.CustomerCode);
                DateTime dt = DateTime.Now;
                HttpResponseMessage response = await Client.GetAsync(URL);
                var result = await response.Content.ReadAsStringAsync();

                TimeSpan ts = DateTime.Now - dt;

                if (!string.IsNullOrEmpty(result))
                {
                    resp.content_length = result.Length;
                }
                else
                {
                    resp.content_length = 0;
                }
                resp.content_type = encoding;
                resp.response_body = result;
                resp.status_code = (int)response.StatusCode;


            }
            catch (Exception)
            {
            }
            Client.Dispose();
            Client = null;
            return resp;
        }
    }
}
