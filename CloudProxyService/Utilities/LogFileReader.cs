/*
 * Builds a downloadable HDT log by joining up to five files from the logger's directory, with a
 * banner after each one, and encoding the result as UTF-8. The result always comes back as data;
 * any exception is reported only through status ERROR.
 */
using DeviceInterfaceLib;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CloudProxyService.Utilities
{
    public static class LogFileReader
    {

        public static async Task<LogFileData> GetHdtLogFile(string name)
        {
            LogFileData data = new LogFileData();
            try
            {
                var fileNames = Directory.EnumerateFiles(Logger.Path());
                StringBuilder combinedLog = new StringBuilder();
                // Takes the last five files in the order EnumerateFiles yields them; with 8 files
                // that is the 4th to the 8th, and with 3 files it is all three.
                var logFiles = fileNames.TakeLast(Math.Min(5, fileNames.Count()));
                foreach(var fileName in logFiles)
                {
                    using (StreamReader fin = new StreamReader(fileName))
                    {
                        combinedLog.Append(await fin.ReadToEndAsync());
                       combinedLog.Append("\n\n\n***************************************************\n" +
                                            "END OF FILE\n" +
                                           "***************************************************\n\n\n");
                    }
                }
                data.log_file = Encoding.UTF8.GetBytes(combinedLog.ToString());
                // The name combines the caller's prefix with the local time to the minute, in the
                // form name_HDT_yyyyMMdd_HHmm.txt.
                data.file_name = $"{name}_HDT_{DateTime.Now:yyyyMMdd_HHmm}.txt";
                data.is_valid = true;
                data.status = ResponseCode.OK;
            }catch
            {
                // On failure is_valid is left at whatever LogFileData starts with, and log_file
                // and file_name are not set here.
                data.status = ResponseCode.ERROR;
            }
            return data;
        }
    }
}
