/*
 * Settable key, serial key, name, email and date strings, with the date kept as text, plus
 * KeyToDefault.
 */
namespace Common.Dependency.Registry
{
    public interface IRegistryService
    {
        string Key { get; set; }

        string SerialKey { get; set; }

        string Name { get; set; }

        string Email { get; set; }

        string Date { get; set; }

        void KeyToDefault();
    }
}
