/*
 * Extends ILocalizationNode with a change handler plus attach and detach methods.
 */
namespace Common.Localization
{
    public interface ILocalizationChangeEventSupport : ILocalizationNode
    {
        void LocalizationChangeHandler();
        void AttachLocalizationEvent();
        void DetachLocalizationEvent();
    }
}
