/*
 * A terminal's data folder location: Root_Terminal, the zero default, or Roaming.
 */
namespace Common.Primitives.Enums
{
  public enum TerminalDataFolderType
  {
    Root_Terminal,
    Roaming
  }
}
