/*
 * Two arrow line styles: Solid, the zero default, or Dashed.
 */
namespace Common.Primitives.Enums
{
  public enum ArrowLineType
  {
    Solid,

    Dashed
  }
}
