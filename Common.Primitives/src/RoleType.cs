/*
 * Source or receiver role, with None as the zero default for no role.
 */
namespace Common.Primitives.Enums
{
  public enum RoleType
  {
    None,
    Source,
    Receiver
  }
}
