// Stand-in for the app's backend API: its storage part. It creates a container in azurite's
// development account (Shared Key request) and signs a container SAS URL for it, both with
// HMAC-SHA256 over the development account's published key.
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace ApiServer
{
    public class BlobStorage
    {
        const string Account = "devstoreaccount1";
        const string Key = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
        const string Version = "2018-03-28";
        static readonly HttpClient Http = new HttpClient();
        readonly string _endpoint;

        public BlobStorage(int port)
        {
            _endpoint = "http://127.0.0.1:" + port + "/" + Account + "/";
        }

        static string Sign(string text) =>
            Convert.ToBase64String(new HMACSHA256(Convert.FromBase64String(Key)).ComputeHash(Encoding.UTF8.GetBytes(text)));

        public async Task CreateContainer(string container)
        {
            var request = new HttpRequestMessage(HttpMethod.Put, _endpoint + container + "?restype=container");
            var date = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
            request.Headers.Add("x-ms-date", date);
            request.Headers.Add("x-ms-version", Version);
            // Verb, eleven empty standard headers, the x-ms- headers, then the resource.
            var text = "PUT\n" + new string('\n', 11) + "x-ms-date:" + date + "\nx-ms-version:" + Version + "\n/"
                       + Account + "/" + Account + "/" + container + "\nrestype:container";
            request.Headers.TryAddWithoutValidation("Authorization", "SharedKey " + Account + ":" + Sign(text));
            var response = await Http.SendAsync(request);
            if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.Conflict)
                throw new InvalidOperationException("azurite: " + (int)response.StatusCode + " " + await response.Content.ReadAsStringAsync());
        }

        // A service SAS for the container (read, create, write, list), valid for an hour.
        public string ContainerSasUrl(string container)
        {
            string start = DateTime.UtcNow.AddMinutes(-5).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            string expiry = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            const string permissions = "rcwl";
            // Fields of this version: permissions, start, expiry, resource, identifier, IP,
            // protocol, version and five response-header overrides.
            var text = string.Join("\n", permissions, start, expiry, "/blob/" + Account + "/" + container, "", "", "", Version, "", "", "", "", "");
            return _endpoint + container + "?sv=" + Version + "&sr=c&sp=" + permissions + "&st=" + Uri.EscapeDataString(start)
                   + "&se=" + Uri.EscapeDataString(expiry) + "&sig=" + Uri.EscapeDataString(Sign(text));
        }
    }
}
