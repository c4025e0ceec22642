/*
 * Two platform families, with MetaTrader as the zero default value.
 */
namespace Common.Primitives.Enums
{
  public enum PlatformType
  {
    MetaTrader,
    CTrader
  }
}
