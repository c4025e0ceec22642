/*
 * Exposes registration fields as string values stored under one registry key. CallerMemberName
 * passes each property's own name as the value name, so renaming a property changes which registry
 * value it reads and writes.
 */
using System.Runtime.CompilerServices;
using Common.Constants;
using Common.Dependency.Registry;


namespace WelroTor.Lib.Services.Registry
{
    public class RegistryService
        : IRegistryService
    {
        public string Key { get => GetValue(); set => SetValue(value); }
        public string SerialKey { get => GetValue(); set => SetValue(value); }
        public string Name { get => GetValue(); set => SetValue(value); }
        public string Email { get => GetValue(); set => SetValue(value); }
        public string Date { get => GetValue(); set => SetValue(value); }
        
        
        public void KeyToDefault() => SerialKey = "UNREGISTERED";

        /// <summary>
        /// A missing value reads as an empty string; Registry.GetValue gives null when the key
        /// itself is absent.
        /// </summary>
        private static string GetValue([CallerMemberName] string propertyName = null!) =>
            (string) Microsoft.Win32.Registry.GetValue(Const.GetPath[ConstPath.Registry], propertyName, string.Empty);
        
        private static void SetValue(string value, [CallerMemberName] string propertyName = null!) =>
            Microsoft.Win32.Registry.SetValue(Const.GetPath[ConstPath.Registry], propertyName, value);
    }
}
