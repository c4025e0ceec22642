/*
 * Three wait-for-close modes, with None as the zero default value.
 */
namespace Common.Primitives.Enums
{
  public enum WaitForCloseTypes
  {
    None,
    Master,
    BreakEven
  }
}
