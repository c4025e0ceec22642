/*
 * Parses a chart file in which window, indicator and object blocks, plus an expert block, sit
 * inside a chart block, and builds the Chart that GetChart returns. Read loads the whole file as
 * text and starts ProcessTag on the chart block. ProcessTag recurses into child tags and cuts each
 * child block out of its parent's text once handled, so the text left over is that parent's own
 * key=value parameters. Until Read runs, GetChart returns only the bare Chart made in the
 * constructor.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using MetaTrader.Lib.Data.ChartModels;

using WelroTor.Lib.Data.EA;

namespace MetaTrader.Lib.Services.Charts
{
    public class ChartReader : IDisposable
    {
        private readonly Stream stream;

        private readonly Chart chart;

        public ChartReader(string path)
        {
            // The file is opened here, so a missing or locked file fails at construction, and the
            // stream stays open until Read or Dispose.
            stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            chart = new Chart(path);
        }

        private static Hashtable FillHashtable(string content)
        {
            var ht = new Hashtable();

            // Each line of the form key=value becomes one entry. The key is lazy and stops at the
            // first '=', and trailing carriage returns are dropped, so "flags=1\r" gives key
            // "flags" and value "1". Lines without '=' are skipped, and a repeated key keeps its
            // last value.
            var regex = new Regex(@"^(?<ParamKey>.+?)=(?<ParamValue>.*?)\r*$", RegexOptions.Multiline);
            for (var match = regex.Match(content); match.Success; match = match.NextMatch())
            {
                ht[match.Groups["ParamKey"].Value] = match.Groups["ParamValue"].Value;
            }

            return ht;
        }

        private Hashtable GetExpertInputs(string tag, ref string source)
        {
            // The lazy Content group ends at the first closing tag of the same name, so blocks of
            // one name must not nest.
            string pattern = "<(" + tag + ")>(?<Content>.+?)" + @"</\1>";

            var matches = Regex.Matches(source, pattern, RegexOptions.Singleline);
            // With no inputs block the expert gets an empty table rather than null.
            if (matches.Count == 0)
            {
                return new Hashtable();
            }

            // Only the first inputs block is used. Removing it from the expert text keeps its
            // lines out of the expert's own parameter table.
            var match = matches[0];
            string content = match.Groups["Content"].Value;
            string processedTag = match.Groups[0].Value;

            var ht = FillHashtable(content);

            RemoveProcessedTag(ref source, processedTag);

            return ht;
        }

        private void ProcessTag(string tag, object parent, ref string source)
        {
            string pattern = "<(" + tag + ")>(?<Content>.+?)" + @"</\1>";

            // The match collection is built from the text as it stands when the loop starts, so
            // reassigning source inside the loop does not change which blocks are visited.
            foreach (Match match in Regex.Matches(source, pattern, RegexOptions.Singleline))
            {
                string content = match.Groups["Content"].Value;
                string processedTag = match.Groups[0].Value;

                switch (tag)
                {
                    case "chart":
                        ProcessTag("window", chart.Windows, ref content);
                        ProcessTag("expert", chart.Expert, ref content);

                        // By now the window and expert blocks have been cut from content, so only
                        // the chart's own lines are parsed here.
                        chart.Parameters = FillHashtable(content);
                        break;

                    case "window":
                        var window = new Window();
                        chart.Windows.Add(window);

                        ProcessTag("indicator", window, ref content);

                        // String.Replace removes every identical copy of this block from the
                        // parent's text, not only this one.
                        RemoveProcessedTag(ref source, processedTag);
                        // Indicator blocks were already cut from content by the recursive call
                        // above, so this keeps only the window's own text.
                        window.ParametersInString = content;
                        break;

                    case "indicator":
                        var indicator = new Indicator();
                        ((Window)parent).Indicators.Add(indicator);

                        ProcessTag("object", indicator, ref content);

                        RemoveProcessedTag(ref source, processedTag);
                        indicator.ParametersInString = content;
                        break;

                    case "object":
                        var objectt = new MetaTrader.Lib.Data.ChartModels.Object();
                        ((Indicator)parent).Objects.Add(objectt);

                        RemoveProcessedTag(ref source, processedTag);
                        // Object blocks have no children, so their whole content is kept as text.
                        objectt.ParametersInString = content;
                        break;

                    case "expert":
                        var inputs = GetExpertInputs("inputs", ref content);
                        var expert = Expert.GetSpecificExpert(FillHashtable(content), inputs);
                        chart.Expert = expert;

                        RemoveProcessedTag(ref source, processedTag);
                        break;
                }
            }
        }

        private static void RemoveProcessedTag(ref string source, string processedTag)
        {
            source = source.Replace(processedTag, string.Empty);
        }

        public void Read()
        {
            // Disposing the StreamReader also closes the underlying stream, so Read works once per
            // instance.
            using (var sr = new StreamReader(stream, Encoding.Default))
            {
                string source = sr.ReadToEnd();

                ProcessTag("chart", this, ref source);
            }
        }

        public Chart GetChart()
        {
            return chart;
        }

        public void Dispose()
        {
            stream?.Close();

            GC.SuppressFinalize(this);
        }
    }
}
