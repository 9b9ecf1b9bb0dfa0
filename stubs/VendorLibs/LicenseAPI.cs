// STAND-IN for the vendor's LicenseAPI client library (the licence server client), which cannot be had here.
// Every validation and key exchange is refused, as the licence server would refuse an unknown app key;
// hexToBinary and parseJSON do their real work, since the jobs use them.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class LicenseAPI
{
    public bool DeviceKeyExchange(string deviceId, string plDeviceId, string json, ref string jsonResponse)
    {
        jsonResponse = "Refused: no licence server";
        return false;
    }

    public string PlmValidateDevice(string signatureToken, string sessionId)
    {
        throw new UnauthorizedAccessException("Refused: no licence server");
    }

    public string ValidateDevice(byte[] signature, string appKey, string deviceName)
    {
        return "";
    }

    public static byte[] hexToBinary(string hex)
    {
        return Convert.FromHexString(hex);
    }

    public static Dictionary<string, string> parseJSON(string json)
    {
        var result = new Dictionary<string, string>();
        foreach (var property in JObject.Parse(json).Properties())
        {
            result[property.Name] = property.Value.ToString();
        }
        return result;
    }
}
