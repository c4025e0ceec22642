/*
 * Checks the expert's settings with the time filtering service, and passes the order only when
 * copying is allowed at this moment. A refusal is logged as a filtering warning.
 */
using System;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Tasks.File;
using Common.Dependency.Data;
using Common.Logger;
using WelroTor.Lib.Services.Filtering;

namespace CTrader.Lib.v2.Pipelines.Common
{
    public class CopyTime_CommonPreFilter : PipelineHandler<TaskFileModel, IExpertData, IOrderInformer>
    {
        public CopyTime_CommonPreFilter(TaskFileModel order, IExpertData data, IOrderInformer informer) : base(order, data, informer) { }

        /// <summary>
        /// The check applies to every order, whatever its operation or symbol.
        /// </summary>
        public override bool Handle()
        {
            // The default DateTime is passed as the time argument to the time filter.
            var allowed = new TimeFilteringService().CheckCopying(_Data, default(DateTime));

            if (!allowed)
                Logger.Warning(_Data.NameInScheme, LoggerTag.CT_Filtering, $"Copying is not allowed at this time");

            return allowed;
        }
    }
}
