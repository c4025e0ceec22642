/*
 * Replaces a source task's comment with the scheme's custom comment for all receivers whenever
 * that setting is not blank. Otherwise the comment is left alone. It always returns true.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using WelroTor.Lib.Data.Expert.Source;

namespace CTrader.Lib.v2.Pipelines.Source
{
    public class CommentSourceModify : PipelineHandler<TaskFileModel, BaseSourceData, ISourceOrderInformer>
    {
        public CommentSourceModify(TaskFileModel order, BaseSourceData data, ISourceOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            if (!string.IsNullOrWhiteSpace(_Data.CustomCommentAllReceiver))
            {
                // Logging happens before the assignment so the message shows the old comment.
                global::Common.Logger.Logger.Warning($"{_Data.NameInScheme}", global::Common.Logger.LoggerTag.CT_Modifying, $"Comment modified, Comment: {_Order.Comment} to {_Data.CustomCommentAllReceiver}");
                _Order.Comment = _Data.CustomCommentAllReceiver;
            }

            return true;
        }
    }
}
