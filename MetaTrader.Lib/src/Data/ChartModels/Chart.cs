/*
 * Models a chart as a Hashtable of parameters, a list of windows and an optional expert, bound to
 * a file path given at construction. SaveChartToDisk makes sure the folder for Path exists and
 * then hands the whole object to ChartWriter, which does the actual serialization. InitData is
 * separate from any instance and returns a complete text template for a new chart with the given
 * symbol and expert. Symbol is a view over the "symbol" key of Parameters, so it shares state with
 * whatever fills that table.
 */
namespace MetaTrader.Lib.Data.ChartModels;

using System.Collections;
using System.Collections.ObjectModel;
using System.Text;

using Common.Constants;

using WelroTor.Lib;
using WelroTor.Lib.Data.EA;

using MetaTrader.Lib.Services.Charts;

using Utils = WelroTor.Lib.Utils;

public class Chart
{
    public Hashtable Parameters { get; set; }

    public Collection<Window> Windows { get; set; }

    public Expert? Expert { get; set; }

    public string? Symbol
    {
        // A missing key yields null from the Hashtable indexer; a stored value that is not a
        // string makes this cast throw InvalidCastException.
        get => (string?)Parameters["symbol"];
        set => Parameters["symbol"] = value;
    }

    public string Path { get; }

    public Chart(string path)
    {
        Parameters = new Hashtable();
        Windows = new Collection<Window>();
        Path = path;
    }

    public void SaveChartToDisk(bool isRemoveExpert = false)
    {
        // Clearing the expert is permanent on this object, not only for the write, so later saves
        // also omit it.
        Expert = isRemoveExpert ? null : Expert;

        // The directory has to exist before ChartWriter opens Path, otherwise creating the file
        // fails.
        Utils.CreateDirByFilePath(Path);
        // The using block disposes the writer even if Write throws, so the file handle is
        // released.
        using (var writer = new ChartWriter(Path))
        {
            writer.Write(this);
        }
    }

    public override string ToString()
    {
        // With no symbol set, falls back to the default type name.
        return Symbol ?? base.ToString();
    }

    /// <summary>
    /// Nothing here is stored on a Chart, and only the symbol and expert name vary. For expertName
    /// "X" and symbol "EURUSD" the text gets "symbol=EURUSD", "name=X" and a path of "Experts", the
    /// separator, then "X.ex5"; a null expertName leaves the name empty and the file part ".ex5".
    /// </summary>
    public static string InitData(string? expertName, string symbol)
    {
        // 1024 is only the starting capacity; the builder grows if the text is longer.
        var content = new StringBuilder(1024);
        content.AppendLine("<chart>");
        content.AppendLine("id=0");
        content.AppendLine("symbol=" + symbol);
        content.AppendLine("period_type=0");
        content.AppendLine("period_size=1");
        content.AppendLine("digits=5");
        content.AppendLine("tick_size=0.000000");
        content.AppendLine("position_time=0");
        content.AppendLine("scale_fix=0");
        content.AppendLine("scale_fixed_min=0.000000");
        content.AppendLine("scale_fixed_max=0.000000");
        content.AppendLine("scale_fix11=0");
        content.AppendLine("scale_bar=0");
        content.AppendLine("scale_bar_val=1.000000");
        content.AppendLine("scale=16");
        content.AppendLine("mode=0");
        content.AppendLine("fore=0");
        content.AppendLine("grid=1");
        content.AppendLine("volume=0");
        content.AppendLine("scroll=1");
        content.AppendLine("shift=0");
        content.AppendLine("shift_size=20.000000");
        content.AppendLine("fixed_pos=0.000000");
        content.AppendLine("ohlc=0");
        content.AppendLine("one_click=0");
        content.AppendLine("one_click_btn=1");
        content.AppendLine("bidline=1");
        content.AppendLine("askline=0");
        content.AppendLine("lastline=0");
        content.AppendLine("days=0");
        content.AppendLine("descriptions=0");
        content.AppendLine("tradelines=1");
        content.AppendLine("window_left=0");
        content.AppendLine("window_top=0");
        content.AppendLine("window_right=0");
        content.AppendLine("window_bottom=0");
        content.AppendLine("window_type=1");
        content.AppendLine("floating=0");
        content.AppendLine("floating_left=0");
        content.AppendLine("floating_top=0");
        content.AppendLine("floating_right=0");
        content.AppendLine("floating_bottom=0");
        content.AppendLine("floating_type=1");
        content.AppendLine("floating_toolbar=1");
        content.AppendLine("floating_tbstate=");
        content.AppendLine("background_color=0");
        content.AppendLine("foreground_color=16777215");
        content.AppendLine("barup_color=65280");
        content.AppendLine("bardown_color = 65280");
        content.AppendLine("bullcandle_color = 0");
        content.AppendLine("bearcandle_color = 16777215");
        content.AppendLine("chartline_color = 65280");
        content.AppendLine("volumes_color=3329330");
        content.AppendLine("grid_color=10061943");
        content.AppendLine("bidline_color=10061943");
        content.AppendLine("askline_color=255");
        content.AppendLine("lastline_color=49152");
        content.AppendLine("stops_color=255");
        content.AppendLine("windows_total=0");
        content.AppendLine("<expert>");
        content.AppendLine("name=" + expertName);
        content.AppendLine($"path=Experts{Env.SEP}{expertName}.ex5");
        content.AppendLine("expertmode=5");
        content.AppendLine("<inputs>");
        content.AppendLine("</inputs>");
        content.AppendLine("</expert>");
        // Append rather than AppendLine, so the closing tag ends the string with no trailing
        // newline.
        content.Append("</chart>");

        return content.ToString();
    }
}
