namespace Common.Primitives.Enums
{
  /// <summary>
  /// The main sort field for a terminal list. Disable is the default value and keeps the standard
  /// unsorted view.
  /// </summary>
  public enum TerminalSortType
  {
    /// <summary>
    /// Sort Disable, Standard View
    /// </summary>
    Disable, 

    /// <summary>
    /// Sort by Account Number
    /// </summary>
    AccountNumber,

    /// <summary>
    /// Sort by Terminal Name
    /// </summary>
    NameTerminal,

    /// <summary>
    /// Sort by Broker Name
    /// </summary>
    NameBroker,

    /// <summary>
    /// Sort by Account Name
    /// </summary>
    AccountName,

    /// <summary>
    /// Sort by date of installation
    /// </summary>
    InstallDate,

    /// <summary>
    /// Sort by frequency of use, count of deals
    /// </summary>
    FreqOfUseCountDeal,

    /// <summary>
    /// Sort by frequency of use, up time
    /// </summary>
    FreqOfUseUpTime,

    /// <summary>
    /// No sort type given: the sort type kept in the sort settings is used
    /// </summary>
    None
  }
}
