/*
 * Supported languages are English or Japanese, with None as the zero default.
 */
namespace Common.Primitives.Enums
{
  public enum Language
  {
    None,
    English,
    Japanese
  }
}
