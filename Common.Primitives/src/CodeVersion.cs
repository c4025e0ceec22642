/*
 * Five product editions, with Pro as the zero default value.
 */
namespace Common.Primitives.Enums
{
  public enum CodeVersion
  {
    Pro,
    Free,
    Server,
    Client,
    Multilicense
  }
}
