/*
 * Holds a named settings template that wraps one expert's data for saving as XML. IsDefault,
 * IsApplied and the interface view of the expert stay out of the file, and IsApplied raises change
 * notification through the base view model's Set.
 */
using System;
using Common.Dependency.Data;
using Common.Dependency.Templates;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert;
using WelroTor.Lib.UI;

namespace WelroTor.Lib.Services.Configs.SettingsTemplate
{
  [Serializable]
  public class SettingsTemplateConfig : BaseViewModel, ISettingsTemplateConfig
  {
    public string Name { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public bool IsDefault { get; set; }

    private bool _isApplied;

    [System.Xml.Serialization.XmlIgnore]
    public bool IsApplied
    {
      get => _isApplied;
      set => Set(ref _isApplied, value);
    }

    public ExpertData ExpertData {get; set;}

    [System.Xml.Serialization.XmlIgnore]
    public IExpertData IExpertData
    {
      get => ExpertData;
      set
      {
        // Only a concrete ExpertData or null can be stored, because the serialized property is
        // typed ExpertData. Any other IExpertData throws NotSupportedException.
        ExpertData = value switch
        {   
          null => null,
          ExpertData data => data,
          _ => throw new NotSupportedException($"{value.GetType()} is not {nameof(ExpertData)}")
        };
      }
    }

    public string Path { get; set; }

    public SettingsTemplateConfig()
    {
    }

    public SettingsTemplateConfig(string name, IExpertData expertData)
    {
      Name = name;
      IExpertData = expertData;
    }
  }
}
