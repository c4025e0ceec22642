/*
 * Keeps the app-wide settings and saves or loads them as XML, either at the fixed app config path
 * or at a given path. The constructor takes the registration and registry services from Host, and
 * IsAppActivated uses both of them to check the stored keys. Deserialize reads a whole AppConfig
 * from the file and copies its values into this instance through InitConfig, so callers keep the
 * same object. A file that cannot be read is deleted. Each change of language is pushed to the
 * localization views by the language setter.
 */
using System;
using Common.Constants;
using Common.Dependency;
using Common.Dependency.Configs;
using Common.Dependency.Registration;
using Common.Localization;
using Common.Primitives.Enums;
using Common.Dependency.Registry;

namespace WelroTor.Lib.Services.Configs.App
{
  [Serializable]
  public class AppConfig : IAppConfig, ILocalizationNode
  {
    /// <summary>
    /// Both service fields are left out of XML. The constructor fills them from Host, and that
    /// constructor also runs when XmlSerializer builds the object it reads.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    private IRegistrationService _registrationService;
    [System.Xml.Serialization.XmlIgnore]
    private IRegistryService _registryService;

    public static Common.Localization.LocalizationItem Unregistered = new Common.Localization.LocalizationItem("UNREGISTERED", nameof(Unregistered));
    public bool IsAppActivated()
    {
      // The local check of SerialKey runs first, and the online check of Key runs only if it
      // passes, because && short-circuits. Any failure resets the stored key through KeyToDefault
      // before false is returned.
      bool result = _registrationService.CheckKey(_registryService.SerialKey, "fc4") && _registrationService.CheckKeyOnline(_registryService.Key, "fc4");
      if (!result)
      {
        _registryService.KeyToDefault();
      }
      return result;
    }

    private Language _language = Language.English;

    /// <summary>
    /// App UI language
    /// </summary>
    public Language Language
    {
      get => _language;
      set
      {
        // An unchanged value returns early, so the views are not refreshed. XmlSerializer and
        // InitConfig both go through this setter, so loading a config with a different language
        // updates the UI.
        if (_language == value)
        {
          return;
        }

        _language = value;
        LocalizationResource.UpdateView(value);
      }
    }

    /// <summary>
    /// Name for registration
    /// </summary>
    public string RegistrationName { get; set; }

    /// <summary>
    /// Email for registration
    /// </summary>
    public string RegistrationEmail { get; set; }

    /// <summary>
    /// Last path used for loading schema
    /// </summary>
    public string LastSchemaLoadPath { get; set; }

    /// <summary>
    /// Last update read from file
    /// </summary>
    public string BuildVersion { get; set; }

    /// <summary>
    /// Don't show the UPDATE AVAILABLE label
    /// </summary>
    public bool DontShowUpdate { get; set; }

    public bool DontShowSendLogsRestartInfoBox { get; set; }

    public AppConfig()
    {
      // Starts at the default scheme path. Deserialize may replace it with the saved path.
      LastSchemaLoadPath = Const.GetPath[ConstPath.DefaultSchemeConfig];
      _registrationService = Host.GetService<IRegistrationService>();
      _registryService = Host.GetService<IRegistryService>();
    }

    private void InitConfig(AppConfig other)
    {
      Language = other.Language;
      RegistrationEmail = other.RegistrationEmail;
      RegistrationName = other.RegistrationName;
      LastSchemaLoadPath = other.LastSchemaLoadPath;

      // A saved path that is empty, or that names a file which no longer exists, falls back to the
      // default scheme path; for example, a schema file deleted since the last run.
      if (string.IsNullOrEmpty(LastSchemaLoadPath) || !System.IO.File.Exists(LastSchemaLoadPath))
      {
        LastSchemaLoadPath = Const.GetPath[ConstPath.DefaultSchemeConfig];
      }
      BuildVersion = other.BuildVersion;
      DontShowUpdate = other.DontShowUpdate;
      DontShowSendLogsRestartInfoBox = other.DontShowSendLogsRestartInfoBox;
    }

    public void Serialize(string filePath = null)
    {
      // A null or empty filePath means the fixed app config path. Deserialize uses the same rule.
      if (string.IsNullOrEmpty(filePath))
      {
        filePath = Const.GetPath[ConstPath.AppConfig];
      }

      Extensions.TryAction(() =>
      {
        // The existing file is deleted before the StreamWriter creates it again with the
        // serialized object.
        if (System.IO.File.Exists(filePath))
        {
          System.IO.File.Delete(filePath);
        }

        using var streamWriter = new System.IO.StreamWriter(filePath);
        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(AppConfig));
        serializer.Serialize(streamWriter, this);
      });
    }

    public void Deserialize(string filePath = null)
    {
      if (string.IsNullOrEmpty(filePath))
      {
        filePath = Const.GetPath[ConstPath.AppConfig];
      }

      // A missing file is not an error; the instance keeps its constructor defaults.
      if (!System.IO.File.Exists(filePath))
      {
        return;
      }

      try
      {
        using var stream = new System.IO.StreamReader(filePath);
        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(AppConfig));

        // A root that is not an AppConfig leaves this instance unchanged.
        if (!(serializer.Deserialize(stream) is AppConfig schemaConfig))
        {
          return;
        }

        InitConfig(schemaConfig);
      }
      catch (Exception ex)
      {
        // A file that fails to load is deleted and the error is logged, so the next start finds no
        // file and keeps the defaults.
        System.IO.File.Delete(filePath);
        Common.Logger.Logger.Error(Common.Logger.LoggerTag.FC_Main, ex, "Error when Deserialize");
      }
    }
  }
}
