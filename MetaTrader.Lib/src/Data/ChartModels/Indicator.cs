/*
 * Indicator entry of a chart window: raw parameter text, an internal parameter table and its
 * attached objects.
 */
namespace MetaTrader.Lib.Data.ChartModels;

using System.Collections;
using System.Collections.ObjectModel;

public class Indicator
{
    public Indicator()
    {
        Parameters = new Hashtable();
        Objects = new Collection<Object>();
    }

    public string ParametersInString { get; set; }

    internal Hashtable Parameters { get; set; }

    public Collection<Object> Objects { get; set; }
}
