/*
 * Result of sending an email: success, failure or invalid input data.
 */
namespace Common.Primitives.Enums
{
  public enum SendEmailResult
  {
    Success,
    Fail,
    InvalidInputData
  }
}
