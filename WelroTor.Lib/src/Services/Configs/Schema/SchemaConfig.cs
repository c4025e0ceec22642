/*
 * Stores the copying scheme, a list of experts plus sort settings, as XML at a given path or at
 * the app config's last schema load path. Code works with the interface list
 * IExpertDataCollection. The concrete ExpertDataCollection is its serialized mirror: it is filled
 * from the interface list just before a full write and read back into it on load. A single expert
 * can be added, replaced or removed by editing its XML element in the saved file. When the file or
 * its list element is missing, that path falls back to a full rewrite. A load that the serializer
 * rejects deletes the file and shows a localized error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Common.Dependency;
using Common.Dependency.Configs;
using Common.Dependency.Data;
using Common.Localization;
using Common.Primitives.Enums;
using Common.Primitives.Structs;
using WelroTor.Lib.Data.Expert;

namespace WelroTor.Lib.Services.Configs.Schema
{
  [Serializable]
  public class SchemaConfig : ISchemaConfig, ILocalizationNode
  {
    /// <summary>
    /// XmlSerializer cannot write interface-typed members, so the concrete list below carries the
    /// data into the file.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public List<IExpertData> IExpertDataCollection { get; set; }

    public List<ExpertData> ExpertDataCollection { get; set; }

    public SortConfig SortConfig { get; set; }

    public SchemaConfig()
    {
      IExpertDataCollection = new List<IExpertData>();
    }

    /// <summary>
    /// A null or empty path resolves through Host to the app config's LastSchemaLoadPath. AppConfig
    /// resets that path to the default scheme path when the saved file is missing.
    /// </summary>
    public string PathValidate(string filePath)
    {
      if (!string.IsNullOrEmpty(filePath))
      {
        return filePath;
      }

      return Host.GetService<IConfigurationService>().AppConfig.LastSchemaLoadPath;
    }

    public void Serialize(List<IExpertData> expertDataCollection = null, string filePath = null)
    {
      // Passing a list replaces the working collection; passing null saves the current one again.
      if (expertDataCollection != null)
      {
        IExpertDataCollection = expertDataCollection;
      }

      // OfType drops every entry that is not a concrete ExpertData, so such experts are left out
      // of the file without an error.
      ExpertDataCollection = IExpertDataCollection
        .OfType<ExpertData>()
        .ToList();
      filePath = PathValidate(filePath);

      Extensions.TryAction(() =>
      {
        if (System.IO.File.Exists(filePath))
        {
          System.IO.File.Delete(filePath);
        }

        using var streamWriter = new System.IO.StreamWriter(filePath);
        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SchemaConfig));
        serializer.Serialize(streamWriter, this);
      });
    }

    public void Serialize(IExpertData expertData, SchemaSerializeMode mode = SchemaSerializeMode.AddOrUpdate, string filePath = null)
    {
      filePath = PathValidate(filePath);

      if (System.IO.File.Exists(filePath))
      {
        XElement xDocument;
        using (var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
        {
          xDocument = XElement.Load(fileStream);
        }

        var listElement = xDocument.Element(nameof(ExpertDataCollection));
        if (listElement != null)
        {
          // An expert is matched by comparing the text of its Guid child element with
          // expertData.Guid.ToString(). Elements without a Guid child never match.
          XElement item = listElement
            .Elements(nameof(ExpertData))
            .FirstOrDefault(e => e.Element(nameof(ExpertData.Guid))?.Value == expertData.Guid.ToString());
          // Only a concrete ExpertData can produce an XElement, so any other implementation throws
          // before anything is written.
          var data = expertData as ExpertData;
          if (data == null)
          {
            throw new NotSupportedException(expertData.GetType().FullName);
          }

          switch (mode)
          {
            case SchemaSerializeMode.AddOrUpdate:
              if (item != null)
              {
                item.ReplaceWith(data.GetXElement());
              }
              else
              {
                // New experts go to the front of the list element; for example, adding C to [A, B]
                // saves [C, A, B].
                listElement.AddFirst(data.GetXElement());
              }
              break;
            case SchemaSerializeMode.Remove:
              // Removing an expert that is not in the file leaves the list unchanged, but the file
              // is still saved.
              item?.Remove();
              break;
            default: throw new ArgumentOutOfRangeException(nameof(mode));
          }

          xDocument.Save(filePath);
          return;
        }
      }

      // With no file or no collection element, the file is rewritten: in Remove mode from the
      // working copy without this expert, otherwise holding only this expert.
      if (mode == SchemaSerializeMode.Remove)
      {
        IExpertDataCollection.RemoveAll(e => e.Guid == expertData.Guid);
        Serialize(null, filePath);
        return;
      }
      Serialize(new List<IExpertData> { expertData }, filePath);
    }

    /// <summary>
    /// Returns true only when the file exists and deserializes to a SchemaConfig. In that case the
    /// interface list and SortConfig are both replaced from it.
    /// </summary>
    public bool Deserialize(string filePath = null)
    {
      filePath = PathValidate(filePath);

      if (!System.IO.File.Exists(filePath))
      {
        return false;
      }

      try
      {
        using var stream = new System.IO.StreamReader(filePath);
        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SchemaConfig));

        if (!(serializer.Deserialize(stream) is SchemaConfig schemaConfig))
        {
          return false;
        }

        // Rebuilds the interface list from the deserialized concrete list. SortConfig is copied as
        // read.
        IExpertDataCollection = schemaConfig.ExpertDataCollection.OfType<IExpertData>().ToList();
        SortConfig = schemaConfig.SortConfig;
        return true;
      }
      catch (InvalidOperationException ex)
      {
        // XmlSerializer reports malformed or mismatched XML as InvalidOperationException. Only
        // that case deletes the file and asks the user to set up the scheme again; other errors
        // are logged and the file is kept.
        Common.Logger.Logger.Error(Common.Logger.LoggerTag.FC_Main, ex, Errors.Load.EnglishValue);
        System.IO.File.Delete(filePath);
        ShowLoadError();
        return false;
      }
      catch (Exception ex)
      {
        Common.Logger.Logger.Error(Common.Logger.LoggerTag.FC_Main, ex, "Error when Deserialize");
        return false;
      }
    }

    /// <summary>
    /// A method of its own, so that loading a scheme needs no window type until an error is shown.
    /// </summary>
    private static void ShowLoadError() => UI.Windows.Modal.ModalWindow.ShowInfo(Errors.Load);

    public class Errors : LocalizationNode
    {
      public static LocalizationItem Load = new LocalizationItem("Was not able to load copying scheme.\nPlease setup copying scheme again.", nameof(Load));
    }
  }
}
