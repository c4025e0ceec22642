/*
 * View model for a cTrader source terminal that fans out each task raised by its interactor to the
 * linked receiver terminals. A task is refreshed and run through a SourcePipeline. It is then
 * cloned for each receiver, given the lot multiplier for that receiver's Guid, and written as a
 * task file into the receiver's terminal folder. cTrader and MetaTrader receivers are handled
 * separately. The remaining overrides map the expert's pip-level and open-order tracking fields to
 * and from settings objects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WelroTor.Lib.UI.Controls.Terminal;
using Common.Dependency.Terminal;
using MetaTrader.Lib.UI.Controls.Terminal;
using Common.Primitives.Enums;
using CTrader.Lib.v2.Interaction;
using CTrader.Lib.v2.Interaction.Source;
using CTrader.Lib.v2.Tasks;
using CTrader.Lib.v2.Tasks.File;
using CTrader.Lib.v2.Pipelines;
using CTrader.Lib.v2.Pipelines.Source;
using WelroTor.Lib.Data.Expert.CTrader;
using WelroTor.Lib.Data.Expert.CTrader.Source;
using WelroTor.Lib.Data.Expert.Source;
using WelroTor.Lib.Data.Expert.Receiver;
using Common.Logger;
using MoreLinq.Extensions;
using Common.Dependency;
using Common.Dependency.Data;
using Common.Dependency.Schema;

namespace CTrader.Lib.v2.UI.Controls.Terminal
{
    public class CtSourceViewModel : CtTerminalViewModel
    {
        public CtSourceData ExpertData => base.ExpertData as CtSourceData;

        public SourceInteractor ThisInteractor => BaseInteractor as SourceInteractor;

        public CtSourceViewModel(ICtBaseExpertData expert, Func<RoleType, IEnumerable<ITerminalViewModel>> getTerminalsByType, bool showSettings = false) 
            : base(expert, getTerminalsByType, showSettings) { }

        #region Events

        public override void AttachEvents()
        {
            base.AttachEvents();
            ThisInteractor.SendTaskEvent += OnSendTask;
        }

        public override void DetachEvents()
        {
            ThisInteractor.SendTaskEvent -= OnSendTask;
            base.DetachEvents();
        }

        private void OnSendTask(TaskFileModel task)
        {
            // Receivers are resolved first, so a task with no linked receiver is logged at info
            // level and dropped before Update or the pipeline runs.
            var receivers = GetReceivers();
            if (!receivers.Any())
            {
                Logger.Info(
                    ExpertData.NameInScheme,
                    LoggerTag.CT_Task,
                    "Receivers not found!"
                );
                return;
            }

            task.Update();

            //Клонируем дату для того, чтобы параметры работали независимо, когда мы во время работы эксперта не меняли настройки
            var data = SettingsIsOpened ? ExpertData.Clone() as CtSourceData : ExpertData;

            // The pipeline receives the live ExpertData; only the order writing below uses data,
            // which may be the clone.
            var pipeline = new SourcePipeline(task, ExpertData, ThisInteractor);
            if (!pipeline.Execute())
            { return; }

            // Receivers are split by Platform and then narrowed with OfType, so a receiver whose
            // platform matches but whose view model type differs is skipped.
            SendOrderToCt(data, task, receivers.Where(r => r.Platform == PlatformType.CTrader).OfType<CtReceiverViewModel>());
            SendOrderToMt(data, task, receivers.Where(r => r.Platform == PlatformType.MetaTrader).OfType<MtTerminalViewModel>());
        }

        private List<ITerminalViewModel> GetReceivers()
        {
            // The schema lookup is marshalled through Host.Dispatcher.Invoke, and a null result
            // from GetAllTerminalByType becomes an empty list.
            return Host.Dispatcher.Invoke(() =>
            {
                var schemaService = Host.GetService<ISchemaViewModel>();
                // Only terminals whose Guid appears in this source's Receivers list are kept.
                return schemaService.GetAllTerminalByType(RoleType.Receiver)
                    ?.Where(r => ExpertData.Receivers.Any(rInfo => rInfo.Guid == r.ExpertData.Guid))
                    .ToList() ?? new List<ITerminalViewModel>();
            });
        }

        /// <summary>
        /// Method sending lot to cTrade threw client task file.
        /// </summary>
        /// <param name="data">Expert settings.</param>
        /// <param name="task">Data for task file.</param>
        /// <param name="receivers"> list receivers to headquarters</param>
        private void SendOrderToCt(CtSourceData data, TaskFileModel task, IEnumerable<CtReceiverViewModel> receivers)
        {
            receivers.ForEach(r =>
            {
                var expertData = r.ExpertData;
                if (expertData is null)
                { return; }

                // Each receiver works on its own clone of the task before the multiplier for its
                // Guid is applied and the file is written.
                var newTask = task.Clone();
                LotMultiplier_SourceModify.Execute(newTask, data, expertData.Guid);

                TaskFileWriter.WriteTask(newTask, expertData.TerminalHash, expertData.NameInScheme);
            });
        }

        /// <summary>
        /// Method sending lot to MetaTrader threw EaOrder task file.
        /// </summary>
        /// <param name="data">Expert settings.</param>
        /// <param name="task">Data for task file.</param>
        /// <param name="receivers"> list receivers to headquarters</param>
        private void SendOrderToMt(CtSourceData data, TaskFileModel task, IEnumerable<MtTerminalViewModel> receivers)
        {
            // A partial-open task is rejected for every MetaTrader receiver at once, with a single
            // warning before the loop.
            if (task.CtFlags.HasFlag(CtFlags.IS_PARTIAL_OPEN))
            {
                Logger.Warning(
                    ExpertData.NameInScheme,
                    LoggerTag.CT_Error,
                    "MetaTrader does not support lot increase!"
                );
                return;
            }

            receivers.ForEach(r =>
            {
                // The pattern match also fails on null, so receivers without BaseReceiverData are
                // skipped.
                if (!(r.ExpertData is BaseReceiverData expertData))
                { return; }

                var newTask = task.Clone();
                LotMultiplier_SourceModify.Execute(newTask, data, expertData.Guid);

                TaskFileWriter.WriteTask(newTask, expertData.TerminalHash, expertData.NameInScheme);
            });
        }

        #endregion Events

        protected override ICtSettings GetSettingsHandler(ICtSettings settingItem)
        {
            // The base handler's return value is not used; the object returned is built from
            // ExpertData below.
            base.GetSettingsHandler(settingItem);

            switch (settingItem)
            {
                case PipsLevelSettings _:
                    settingItem = new PipsLevelSettings()
                    {
                        IsProfit = ExpertData.CopyOnlyProfitableTrades,
                        IsLoss = ExpertData.CopyOnlyLosingTrades,
                        Pips = ExpertData.CopyOnlyProfitableTrades
                                ? ExpertData.MinimumProfitPips
                                : (ExpertData.CopyOnlyLosingTrades ? ExpertData.MinimumLosingPips : 0)
                    };
                    break;

                case PipsLevelCollection _:
                    settingItem = new PipsLevelCollection { Field = ExpertData.PipsLevelCollection };
                    break;

                case OpenOrdersTrackSettings _:
                    settingItem = new OpenOrdersTrackSettings()
                    {
                        Field = new OpenOrdersTrackSettings.Model()
                        {
                            IsDecrementMode = ExpertData.IsOpenOrdersTrackAutoDecrement,
                            Counters = ExpertData.OpenOrdersTrackCounters,
                            Settings = ExpertData.OpenOrdersTrack
                        }
                    };
                    break;

                // Any other settings type throws, with the method name and runtime type in the
                // message.
                default:
                    throw new NotSupportedException($"{nameof(GetSettingsHandler)} : {settingItem.GetType()}");
            }

            return settingItem;
        }

        protected override void SetSettingsHandler(ICtSettings settingItem)
        {
            base.SetSettingsHandler(settingItem);

            switch (settingItem)
            {
                // Only the pip-level collection and open-order tracking settings are written back;
                // any other type, PipsLevelSettings included, reaches default and throws.
                case PipsLevelCollection pipsLevelCollection:
                    ExpertData.PipsLevelCollection = pipsLevelCollection.Field;
                    break;

                case OpenOrdersTrackSettings openOrdersTrackSettings:
                    // In decrement mode the edited value replaces the tracking settings and the
                    // counters are cleared; otherwise only the counters are replaced and the
                    // settings stay as they were.
                    if (openOrdersTrackSettings.Field.IsDecrementMode)
                    {
                        ExpertData.OpenOrdersTrack = openOrdersTrackSettings.Field.Value;
                        ExpertData.OpenOrdersTrackCounters = string.Empty;
                    }
                    else
                    {
                        ExpertData.OpenOrdersTrackCounters = openOrdersTrackSettings.Field.Value;
                    }
                    break;

                default:
                    throw new NotSupportedException($"{nameof(SetSettingsHandler)} : {settingItem.GetType()}");
            }
        }

        protected override void ApplyCtSettings(IExpertData oldData)
        {
            // Nothing changes when the previous data is not a CtSourceData, null included.
            if (!(oldData is CtSourceData))
            { return; }

            // Clearing field OpenOrdersTrackCounters to support switching between two tracking modes.
            if (!ExpertData.IsOpenOrdersTrackAutoDecrement)
            { ExpertData.OpenOrdersTrackCounters = string.Empty; }
        }
    }
}
