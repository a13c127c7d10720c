using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using ZenlaNor.Interfaces;

namespace ZenlaNor.Api
{
    /// <summary>
    /// Base of every REST service: the API root from the "BaseUrl" key of settings.xml, the client
    /// the services post through, and the readers for a reply that did not bind to its type.
    /// </summary>
    public abstract class BaseApi
    {
        private static readonly ApiClient _client = new ApiClient();
        private readonly Task<string> _baseUrlTask;

        protected BaseApi()
        {
            var configFetcher = DependencyService.Get<IConfigFetcher>();
            // Started here and not awaited, like the services' own paths; BaseUrl waits for it.
            // Task.Run keeps the fetch off any captured context, so waiting on it cannot deadlock.
            _baseUrlTask = configFetcher == null
                ? Task.FromResult(string.Empty)
                : Task.Run(() => configFetcher.GetAsync("BaseUrl", false));
        }

        /// <summary>
        /// The API root. Empty when the key cannot be read, so a request then fails rather than
        /// going anywhere else.
        /// </summary>
        protected string BaseUrl
        {
            get
            {
                try
                {
                    return _baseUrlTask.GetAwaiter().GetResult() ?? string.Empty;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        protected ApiClient GetClient()
        {
            return _client;
        }

        /// <summary>
        /// Posts the body built by body() and returns the reply's Data when it reports success; default(T) when it is refused, does not bind or the call fails.
        /// </summary>
        protected async Task<T> PostForDataAsync<T>(string path, Func<object> body)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<T>>(path, body());

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : default(T);
                    }
                    // The body did not bind to its type, so there is no data to return.
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return default(T);
        }

        /// <summary>
        /// Posts the body built by body() and returns the reply's boolean Data when it reports success, else false; an unbound reply is read from its raw text.
        /// </summary>
        protected async Task<bool> PostForBoolAsync(string path, Func<object> body)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<bool>>(path, body());

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }
                    var success = GetValueFromResponseSuccess(response.Content);
                    return success ? GetValuefromResponse(response.Content) : success;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return false;
        }

        /// <summary>
        /// Reads the top-level "Success" flag from a raw reply; false when there is none or the
        /// text is not JSON.
        /// </summary>
        public bool GetValueFromResponseSuccess(string content)
        {
            return ReadBool(content, "Success");
        }

        /// <summary>
        /// Reads the boolean "Data" of a raw reply; false when there is none or the text is not
        /// JSON.
        /// </summary>
        public bool GetValuefromResponse(string content)
        {
            return ReadBool(content, "Data");
        }

        /// <summary>
        /// The server's reason for a refusal, for the caller to show: its ErrorMessage, else its
        /// Message, else a plain error text.
        /// </summary>
        protected static string GetRefusalMessage<T>(APIResponse<T> response)
        {
            if (!string.IsNullOrWhiteSpace(response?.ErrorMessage))
                return response.ErrorMessage;
            if (!string.IsNullOrWhiteSpace(response?.Message))
                return response.Message;
            return "An error occurred.";
        }

        private static bool ReadBool(string content, string name)
        {
            if (string.IsNullOrWhiteSpace(content))
                return false;

            try
            {
                if (JToken.Parse(content) is JObject json)
                {
                    JToken token = json.GetValue(name, StringComparison.OrdinalIgnoreCase);
                    if (token != null && (token.Type == JTokenType.Boolean || token.Type == JTokenType.String)
                        && bool.TryParse(token.ToString(), out bool value))
                    {
                        return value;
                    }
                }
            }
            catch (Newtonsoft.Json.JsonException)
            {
            }
            return false;
        }
    }
}
