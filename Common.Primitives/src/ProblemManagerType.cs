/*
 * Bit flags naming terminal checks, one bit each from 1 up to 1024, so any set of checks fits in
 * one value.
 */
using System;

namespace Common.Primitives.Enums
{
  [Flags]
  public enum ProblemManagerType
  {
    None = 0,
    ChartEa = 1 << 0,
    TerminalLaunched = 1 << 1,
    EaVersion = 1 << 2,
    TerminalPath = 1 << 3,
    MultipleEa = 1 << 4,
    AutoTradingDllEnabled = 1 << 5,
    CopyingOrders = 1 << 6,
    Settings = 1 << 7,
    CheckBrokerName = 1 << 8,
    CheckBasketSymbol = 1 << 9,
    CheckSymbolName = 1 << 10,
  }
}
