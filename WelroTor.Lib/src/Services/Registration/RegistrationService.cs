/*
 * Checks license keys either locally through a native library or online through a REST endpoint,
 * and builds a hardware identifier from the system drive's volume serial number. Both checks
 * reject a blank key or "UNREGISTERED" before any other work. Both log exceptions and return false
 * instead of throwing. The online check sends the hardware identifier along with the key.
 */
using System;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using Common.Constants;
using Common.Dependency;
using Common.Dependency.Registration;
using Common.Logger;
using Common.Localization;
using RestSharp;


namespace WelroTor.Lib.Services.Registration
{
    public class RegistrationService
        : IRegistrationService, ILocalizationNode
    {
        public bool CheckKey(string key, string licenseType = "fc4")
        {
            if (string.IsNullOrWhiteSpace(key) || key == "UNREGISTERED") return false;
           
            try {
                // IntPtr.Size is 8 in a 64-bit process, which must load the 64-bit library; both
                // imports bind the same CheckRegistrationKey entry point.
                return IntPtr.Size == 8 ? CheckRegistrationKey64(key, licenseType) : CheckRegistrationKey(key, licenseType);
            } catch (Exception e) {
                Logger.Error(LoggerTag.FC_Registration, e, "Registration key verification error");
                return false;
            }
        }

        public bool CheckKeyOnline(string key, string licenseType = "fc4")
        {
            if (string.IsNullOrWhiteSpace(key) || key == "UNREGISTERED") return false;
            // With the default license type, a key without the FC4 prefix fails without any
            // network call.
            if (licenseType == "fc4" && !key.StartsWith("FC4")) return false;

            try {
                var request = new RestRequest(string.Empty, Method.Post);
                request.AddJsonBody(new { key, licenseType, hardwareId = GetHardwareId() });
                var client = new RestClient(Const.GetLink[ConstLink.ApiLicenseCheck]);
                var responseTask =  client.ExecuteAsync(request);
                // Waits on the async request; only HTTP 200 counts as valid, and any other status
                // gives false.
                return responseTask.Result.StatusCode == HttpStatusCode.OK;
            } catch (Exception e) {
                Logger.Error(LoggerTag.FC_Registration, e, "Registration key verification error");
                return false;
            }
        }

        public string GetHardwareId()
        {
            try {
                // The first character of the machine's windir variable is the Windows drive
                // letter, for example "C" from "C:\Windows", which selects the logical disk to
                // query through WMI.
                var drive = Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine)?.Substring(0, 1);
                var disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + (drive) + ":\"");
                disk.Get();
                return disk["VolumeSerialNumber"].ToString()!;
            } catch (Exception e) {
                Logger.Error(LoggerTag.FC_Registration, e, "Could not get HDID");
            }
            // Reached only after a failure; the cast turns the localization item into a string.
            return (string)Unknown;
        }

        [DllImport("fcsys.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern bool CheckRegistrationKey(string key, string licenseType);
        
        [DllImport("fcsys64.dll", EntryPoint = "CheckRegistrationKey", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern bool CheckRegistrationKey64(string key, string licenseType);
        
        public static LocalizationItem Unknown = new LocalizationItem("Unknown", "Unknown");
    }
}
