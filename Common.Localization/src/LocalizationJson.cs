/*
 * Keeps translations in memory, keyed by each item's default text. The dictionary starts from a
 * JSON manifest resource embedded in the executing assembly. Init copies a stored translation into
 * a new item, or registers the item itself as the node when no translation exists. Edit and Add
 * set a dirty flag, and Serialize writes the whole dictionary to the save path only when that flag
 * is set. A private helper can merge Japanese translations from an HTML table file.
 */
using Common.Constants;
using Common.Primitives.Enums;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using static Common.Constants.Const;

namespace Common.Localization
{
    public class LocalizationJson
    {
        private readonly Dictionary<string, LocalizationLanguages> _nodes;
        private readonly JsonSerializerOptions _options;
        private bool _needSave;

        public string FileLoad => GetPath[ConstPath.LocalizationLoad];
        public string FileSave => GetPath[ConstPath.LocalizationSave];

        public LocalizationJson()
        {
            // Deserialize returns null when the embedded resource is absent, so the store then
            // starts empty.
            _nodes = Deserialize() ?? new Dictionary<string, LocalizationLanguages>();
            _options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        }

        public void Init(LocalizationValues item)
        {
            // Items sharing the same default text share one node.
            string key = item.DefaultValue;
            if (_nodes.ContainsKey(key))
            {
                // These setters route through LocalizationValues.SetValue into Edit, which returns
                // early because the loaded node is a different object, so loading never marks the
                // store dirty.
                item.EnglishValue = _nodes[key].EnglishValue;
                item.JapaneseValue = _nodes[key].JapaneseValue;
            }
            else
                Add(item);
        }
        private void Add(LocalizationValues item)
        {
            // The item itself becomes the node, so later changes to it are what Serialize writes.
            _nodes.Add(item.DefaultValue, item);
            _needSave = true;
        }
        public void Edit(LocalizationValues item, Language lang = Language.None)
        {
            string key = item.DefaultValue;
            // Only the item that is itself the stored node can mark the store dirty; copies filled
            // from loaded nodes return here.
            if (item != _nodes[key])
            {
                return;
            }
            // The node is the item itself, which already holds the new text: writing it back
            // through the node's setter would call Edit again without end.
            if (_nodes.ContainsKey(key))
            {
                _needSave = true;
            }
            else
            {
                Add(item);
            }
        }


        public void Serialize()
        {
            // Nothing was added or edited since startup, so the file is left as it is.
            if (!_needSave) return;
            if (File.Exists(FileSave))
                File.Delete(FileSave);

            using (FileStream fs = new FileStream(FileSave, FileMode.Create))
            using (StreamWriter writer = new StreamWriter(fs))
                writer.Write(JsonSerializer.Serialize(_nodes, _options));
        }
        public Dictionary<string, LocalizationLanguages> Deserialize()
        {
            // FileLoad is used as a manifest resource name, and a missing resource gives a null
            // stream.
            using (var fs = Assembly.GetExecutingAssembly().GetManifestResourceStream(FileLoad))
                return fs == null ? null : JsonSerializer.Deserialize<Dictionary<string, LocalizationLanguages>>(fs);
        }

        /// <summary>
        /// Reads each table row of the HTML file, taking its first cell as the English key and its
        /// second as the Japanese text. It updates matching nodes and writes unmatched rows,
        /// tab-separated, to the error file. It then deletes the HTML file so it is applied once.
        /// </summary>
        private Dictionary<string, LocalizationLanguages> UpdateTranslateFromHTML(Dictionary<string, LocalizationLanguages> dic)
        {
            string file = Path.Combine(AppPath, "LocalizationUpdate.html");
            string fileErr = Path.Combine(AppPath, "LocalizationUpdateErrors.txt");
            // Without the HTML file the dictionary is returned untouched and no error file is
            // created.
            if (!File.Exists(file)) return dic;

            string en = string.Empty, jp = string.Empty;
            bool inTR = false, isEN = false, isJP = false, concatStrings = false;
            using (FileStream fs = new FileStream(fileErr, FileMode.Create, FileAccess.Write))
            using (StreamWriter writerErr = new StreamWriter(fs))
                foreach (var l in File.ReadLines(file))
                {
                    // Inside a row, only cell lines are parsed, or lines that continue a cell left
                    // open.
                    if (inTR && (l.Contains("<td") || concatStrings))
                    {
                        // A cell line without "</td>" keeps the cell open. Such lines are skipped
                        // until one contains "</td>" or "<div", which is then parsed.
                        concatStrings = !l.Contains("</td>");
                        if (concatStrings && !l.Contains("<div")) continue;
                        concatStrings = false;
                        // The first parsed cell sets en and the second sets jp; any further cells
                        // in the row are ignored.
                        if (!isEN)
                            en = ParseLine(ref isEN, l);
                        else if (!isJP)
                            jp = ParseLine(ref isJP, l);
                    }
                    else if (l.Contains("<tr"))
                        inTR = true;
                    else if (l.Contains("</tr>"))
                    {
                        if (dic.ContainsKey(en))
                            dic[en].JapaneseValue = jp;
                        else
                            writerErr.WriteLine(en + "\t" + jp);
                        // Resets the state at each row end, so the next row starts with empty
                        // keys.
                        ClearParser();
                    }
                }
            File.Delete(file);

            _needSave = true;
            return dic;

            string ParseLine(ref bool b, string l)
            {
                b = true;
                // The value lies between the first '>' and the last '<'. For example, in
                // "<td>Open</td>" the start index is 4 and the length is 8 - 4 = 4, which gives
                // "Open".
                int startIndex = l.IndexOf('>') + 1;
                int valueLength = l.LastIndexOf('<') - startIndex;
                if (valueLength < 1)
                {
                    // An empty cell returns the current English text, so an empty Japanese cell
                    // copies the English one.
                    if (l.Contains("<td></td>"))
                        return en;
                    throw new System.InvalidOperationException("There should be no line breaks in the file! (set vscode line length more)");
                }
                // Both quote entities become single quotes.
                return l.Substring(startIndex, valueLength).Replace("&quot;", "'").Replace("&#39;", "'");
            }
            void ClearParser()
            {
                inTR = isEN = isJP = false;
                en = jp = string.Empty;
            }
        }

    }
}
