/*
 * Multiplies a source task's volume and previous volume by a factor through one shared static
 * helper. Handle uses the scheme's LotMultiplier. Execute uses the ReceiverLotMultiplier of the
 * receiver whose Guid matches.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Source;

using System;
using System.Linq;

namespace CTrader.Lib.v2.Pipelines.Source
{
    public class LotMultiplier_SourceModify : PipelineHandler<TaskFileModel, BaseSourceData, ISourceOrderInformer>
    {
        public LotMultiplier_SourceModify(TaskFileModel order, BaseSourceData data, ISourceOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle() => Handle(_Order, _Data.LotMultiplier, _Data.NameInScheme);

        private static bool Handle(TaskFileModel order, double lotMultiplier, string logKey)
        {
            // Only exactly 1 is skipped. A factor of 0 sets both volumes to zero. Example: 2 lots
            // times 0.5 gives 1.0.
            if (lotMultiplier == 1)
            {
                return true;
            }

            var original = order.Volume;

            order.Volume *= lotMultiplier;
            order.PreviousVolume *= lotMultiplier;

            var msg = string.Format("Lot multiplier applied: {0} * {1} = {2}", original, lotMultiplier, order.Volume);

            Logger.Warning($"{logKey}", LoggerTag.CT_Modifying, msg);

            return true;
        }

        /// <summary>
        /// Changes and returns the same order instance. An unknown Guid returns it unchanged.
        /// </summary>
        public static TaskFileModel Execute(TaskFileModel order, BaseSourceData data, Guid rGuid)
        {
            var receiver = data.Receivers.FirstOrDefault(r => r.Guid == rGuid);

            if (receiver != null)
            {
                Handle(order, receiver.ReceiverLotMultiplier, data.NameInScheme);
            }

            return order;
        }
    }
}
