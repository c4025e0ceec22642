namespace Common.Localization
{
    /// <summary>
    /// Marks a class that holds localization items, so LocalizationNode.SearchItem looks into it.
    /// </summary>
    public interface ILocalizationNode
    {
    }
}
