/*
 * Base for the comment list filters, supplying the match that both the whitelist and blacklist
 * checks run against an order's comment.
 */
using System.Linq;
using System.Text.RegularExpressions;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    public abstract class List_ReceiverPreFilter : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        protected List_ReceiverPreFilter(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer) { }

        protected bool InArray(string[] arr, string comment)
        {
            if (!arr.Contains(comment))
            {
                // Each entry becomes an anchored pattern with * as any run and ? as one character,
                // other characters literal; for example "grid*" matches "grid-7" but not
                // "my-grid".
                return arr.Select(item => "^" + Regex.Escape(item)
                                                     .Replace("\\*", ".*")
                                                     .Replace("\\?", ".")
                                 + "$")
                          .Any(regex => Regex.IsMatch(comment, regex));
            }

            return true;
        }
    }
}
