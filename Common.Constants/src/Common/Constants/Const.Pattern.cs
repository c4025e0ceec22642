/*
 * Keys for Const.GetPattern: three log file paths and one line template.
 */
namespace Common.Constants
{
    public enum ConstPatterns
    {
        LogCopier,
        LogPreBuilder,
        LogPreUpdater,
        LogTemplate,
    }
}
