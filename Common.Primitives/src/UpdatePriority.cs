/*
 * Update priorities, each with a Description text; CriticalMinor's text is Critical.
 */
using System.ComponentModel;

namespace Common.Primitives.Enums
{
  public enum UpdatePriority
  {
    [Description("Major")]
    Major,
    [Description("Minor")]
    Minor,
    [Description("Critical")]
    CriticalMinor,
    [Description("Unknown")]
    Unknown
  }
}
