namespace Common.Primitives.Enums
{
  /// <summary>
  /// The overall status of a terminal. Unknown is the first and default value, used until a status
  /// has been determined.
  /// </summary>
  public enum StatusType
  {
    /// <summary>
    /// zatím není znám
    /// </summary>
    Unknown,

    /// <summary>
    /// neobsahuje žádné chyby
    /// </summary>
    Ok,

    /// <summary>
    /// obsahuje chybu
    /// </summary>
    Error,

    /// <summary>
    /// chyba kopírování v Expert Advisoru
    /// </summary>
    CopyError,

    /// <summary>
    /// An error in the terminal's path, kept apart from general errors.
    /// </summary>
    TerminalPathError,

    /// <summary>
    /// A terminal check found a problem that can be fixed.
    /// </summary>
    Problem,

    /// <summary>
    /// The terminal's settings are wrong (its path), which no fix here can correct.
    /// </summary>
    SettingsProblem,

    Warning
  }
}
