using System;

namespace Common.Primitives.Enums
{
  /// <summary>
  /// The direction of the secondary sort by terminal type. Disable is the default value.
  /// </summary>
  public enum TerminalSortTag
  {
    /// <summary>
    /// Sort Disable, Standard View
    /// </summary>
    Disable,

    /// <summary>
    /// Sort by Terminal Type (tag), Ascending
    /// </summary>
    Ascending,

    /// <summary>
    /// Sort by Terminal Type (tag), Descending
    /// </summary>
    Descending,
  }
}
