/*
 * Receiver kinds per platform, with MtReceiver as the zero default value.
 */
namespace Common.Primitives.Enums
{
  public enum ReceiverType
  {
    MtReceiver,
    CtReceiver
  }
}
