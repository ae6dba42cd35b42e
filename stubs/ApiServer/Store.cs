// Stand-in for the app's backend API: the server's state (accounts, personal codes, vehicles, routes
// and what was sent for them, OBD names), kept in memory or in a JSON file, and the statistics it
// computes from the route infos it received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;

namespace ApiServer
{
    public class Account
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string AdapterId { get; set; }
        public Guid DriverId { get; set; }
        public Guid PersonId { get; set; }
        public Guid CompanyId { get; set; }
        public Guid MobileId { get; set; }
        public long FrameId { get; set; }
    }

    // RouteInfo as the app posts it (the model itself has no constructor a reader can use).
    public class RouteInfoBody
    {
        public TimeSpan Duration { get; set; }
        public double Distance { get; set; }
        public double? FuelBurnt { get; set; }
        public DateTime StartingTime { get; set; }
        public Dictionary<string, DriverAverageModel> Averages { get; set; }
    }

    public class StoredRoute
    {
        public Route Route { get; set; }
        public Guid DriverId { get; set; }
        public bool HasGps { get; set; }
        public JArray Points { get; set; } = new JArray();
        public List<RouteEvent> Events { get; set; } = new List<RouteEvent>();
        public RouteInfoBody Info { get; set; }
    }

    public class Store
    {
        // The statistics keys (003 AveragesNames); the last three are totals, not averages.
        static readonly string[] AverageKeys =
        {
            "EcoDriving", "Rpm", "Airflow", "Lambda", "FuelLevel", "ThrottlePosition", "OBDSpeed",
            "CoolantTemperature", "ShortFuelTrim", "LongFuelTrim", "EngineLoad", "FuelPressure", "FuelRate",
            "AcceleratorPedal", "FuelConsumptionPerHour", "FuelConsumptionPer100km", "GPSSpeed", "Voltage"
        };

        public List<Account> Accounts { get; set; } = new List<Account>();
        public Dictionary<string, Guid> Codes { get; set; } = new Dictionary<string, Guid>();
        public List<VehicleModel> Vehicles { get; set; } = new List<VehicleModel>();
        public List<OBDErrorCode> ErrorCodes { get; set; } = new List<OBDErrorCode>();
        public Dictionary<Guid, StoredRoute> Routes { get; set; } = new Dictionary<Guid, StoredRoute>();
        public List<string> ObdNames { get; set; } = new List<string>();

        [JsonIgnore] public string File;

        public static Store Load(string file)
        {
            var store = file != null && System.IO.File.Exists(file)
                ? JsonConvert.DeserializeObject<Store>(System.IO.File.ReadAllText(file))
                : new Store();
            store.File = file;
            return store;
        }

        public void Save()
        {
            if (File != null)
                System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        public Account AddAccount(string email, string password)
        {
            var account = new Account
            {
                Email = email, Password = password, DriverId = Guid.NewGuid(), PersonId = Guid.NewGuid(),
                CompanyId = Guid.NewGuid(), MobileId = Guid.NewGuid()
            };
            Accounts.Add(account);
            return account;
        }

        public Account FindByEmail(string email) =>
            Accounts.FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public Account FindByCode(string code) =>
            code != null && Codes.TryGetValue(code, out var driverId) ? Accounts.First(a => a.DriverId == driverId) : null;

        public static string NewSecret(int length)
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            return new string(Enumerable.Range(0, length).Select(_ => chars[System.Security.Cryptography.RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
        }

        // A mailed password passes the app's PasswordValidator (8 to 20 characters, a digit among them).
        public static string NewPassword() => NewSecret(7) + System.Security.Cryptography.RandomNumberGenerator.GetInt32(10);

        public VehicleModel WithTroubleCodes(VehicleModel vehicle)
        {
            vehicle.NewTroubleCodes = ErrorCodes.Where(e => e.VehicleId == vehicle.Id)
                .Select(e => new OBDTroubleCode { Code = e.Code, Description = e.Description, Timestamp = e.Date, StillOccuring = true })
                .ToList();
            return vehicle;
        }

        // Averages weighted by their sample counts; distance, duration and fuel burnt summed.
        // Durations are ticks in the plain form and TimeSpan text in the MobileStatistics form.
        public Dictionary<string, object> Statistics(Func<StoredRoute, bool> which, bool durationAsText)
        {
            var infos = Routes.Values.Where(r => r.Info != null && which(r)).Select(r => r.Info).ToList();
            var result = new Dictionary<string, object>();
            if (infos.Count == 0)
                return result;
            foreach (var key in AverageKeys)
            {
                var samples = infos.Where(i => i.Averages != null && i.Averages.ContainsKey(key) && i.Averages[key] != null)
                    .Select(i => i.Averages[key]).ToList();
                double count = samples.Sum(s => (double)Math.Max(s.Count, 1));
                if (samples.Count > 0)
                    result[key] = samples.Sum(s => s.Value * Math.Max(s.Count, 1)) / count;
            }
            result["Distance"] = infos.Sum(i => i.Distance);
            var duration = new TimeSpan(infos.Sum(i => i.Duration.Ticks));
            result["Duration"] = durationAsText ? duration.ToString("c") : (object)(double)duration.Ticks;
            result["FuelBurnt"] = infos.Sum(i => i.FuelBurnt ?? 0);
            return result;
        }
    }
}
