using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using Xunit;

namespace VELLATIA.JobTests
{
    public partial class Jobs
    {
        /// <summary>
        /// Job 7: paired with the smart adapter, the connection validates it with the personal code; starting the drive
        /// synchronises the frames it recorded meanwhile (at most 100 a request) into a route, its distance in km, that reaches the API
        /// (register, data, info, the driver's frame id) while the dashboard shows its live frames.
        /// </summary>
        [Fact, Order(400)]
        public void TheSmartAdaptersRecordedFramesBecomeARouteOnTheApi()
        {
            SignedInWithACar();
            var sa = Regex.Match(Phone.Obd.WaitForLine("ObdAdapter ready", Phone.Timeout), @"sa (\d+)").Groups[1].Value;
            Pair("SmartAdapter=127.0.0.1:" + sa);
            ChooseObdMode();
            Phone.WaitFor("connected to SmartAdapter", () => Phone.View("DrivePageStateConnectedDeviceName")?.Text == "SmartAdapter" ? "" : null);
            Phone.Obd.WaitForLine("] ED:SA:Validate " + StaticClasses.Settings.Read<string>(Resources.SettingsKeys.PersonalCode) + " 1>", Phone.Timeout);
            int registers = Phone.Requests.Count(l => l == "POST /Route/Register 200");
            // The adapter records a frame a second since the phone started; a route needs more than 10 moving ones.
            var recording = DateTime.Now - Directory.GetCreationTime(Phone.DataDir);
            if (recording < TimeSpan.FromSeconds(20)) Thread.Sleep(TimeSpan.FromSeconds(20) - recording);

            StartDrive();
            Phone.Obd.WaitForLine("] ED:SA:GetFramesRange ", Phone.Timeout);
            Assert.All(Phone.Obd.Lines.Where(l => l.Contains("] ED:SA:GetFramesRange ")),
                l => Assert.InRange(int.Parse(Regex.Match(l, @"=> (\d+) frames").Groups[1].Value), 1, 100));
            var route = SimpleIoc.Default.GetInstance<IRouteManager>().RoutesHistoryData[GlobalVariables.Vehicle.Id]
                .Last(r => r.ApiModel.IsFromSmartAdapter).RouteId;
            Phone.WaitFor("live values from the frames", () => new[] { "centralFieldTextView", "field1TextView", "field2TextView" }
                .All(id => double.TryParse(Phone.View(id)?.Text, out _)) ? "" : null);
            Phone.WaitFor("the live route started", () => RouteManager.NewRouteStarted ? "" : null);

            EndRoute();
            Phone.WaitForRequest("POST /Route/" + route + "/Data/mini 200");
            var lines = Phone.Requests.ToList();
            int register = lines.Select((l, i) => (l, i)).Where(x => x.l == "POST /Route/Register 200").Skip(registers).First().i;
            Assert.True(lines.IndexOf("POST /Route/" + route + "/Info 200") > register, string.Join("\n", lines));
            Phone.WaitForRequest("POST /Driver/" + GlobalVariables.DriverId + "/Frame 200");
            // Its distance is km: at most the adapter's top speed (70 km/h) over the frames it sent, one a second.
            int frames = Phone.Obd.Lines.Where(l => l.Contains("] ED:SA:GetFramesRange "))
                .Sum(l => int.Parse(Regex.Match(l, @"=> (\d+) frames").Groups[1].Value));
            Assert.InRange(SimpleIoc.Default.GetInstance<IRouteManager>().RoutesHistoryData[GlobalVariables.Vehicle.Id]
                .Single(r => r.RouteId == route).Distance, 0.01, frames * 70 / 3600.0);
        }
    }
}
