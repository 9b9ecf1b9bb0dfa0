/*
 * Drives a four-step support window: it finds devices through the cloud proxy and lists them in a
 * combo box, connects to the chosen one, pulls a series of diagnostics, then builds a shot report
 * from checked problem boxes and sends it, or sends a log. Progress is expressed as State values
 * handed to SafeAdvanceVisualState, which hides the banner whenever the state changes, so error,
 * warning and success banners must be shown after the transition. Completion callbacks from
 * ContinueWith and background tasks reach the UI only through the Dispatcher.Invoke calls inside
 * the helper methods. Cancellation token sources are replaced per operation and shared between the
 * methods that start and stop spinners, diagnostics and the alternating success text. Window load
 * starts the proxy and the first search, and closing shuts the proxy down and blocks until the
 * shared termination event is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Net.Http;

using CloudProxyService;
using CloudProxyService.HdtWebStructures;
using DeviceInterfaceLib;
using DeviceInterfaceLib.Networking;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Exceptions;
using DeviceInterfaceLib.Structures;
using DeviceInterfaceLib.Extensions;

using HDTGUI.UserControls;

namespace HDTGUI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so every window instance hands the same event to its proxy; MainWindow_Closing
        /// waits on it after asking the proxy to shut down.
        /// </summary>
        private static ManualResetEvent cloudProxyTermination = new ManualResetEvent(false);

        /// <summary>
        /// Created in the constructor; all device search, connection, diagnostics, shot and log
        /// calls go through this one instance.
        /// </summary>
        private PribevioCloudProxy cloudProxy;
        /// <summary>
        /// Replaced wholesale by each search result and read by AddFoundDevicesToComboBox to
        /// rebuild the device list.
        /// </summary>
        private IList<DeviceInfo> availableDevices = new List<DeviceInfo>();
        /// <summary>
        /// Set only when a device item is picked in the device combo box, and cleared on
        /// disconnect, failed connection or a new selection; the shot, log and warning paths read
        /// its ConnectionType and Name.
        /// </summary>
        private DeviceInfo selectedDevice;
        /// <summary>
        /// Set at the end of a diagnostics pull from a process-name check; the club combo box
        /// handlers show a warning while it is true.
        /// </summary>
        private bool isFsxRunning;

        // Helper class for visual/color related functions
        private MainWindowVisualStates visuals;

        // For rotating the refresh arrow
        private Storyboard RefreshDevicesStoryboard = new Storyboard();
        /// <summary>
        /// Both storyboards are started with Begin(this, true) in the two-argument RotateImage, so
        /// they can later be stopped with Stop(this).
        /// </summary>
        private Storyboard RefreshDiagnosticsStoryboard = new Storyboard();


        // For rotating a sent shot success arrow
        private Storyboard successStoryboard = new Storyboard();
        private Task successRotationTask;
        /// <summary>
        /// Cancelled and replaced by each ShowSuccess call and cancelled by HideNotification and
        /// window closing, which ends the loop that alternates the success text.
        /// </summary>
        private CancellationTokenSource successRotationToken = new CancellationTokenSource();

        // For stopping diagnostic requests
        private CancellationTokenSource diagnosticsTaskToken = new CancellationTokenSource();

        // For stopping device searches
        private CancellationTokenSource searchDevicesToken = new CancellationTokenSource();

        // For getting the last state
        private State getLogLastState = State.Step3_Active;

        // For the Refresh Devices button that gets added onto the combo box properly
        // Ensure this doesn't get overridden w/ null when re-initing the combo box
        private Button deviceComboBoxRefreshItem;

        // Snaggered from the Resource xaml
        private Image RefreshDevicesImage = new Image
        {
            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets/revised-shot-quick-stats-refresh-2x.png", UriKind.Relative)),
            Name = "RefreshDevicesImage",
            Height = 16,
            IsHitTestVisible = false,
            Margin = new Thickness(5, 0, 5, 0)
        };

        // Snaggered from the Resource xaml
        // We're implementing this as a child (not placed in the xaml) so that we can nail down the exact positioning we want, without consideration for referencing UserControl weirdness
        private Image SendShotImage = new Image
        {
            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets/revised-shot-quick-stats-refresh-2x.png", UriKind.Relative)),
            Name = "SendShotImage",
            Height = 20,
            IsHitTestVisible = false,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            Margin = new Thickness(2, 0, 30, 0)
        };

        // Snaggered from the Resource xaml
        // Similar reasons as SendShotImage
        private readonly Image ErrorIcon = new Image
        {
            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets/error-icon-3x.png", UriKind.Relative)),
            Name = "ErrorIcon",
            Height = 29,
            IsHitTestVisible = false,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            Margin = new Thickness(7, 0, 7, 0)
        };

        /// <summary>
        /// Order matters: the default combo box items are built after InitializeComponent creates
        /// the named controls, and the visual-state helper receives the fully built window.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            InitDefaultComboBoxItems();
            // The shared termination event is handed to the proxy here, linking it to the wait in
            // MainWindow_Closing.
            cloudProxy = new PribevioCloudProxy(cloudProxyTermination, new HttpClient());
            visuals = new MainWindowVisualStates(this);
        }

        /// <summary>
        /// Spins an image forever by animating a new RotateTransform directly, one turn per 1.5 s;
        /// with no storyboard to stop it, the spin is taken off screen by removing the image, as
        /// RemoveSpinner does.
        /// </summary>
        private void RotateImage(Image img)
        {
            DoubleAnimation animation = new DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = new Duration(TimeSpan.FromMilliseconds(1500)),
                AutoReverse = false,
                RepeatBehavior = RepeatBehavior.Forever
            };

            // Configure the animation to target the object that is passed in
            img.RenderTransformOrigin = new Point(0.5, 0.5);
            // A fresh transform on each call replaces whatever transform the image had, so a
            // repeat call restarts the spin from 0 degrees.
            RotateTransform transform = new RotateTransform();
            img.RenderTransform = transform;
            transform.BeginAnimation(RotateTransform.AngleProperty, animation);
        }

        /// <summary>
        /// Same endless 1.5 s full-turn spin, but run through the given storyboard so the caller
        /// can stop it; returns the start time for EnsureWaitTime to measure against.
        /// </summary>
        private DateTimeOffset RotateImage(Image img, Storyboard sb)
        {
            // Create a storyboard to apply the animation.
            DoubleAnimation animation = new DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = new Duration(TimeSpan.FromMilliseconds(1500)),
                AutoReverse = false,
                RepeatBehavior = RepeatBehavior.Forever
            };

            // Configure the animation to target the object that is passed in
            img.RenderTransformOrigin = new Point(0.5, 0.5);
            img.RenderTransform = new RotateTransform();
            Storyboard.SetTarget(animation, img);
            // The path walks from the image's RenderTransform to the Angle of the RotateTransform
            // assigned just above, which is why the transform must be set before the storyboard
            // starts.
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));

            sb.Children.Add(animation);
            // The second argument makes the storyboard controllable, which the later Stop(this)
            // calls require.
            sb.Begin(this, true);

            return DateTimeOffset.Now;
        }

        /// <summary>
        /// Pads an operation so a spinner stays up for at least minWaitTimeMs. With 2000 ms and
        /// 1700 ms elapsed, 1700 &lt; 1800 so it waits the remaining 300 ms; with 1850 ms elapsed
        /// it does not wait at all, since gaps under 10% are skipped.
        /// </summary>
        private async Task EnsureWaitTime(DateTimeOffset startTime, int minWaitTimeMs, CancellationToken token)
        {
            var timeElapsed = DateTimeOffset.Now - startTime;

            // Only delay if we haven't stopped already
            if (timeElapsed < TimeSpan.FromMilliseconds(minWaitTimeMs * 0.9) && !token.IsCancellationRequested)
            {
                try
                {
                    // Waits only the remainder, and the token lets a cancellation end the wait
                    // early; the catch below swallows that so the caller still reaches its stop
                    // step.
                    await Task.Delay(TimeSpan.FromMilliseconds(minWaitTimeMs) - timeElapsed, token);
                }
                catch (OperationCanceledException)
                {
                    // Stopped early: the caller still stops its animation
                }
            }
        }

        /// <summary>
        /// Fetches devices from the proxy and rebuilds the device list while the refresh arrow
        /// spins for at least 2 s.
        /// </summary>
        private async Task SearchDevicesAsync()
        {
            // A new token source per search; EnsureWaitTime below uses it to end the padding delay
            // early if it is cancelled.
            this.searchDevicesToken = new CancellationTokenSource();

            // Dispatcher.Invoke with an async lambda returns that lambda's Task, so awaiting it
            // waits for the whole search, and the lambda starts on the UI thread where the
            // checkbox and storyboard may be touched.
            await Dispatcher.Invoke(async () =>
            {
                // The spinner starts before the proxy call so the arrow turns for the whole
                // search.
                var startTime = RotateImage(RefreshDevicesImage, RefreshDevicesStoryboard);

                // A null (indeterminate) checkbox counts as unchecked; the flag is read per
                // search, so toggling it affects the next refresh.
                var doFullDeviceSearch = SearchQuadsCb.IsChecked ?? false;
                availableDevices = await this.cloudProxy.FindHawkDevices(doFullDeviceSearch);

                // AddFoundDevicesToComboBox marshals back to the UI thread itself, so running it
                // on the thread pool still updates the combo box on the right thread.
                await Task.Run(AddFoundDevicesToComboBox);

                await EnsureWaitTime(startTime, 2000, searchDevicesToken.Token);
                
                // Stops the same storyboard that RotateImage started as controllable with this
                // window as owner.
                RefreshDevicesStoryboard.Stop(this);

            });
        }

        /// <summary>
        /// Rebuilds the device combo box from availableDevices: one item per device with model and
        /// connection icons, then the shared refresh button last. An empty result leaves only the
        /// refresh button.
        /// </summary>
        private void AddFoundDevicesToComboBox()
        {
            Dispatcher.Invoke(() =>
            {
                // Clearing drops the old refresh button too; it is added back at the end.
                DevicesComboBox.Items.Clear();

                foreach (var device in this.availableDevices)
                {
                    string connImg = "";
                    string modelImg = "";
                    string connType = "";

                    // Connection types other than Ethernet and USB leave the image path and label
                    // at their initial values.
                    if (device.ConnectionType == ConnectType.Ethernet)
                    {
                        connImg = "/Assets/ethernet-icon-3x.png";
                        connType = "Eth";
                    }
                    else if (device.ConnectionType == ConnectType.USB)
                    {
                        connImg = "/Assets/usb-icon-3x.png";
                        connType = "USB";
                    }

                    // Model check order: Hawk first, then PLM, and any other device falls through
                    // to the third icon.
                    if (device.IsHawkDevice())
                        modelImg = "/Assets/gc-hawk-icon-3x.png";
                    else if (device.IsPlmDevice())
                        modelImg = "/Assets/gc-3-icon.png";
                    else
                        modelImg = "/Assets/gc-quad-icon-3x.png";

                    // Keeps the DeviceInfo on the item so DevicesComboBox_SelectionChanged can
                    // recover it from the selection.
                    ComboBoxDeviceItem item = new ComboBoxDeviceItem
                    {
                        Device = device,
                        DeviceSerialNumber = device.Serial,
                        DeviceModelImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(modelImg, UriKind.Relative)),
                        DeviceConnectionImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(connImg, UriKind.Relative)),
                        ConnectionType = connType
                    };

                    DevicesComboBox.Items.Add(item);
                }
                // The same Button instance is re-added after each Clear, which is why it is
                // created once in InitDefaultComboBoxItems and kept in a field.
                DevicesComboBox.Items.Add(deviceComboBoxRefreshItem);
            });
        }

        // This function allows us to add an item to the combo box that indicates the select list can be refreshed
        private void InitDefaultComboBoxItems()
        {
            // Builds the refresh entry from a label plus the RefreshDevicesImage that
            // SearchDevicesAsync spins, so the arrow shown in the list is the one that rotates.
            StackPanel refreshPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };

            // The label ignores hit tests so clicks reach the button that contains it.
            refreshPanel.Children.Add(new Label
            {
                Content = "Refresh List",
                Style = TryFindResource("BasicText") as Style,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                IsHitTestVisible = false
            });
            refreshPanel.Children.Add(RefreshDevicesImage);

            deviceComboBoxRefreshItem = new Button
            {
                Content = new Border
                {
                    BorderThickness = new Thickness(0, 1, 0, 0),
                    Child = refreshPanel,
                    IsHitTestVisible = false
                },
                Style = TryFindResource("ComboBoxButton") as Style
            };
            // Clicking the entry triggers a device search; DevicesComboBox_SelectionChanged
            // separately treats selecting it as clearing the selection.
            deviceComboBoxRefreshItem.Click += RefreshDevices_Click;

            // Club entries reuse ComboBoxDeviceItem with the enum name stored in
            // DeviceSerialNumber; BuildShotInfo parses that name back with Enum.Parse, so the text
            // must stay an exact enum member name.
            var clubItems = new SendShotInfo.Club[] {
                SendShotInfo.Club.Driver,
                SendShotInfo.Club.Wood,
                SendShotInfo.Club.Hybrid,
                SendShotInfo.Club.Iron,
                SendShotInfo.Club.Wedge,
                SendShotInfo.Club.Putter
            };
            foreach (var club in clubItems)
            {
                ClubComboBox.Items.Add(new ComboBoxDeviceItem
                {
                    DeviceSerialNumber = club.ToString(),
                });
            }
        }

        // Error handling func to get the error in device user's face
        private void ShowError(string text)
        {
            // Replaces the banner content with the shared ErrorIcon and an ERROR-prefixed line.
            // Clearing first detaches the icon from its earlier place, since a WPF element can
            // have only one parent. Going through the dispatcher lets continuations running off
            // the UI thread call this.
            NotificationBorder.Dispatcher.Invoke(() =>
            {
                NotificationBorder.Style = FindResource("NotificationBorderStyleError") as Style;
                NotificationBar.Children.Clear();
                NotificationBar.Children.Add(ErrorIcon);

                var textBlock = new TextBlock();
                textBlock.Text = "ERROR: " + text;
                textBlock.Style = FindResource("ErrorMessageStyle") as Style;
                textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                NotificationBar.Children.Add(textBlock);

                // Guaranteed to fit per notification class
                textBlock.Width = 630;
            });

        }

        // New warning errors - this handles yellow warnings
        private void ShowWarning(string text)
        {
            // Same layout as ShowError, with the warning border style and a WARNING prefix; the
            // icon image instance is shared between both.
            NotificationBorder.Dispatcher.Invoke(() =>
            {
                NotificationBorder.Style = FindResource("NotificationBorderStyleWarning") as Style;
                NotificationBar.Children.Clear();
                NotificationBar.Children.Add(ErrorIcon);

                var textBlock = new TextBlock();
                textBlock.Text = "WARNING: " + text;
                textBlock.Style = FindResource("ErrorMessageStyle") as Style;
                textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                NotificationBar.Children.Add(textBlock);

                // Guaranteed to fit per notification class
                textBlock.Width = 630;
            });

        }
        
        // New notification system - helper function to show success messages
        private void ShowSuccess(string text, string secondaryText = null)
        {
            // With the 9-character prefix, text may be at most 61 characters before the
            // 70-character limit throws; a null secondaryText passes the check because the lifted
            // comparison with null is false.
            var primaryText = "SUCCESS! " + text;
           
            // If we try to jam too long a string through, the UI will probably look funny.
            if (primaryText.Length > 70 || (secondaryText?.Length > 70))
            {
                throw new ArgumentOutOfRangeException("Text is probably too long for the UI to display");
            }
            // Stop the rotation of an earlier success message
            successRotationToken.Cancel();
            // Cancelling first ends any earlier alternation loop before a new token is issued; the
            // lambda captures the local token, so later replacements of the field do not affect
            // this loop.
            successRotationToken = new CancellationTokenSource();
            CancellationToken rotation = successRotationToken.Token;
            NotificationBorder.Dispatcher.Invoke(() =>
            {
                NotificationBorder.Style = FindResource("NotificationBorderStyleSuccess") as Style;
                NotificationBar.Children.Clear();

                var textBlock = new TextBlock();
                textBlock.Text = primaryText;
                textBlock.Style = FindResource("SuccessMessageStyle") as Style;
                textBlock.Width = 630; // Guaranteed to fit per notification class
                NotificationBar.Children.Add(textBlock);

                // The alternation period is twice the proxy's current polling interval, read once
                // when the message is shown.
                int tickTimeMs = cloudProxy.CurrentPollingInterval;
                bool flipFlop = false;

                if (secondaryText != null)
                {
                    // Fire-and-forget loop whose only exit is the cancelled Task.Delay throwing
                    // OperationCanceledException. Because flipFlop starts false, the first tick
                    // rewrites the primary text: with a 500 ms interval the ticks fall every 1000
                    // ms, secondaryText first appears at 2000 ms, then the two swap every 1000 ms.
                    _ = Task.Run(async () => 
                    {
                        while (true)
                        {
                            await Task.Delay(tickTimeMs * 2, rotation);
                            textBlock.Dispatcher.Invoke(() => { 
                                textBlock.Text = flipFlop ? secondaryText : primaryText; 
                            });
                            flipFlop = !flipFlop;
                        }
                    });
                }
            });
        }

        // New notification overhaul - to hide the notification
        private void HideNotification()
        {
            // Cancels the success-text loop and only restyles the border; the bar's children stay
            // until the next Show call clears them.
            successRotationToken.Cancel();
            NotificationBorder.Dispatcher.Invoke(() =>
            {
                NotificationBorder.Style = FindResource("NotificationBorderInvisible") as Style;
            });
        }

        // Handles all UI changes and visual updates through State change
        private bool SafeAdvanceVisualState(State state)
        {
            Logger.Debug($"    UI: StateTransition: {visuals.CurrentState}-->{state}");

            try
            {
                // Any real state change clears the banner, so callers show errors or warnings
                // after the transition; moving to the current state again keeps the banner.
                if (visuals.CurrentState != state)
                {
                    HideNotification();
                }

                // Change the visual state
                Dispatcher.Invoke(() => { visuals.CurrentState = state; });
                // Returns true once the state is set; failures from the setter are logged, shown
                // and reported as false, though the callers here do not read the result.
                return true;
            }
            catch (Exception e)
            {
                Logger.Error($"    UI: Error transitioning states: {e.Message}");
                ShowError("Error transitioning states - Try again!");
            }

            return false;
        }

        // This function will call several other functions to get tons of diagnostics using Hdt WebSocket
        private async Task GetDiagnosticsAsync(bool validateDevice = false)
        {
            // Runs the diagnostics in a fixed order, filling one DiagnosticsText block per step.
            // Fatal problems throw to the catches below; internet, tech-support and validation
            // problems only set success to false and let later steps run.
            SafeAdvanceVisualState(State.Step2_Progress);

            // Replaced each run; HandleDisconnect cancels it, and its state decides at the end
            // whether the outcome is shown.
            diagnosticsTaskToken = new CancellationTokenSource();

            // Rotate the refresh button
            var startTime = RotateImage(RefreshDiagnosticsImage, RefreshDiagnosticsStoryboard);

            // This is used for success handling
            DiagnosticsText currentContainer = FwVersionContainer;
            bool success = true;
            string failureMsg = "Unknown Error Occurred";
            // Resets all blocks so values from an earlier pull are not left showing during this
            // one.
            visuals.UpdateAllDiagnosticsUnknown(BlockColors.BorderColorDefault);
            try
            {
                // These tasks are the only things we can ignore errors for
                var inetStatusTask = this.cloudProxy.GetInternetStatusAsync(diagnosticsTaskToken.Token);

                // VersionInfo request
                currentContainer = FwVersionContainer;
                var fwVersion = (await this.cloudProxy.GetVersionInfoAsync(diagnosticsTaskToken.Token))?.ToString();
                if (fwVersion == null) throw new NotConnectedException();
                if (fwVersion == "0.0.0.0") throw new Exception("Could not get version info");
                currentContainer.ContentText = fwVersion;
                visuals.SetDiagnosticTextColor(BlockColors.BlockColorActive, currentContainer);

                // Games request
                currentContainer = GamesContainer;
                // One games request supplies both the enabled modes and the current mode shown in
                // the next block, so no separate request is made for it.
                TrackingStatus trackingStatus = await this.cloudProxy.GetGamesAsync(diagnosticsTaskToken.Token);
                if (trackingStatus == null) throw new NotConnectedException();
                currentContainer.ContentText = String.Join(", ", trackingStatus.EnabledTrackingModes);
                visuals.SetDiagnosticTextColor(BlockColors.BlockColorActive, currentContainer);

                // CurrentGame request
                currentContainer = CurrentGameContainer;
                currentContainer.ContentText = trackingStatus.CurrentTrackingMode.ToString();
                visuals.SetDiagnosticTextColor(BlockColors.BlockColorActive, currentContainer);

                // StatusCodes request
                currentContainer = StatusCodesContainer;
                currentContainer.ContentText = await this.cloudProxy.GetStatusCodesAsync(diagnosticsTaskToken.Token);
                visuals.SetDiagnosticTextColor(BlockColors.BlockColorActive, currentContainer);

                // Hawk client side internet test, not essential
                currentContainer = InternetContainer;
                // Success shows OK, Unknown is reported as a ping timeout, and any other IPStatus
                // shows its enum name; the last two mark the run failed but do not throw.
                var inetStatus = await inetStatusTask;
                if (inetStatus == IPStatus.Success)
                {
                    currentContainer.ContentText = "OK";
                    visuals.SetDiagnosticTextColor(BlockColors.BlockColorActive, currentContainer);
                } 
                else if (inetStatus == IPStatus.Unknown)
                {
                    currentContainer.ContentText = "Ping timed out";
                    visuals.SetDiagnosticTextColor(BlockColors.BlockColorError, currentContainer);
                    success = false;
                    failureMsg = "Could not reach the Zenlanix Servers!";
                }
                else
                {
                    currentContainer.ContentText = inetStatus.ToString();
                    visuals.SetDiagnosticTextColor(BlockColors.BlockColorError, currentContainer);
                    success = false;
                    failureMsg = "Could not reach the Zenlanix Servers!";
                }

                // Shows a placeholder while the tech-support status is polled below.
                currentContainer = ConnectionContainer;

                currentContainer.ContentText = "Connecting...";

                // HttpStatusCode.Unused is treated as no answer yet from the proxy's tech-support
                // status.
                var initHttpStatus = this.cloudProxy.TechSupportStatus;

                int retries = 6;
                // Polls up to 6 more times, each waiting the polling interval plus 5 ms; with a
                // 500 ms interval that is at most 6 × 505 = 3030 ms. The post-decrement leaves
                // retries at -1 when the loop gives up.
                while (initHttpStatus == HttpStatusCode.Unused && retries-- > 0)
                {
                    await Task.Delay(this.cloudProxy.CurrentPollingInterval + 5, diagnosticsTaskToken.Token);
                    initHttpStatus = this.cloudProxy.TechSupportStatus;
                }

                // Any 2xx code counts as connected; for example 204 passes, while a status still
                // at Unused (306) lands in the error branch.
                if ((int)initHttpStatus >= 200 && (int)initHttpStatus <= 299)
                {
                    currentContainer.ContentText = "Connected to tech support";
                    visuals.SetDiagnosticTextColor(BlockColors.BlockColorActive, currentContainer);
                }
                else
                {
                    currentContainer.ContentText = $"Error {(int)initHttpStatus} encountered";
                    visuals.SetDiagnosticTextColor(BlockColors.BlockColorError, currentContainer);
                    success = false;
                    if (initHttpStatus == HttpStatusCode.NotFound)
                    {
                        failureMsg = "Could not find device on Tech Support server.";
                    }
                    else
                    {
                        failureMsg = "Connection to Tech Support unsuccessful!";
                    }
                }

                // Validation
                currentContainer = ValidationContainer;
                DeviceValidationStatus validationStatus;
                
                // Only an explicit refresh or a new connection revalidates; the banner click path
                // reuses the proxy's last validation result.
                if (validateDevice)
                {
                    validationStatus = await this.cloudProxy.ValidateAsync(diagnosticsTaskToken.Token);
                }
                // Use last validation status output
                else
                {
                    validationStatus = this.cloudProxy.GetLastValidationStatus();
                }

                currentContainer.ContentText = validationStatus.GetEnumMemberAttrValue();
                // Successful is colored active and any other value red, while the enum's default
                // value keeps the neutral color set at the start.
                switch (validationStatus)
                {
                    case DeviceValidationStatus.Successful:
                        visuals.SetDiagnosticTextColor(BlockColors.BlockColorActive, currentContainer);
                        break;
                    case default(DeviceValidationStatus):
                        break;
                    default:
                        visuals.SetDiagnosticTextColor(BlockColors.BlockColorError, currentContainer);
                        break;
                }
                
                // Used to indicate warnings
                this.visuals.ClubEnabled  = await this.cloudProxy.IsClubModeEnabledAsync(diagnosticsTaskToken.Token);

                // Used to indicate warnings
                isFsxRunning = Process.GetProcessesByName("FSX").Any();
            }
            // This error does occur and is handled specially since it really should be in the top bar
            catch (NotConnectedException)
            {
                // Marks every block as errored, since a missing connection invalidates all of
                // them.
                failureMsg = "Device Disconnected!";
                success = false;
                visuals.UpdateAllDiagnosticsUnknown(BlockColors.BlockColorError);
            }
            catch (PingException pe)
            {
                // Uses the inner exception's message as the banner text and flags both
                // network-related blocks.
                failureMsg = pe.InnerException.Message;
                success = false;
                InternetContainer.ContentText = "Ping Exception";
                ConnectionContainer.ContentText = "No Internet";
                visuals.SetDiagnosticTextColor(BlockColors.BlockColorError, ConnectionContainer);
                visuals.SetDiagnosticTextColor(BlockColors.BlockColorError, InternetContainer);
            }
            catch (OperationCanceledException)
            {
                // We want to ignore these, throwing them around everywhere
                // would be clunky, just don't handle
            }
            catch (Exception e)
            {
                // currentContainer still points at the step that threw, so only that block turns
                // red.
                visuals.SetDiagnosticTextColor(BlockColors.BlockColorError, currentContainer);
                failureMsg = e.Message;
                success = false;
            }

            // To smooth out animation, add in a delay if we finish early
            await EnsureWaitTime(startTime, 2000, diagnosticsTaskToken.Token);

            // Stopping after the padding keeps the spinner up for about 2 s or more, unless the
            // run was cancelled, in which case EnsureWaitTime returns at once.
            RefreshDiagnosticsStoryboard.Stop(this);

            // Only update visuals if we did not interrupt the diagnostic pull.
            // It's interrupted by hitting "cancel"
            if (!diagnosticsTaskToken.IsCancellationRequested)
            {
                // Cancelled runs leave the state alone, since the cancelling path such as
                // HandleDisconnect has already set it; otherwise the state change comes before
                // ShowError so the transition does not hide the error.
                if (success)
                {
                    SafeAdvanceVisualState(State.Step3_Active);
                }
                else
                {
                    SafeAdvanceVisualState(State.Step2_Error);
                    ShowError(failureMsg);
                    Logger.Debug($"    UI: ShowError: {failureMsg}");
                }
            }
        }

        // This function will build a shot info so that it may be encoded and sent to the device
        private SendShotInfo BuildShotInfo()
        {
            // Create the device info
            ComboBoxDeviceItem selectedClub = ClubComboBox.SelectedItem as ComboBoxDeviceItem;

            // Create the shot info
            SendShotInfo toSend = new SendShotInfo();

            // Takes the checked boxes from both groups; the switch maps each box's Name to a
            // problem flag, so a box added to the UI without a matching case throws in the default
            // branch.
            var checkedBoxes = from box in visuals.BallCheckBoxes.Union(visuals.ClubCheckBoxes)
                           where box.IsChecked ?? false
                           select box;

            var problemsChecked = new List<SendShotInfo.ProblemsChecked>();

            foreach (var box in checkedBoxes)
            {
                switch (box.Name)
                {
                    case "CB_Ball_Launch":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.BallLaunch);
                        break;
                    case "CB_Ball_Speed":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.BallSpeed);
                        break;
                    case "CB_Ball_Spin":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.BallSpin);
                        break;
                    case "CB_Ball_Elevation":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.BallElevation);
                        break;
                    case "CB_Ball_Azimuth":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.BallAzimuth);
                        break;
                    case "CB_Ball_Other":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.BallOther);
                        break;
                    case "CB_Club_Data":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.ClubData);
                        break;
                    case "CB_Club_Speed":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.ClubSpeed);
                        break;
                    case "CB_Club_Path":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.ClubPath);
                        break;
                    case "CB_Club_AoA":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.ClubAoA);
                        break;
                    case "CB_Club_LoftLie":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.ClubLoftLie);
                        break;
                    case "CB_Club_Face":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.ClubFace);
                        break;
                    case "CB_Club_Other":
                        problemsChecked.Add(SendShotInfo.ProblemsChecked.ClubOther);
                        break;
                    default:
                        throw new Exception("Someone updated the UI but not the Code!");
                }
            }

            // Zero checked boxes throws; SendShot_Click shows that message in the error banner.
            if (problemsChecked.Count == 0)
            {
                throw new InvalidOperationException("Please select at least one issue in Step 4.");
            }

            toSend.comments = CommentsBox.Text;
            // Parses the club name stored by InitDefaultComboBoxItems back into the enum.
            toSend.club = Enum.Parse<SendShotInfo.Club>(selectedClub.DeviceSerialNumber);
            // Shot type follows the club-mode flag that the last diagnostics pull set on the
            // visuals helper.
            toSend.shot_type = visuals.ClubEnabled ? (byte)SendShotInfo.ShotType.ClubShot : (byte)SendShotInfo.ShotType.BallShot;
            toSend.problems = problemsChecked;
            return toSend;
        }

        /// <summary>
        /// Unsubscribes itself first, pairing with the += done after each successful connection. It
        /// then cancels running diagnostics so their final state change is skipped, returns the UI
        /// to step 1, warns, clears the device and starts a fresh search.
        /// </summary>
        private async void HandleDisconnect(object sender, EventArgs e)
        {
            // Remove ourselves from the disconnect delegate
            cloudProxy.OnDisconnect -= HandleDisconnect;

            // Stop the diagnostics
            diagnosticsTaskToken.Cancel();

            // Update the visual state
            SafeAdvanceVisualState(State.Step1_Active);

            // Show them a warning that it's disconnected
            ShowWarning("Device was disconnected, please select a device again.");

            // Nobody is selected now
            selectedDevice = null;

            // Re-search for devices automatically
            await SearchDevicesAsync();
        }

        // Event Handlers - GUI Stuff
        private async void RefreshDevices_Click(object sender, RoutedEventArgs e)
        {
            // Also reached from the refresh entry inside the device list.
            await SearchDevicesAsync();
        }

        private async void RefreshDiagnostics_Click(object sender, RoutedEventArgs e)
        {
            // Auto cancels previous requests
            await GetDiagnosticsAsync(validateDevice: true);
        }

        private async void DevicesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // Any selection change resets to step 1 and drops the current device before deciding
            // what was picked.
            SafeAdvanceVisualState(State.Step1_Active);
            selectedDevice = null;
            // Picking the refresh entry or clearing the selection disconnects the proxy and leaves
            // nothing selected; a real device item is connected and, on success, diagnostics run
            // with validation.
            if (args.AddedItems.Count > 1)
            {
                ShowError($"Cannot Select {args.AddedItems.Count} devices!");
            }
            else if (args.AddedItems.Count == 0 || args.AddedItems[0] == deviceComboBoxRefreshItem)
            {
                // Reset back to no selection
                DevicesComboBox.SelectedIndex = -1;
                cloudProxy.Disconnect();
            }
            else
            {
                // The cast holds because the only other item type in this box, the refresh button,
                // is handled by the branch above.
                selectedDevice = ((ComboBoxDeviceItem)(args.AddedItems[0])).Device;

                var connSuccess = await cloudProxy.ConnectAsync(selectedDevice);
                if (connSuccess)
                {
                    // Setup the disconnect handler
                    cloudProxy.OnDisconnect += HandleDisconnect;

                    // Start off gathering diagnostics
                    await GetDiagnosticsAsync(validateDevice: true);
                }
                else
                {
                    // Clears the device again after a failed connect; no disconnect handler is
                    // attached in this branch.
                    selectedDevice = null;
                    ShowError("Connection failed");
                }
            }
        }

        private void ClubComboBox_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // Choosing a club moves to step 4; the warning comes after the transition so the
            // transition does not hide it.
            SafeAdvanceVisualState(State.Step4_Active);
            if (isFsxRunning)
            {
                ShowWarning($"Disconnect the {selectedDevice.Name} from FSX before sending shots.");
            }
        }

        private void ClubComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // Opening the club list steps back to step 3; closing it with a club already chosen
            // returns to step 4, since SelectionChanged does not fire when the same club is kept.
            SafeAdvanceVisualState(State.Step3_Active);
        }

        private void ClubComboBox_DropDownClosed(object sender, EventArgs e)
        {
            if (ClubComboBox.SelectedItem != null)
            {
                SafeAdvanceVisualState(State.Step4_Active);
                if (isFsxRunning)
                {
                    ShowWarning($"Disconnect the {selectedDevice.Name} from FSX before sending shots.");
                }
            }
        }

        /// <summary>
        /// Checks the connection type, swaps the button to a spinning Sending look, builds the
        /// report and sends it. Any exception from these steps, including BuildShotInfo's
        /// validation messages, removes the spinner and shows the message in the step 4 error
        /// state.
        /// </summary>
        private void SendShot_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                // Start the spinner right away
                SafeAdvanceVisualState(State.Step4_Progress);

                // Info:
                // Shot-saving is disabled for USB since the communication bandwidth
                // cannot support the OS communication itself, let alone shot saving.
                if (selectedDevice.ConnectionType == ConnectType.USB)
                {
                    // Thrown before the spinner image is added to the button.
                    throw new NotSupportedException("Shot Saving not supported over USB, try connecting via Ethernet.");
                }

                SendStackPanel.Children.Add(SendShotImage);
                SendLabel.Content = "Sending";
                SendLabel.Style = FindResource("SendingButtonText") as Style;
                RotateImage(SendShotImage);

                var toSend = BuildShotInfo();

                // Not awaited: OnSendShotComplete runs as a continuation when the send task ends,
                // faulted or not, and reaches the UI only through the dispatcher-based helpers.
                cloudProxy.SendShot(toSend).ContinueWith(OnSendShotComplete);
            }
            catch (Exception e)
            {
                // RemoveSpinner also runs when the failure came before the spinner was added.
                RemoveSpinner();
                SafeAdvanceVisualState(State.Step4_Error);
                ShowError(e.Message);
            }
        }

        // Called after sending the shot
        private void OnSendShotComplete(Task<ResponseCode> task)
        {
            // Starts as ERROR so a faulted task, whose Result throws, ends in the error branch.
            ResponseCode resp = ResponseCode.ERROR;
            string failureMsg = "In OnSendShotComplete: Unknown Error Ocurred";

            try
            {
                resp = task.Result;

                // failureMsg is only shown when resp is not OK, so the default case's text never
                // surfaces for a successful send.
                switch (resp)
                {
                    case ResponseCode.ACTION_TIMED_OUT:
                        failureMsg = "Save Shot timed out.";
                        break;
                    case ResponseCode.NOT_SUPPORTED:
                        failureMsg = selectedDevice.ConnectionType == ConnectType.USB ? "Shot Saving not supported over USB, try Ethernet" : "Shot Saving not supported on this Firmware";
                        break;
                    case ResponseCode.ERROR:
                        failureMsg = "Error saving shot - check logs for details";
                        break;
                    case ResponseCode.HTTP_ERROR:
                        failureMsg = "Error posting the shot to the Internet";
                        break;
                    default:
                        failureMsg = $"Request failed with code {resp}";
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Error($"    UI: OnSendShotComplete: {e.Message}");
                failureMsg = "Exception encountered while sending shot";
            }

            RemoveSpinner();
            
            // Success disables the send button; the secondary text points to the banner click
            // handled by Notification_MouseDown.
            if (resp == ResponseCode.OK)
            {
                SafeAdvanceVisualState(State.Step4_Success);
                SendButton.Dispatcher.Invoke(() =>
                {
                    SendButton.IsEnabled = false;

                });
                ShowSuccess("Your shot data has been sent to Zenlanix Sports.", "Click here to start over.");
            }
            else
            {
                SafeAdvanceVisualState(State.Step4_Error);
                ShowError(failureMsg);
            }
        }

        private void RemoveSpinner()
        {
            // Undoes the Sending look; removing the image takes the untracked spin from the
            // one-argument RotateImage off screen.
            SendStackPanel.Dispatcher.Invoke(() =>
            {
                SendStackPanel.Children.Remove(SendShotImage);
                SendLabel.Content = "Send Shot"; // Reset back to no sending
                SendLabel.Style = FindResource("SendButtonText") as Style;
            });
        }

        // Called when the user closes window
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Clean up the cloud proxy
            cloudProxy.Shutdown();
            // Stop the spinning
            successRotationToken.Cancel();
            // Wait for the cloud proxy to shutdown
            cloudProxyTermination.WaitOne();
        }

        // Make sure all the window elements are visible first, then populate device list
        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Visuals are laid out and the banner hidden before the proxy starts, and the first
            // search only runs after Start.
            visuals.Init();
            HideNotification();
            this.cloudProxy.Start();
            await SearchDevicesAsync();
        }

        /// <summary>
        /// The step header handlers have empty bodies, so clicking a step changes nothing.
        /// </summary>
        private void Step1_Click(object sender, MouseButtonEventArgs e)
        {
        }

        private void Step2_Click(object sender, MouseButtonEventArgs e)
        {
        }

        private void Step3_Click(object sender, MouseButtonEventArgs e)
        {
        }

        private void Step4_Click(object sender, MouseButtonEventArgs e)
        {
        }

        private async void Notification_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only in the success state does a banner click restart, rerunning diagnostics without
            // revalidating the device.
            if (visuals.CurrentState == State.Step4_Success)
            {
                await GetDiagnosticsAsync(validateDevice: false);
            }
        }

        private void SearchQuadsCb_Checked(object sender, RoutedEventArgs e)
        {
            // Shown on checking only; the option takes effect on the next device search.
            ShowWarning("Warning! Not all features are supported for GCQuads and GC3s.");
        }

        private void GetLogButton_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                // Saves the current state so OnSendLogComplete can return to it; if the USB check
                // below throws, the catch only shows the error and the state stays at
                // Step3_Progress.
                this.getLogLastState = this.visuals.CurrentState;
                SafeAdvanceVisualState(State.Step3_Progress);

                if (selectedDevice.ConnectionType == ConnectType.USB)
                {
                    throw new NotSupportedException("Get Log not supported over USB, try connecting via Ethernet.");
                }
                // This waiting message is later replaced by the success or error banner from
                // OnSendLogComplete.
                ShowWarning("Sending Log File, Please Wait. . .");
                // The continuation runs when the log send ends, faulted or not.
                cloudProxy.SendLog().ContinueWith(OnSendLogComplete);
            }
            catch (Exception e)
            {
                ShowError(e.Message);
            }
        }
        // Called after sending the log
        private void OnSendLogComplete(Task<ResponseCode> task)
        {
            try
            {
                // Return to state before sending a log
                SafeAdvanceVisualState(this.getLogLastState);

                // Reading Result on a faulted task throws, which the catch turns into an error
                // banner with the exception's message.
                if (task.Result == ResponseCode.OK)
                {
                    this.ShowSuccess("Sent Log Successfully");
                }
                else
                {
                    ShowError($"Trouble Getting Log: {task.Result}");
                }
            }
            catch (Exception e)
            {
                ShowError(e.Message);
                return;
            }
        }
    }
}
