/*
 * Expert status kinds: Ok, the zero default, then Error or Notification.
 */
namespace Common.Primitives.Enums
{
  public enum StatusExpertType
  {
    Ok,
    Error,
    Notification,
  }
}
