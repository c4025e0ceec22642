/*
 * Chains handlers that decide whether a trade task goes ahead and adjust it before it does. The
 * generic base holds the order, expert data and informer, and each concrete pipeline passes these
 * same three objects to every handler it builds. Since the order is a class instance, a change a
 * modifier makes to it is seen by the modifiers and post-filters that run after it. One pipeline
 * serves the receiver side and one the source side; each lists its handlers in a fixed order.
 */
using Common.Dependency.Data;
using Common.Logger;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using WelroTor.Lib.Data.Expert.CTrader.Receiver;
using WelroTor.Lib.Data.Expert.CTrader.Source;
using System.Collections.Generic;
using System.Linq;

namespace CTrader.Lib.v2.Pipelines
{
    /// <summary>
    /// Runs pre-filters, then modifiers, then post-filters in order; each group stops at the first
    /// handler returning false.
    /// </summary>
    public abstract class Pipeline<TOrder, TData, TInformer> where TOrder : TaskFileModel
                                                             where TData : IExpertData
                                                             where TInformer : IOrderInformer
    {
        /// <summary>
        /// The task that handlers test and change; every handler gets this same reference.
        /// </summary>
        protected readonly TOrder Order;
        protected readonly TData Data;
        protected readonly TInformer Informer;
        
        protected Pipeline(TOrder order, TData data, TInformer informer)
        {
            Order = order;
            Data = data;
            Informer = informer;
        }

        /// <summary>
        /// Each call builds new handler instances, so no handler object is reused across Execute
        /// calls.
        /// </summary>
        protected abstract IEnumerable<IPipelineHandler> GetPreFilters();
        protected abstract IEnumerable<IPipelineHandler> GetModifiers();
        protected abstract IEnumerable<IPipelineHandler> GetPostFilters();
        
        /// <summary>
        /// Returns true only if every handler in all three groups returns true; an empty group
        /// passes, because All on an empty sequence is true.
        /// </summary>
        public bool Execute()
        {
            // Logged under Data.NameInScheme before any handler runs, so this line appears even
            // when the first pre-filter stops the task.
            Logger.Info(Data.NameInScheme, LoggerTag.CT_Task, new[] { "Start filtering/modifying pipeline" });

            // All() short-circuits and the yield lists are lazy, so handlers after a failure are
            // never even constructed.
            return GetPreFilters().All(f => f.Handle())
                   && GetModifiers().All(f => f.Handle())
                   && GetPostFilters().All(f => f.Handle());
        }
    }

    /// <summary>
    /// The receiver side runs 7 pre-filters, 14 modifiers and 7 post-filters.
    /// </summary>
    public class ReceiverPipeline : Pipeline<ReceiverTaskFileModel, CtReceiverData, IReceiverOrderInformer>
    {
        public ReceiverPipeline(ReceiverTaskFileModel order, CtReceiverData data, IReceiverOrderInformer informer) : base(order, data, informer)
        {
        }

        /// <summary>
        /// Filters run in this order; the lot size post-filter sits here so it runs before any
        /// modifier changes the lot.
        /// </summary>
        protected override IEnumerable<IPipelineHandler> GetPreFilters()
        {
            yield return new Common.AllowExecuting_CommonPreFilter(Order, Data, Informer);
            yield return new Common.OrderType_CommonPreFilter(Order, Data, Informer);
            yield return new Common.CopyTime_CommonPreFilter(Order, Data, Informer);
            yield return new Receiver.MagicNumber_ReceiverPreFilter(Order, Data, Informer);
            yield return new Receiver.WhiteList_ReceiverPreFilter(Order, Data, Informer);
            yield return new Receiver.BlackList_ReceiverPreFilter(Order, Data, Informer);
            yield return new Receiver.LotSize_ReceiverPostFilter(Order, Data, Informer);
        }

        /// <summary>
        /// Order matters: symbol mapping precedes symbol adjustments, and the lot steps run from
        /// multipliers through slicing to rounding last.
        /// </summary>
        protected override IEnumerable<IPipelineHandler> GetModifiers()
        {
            // Unlike the yield lists, this array builds all 14 modifiers at once as soon as the
            // pre-filters pass. Constructors run even for modifiers after one whose Handle returns
            // false, though Handle is not called on those later modifiers.
            return new IPipelineHandler[]
            {
                new Receiver.SymbolNameMapping_ReceiverModify(Order, Data, Informer),
                new Receiver.SymbolAutoAdjust_ReceiverModify(Order, Data, Informer),
                new Receiver.SubscribeSymbolOnSpot_ReceiverModify(Order, Data, Informer),
                new Receiver.ReverseMode_ReceiverModify(Order, Data, Informer),
                new Receiver.SlTp_ReceiverModify(Order, Data, Informer),
                new Receiver.FixedSlTp_ReceiverModify(Order, Data, Informer),
                new Receiver.AutoLevelSlTp_ReceiverModify(Order, Data, Informer),
                new Receiver.ConsiderLeverage_ReceiverModify(Order, Data, Informer),
                new Receiver.LotMultiplier_ReceiverModify(Order, Data, Informer),
                new Receiver.LotSpecificSymbol_ReceiverModify(Order, Data, Informer),
                new Receiver.FixedLot_ReceiverModify(Order, Data, Informer),
                new Receiver.LotSlice_ReceiverModify(Order, Data, Informer),
                new Receiver.LotRound_ReceiverModify(Order, Data, Informer),
                new Receiver.Comment_ReceiverModify(Order, Data, Informer)
            };
        }

        /// <summary>
        /// Post-filters run only after every modifier has returned true, so they check the fully
        /// modified order.
        /// </summary>
        protected override IEnumerable<IPipelineHandler> GetPostFilters()
        {
            yield return new Receiver.Currency_ReceiverPostFilter(Order, Data, Informer);
            yield return new Receiver.MaxNumber_ReceiverPostFilter(Order, Data, Informer);
            yield return new Receiver.Buy_ReceiverPostFilter(Order, Data, Informer);
            yield return new Receiver.Sell_ReceiverPostFilter(Order, Data, Informer);
            yield return new Receiver.MaxNumberPerSymbol_ReceiverPostFilter(Order, Data, Informer);
            yield return new Receiver.FreeMargin_ReceiverPostFilter(Order, Data, Informer);
            yield return new Receiver.SlTp_ReceiverPostFilter(Order, Data, Informer);
        }
    }

    /// <summary>
    /// The source side takes the base TaskFileModel, repeats the three common pre-filters, runs a
    /// shorter modifier list and has a single post-filter.
    /// </summary>
    public class SourcePipeline : Pipeline<TaskFileModel, CtSourceData, ISourceOrderInformer>
    {
        public SourcePipeline(TaskFileModel order, CtSourceData data, ISourceOrderInformer informer) : base(order, data, informer)
        {
        }

        protected override IEnumerable<IPipelineHandler> GetPreFilters()
        {
            // The same three common pre-filters in the same order as the receiver pipeline, so
            // both sides gate a task the same way before any side-specific handler runs.
            yield return new Common.AllowExecuting_CommonPreFilter(Order, Data, Informer);
            yield return new Common.OrderType_CommonPreFilter(Order, Data, Informer);
            yield return new Common.CopyTime_CommonPreFilter(Order, Data, Informer);
        }

        protected override IEnumerable<IPipelineHandler> GetModifiers()
        {
            // Built eagerly, as on the receiver side; symbol adjustment runs before the lot and
            // comment changes.
            return new IPipelineHandler[]
            {
                new Source.SymbolAutoAdjust_SourceModify(Order, Data, Informer),
                new Source.LotMultiplier_SourceModify(Order, Data, Informer),
                new Source.CommentSourceModify(Order, Data, Informer)
            };
        }

        protected override IEnumerable<IPipelineHandler> GetPostFilters()
        {
            // As the only post-filter, its result becomes the result of Execute once the
            // pre-filters and modifiers have passed.
            yield return new Source.OpenOrdersTrackSourcePostFilter(Order, Data, Informer);
        }
    }
}
