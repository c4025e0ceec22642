/*
 * Three terminal platforms, with Mt4Terminal as the zero default value.
 */
namespace Common.Primitives.Enums
{
  public enum TradingPlatform
  {
    Mt4Terminal,
    Mt5Terminal,
    CTrader
  }
}
