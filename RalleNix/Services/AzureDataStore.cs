/*
 * Implements IDataStore<Item> over a REST backend rooted at App.AzureBackendUrl, sending and
 * reading JSON with Newtonsoft. Every call first checks Connectivity for internet access. When
 * offline, calls return the cached list, null or false without contacting the server.
 * GetItemsAsync keeps the last list it fetched in a field, so later calls without forceRefresh
 * reuse it.
 */
using RalleNix.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RalleNix.Services
{
    public class AzureDataStore : IDataStore<Item>
    {
        readonly HttpClient client;
        IEnumerable<Item> items;

        public AzureDataStore()
        {
            // The added trailing slash makes relative paths such as "api/item" resolve under the
            // base path. A backend address ending in "/app" gives "/app/api/item", where without
            // the slash the "app" segment would be replaced.
            client = new HttpClient { BaseAddress = new Uri($"{App.AzureBackendUrl}/") };
            items = new List<Item>();
        }

        bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public async Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            // Without forceRefresh, or when offline, the cached list is returned. It starts empty,
            // so the first call with forceRefresh false returns no items.
            if (forceRefresh && IsConnected)
            {
                var json = await client.GetStringAsync($"api/item");
                // Deserialization runs on a thread-pool thread so it does not block the caller's
                // thread.
                items = await Task.Run(() => JsonConvert.DeserializeObject<IEnumerable<Item>>(json));
            }

            return items;
        }

        public async Task<Item> GetItemAsync(string id)
        {
            // A null result can mean either a null id or no network; the method does not tell
            // these apart.
            if (id != null && IsConnected)
            {
                var json = await client.GetStringAsync($"api/item/{id}");
                return await Task.Run(() => JsonConvert.DeserializeObject<Item>(json));
            }

            return null;
        }

        public async Task<bool> AddItemAsync(Item item)
        {
            if (item == null || !IsConnected)
                return false;

            var serializedItem = JsonConvert.SerializeObject(item);
            var byteContent = new StringContent(serializedItem, Encoding.UTF8, "application/json");

            var result = await client.PostAsync($"api/item", byteContent);

            // Failure status codes become false, but exceptions thrown by PostAsync itself, such
            // as network errors, propagate to the caller.
            return result.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateItemAsync(Item item)
        {
            // Id forms the request path, so an item with a null Id returns false without sending
            // anything.
            if (item == null || item.Id == null || !IsConnected)
                return false;

            var serializedItem = JsonConvert.SerializeObject(item);
            var byteContent = new StringContent(serializedItem, Encoding.UTF8, "application/json");

            var result = await client.PutAsync(new Uri($"api/item/{item.Id}", UriKind.Relative), byteContent);

            return result.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            if (string.IsNullOrEmpty(id) || !IsConnected)
                return false;

            var result = await client.DeleteAsync($"api/item/{id}");

            return result.IsSuccessStatusCode;
        }
    }
}
