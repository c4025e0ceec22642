/*
 * Checks a registration key locally or online, both with the same default license type, and
 * returns a hardware id.
 */
namespace Common.Dependency.Registration
{
    public interface IRegistrationService
    {
        bool CheckKey(string key, string licenseType = "fc4");

        bool CheckKeyOnline(string key, string licenseType = "fc4");

        string GetHardwareId();
    }
}
