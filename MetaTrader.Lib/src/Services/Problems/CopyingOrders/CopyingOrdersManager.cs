/*
 * Checks whether order copying is allowed for one expert through a TimeFilteringService, and asks
 * the same service to repair it on a fix. The expert comes from WithExpertData and is read by both
 * CheckProblem and FixAsync, so it has to be set before checks run.
 */
using System;
using System.Timers;
using Common.Constants;
using Common.Dependency.Data;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Services.Filtering;

namespace MetaTrader.Lib.Services.Problems.CopyingOrders
{
    public class CopyingOrdersManager : ProblemManager, ILocalizationNode
    {
        public static LocalizationItem ErrorMessage = new LocalizationItem("Copying orders is prohibited", "ErrorMessage");

        private readonly TimeFilteringService _timeFiltering;

        /// <summary>
        /// The interval reaches the base in milliseconds, so 30 seconds becomes 30000; a null value
        /// falls back to the default step stored for CopyingOrders.
        /// </summary>
        public CopyingOrdersManager(bool isEnabled, int? seconds) : base(
            isEnabled,
            seconds.HasValue ? seconds.Value * 1000 : Const.GetDefaultTimerStep[ProblemManagerType.CopyingOrders]
        )
        {
            Type = ProblemManagerType.CopyingOrders;
            Message = ErrorMessage;
            _timeFiltering = new TimeFilteringService();
        }
        
        private IExpertData _expert { get; set; }
        public CopyingOrdersManager WithExpertData(IExpertData expert)
        {
            _expert = expert;
            return this;
        }

        public override void ChangeLanguage()
        {
            Message = ErrorMessage;
        }

        public override void CheckProblem(object sender, ElapsedEventArgs e)
        {
            // DateTime.MinValue is passed as the time argument on every check, and the returned
            // bool picks Ok or Error.
            ChangeStatus(_timeFiltering.CheckCopying(_expert, DateTime.MinValue) ? StatusType.Ok : StatusType.Error);
        }

        protected override System.Threading.Tasks.Task<bool> FixAsync(System.Threading.CancellationToken ct = default)
        {
            // FixCopying runs on the thread pool, and its bool becomes the result of the fix.
            return System.Threading.Tasks.Task.Run(() => _timeFiltering.FixCopying(_expert));
        }
    }
}
