/*
 * Lets an order through only when its comment matches an entry of the comma-separated whitelist,
 * using the shared wildcard match; an empty or blank list admits everything. Blank comments are
 * refused first when the setting against copying empty comments is on, even if there is no
 * whitelist.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Logger;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public class WhiteList_ReceiverPreFilter : List_ReceiverPreFilter
    {
        public WhiteList_ReceiverPreFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        public override bool Handle()
        {
            if (string.IsNullOrWhiteSpace(_Order.Comment) && _Data.DoNotCopyEmptyComment)
            {
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, "Whitelist: Empty comment is not allowed");
                return false;
            }

            if (string.IsNullOrWhiteSpace(_Data.WhiteList)) return true;

            // Entries are not trimmed, so "a, b" holds " b" with its leading space, which must
            // match literally.
            var list = _Data.WhiteList.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            // If there are no items in the whitelist, we do not block the order. This happens when the whitelist holds only commas.
            var allowed = (list.Length <= 0) || InArray(list, _Order.Comment);

            if (!allowed)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Whitelist: Comment \"{_Order.Comment}\" is not allowed");

            return allowed;
        }
    }
}
