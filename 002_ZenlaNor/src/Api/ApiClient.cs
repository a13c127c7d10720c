using System;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Xamarin.Forms;

namespace ZenlaNor.Api
{
    /// <summary>
    /// Posts a JSON body and reads the reply into a ServiceResponse. One HttpClient is shared by
    /// every service, as HttpClient is meant to be used.
    /// </summary>
    public class ApiClient
    {
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>
        /// Field names are the C# member names as written. Models that are BindableObjects
        /// (Conversation, ConversationUser, Attachment) go without BindableObject's own members.
        /// The SignalR connections of ChatService use the same settings.
        /// </summary>
        internal static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new ModelContractResolver()
        };

        public async Task<ServiceResponse<T>> PostAsync<T>(string url, object body)
        {
            string json = JsonConvert.SerializeObject(body, SerializerSettings);

            using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
            using (HttpResponseMessage httpResponse = await _httpClient.PostAsync(url, content).ConfigureAwait(false))
            {
                var response = new ServiceResponse<T>
                {
                    IsRemoteSuccess = httpResponse.IsSuccessStatusCode,
                    Content = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false)
                };

                if (response.IsRemoteSuccess && !string.IsNullOrWhiteSpace(response.Content))
                {
                    try
                    {
                        response.Value = JsonConvert.DeserializeObject<T>(response.Content, SerializerSettings);
                    }
                    catch (JsonException)
                    {
                        // The body did not bind; the caller reads Content instead.
                        response.Value = default(T);
                    }
                }

                return response;
            }
        }

        private class ModelContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member.DeclaringType == typeof(BindableObject))
                {
                    property.Ignored = true;
                }
                else if (!property.Writable && !member.DeclaringType.IsDefined(typeof(CompilerGeneratedAttribute), false))
                {
                    // A model's computed members (Conversation.UsersSummary, ConversationUser.Initials...)
                    // are the client's own and are not sent; some throw on a half-filled model.
                    // Anonymous bodies, whose members are all read-only, are sent whole.
                    property.ShouldSerialize = _ => false;
                }
                return property;
            }
        }
    }
}
