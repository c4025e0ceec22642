/*
 * Keys for Const.GetLink, which holds one web address for every member; a member added without an
 * entry there makes its lookup throw KeyNotFoundException.
 */
namespace Common.Constants
{
    public enum ConstLink
    {
        WebSite,
        WelroTor4,
        Contacts,
        FileManual,
        Feedback,
        BuildNumber,
        ApiLogs,
        ApiUpdate,
        ApiUpdateCheck,
        ApiLicenseRegister,
        ApiLicenseCheck, 
        ApiTrialDate,
        FaqGeneral,
        FaqRegistration,
        FaqUsage,
        FaqTroubleshooting,
        ProblemsMailing,
        CtNotification
    }
}
