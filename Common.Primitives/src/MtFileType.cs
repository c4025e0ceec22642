/*
 * Nine file categories, with ExpertAdvisor as the zero default value.
 */
namespace Common.Primitives.Enums
{
  public enum MtFileType
  {
    ExpertAdvisor,
    Script,
    Indicator,
    Template,
    Preset,
    Library,
    OtherFiles,
    Images,
    Services
  }
}
