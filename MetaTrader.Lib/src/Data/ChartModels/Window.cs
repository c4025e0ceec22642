/*
 * Chart window: raw parameter text, an internal parameter table and its indicators, whose
 * collection can only be replaced inside this class.
 */
namespace MetaTrader.Lib.Data.ChartModels;

using System.Collections;
using System.Collections.ObjectModel;

public class Window
{
    public Window()
    {
        Parameters = new Hashtable();
        Indicators = new Collection<Indicator>();
    }

    public string ParametersInString { get; set; }

    internal Hashtable Parameters { get; set; }

    public Collection<Indicator> Indicators { get; private set; }
}
