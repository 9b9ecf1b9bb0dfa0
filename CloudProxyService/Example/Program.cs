/*
 * Example console program that finds the devices, connects the first one and prints its
 * diagnostics. It then runs the cloud proxy's polling for a set time and can send one shot report
 * or the logs. The device must be connected before Start so polling has a device to report.
 * Shutdown is paired with the termination event: the program blocks on it until polling has
 * stopped and the device proxy has shut down.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CloudProxyService;
using CloudProxyService.HdtWebStructures;
using DeviceInterfaceLib.Extensions;

// CloudProxyExample <server base URL> [seconds to run, default 30] [shot|logs]
// Does the GUI's part: finds and connects a device, shows its diagnostics, starts the proxy
// (which polls the server and runs its commands) and, when asked, sends the last shot or the logs once.
var termination = new ManualResetEvent(false);
// args[0] is required; without it the indexing throws before anything runs.
var cloudProxy = new PribevioCloudProxy(termination, new HttpClient { BaseAddress = new Uri(args[0]) });
var token = CancellationToken.None;

// true asks for every valid device type, not only the primary one.
var devices = await cloudProxy.FindHawkDevices(true);
Console.WriteLine($"Found {devices.Count} device(s): " + string.Join(", ", devices.Select(d => $"{d.Name} {d.Serial}")));
// Only the first device found is tried; exit code 1 means that none was found or the connection
// failed.
if (devices.Count == 0 || !await cloudProxy.ConnectAsync(devices[0]))
{
    Console.WriteLine("No device connected");
    return 1;
}
cloudProxy.OnDisconnect += (s, e) => Console.WriteLine("Device disconnected");
cloudProxy.Start();

Console.WriteLine("Firmware: " + await cloudProxy.GetVersionInfoAsync(token));
var games = await cloudProxy.GetGamesAsync(token);
Console.WriteLine($"Games: {string.Join(", ", games.EnabledTrackingModes)}, current {games.CurrentTrackingMode}");
Console.WriteLine("Status codes: " + await cloudProxy.GetStatusCodesAsync(token));
try
{
    Console.WriteLine("Internet: " + await cloudProxy.GetInternetStatusAsync(token));
}
catch (Exception e)
{
    Console.WriteLine("Internet: " + (e.InnerException ?? e).Message);
}
Console.WriteLine("Validation: " + (await cloudProxy.ValidateAsync(token)).GetEnumMemberAttrValue());
Console.WriteLine("Club mode: " + await cloudProxy.IsClubModeEnabledAsync(token));
// Waits one polling interval plus half a second so the first poll can record a status; if that
// poll hasn't finished, Unused is still shown.
await Task.Delay(cloudProxy.CurrentPollingInterval + 500);
Console.WriteLine("Tech support: " + cloudProxy.TechSupportStatus);

if (args.Contains("shot"))
{
    var shot = new SendShotInfo { club = SendShotInfo.Club.Iron, comments = "Example shot", shot_type = (byte)SendShotInfo.ShotType.BallShot };
    shot.problems.Add(SendShotInfo.ProblemsChecked.BallSpin);
    Console.WriteLine("Send shot: " + await cloudProxy.SendShot(shot));
}
if (args.Contains("logs"))
{
    Console.WriteLine("Send logs: " + await cloudProxy.SendLog());
}

// args[1] sets the seconds only when it parses as an integer; with the arguments url shot it is
// "shot", so the run lasts 30 seconds.
await Task.Delay(TimeSpan.FromSeconds(args.Length > 1 && int.TryParse(args[1], out int seconds) ? seconds : 30));
cloudProxy.Shutdown();
termination.WaitOne();
return 0;
