/*
 * Source and receiver kinds per platform, with None as the zero default.
 */
namespace Common.Primitives.Enums
{
  public enum EaType
  {
    None,
    MtSource,
    MtReceiver,
    CtSource,
    CtReceiver
  }
}
