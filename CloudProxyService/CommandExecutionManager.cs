/*
 * Turns server commands into device-proxy calls and posts the serialized results back over HTTP.
 * The constructor fills a lookup keyed by upper-cased command names. ExecuteCommandAsync
 * upper-cases the incoming name, runs the matching handler under the caller's token, turns
 * exception types into response codes, and then posts the response to the client's base address
 * with the command name appended. Most handlers wrap synchronous proxy queries in Task.Run, while
 * log and shot retrieval turn device logging off and restore the previous mode in finally blocks.
 * Two unsolicited senders push shots and logs on their own, outside any server command, through
 * the same PostAsync path.
 */
using CloudProxyService.HdtWebStructures;
using CloudProxyService.Utilities;
using DeviceInterfaceLib;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Extensions;
using DeviceInterfaceLib.Structures;
using HDTConsole;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace CloudProxyService
{
    /// <summary>
    /// Executes commands through the device interface and returns the result
    /// </summary>
    class CommandExecutionManager
    {
        private PribevioDeviceProxy m_device_proxy;
        private HttpClient m_client;
        /// <summary>
        /// Keys are upper-cased command names, so matching ignores case; Add throws
        /// ArgumentException if two registered names differ only in case.
        /// </summary>
        private readonly Dictionary<string, Func<Command, DeviceInfo, Task<Response>>> handlers = new Dictionary<string, Func<Command, DeviceInfo, Task<Response>>>();

        public CommandExecutionManager(PribevioDeviceProxy device, HttpClient client)
        {
            m_device_proxy = device;
            m_client = client;
            handlers.Add(Commands.SendAllDeviceInfo.ToUpperInvariant(),     ExecuteSendAllDeviceInfo);
            handlers.Add(Commands.RebootDevice.ToUpperInvariant(),          ExecuteRebootDevice);
            handlers.Add(Commands.SendTrackMode.ToUpperInvariant(),         ExecuteSendTrackMode);
            handlers.Add(Commands.SendLogFile.ToUpperInvariant(),           ExecuteGetLogFileAsync);
            handlers.Add(Commands.SaveLastShot.ToUpperInvariant(),          ExecuteSaveShotAsync);
            handlers.Add(Commands.SendErrorCodes.ToUpperInvariant(),        ExecuteSendErrorCodes);
            handlers.Add(Commands.SendPicture.ToUpperInvariant(),           ExecuteSendPictureAsync);
            handlers.Add(Commands.SendEnvironmentInfo.ToUpperInvariant(),   ExecuteSendEnvironmentInfo);
            handlers.Add(Commands.SendLedCalData.ToUpperInvariant(),        ExecuteSendLedCalData);
            handlers.Add(Commands.SendDeviceDocket.ToUpperInvariant(),      ExecuteSendDeviceDocket);
            handlers.Add(Commands.TerminalExchange.ToUpperInvariant(),      ExecuteTerminalExchange);
        }

        #region Public methods

        /// <summary>
        /// Saves a shot and posts it to the SaveLastShot endpoint with no command attached. It
        /// returns HTTP_ERROR on a non-success status, otherwise the shot status, or ERROR when no
        /// shot data came back.
        /// </summary>
        public async Task<ResponseCode> SendShotUnsolicitedAsync(SendShotInfo ssi, DeviceInfo di)
        {
            SaveShotData shot = await SaveShotInternalAsync(ssi.shot_type);
            ssi.file = shot;
            Response resp = WebStructureBuilder.BuildResponse(null, di, ssi, shot?.status ?? ResponseCode.ERROR);
            string payload = JsonSerializer.Serialize(resp);
            // The token comes from a fresh source that nothing cancels, so only the HttpClient's
            // own timeout bounds this post.
            HttpResponseMessage response = await PostAsync(Commands.SaveLastShot, payload, new CancellationTokenSource().Token);
            if (!response.IsSuccessStatusCode)
            {
                Logger.Error($"Failed to post Last Shot with code {response.StatusCode}: {response.ReasonPhrase}");
                return ResponseCode.HTTP_ERROR;
            }
            return shot?.status ?? ResponseCode.ERROR;
        }

        /// <summary>
        /// Posts two logs in order, the scan log and then the HDT log, and the second is posted
        /// even if the first fails. A valid scan log is also written locally with an HHmmss_
        /// prefix. The first code wins unless it is OK: OK then HTTP_ERROR gives HTTP_ERROR, and
        /// ERROR then OK gives ERROR.
        /// </summary>
        public async Task<ResponseCode> SendLogsUnsolicitedAsync(DeviceInfo di)
        {
            LogFileData logfile = await GetLogFileInternalAsync((byte)LogfileType.ScanLogFile, di.Name + di.Serial);
            if (logfile.is_valid) { await Logger.WriteFileAsync($"{DateTime.Now.ToString("HHmmss_")}{logfile.file_name}", logfile.log_file); }
            ResponseCode retVal = await SendLogFileToServer(logfile, di);
            logfile = await GetLogFileInternalAsync((byte)LogfileType.HdtLogFile, di.Name + di.Serial);
            ResponseCode secondRetVal = await SendLogFileToServer(logfile, di);
            return retVal == ResponseCode.OK ? secondRetVal : retVal;
        }

        private async Task<ResponseCode> SendLogFileToServer(LogFileData logfile, DeviceInfo di)
        {
            Response resp = WebStructureBuilder.BuildResponse(null, di, logfile, logfile?.status ?? ResponseCode.ERROR);
            string payload = JsonSerializer.Serialize(resp);
            HttpResponseMessage response = await PostAsync(Commands.SendLogFile, payload, new CancellationTokenSource().Token);
            // The upload status is logged before success is checked, so failures show up in both
            // log lines.
            Logger.LogAndPrintLine("GETLOG: Finished uploading log with status " + response.StatusCode.ToString());
            if (!response.IsSuccessStatusCode)
            {
                Logger.Error($"Failed to post Device Log File with code {response.StatusCode}: {response.ReasonPhrase}");
                return ResponseCode.HTTP_ERROR;
            }
            return logfile?.status ?? ResponseCode.ERROR;
        }

        /// <summary>
        /// Executes the given command and posts a response to the server
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="token"></param>
        public async Task ExecuteCommandAsync(Command cmd, CancellationToken token)
        {
            // Upper-casing matches the keys built in the constructor, so any casing of a
            // registered name finds its handler.
            string cmdName = cmd.name.ToUpperInvariant();
            Logger.Debug(" CLOUD: Execute cmd " + cmd.name);
            DeviceInfo dev = m_device_proxy.DeviceInfo;
            Response resp = null;
            try
            {
                if (handlers.ContainsKey(cmdName))
                {
                    try
                    {
                        // The handler task is awaited through WithWaitCancellation with the
                        // caller's token, so cancellation can end the wait before the handler
                        // returns.
                        resp = await handlers[cmdName].Invoke(cmd, dev).WithWaitCancellation(token);
                    }
                    catch (AggregateException ex)
                    {
                        // Flatten unwraps nested AggregateExceptions. The throw leaves the loop at
                        // the first inner exception, so only that one reaches the typed catches
                        // below and picks the response code.
                        foreach (Exception e in ex.Flatten().InnerExceptions)
                        {
                            throw e;
                        }
                    }
                }
                else
                {
                    // An unknown command builds no response, so resp stays null and nothing is
                    // posted back.
                    Logger.Error("Got unsupported command from the server: " + cmd.name);
                }
            }
            catch (ArgumentNullException ex)
            {
                Logger.Error("Null Server param " + ex.ParamName);
                // Missing or out-of-range parameters are reported to the server as INVALID_PARAM
                // instead of being dropped.
                resp = cmd == null ? null : WebStructureBuilder.BuildResponse(cmd, dev, null, ResponseCode.INVALID_PARAM);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Logger.Error("Invalid Server param " + ex.ParamName);
                resp = cmd == null ? null : WebStructureBuilder.BuildResponse(cmd, dev, null, ResponseCode.INVALID_PARAM);
            }
            catch (NotSupportedException ex)
            {
                Logger.Error("Tried to execute unsupported message: " + ex.Message);
                // The catches run from most to least specific. A cancellation falls into the empty
                // OperationCanceledException catch before the general Exception catch can turn it
                // into an ERROR response.
                resp = cmd == null ? null : WebStructureBuilder.BuildResponse(cmd, dev, null, ResponseCode.NOT_SUPPORTED);
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                Logger.Error("ExecuteCommandAsync(" + cmd?.name +"): " + ex.Message);
                // Any other failure becomes a generic ERROR response, so the server still gets an
                // answer for the command.
                resp = cmd == null ? null : WebStructureBuilder.BuildResponse(cmd, dev, null, ResponseCode.ERROR);
            }

            // resp is null after an unknown command, a cancellation, or a null result from a
            // handler, and in those cases nothing is posted.
            if(resp != null)
            {
                string payload = JsonSerializer.Serialize(resp);
                // The endpoint uses the command name as received, not the upper-cased key.
                var response = await PostAsync(cmd.name, payload, token);
                if (!(response.IsSuccessStatusCode))
                {
                    // Unlike the unsolicited senders, a failed post here is thrown to the caller
                    // instead of being returned as a code.
                    throw new Exception($"POST failed with code {(int)response.StatusCode}: {response.ReasonPhrase}");
                }
            }
        }

        #endregion Public methods

        #region Private Functions

        /// <summary>
        /// Posts a json serialized payload to the server
        /// </summary>
        /// <param name="commandName" cref="Commands"></param>
        /// <param name="payload"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> PostAsync(string commandName, string payload, CancellationToken token)
        {
            // The path is appended as plain text: a base path of /api/ with name X gives /api/X,
            // but a base path of /api gives /apiX.
            UriBuilder builder = new UriBuilder(m_client.BaseAddress);
            builder.Path += commandName;
            return await m_client.PostAsync(builder.Uri, new StringContent(payload, Encoding.UTF8, "application/json"), token);
        }

        private async Task<Response> ExecuteSendAllDeviceInfo(Command cmd, DeviceInfo device)
        {
            
            // The blocking proxy queries run on the thread pool. Version info is read before Wi-Fi
            // status, and both are merged into one payload reported as OK.
            return await Task.Run(() =>
            {
            
                VersionData version = m_device_proxy.GetVersionInfo();
                WifiStatusData wifi = m_device_proxy.GetWifiStatus();
                AllDeviceInfo combined = WebStructureBuilder.BuildAllDeviceInfo(device, version, wifi);
                return WebStructureBuilder.BuildResponse(cmd, device, combined, ResponseCode.OK);
            });
        }

        private async Task<Response> ExecuteRebootDevice(Command cmd, DeviceInfo dev)
        {
            return await Task.Run(() =>
            {
                // The reset happens before the disconnect, and OK is returned without any check of
                // the device's outcome.
                m_device_proxy.ResetGcq();
                m_device_proxy.Disconnect();
                return WebStructureBuilder.BuildResponse(cmd, dev, null, ResponseCode.OK);
            });
        }

        private async Task<Response> ExecuteSendTrackMode(Command cmd, DeviceInfo dev)
        {
            return await Task.Run(() =>
            {
                TrackingStatus track_status = m_device_proxy.GetTrackMode();
                return WebStructureBuilder.BuildResponse(cmd, dev, track_status, ResponseCode.OK);
            });
        }

        private async Task<Response> ExecuteSendLedCalData(Command cmd, DeviceInfo dev)
        {
            return await Task.Run(() =>
            {
                // A null result from the proxy is replaced by a default LedCalData, and its
                // response_code then becomes the reply status.
                LedCalData cal_data = m_device_proxy.GetLedCalData() ?? new LedCalData();
                return WebStructureBuilder.BuildResponse(cmd, dev, cal_data, cal_data.response_code);
            });
        }

        private async Task<Response> ExecuteSendDeviceDocket(Command cmd, DeviceInfo dev)
        {
            return await Task.Run(() => {
                DeviceDocketData docket = m_device_proxy.GetDocket();
                // A null or invalid docket gives ERROR, but the docket (possibly null) is still
                // sent as the payload.
                ResponseCode resp_code = docket?.isValid == true ? ResponseCode.OK : ResponseCode.ERROR;
                return WebStructureBuilder.BuildResponse(cmd, dev, docket, resp_code);
            });
        }

        private async Task<Response> ExecuteSendEnvironmentInfo(Command cmd, DeviceInfo dev)
        {
            return await Task.Run(() =>
            {
                // Hawk devices skip the accelerometer read and get an empty AccelerometerData, and
                // the validity check below excuses them from accelerometer validity.
                AccelerometerData accel = dev.IsHawkDevice() ? new AccelerometerData() : m_device_proxy.GetAccelData(false);
                AltimeterData alt = m_device_proxy.GetAltData();
                int temp = m_device_proxy.GetTemperature();
                EnvironmentalData environmentalData = new EnvironmentalData() { accelerometer = accel, altimeter = alt, temperature = temp };
                // The result is OK only if the accelerometer passes (or the device is Hawk), the
                // altimeter is valid, and the temperature is not int.MinValue, which counts here
                // as a failed read. For example, a Hawk device with a valid altimeter at 25 gives
                // OK.
                var respCode = (dev.IsHawkDevice() || accel.IsDataValid) && alt.IsDataValid && temp != int.MinValue ? ResponseCode.OK : ResponseCode.ERROR;
                return WebStructureBuilder.BuildResponse(cmd, dev, environmentalData, respCode);
            });
        }

        private async Task<Response> ExecuteGetLogFileAsync(Command cmd, DeviceInfo dev)
        {
            // The log type comes from the command's parameters, and name plus serial identifies
            // the device's HDT log.
            byte file_to_get = CommandParamParser.GetLogFileParam(cmd);
            LogFileData logfile = await GetLogFileInternalAsync(file_to_get, dev.Name + dev.Serial);
            return WebStructureBuilder.BuildResponse(cmd, dev, logfile, logfile.status);
        }

        /// <summary>
        /// HDT logs are read through LogFileReader by device name. Every other type is fetched from
        /// the device with logging disabled, and the previous mode is restored in finally even if
        /// the fetch throws.
        /// </summary>
        private async Task<LogFileData> GetLogFileInternalAsync(byte file_to_get, string deviceName)
        {
            LogFileData retVal;
            if (file_to_get == (byte)LogfileType.HdtLogFile)
            {
                retVal = await LogFileReader.GetHdtLogFile(deviceName);
            }
            else
            {
                LogMode oldMode = m_device_proxy.EnsureLogDisabled();
                try
                {
                    retVal = await m_device_proxy.GetLogFileAsync(file_to_get);
                }
                finally
                {
                    m_device_proxy.RestoreLogMode(oldMode);
                }
            }
            return retVal;
        }

        private async Task<SaveShotData> SaveShotInternalAsync(byte shotType)
        {
            // The default lets the finally block restore a mode even when reading the current one
            // fails, in which case logging is left disabled and the save still goes ahead.
            LogMode oldMode = LogMode.LOG_MODE_DISABLED;
            try { oldMode = m_device_proxy.EnsureLogDisabled(); }
            catch (Exception ex)
            {
                Logger.LogLine("Exception getting log mode in preparation for shot saving. Ignoring the error and attempting anyways. Error Message: " + ex.Message);
            }
            SaveShotData retVal;
            try
            {
                retVal = await m_device_proxy.SaveLastShotAsync(shotType);
                // The local copy is named with day, hour, minute and second plus the extension:
                // 14:05:09 on the 3rd gives 03140509 followed by fileExt.
                if (retVal?.data != null) { await Logger.WriteFileAsync($"{DateTimeOffset.Now.ToString("ddHHmmss")}{retVal.fileExt}", retVal.data); }
            }
            finally
            {
                m_device_proxy.RestoreLogMode(oldMode);
            }
            // This may be null; callers turn that into ERROR.
            return retVal;
        }

        private async Task<Response> ExecuteSaveShotAsync(Command cmd, DeviceInfo dev)
        {
            SendShotInfo full_data = new SendShotInfo();
            full_data.shot_type = CommandParamParser.GetShotType(cmd);
            full_data.file = await SaveShotInternalAsync(full_data.shot_type);            
            ResponseCode resp_code = full_data.file?.status ?? ResponseCode.ERROR;
            // This fixed comment travels with every shot saved on server request.
            full_data.comments = "Requested By PRIBEVIO Office Server";            
            return WebStructureBuilder.BuildResponse(cmd, dev, full_data, resp_code);
        }
        private async Task<Response> ExecuteSendErrorCodes(Command cmd, DeviceInfo dev)
        {
            return await Task.Run(() =>
            {
                ErrorCodesData error_codes = m_device_proxy.GetErrorCodes();
                // Only a null result counts as failure; any returned ErrorCodesData is reported as
                // OK.
                ResponseCode resp_code = error_codes == null ? ResponseCode.ERROR : ResponseCode.OK;
                return WebStructureBuilder.BuildResponse(cmd, dev, error_codes, resp_code);
            });
        }

        private async Task<Response> ExecuteSendPictureAsync(Command cmd, DeviceInfo dev)
        {
            TakePictureParametersHawk parms = new TakePictureParametersHawk();
            parms.CamParams.Add(CommandParamParser.ParseSendPicParams(cmd));
            var pics = await m_device_proxy.GetPictureAsync(parms);
            // The starting code is ERROR if any pictures came back and NO_DATA_YET if none did.
            // The loop keeps only the last entry, so with two pictures the second is sent; if that
            // last entry is null, ERROR stays.
            ResponseCode resp_code = pics.Count > 0 ? ResponseCode.ERROR : ResponseCode.NO_DATA_YET;
            PictureData pic = null;
            foreach (var p in pics)
            {
                pic = p;
            }
            if (pic != null)
            {
                // The picture is converted to BMP before its status decides between OK and ERROR.
                pic.PictureDataTransformBmp();
                resp_code = pic.status == PictureData.PicStatus.GET_PICTURE_OK ? ResponseCode.OK : ResponseCode.ERROR;
            }
            return WebStructureBuilder.BuildResponse(cmd, dev, pic, resp_code);
        }
        
        private async Task<Response> ExecuteTerminalExchange(Command cmd, DeviceInfo dev)
        {
            return await Task.Run(() =>
            {
                // The command's terminal arguments run through ConsoleArgProcessor against the
                // same proxy. The captured console output is returned whether or not processing
                // succeeded, and only the boolean result chooses OK or ERROR.
                ConsoleArgProcessor argProcessor = new ConsoleArgProcessor(CommandParamParser.GetTerminalCmdArgs(cmd), m_device_proxy, false);
                ResponseCode responseCode = argProcessor.ProcessArgs(out string consoleOut, false) ? ResponseCode.OK : ResponseCode.ERROR;
                TerminalResponse resp = new TerminalResponse() { terminalResponse = consoleOut };
                return WebStructureBuilder.BuildResponse(cmd, dev, resp, responseCode);
            });
        }

        #endregion Private Functions
    }
}
