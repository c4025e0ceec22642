/*
 * Chooses the comment a receiver order will carry, from the receiver settings and the order's own
 * identifiers, and logs the change when the text differs. Handle rewrites the comment in place and
 * always lets the pipeline continue.
 */
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

using Common.Logger;

using WelroTor.Lib.Data.Expert.Receiver;

namespace CTrader.Lib.v2.Pipelines.Receiver
{
    /// <summary>
    /// Picks the receiver comment by priority. The first matching rule wins: exact copy,
    /// replacement text, empty, magic number, position id, ticket.
    /// </summary>
    public class Comment_ReceiverModify : PipelineHandler<ReceiverTaskFileModel, BaseReceiverData, IOrderInformer>
    {
        public Comment_ReceiverModify(ReceiverTaskFileModel order, BaseReceiverData data, IOrderInformer informer) : base(order, data, informer)
        {
        }

        public override bool Handle()
        {
            var original = _Order.Comment;

            // A null, empty or whitespace replacement text falls through to the next rule. When no
            // setting applies and PositionId is blank, the ticket becomes the comment.
            _Order.Comment = _Data.CopyExactCommentsFromMaster
                ? _Order.Comment
                : !string.IsNullOrWhiteSpace(_Data.ReplaceCommentWith)
                    ? _Data.ReplaceCommentWith
                    : _Data.SetEmptyComment
                        ? string.Empty
                        : _Data.CopyMagicNumberToComment
                            ? _Order.MagicNumber
                            : !string.IsNullOrWhiteSpace(_Order.PositionId)
                                ? _Order.PositionId
                                : _Order.Ticket;

            if (original != _Order.Comment)
            {
                Logger.Warning($"{_Data.NameInScheme}", LoggerTag.CT_Modifying, $"Comment changed: {original} to {_Order.Comment}");
            }

            return true;
        }
    }
}
