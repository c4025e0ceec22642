/*
 * Order operation codes are pinned to explicit values 0 to 15, so reordering members changes no
 * number.
 */
namespace Common.Primitives.Enums
{
  public enum OpType
  {
    Buy = 0,
    Sell = 1,
    SellStop = 2,
    SellLimit = 3,
    BuyStop = 4,
    BuyLimit = 5,
    Delete = 6,
    Modify = 7,
    ExecutedSell = 8,
    ExecutedBuy = 9,
    BuyPending = 10,
    SellPending = 11,
    CloseBy = 12,
    BuyStopLimit = 13,
    SellStopLimit = 14,
    Inactive = 15
  }
}
