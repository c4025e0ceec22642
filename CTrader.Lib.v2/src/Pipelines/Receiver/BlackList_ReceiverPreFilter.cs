using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class BlackList_ReceiverPreFilter : List_ReceiverPreFilter
    {
        public BlackList_ReceiverPreFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            // A blank blacklist blocks nothing.
            if (string.IsNullOrWhiteSpace(_Data.BlackList)) return true;

            // Items are not trimmed, so a space after a comma becomes part of the pattern.
            var list = _Data.BlackList.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            // If there are no records in the blacklist, we do not block the order. This happens when the blacklist holds only commas.
            var allowed = (list.Length <= 0) || !InArray(list, _Order.Comment);

            if (!allowed)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Blacklist: Comment \"{_Order.Comment}\" is not allowed");

            return allowed;
        }
    }
}
