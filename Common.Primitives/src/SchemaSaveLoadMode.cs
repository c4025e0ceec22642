/*
 * Whether schemas are saved and loaded manually (0) or automatically (1).
 */
namespace Common.Primitives.Enums
{
  public enum SchemaSaveLoadMode
  {
    Manual = 0,
    Auto = 1
  }
}
