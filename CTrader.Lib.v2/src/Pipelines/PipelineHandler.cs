/*
 * Base for pipeline steps: the constructor stores an order, expert data and an informer in
 * protected fields, and subclasses implement Handle, which returns a bool. The type arguments fix
 * the concrete order, data and informer types that each handler works with.
 */
using Common.Dependency.Data;
using Common.Logger;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;

namespace CTrader.Lib.v2.Pipelines
{
    public abstract class PipelineHandler<TOrder, TData, TInformer> : IPipelineHandler where TOrder : TaskFileModel
                                                                                       where TData : IExpertData
                                                                                       where TInformer : IOrderInformer
    {
        protected TOrder _Order;
        protected TData _Data;
        protected TInformer _Informer;

        protected PipelineHandler(TOrder order, TData data, TInformer informer)
        {
            _Order = order;
            _Data = data;
            _Informer = informer;
        }

        abstract public bool Handle();
    }
}
