/*
 * Names each file the programs look up through Const.GetFile, where every member has an entry
 * holding a bare file name; Const.GetPath builds full paths from several of them.
 */
namespace Common.Constants
{
    public enum ConstFile
    {
        PreBuilder_EXE,
        WelroTor_EXE,
        Updater_EXE,
        Updater_TMP_EXE,
        AppConfig_XML,
        SchemeConfig_XML,
        SourceConfig_XML,
        ReceiverConfig_XML,
        Localization_JSON,
        Install_LOG,
        LogDatabase_DB,
        Logs_ZIP,
        AccountInfo_CSV,
        UserManual_PDF,
        Experts_INI,
        LastProfile_INI,
        Mt5Common_INI,
        Services_INI,
        FcDllLog_TXT,
        Origin_TXT,
        MtSourceEA_EX4,
        MtReceiverEA_EX4,
        MtSourceEA_EX5,
        MtReceiverEA_EX5,
        AllSymbols_EX5,
        AllSymbols_CSV,
        MtSourceEACpp_DLL,
        MtReceiverEACpp_DLL,
    }
}
