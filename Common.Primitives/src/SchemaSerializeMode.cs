/*
 * Whether schema serialization adds or updates, or removes; AddOrUpdate is the default.
 */
namespace Common.Primitives.Enums
{
  public enum SchemaSerializeMode
  {
    AddOrUpdate,

    Remove
  }
}
