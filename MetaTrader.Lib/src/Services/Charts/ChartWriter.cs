/*
 * Serializes a Chart back into the tagged text layout that ChartReader parses. The chart element
 * holds its parameter lines, then each window with its indicators and their objects, then an
 * optional expert with a nested inputs element. Parameter text goes out through WriteRaw, so it is
 * written verbatim without XML escaping, while the line breaks between elements go through
 * WriteString. Write emits one chart per call to the stream given at construction, and Dispose
 * closes that stream whichever constructor supplied it.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using Common.Constants;
using Common.Logger;

using MetaTrader.Lib.Data.ChartModels;

namespace MetaTrader.Lib.Services.Charts
{
    public class ChartWriter : System.IDisposable
    {
        private readonly Stream stream;

        private ChartWriter()
        {
        }

        public ChartWriter(Stream stream) : this()
        {
            this.stream = stream;
        }

        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one, so the previous contents
        /// are gone as soon as the writer is constructed.
        /// </summary>
        public ChartWriter(string fileName)
            : this(new FileStream(fileName, FileMode.Create))
        {
        }

        public void Write(Chart chart)
        {
            // A null chart writes nothing, which leaves a file opened by the path constructor
            // empty.
            if (chart == null)
            {
                return;
            }

            Logger.Info(LoggerTag.MT_Utils, "Encoding for chart: " + Encoding.Default.BodyName);

            // No XML declaration is emitted, so the output starts directly with the chart element,
            // encoded with the system default code page as the reader expects.
            var settings = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                Encoding = Encoding.Default
            };

            // XmlWriterSettings leaves CloseOutput false, so disposing the XmlWriter flushes it
            // but keeps the stream open until Dispose.
            using (var xmlWriter = XmlWriter.Create(stream, settings))
            {
                xmlWriter.WriteStartElement("chart");

                WriteParamsAsXmlText(chart.Parameters, xmlWriter);

                foreach (var window in chart.Windows)
                {
                    xmlWriter.WriteStartElement("window");

                    WriteParamsAsXmlText(window.ParametersInString, xmlWriter);

                    foreach (var indicator in window.Indicators)
                    {
                        xmlWriter.WriteString(Env.NL);

                        xmlWriter.WriteStartElement("indicator");

                        WriteParamsAsXmlText(indicator.ParametersInString, xmlWriter);

                        foreach (var chartObject in indicator.Objects)
                        {
                            xmlWriter.WriteString(Env.NL);

                            xmlWriter.WriteStartElement("object");

                            WriteParamsAsXmlText(chartObject.ParametersInString, xmlWriter);

                            //End object
                            xmlWriter.WriteEndElement();

                            xmlWriter.WriteString(Env.NL);
                        }

                        //End indicator
                        xmlWriter.WriteEndElement();

                        xmlWriter.WriteString(Env.NL);
                    }

                    //End window
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteString(Env.NL);
                }

                // A chart without an expert produces no expert or inputs element at all.
                if (chart.Expert != null)
                {
                    xmlWriter.WriteString(Env.NL);

                    xmlWriter.WriteStartElement("expert");

                    WriteParamsAsXmlText(chart.Expert.Parameters, xmlWriter);

                    xmlWriter.WriteString(Env.NL);

                    xmlWriter.WriteStartElement("inputs");

                    WriteParamsAsXmlText(chart.Expert.Inputs, xmlWriter);

                    //End inputs
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteString(Env.NL);

                    //End expert
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteString(Env.NL);
                }

                xmlWriter.WriteString(Env.NL);

                //End chart
                xmlWriter.WriteEndElement();
            }
        }

        private static void WriteParamsAsXmlText(IDictionary hashtable, XmlWriter xmlWriter)
        {
            if (hashtable == null)
            {
                return;
            }

            string nl = Env.NL;

            xmlWriter.WriteString(nl);

            // These three keys are written first and in this order, even when absent from the
            // table, in which case the line has an empty value such as "flags=".
            xmlWriter.WriteRaw($"name={hashtable["name"]}{nl}");
            xmlWriter.WriteRaw($"window_num={hashtable["window_num"]}{nl}");
            xmlWriter.WriteRaw($"flags={hashtable["flags"]}{nl}");

            // Hashtable enumeration does not follow insertion order, so the remaining lines come
            // out in the table's internal order.
            foreach (string key in hashtable.Keys)
            {
                if (key == "name" || key == "window_num" || key == "flags")
                {
                    continue;
                }

                string value = hashtable[key].ToString();
                // Doubles are formatted with en-US "G" so the decimal separator is a point; 0.5
                // stays "0.5" instead of "0,5" under a comma culture.
                if (hashtable[key] is double vDouble)
                {
                    var ci = new CultureInfo("en-US");
                    value = vDouble.ToString("G", ci);
                }

                xmlWriter.WriteRaw($"{key}={value}{nl}");
            }
        }

        private static void WriteParamsAsXmlText(string parameters, XmlWriter xmlWriter)
        {
            // Parameter text already formatted, as kept by the reader, is written back unchanged.
            xmlWriter.WriteRaw(parameters);
        }

        public void Dispose()
        {
            stream?.Close();

            System.GC.SuppressFinalize(this);
        }
    }
}
