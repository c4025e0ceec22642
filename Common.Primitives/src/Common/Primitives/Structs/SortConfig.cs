/*
 * Holds the sort settings of the source and receiver terminal lists, each a sort type plus an
 * ascending or descending tag order; the copy constructor copies another config field by field.
 */
using System;
 
using Common.Primitives.Enums;

namespace Common.Primitives.Structs
{
  [Serializable]
  public struct SortConfig
  {
    public TerminalSortType SourcesSortType;
    public TerminalSortTag SourcesSortTag;
    public TerminalSortType ReceiversSortType;
    public TerminalSortTag ReceiversSortTag;

    /// <summary>
    /// default(SortConfig) skips this constructor but still yields Disable, which is the zero value
    /// of both enums.
    /// </summary>
    public SortConfig()
    {
      SourcesSortType = TerminalSortType.Disable;
      SourcesSortTag = TerminalSortTag.Disable;
      ReceiversSortType = TerminalSortType.Disable;
      ReceiversSortTag = TerminalSortTag.Disable;
    }

    public SortConfig(SortConfig other)
    {
      SourcesSortType = TerminalSortType.Disable;
      SourcesSortTag = TerminalSortTag.Disable;
      ReceiversSortType = TerminalSortType.Disable;
      ReceiversSortTag = TerminalSortTag.Disable;

      SourcesSortType = other.SourcesSortType;
      SourcesSortTag = other.SourcesSortTag;
      ReceiversSortType = other.ReceiversSortType;
      ReceiversSortTag = other.ReceiversSortTag;
    }
  }
}
