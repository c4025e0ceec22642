using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Common.Constants;
using Common.Dependency.Data;
using Common.Dependency.Templates;
using Common.Logger;
using Common.Primitives.Enums;

namespace WelroTor.Lib.Services.Configs.SettingsTemplate
{
  public class SettingsTemplateService : ISettingsTemplateService
  {
    static SettingsTemplateService()
    {
      CheckFolder();
    }

    public static void CheckFolder()
    {
      Utils.CreateDirIfNotExist(Const.GetPath[ConstPath.Templates]);
    }

    public string TemplateFolderPath => Const.GetPath[ConstPath.Templates];

    public void DeleteTemplateFile(string templateName, TradingPlatform platform, EaType expertType)
    {
      string fileName = Path.Combine(TemplateFolderPath, $"{templateName}_{PlatformStringify(platform)}_{expertType}.xml");
      if (File.Exists(fileName))
      {
        File.Delete(fileName);
      }
    }

    /// <summary>
    /// Filtering templates by trading platform and expert type
    /// </summary>
    public List<ISettingsTemplateConfig> GetTemplateByType(TradingPlatform platform, EaType expertType)
    => GetAllTemplate()
      .Where(t =>
      {
        bool tp = platform switch
        {
          TradingPlatform.CTrader => t.IExpertData.TradingPlatform == TradingPlatform.CTrader,
          TradingPlatform.Mt4Terminal           => t.IExpertData.TradingPlatform <= TradingPlatform.Mt5Terminal,
          TradingPlatform.Mt5Terminal           => t.IExpertData.TradingPlatform <= TradingPlatform.Mt5Terminal,
          _                             => false
        };

        bool et = expertType == t.IExpertData.EaType;

        if (tp && et)
        {
          t.IExpertData.TradingPlatform = platform;
        }

        return tp && et;
      })
      .ToList();

    public List<ISettingsTemplateConfig> GetAllTemplate()
    {
      var templates = new List<ISettingsTemplateConfig>();

#if !DEBUG
      if (!Directory.Exists(TemplateFolderPath))
      {
        return templates;
      }

      string[] files = Directory.GetFiles(TemplateFolderPath, "*.xml", SearchOption.TopDirectoryOnly);

      foreach (string file in files)
      {
        try
        {
          SettingsTemplateConfig template;
          using (var stream = new StreamReader(file))
          {
            var serializer = new XmlSerializer(typeof(SettingsTemplateConfig));
            template = (SettingsTemplateConfig)serializer.Deserialize(stream);
          }

          string correctPath = Path.Combine(TemplateFolderPath, $"{template.Name}_{PlatformStringify(template.IExpertData.TradingPlatform)}_{template.IExpertData.EaType}.xml");
          if (file != correctPath)
          {
            File.Move(file, correctPath);
            template.Path = correctPath;
          }
          else
          {
            template.Path = file;
          }

          templates.Add(template);
        }
        catch (Exception ex)
        {
          Logger.Info(LoggerTag.FC_Main, $"Template download error directory path : {TemplateFolderPath} error: {ex.Message}");
        }
      }
#endif
      return templates;
    }

    /// <summary>
    /// Cast <see cref="TradingPlatform"/> to string
    /// </summary>
    private static string PlatformStringify(TradingPlatform platform)
    {
      string entryPlatform;

      switch (platform)
      {
        case TradingPlatform.CTrader:
          entryPlatform = TradingPlatform.CTrader.ToString();
          break;

        case TradingPlatform.Mt4Terminal:
          entryPlatform = TradingPlatform.Mt4Terminal.ToString().Replace("4", string.Empty);
          break;

        case TradingPlatform.Mt5Terminal:
          entryPlatform = TradingPlatform.Mt5Terminal.ToString().Replace("5", string.Empty);
          break;

        default:
          ThrowHelper.ThrowInvalidOperationException();
          // Dummy return, never called
          return null;
      }

      return entryPlatform;
    }

    public ISettingsTemplateConfig Save(string templateName, IExpertData expert)
    {
      ISettingsTemplateConfig template = new SettingsTemplateConfig(templateName, Emptify(expert));

      Utils.CreateDirIfNotExist(TemplateFolderPath);

      // Save a serialized configuration
      string filePath = Path.Combine(TemplateFolderPath, $"{templateName}_{PlatformStringify(expert.TradingPlatform)}_{expert.EaType}.xml");

      if (File.Exists(filePath))
      {
        File.Delete(filePath);
      }

      Extensions.TryAction(() =>
      {
        using var streamWriter = new System.IO.StreamWriter(filePath);
        var serializer = new XmlSerializer(typeof(SettingsTemplateConfig));
        serializer.Serialize(streamWriter, template);
      }, "Error save template");

      return template;
    }

    /// <summary>
    /// Clear from personal settings expert
    /// </summary>
    /// <returns>Cleared from personal settings expert</returns>
    public IExpertData Emptify(IExpertData expert)
    {
      IExpertData emptyExpert = expert.Clone();
      emptyExpert.NameInScheme = string.Empty;
      emptyExpert.Guid = Guid.Empty;

      return emptyExpert;
    }
  }
}
