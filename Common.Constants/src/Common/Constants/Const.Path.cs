/*
 * Keys for Const.GetPath. Most members map to absolute locations, but the profile and
 * common-config entries are relative, and the localization-load and registry entries are not file
 * paths.
 */
namespace Common.Constants
{
    public enum ConstPath
    {
        WelroTorExe,
        AllConfigs,
        AppConfig,
        DefaultSchemeConfig,
        AppFiles,
        LocalizationSave,
        LocalizationLoad,
        Registry,
        Experts,
        UserManual,
        Templates,
        Files,
        Logs,
        LogsTemp,
        FcDllLog,
        InstallLog,
        UpdateLog,
        LogDatabase,
        AllSymbols,
        AppData,
        MetaQuote,
        Mt4Profiles,
        Mt5Profiles,
        Mt5ConfigCommon,
        CopierFolder,
        CtLogs
    }
}
