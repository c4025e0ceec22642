/*
 * Rebuilds a trade task from one semicolon-delimited line in the layout TaskFileModel.GetBody
 * writes, then decides how the receiving side treats it. The constructor runs in a fixed order.
 * Parse fills fields by position, SetCustomParameters decodes PositionId and CtFlags,
 * SetIsSourceFound looks the sender up in the schema, and Update classifies the task. Update has
 * to follow SetCustomParameters because its partial-open rule reads CtFlags.
 */
using System;
using System.Globalization;
using System.Linq;
using Common.Dependency;
using Common.Dependency.Schema;
using Common.Dependency.Terminal;
using Common.Localization;
using CTrader.Api.v2.Helpers;
using Microsoft.Extensions.DependencyInjection;

namespace CTrader.Lib.v2.Tasks.File
{
    public class ReceiverTaskFileModel : TaskFileModel
    {
        public bool IsSourceFound { get; set; }

        public bool IsFixedSlBeforeModify { get; set; }

        public bool IsFixedTpBeforeModify { get; set; }

        public ReceiverTaskFileModel(string task)
        {
            // A blank line leaves every field at its default and skips Update, so Type keeps the
            // enum's default value.
            if (string.IsNullOrWhiteSpace(task))
            {
                return;
            }

            Parse(task);
            SetCustomParameters();
            SetIsSourceFound();
            Update();
        }

        private void Parse(string task)
        {
            var culture = new CultureInfo("en-US");
            // Commas become dots across the whole line, text fields included, so decimal-comma
            // numbers still parse under en-US; e.g. "1,2345" reads as 1.2345.
            var array = task.Replace(",", ".").Split(';');

            // With fewer than 19 fields every property stays at its default, but the constructor's
            // later steps still run on those defaults.
            if (array.Length < 19)
            {
                // invalid task
                return;
            }

            Ticket = array[0];
            Operation = array[1];
            SymbolName = array[2];

            Price = double.Parse(array[3], culture);
            StopLoss = double.Parse(array[4], culture);
            TakeProfit = double.Parse(array[5], culture);
            Volume = double.Parse(array[6], culture);
            OpenTimeSeconds = long.Parse(array[7]);
            Comment = array[8];
            PreviousVolume = double.Parse(array[9], culture);
            // Field 10, the sender's time difference, is not read, so L_S_TimeDiffHours keeps the
            // offset the base constructor took from this machine's zone.
            MagicNumber = array[11];
            AccountNumber = long.Parse(array[12]);
            AccountEquity = double.Parse(array[13], culture);
            AccountBalance = double.Parse(array[14], culture);
            ExpirationTime = long.Parse(array[15]);
            CustomParameters = array[16];
            Leverage = long.Parse(array[17]);
            SourceTerminal = array[18].Trim('\n').Trim('\r');
        }

        private void SetIsSourceFound()
        {
            Host.Dispatcher.Invoke(() =>
            {
                // The lookup runs through Host.Dispatcher.Invoke. IsSourceFound is true only when
                // a terminal whose NameInScheme equals SourceTerminal exists and its guid text is
                // not blank.
                var terminal = Host.GetService<ISchemaViewModel>().GetAllTerminals().FirstOrDefault(t => t.ExpertData.NameInScheme == SourceTerminal);
                var context = terminal?.ExpertData.Guid.ToString();

                IsSourceFound = !string.IsNullOrWhiteSpace(context);
            });
        }

        private void SetCustomParameters()
        {
            if (string.IsNullOrWhiteSpace(CustomParameters))
            {
                return;
            }

            // Input like "PositionId:42&CtFlags:3&" splits into three items. The trailing empty
            // item has no colon and is skipped, unknown keys are ignored, and a repeated key keeps
            // its last value.
            var data = CustomParameters.Split('&');

            foreach (var item in data)
            {
                string[] parameters = item.Split(':');

                if (parameters.Length != 2)
                {
                    continue;
                }

                if (parameters.First() == "PositionId" && !string.IsNullOrWhiteSpace(parameters.Last()))
                {
                    PositionId = parameters.Last();
                }

                if (parameters.First() == "CtFlags" && int.TryParse(parameters.Last(), out int flag))
                {
                    CtFlags = (CtFlags)flag;
                }
            }
        }

        /// <summary>
        /// Both volumes move by the same amount so their difference is kept; Type is not
        /// recomputed. E.g. 1.0/1.0 decremented by 0.3 gives 0.7/0.7.
        /// </summary>
        public void DecrementLotsOn(double lot)
        {
            Volume -= lot;
            PreviousVolume -= lot;
        }

        public void IncrementLotsOn(double lot)
        {
            Volume += lot;
            PreviousVolume += lot;
        }

        /// <summary>
        /// True only for a Modify task whose flags carry IS_PENDING_BASE, which
        /// TaskPendingOrderModel sets on every pending-order task.
        /// </summary>
        public bool IsModifyFromCtPendingTask()
        {
            return IsModifyTask() && CtFlags.HasFlag(CtFlags.IS_PENDING_BASE);
        }

        /// <summary>
        /// Модификация отлеживается по текущей стопе и текущему тейку, нужно для отслеживания модификации стопа (или тейка) в ордере до его открытия.
        /// Работать может только при включенном задаче из ордера кт.    
        /// </summary>
        /// <param name="curSl">Текущий стоп лос из открытой позиции в кт</param>
        /// <param name="curTp">Текущий тейк из открытой позиции в кт</param>
        /// <param name="log">Результат отработанной модификации</param>
        public bool BeforeModify(double curSl, double curTp, out string log)
        {
            // Interpolation holes are evaluated left to right, so each old value is printed before
            // the next hole's assignment overwrites it; e.g. StopLoss 1.1 and curSl 1.095 give "SL
            // 1.1 to 1.095".
            log = IsFixedSlBeforeModify && IsFixedTpBeforeModify
                ? $"Fixed SL/TP applied, SL {StopLoss} to {StopLoss = curSl}, TP {TakeProfit} to {TakeProfit = curTp}"
                : IsFixedSlBeforeModify
                    ? $"Fixed SL applied, SL {StopLoss} to {StopLoss = curSl}"
                    : IsFixedTpBeforeModify
                        ? $"Fixed TP applied, TP {TakeProfit} to {TakeProfit = curTp}"
                        : string.Empty;

            return !string.IsNullOrEmpty(log);
        }
    }
}
