/*
 * Five navigation button actions, for example fixing all errors or adding a source.
 */
namespace Common.Primitives.Enums
{
  public enum NavButtonType
  {
    FixAllErrors,
    ApplyAllSettings,
    RunAllTerminals,
    AddReceiver,
    AddSource
  }
}
