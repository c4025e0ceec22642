/*
 * Decides an open task's result from a per-symbol open-order count setting such as
 * "0125:3,0126:3", parsed by OpenOrdersTrackSettings. Non-open tasks, symbols without an entry and
 * a count of zero return true. Otherwise, with auto-decrement on, the result is always false. With
 * it off, the result is true only when the informer's current count for the symbol is above the
 * configured count.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Interaction.Source;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.CTrader.Source;


namespace CTrader.Lib.v2.Pipelines.Source
{
    public class OpenOrdersTrackSourcePostFilter : PipelineHandler<TaskFileModel, CtSourceData, ISourceOrderInformer>
    {
        public OpenOrdersTrackSourcePostFilter(TaskFileModel order, CtSourceData data, ISourceOrderInformer informer)
            : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            //Example: 0125:3,0126:3
            if (
                string.IsNullOrWhiteSpace(_Data.OpenOrdersTrack)
                || !_Data.OpenOrdersTrack.Contains($"{_Order.SymbolName}:")
                || !_Order.IsOpenTask()
                )
            {
                // The substring test is only a cheap pre-check. The exact symbol lookup happens on
                // the parsed dictionary below.
                return true;
            }

            var tracks = OpenOrdersTrackSettings.Parse(_Data.OpenOrdersTrack);
            if (!tracks.ContainsKey(_Order.SymbolName) || tracks[_Order.SymbolName] == 0)
            {
                return true;
            }

            var current = _Informer.GetOpenOrdersTrack(_Order.SymbolName);
            bool result;

            if (_Data.IsOpenOrdersTrackAutoDecrement)
            {
                // With auto-decrement the current count is fetched but not compared, and false is
                // returned every time.
                result = false;
                Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Filtering, $"Track the number of open orders before opening an order: {_Order.SymbolName}:{tracks[_Order.SymbolName]}");
            }
            else
            {
                // Example: with "0125:3", a current count of 4 gives true, while 3 gives false and
                // logs a warning.
                result = current > tracks[_Order.SymbolName];

                if (!result)
                {
                    Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Filtering, $"Track the number of open orders before opening an order: {_Order.SymbolName}:{tracks[_Order.SymbolName]}, current {current}");
                }
            }

            return result;
        }
    }
}
