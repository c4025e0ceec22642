/*
 * Chart object kept only as its raw parameter text.
 */
namespace MetaTrader.Lib.Data.ChartModels;

public class Object
{
    public string ParametersInString { get; set; }
}
