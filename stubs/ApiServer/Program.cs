// Stand-in for the app's backend API (the server behind GlobalVariables.GetApiUrl()): the endpoints
// the app's jobs call (003 B2CApiConnector, B2BApiConnector's sign-in, CommonApiConnector), on this machine. JSON is Newtonsoft's
// with default settings, as the app's HttpClient uses it. Arguments:
//   --urls http://127.0.0.1:PORT   --user EMAIL:PASSWORD (repeatable)   --data FILE
//   --min-version VERSION (default 1.0)   --blob-port PORT (azurite's blob port, default 10000)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VELLATIA.Models.ApiModels;
using ApiServer;

var users = new List<string>();
string dataFile = null, minVersion = "1.0";
int blobPort = 10000;
var hostArgs = new List<string>();
for (int i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--user": users.Add(args[++i]); break;
        case "--data": dataFile = args[++i]; break;
        case "--min-version": minVersion = args[++i]; break;
        case "--blob-port": blobPort = int.Parse(args[++i]); break;
        default: hostArgs.Add(args[i]); break;
    }
}

var store = Store.Load(dataFile);
foreach (var user in users)
{
    var parts = user.Split(':', 2);
    var account = store.FindByEmail(parts[0]) ?? store.AddAccount(parts[0], parts[1]);
    account.Password = parts[1];
}
store.Save();
var blobs = new BlobStorage(blobPort);

var builder = WebApplication.CreateBuilder(hostArgs.ToArray());
builder.Logging.ClearProviders();
var app = builder.Build();

app.Use(async (context, next) =>
{
    try
    {
        await next();
    }
    catch (JsonException)
    {
        context.Response.StatusCode = 400;
        await context.Response.WriteAsync("Bad Request.");
    }
    Console.WriteLine(context.Request.Method + " " + context.Request.Path + " " + context.Response.StatusCode);
});

IResult Json(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");
IResult Error(int status, string text) => Results.Text(text, "text/plain", statusCode: status);
async Task<T> Body<T>(HttpContext c) => JsonConvert.DeserializeObject<T>(await new StreamReader(c.Request.Body).ReadToEndAsync());

// Runs a handler for the account whose personal code is in the Code header, under the store's lock;
// a handler that changes the state saves it.
IResult Authorized(HttpContext c, Func<Account, IResult> handler, bool changes = false)
{
    lock (store)
    {
        var account = store.FindByCode(c.Request.Headers["Code"].ToString());
        if (account == null)
            return Error(401, "Personal code is incorrect.");
        var result = handler(account);
        if (changes)
            store.Save();
        return result;
    }
}
IResult ForDriver(HttpContext c, Guid driverId, Func<Account, IResult> handler, bool changes = false) =>
    Authorized(c, a => a.DriverId == driverId ? handler(a) : Error(401, "Personal code is incorrect."), changes);
IResult ForVehicle(HttpContext c, Guid vehicleId, Func<Account, VehicleModel, IResult> handler, bool changes = false) =>
    Authorized(c, a =>
    {
        var vehicle = store.Vehicles.FirstOrDefault(v => v.Id == vehicleId && v.DriverProfileId == a.DriverId);
        return vehicle == null ? Error(400, "Vehicle does not exist.") : handler(a, vehicle);
    }, changes);
IResult ForRoute(HttpContext c, Guid routeId, Func<StoredRoute, IResult> handler) =>
    Authorized(c, a => store.Routes.TryGetValue(routeId, out var route) && route.DriverId == a.DriverId
        ? handler(route) : Error(400, "Route does not exist."), true);

app.MapGet("API/Version/Supported/Mobile", () => Json(new Dictionary<string, string> { ["Android"] = minVersion }));

app.MapPost("Register", async (HttpContext c) =>
{
    var model = await Body<RegisterUserModel>(c);
    lock (store)
    {
        if (model?.Email == null || !Regex.IsMatch(model.Email.Trim(), @"^[^@\s]+@[^@\s]+$"))
            return Error(400, "Bad Request.");
        if (store.FindByEmail(model.Email) != null)
            return Error(400, "Email duplicated.");
        if (!string.IsNullOrEmpty(model.BraneMexLinkId) && store.Accounts.Any(a => a.AdapterId == model.BraneMexLinkId))
            return Error(400, "BraneMexLinkId already exists");
        var account = store.AddAccount(model.Email.Trim(), Store.NewPassword());
        account.Firstname = model.Firstname;
        account.Lastname = model.Lastname;
        account.AdapterId = model.BraneMexLinkId;
        store.Save();
        Console.WriteLine("Registered " + account.Email + " (" + account.Firstname + " " + account.Lastname + ", adapter " +
                          account.AdapterId + "), password: " + account.Password);
        return Results.Ok();
    }
});

app.MapPost("Account/RequestPasswordReset", async (HttpContext c) =>
{
    var model = await Body<PasswordResetModel>(c);
    lock (store)
    {
        var account = store.FindByEmail(model?.Email);
        if (account == null)
            return Error(400, "Account does not exist.");
        account.Password = Store.NewPassword();
        store.Save();
        Console.WriteLine("Password reset for " + account.Email + ", new password: " + account.Password);
        return Results.Ok();
    }
});

app.MapPost("Driver/PersonalCode", async (HttpContext c) =>
{
    var model = await Body<GetPersonalCodeModel>(c);
    lock (store)
    {
        var account = store.FindByEmail(model?.Email);
        if (account == null || account.Password != model.Password)
            return Error(401, "Wrong e-mail or password.");
        var code = Store.NewSecret(8);
        store.Codes[code] = account.DriverId;
        store.Save();
        return Json(code);
    }
});

app.MapPost("Driver/Login", async (HttpContext c) =>
{
    var model = await Body<PersonalCodeLoginModel>(c);
    lock (store)
    {
        var account = store.FindByCode(model?.PersonalCode);
        if (account == null)
            return Error(401, "Personal code is incorrect.");
        return Json(new IdsBatch
        {
            Ids = new Dictionary<string, Guid>
            {
                ["driver"] = account.DriverId, ["person"] = account.PersonId,
                ["company"] = account.CompanyId, ["mobile"] = account.MobileId
            }
        });
    }
});

app.MapGet("Driver/{id:guid}/Vehicles", (HttpContext c, Guid id) => ForDriver(c, id, a =>
    Json(store.Vehicles.Where(v => v.DriverProfileId == a.DriverId).Select(store.WithTroubleCodes).ToList())));

// B2B sign-in (003 B2BApiConnector.GetVehicles): the vehicles of the signed-in driver's company, paged form.
app.MapGet("Company/{id:guid}/Vehicle", (HttpContext c, Guid id) => Authorized(c, a =>
{
    if (a.CompanyId != id)
        return Error(401, "Personal code is incorrect.");
    var vehicles = store.Vehicles.Where(v => v.CompanyId == id).Select(store.WithTroubleCodes).ToList();
    return Json(new ApiVehicleModel { Data = vehicles, AllCount = vehicles.Count });
}));

app.MapGet("Driver/{id:guid}/Statistics", (HttpContext c, Guid id) => ForDriver(c, id, a =>
    Json(store.Statistics(r => r.DriverId == a.DriverId, false))));
app.MapGet("MobileStatistics/Driver/{id:guid}", (HttpContext c, Guid id) => ForDriver(c, id, a =>
    Json(store.Statistics(r => r.DriverId == a.DriverId, true))));
app.MapGet("Vehicle/{id:guid}/Statistics", (HttpContext c, Guid id) => ForVehicle(c, id, (a, v) =>
    Json(store.Statistics(r => r.Route.VehicleId == v.Id, false))));
app.MapGet("MobileStatistics/Vehicle/{id:guid}", (HttpContext c, Guid id) => ForVehicle(c, id, (a, v) =>
    Json(store.Statistics(r => r.Route.VehicleId == v.Id, true))));

app.MapPost("Vehicle/Register", async (HttpContext c) =>
{
    var vehicle = await Body<VehicleModel>(c);
    return Authorized(c, a =>
    {
        if (store.Vehicles.Count(v => v.DriverProfileId == a.DriverId) >= 3)
            return Error(400, "A driver can have at most 3 vehicles.");
        vehicle.Id = Guid.NewGuid();
        vehicle.DriverProfileId = a.DriverId;
        vehicle.CompanyId = a.CompanyId;
        vehicle.VehicleStatistics = null;
        vehicle.Stats = null;
        store.Vehicles.Add(vehicle);
        return Json(vehicle.Id);
    }, true);
});

app.MapPut("Vehicle/{id:guid}/Update", async (HttpContext c, Guid id) =>
{
    var update = await Body<VehicleModel>(c);
    return ForVehicle(c, id, (a, v) =>
    {
        update.Id = v.Id;
        update.DriverProfileId = v.DriverProfileId;
        update.CompanyId = v.CompanyId;
        update.VehicleStatistics = null;
        update.Stats = null;
        store.Vehicles[store.Vehicles.IndexOf(v)] = update;
        return Results.Ok();
    }, true);
});

app.MapDelete("Vehicle/{id:guid}/Delete", (HttpContext c, Guid id) => ForVehicle(c, id, (a, v) =>
{
    store.Vehicles.Remove(v);
    store.ErrorCodes.RemoveAll(e => e.VehicleId == v.Id);
    return Results.Ok();
}, true));

app.MapPost("Vehicle/{id:guid}/error", async (HttpContext c, Guid id) =>
{
    var error = await Body<OBDErrorCode>(c);
    return ForVehicle(c, id, (a, v) =>
    {
        error.VehicleId = v.Id;
        store.ErrorCodes.RemoveAll(e => e.VehicleId == v.Id && e.Code == error.Code);
        store.ErrorCodes.Add(error);
        return Results.Ok();
    }, true);
});

app.MapGet("OBDNames", () => { lock (store) return Json(store.ObdNames); });
app.MapPost("OBDNames", async (HttpContext c) =>
{
    var names = await Body<List<string>>(c);
    return Authorized(c, a =>
    {
        foreach (var name in names.Where(n => !string.IsNullOrWhiteSpace(n)))
            if (!store.ObdNames.Contains(name, StringComparer.OrdinalIgnoreCase))
                store.ObdNames.Add(name);
        return Json(store.ObdNames);
    }, true);
});

app.MapPost("Route/Register", async (HttpContext c) =>
{
    var route = await Body<Route>(c);
    return Authorized(c, a =>
    {
        if (route.Id == Guid.Empty)
            return Error(400, "Bad Request.");
        if (store.Routes.ContainsKey(route.Id))
            return Error(400, "Route already exists");
        store.Routes[route.Id] = new StoredRoute { Route = route, DriverId = a.DriverId };
        return Json(route.Id);
    }, true);
});

app.MapPost("Route/{id:guid}/Data/mini", async (HttpContext c, Guid id) =>
{
    var points = await Body<JArray>(c);
    return ForRoute(c, id, r => { r.Points.Merge(points); return Results.Ok(); });
});
app.MapPut("Route/{id:guid}/SetGps", (HttpContext c, Guid id) => ForRoute(c, id, r => { r.HasGps = true; return Results.Ok(); }));
app.MapPost("Route/{id:guid}/Event", async (HttpContext c, Guid id) =>
{
    var routeEvent = await Body<RouteEvent>(c);
    return ForRoute(c, id, r => { r.Events.Add(routeEvent); return Results.Ok(); });
});
app.MapPost("Route/{id:guid}/Info", async (HttpContext c, Guid id) =>
{
    var info = await Body<RouteInfoBody>(c);
    return ForRoute(c, id, r => { r.Info = info; return Results.Ok(); });
});

app.MapGet("Driver/{id:guid}/Frame", (HttpContext c, Guid id) => ForDriver(c, id, a => Json(a.FrameId)));
app.MapPost("Driver/{id:guid}/Frame", async (HttpContext c, Guid id) =>
{
    var frame = await Body<long>(c);
    return ForDriver(c, id, a => { a.FrameId = frame; return Results.Ok(); }, true);
});

app.MapGet("Storage/{container}", async (HttpContext c, string container) =>
{
    var denied = Authorized(c, a => null);
    if (denied != null)
        return denied;
    if (!Regex.IsMatch(container, "^[a-z0-9](-?[a-z0-9])*$") || container.Length < 3 || container.Length > 63)
        return Error(400, "Bad container name.");
    try
    {
        await blobs.CreateContainer(container);
    }
    catch (Exception e) when (e is InvalidOperationException || e is System.Net.Http.HttpRequestException)
    {
        return Error(503, "Blob storage is not available: " + e.Message);
    }
    return Json(blobs.ContainerSasUrl(container));
});

await app.StartAsync();
Console.WriteLine("ApiServer listening on " + string.Join(", ", app.Urls));
await app.WaitForShutdownAsync();
