/*
 * View model for a cTrader receiver terminal. A TaskFileReader watches the task folder, and each
 * task it detects is checked by a ReceiverPipeline and then sent as an order through the receiver
 * interactor. The reader is created in Init from a hash of the expert Guid, so Init must run
 * before AttachEvents, Start, Stop or DeleteTerminal use it. Reconnection events stop the reader
 * and then restart it. Changes to the ignore-time, expiration or retry settings force a restart
 * after settings are saved.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using WelroTor.Lib.UI.Controls.Terminal;
using WelroTor.Lib;
using Common.Dependency.Data;
using Common.Dependency.Terminal;
using Common.Primitives.Enums;
using Common.Logger;
using WelroTor.Lib.Data.Expert.CTrader.Receiver;
using WelroTor.Lib.Data.Expert.CTrader;
using CTrader.Lib.v2.Interaction.Receiver;
using CTrader.Lib.v2.Pipelines;
using CTrader.Lib.v2.Tasks.File;

namespace CTrader.Lib.v2.UI.Controls.Terminal
{
    public class CtReceiverViewModel : CtTerminalViewModel
    {
        private TaskFileReader _taskReader;

        public CtReceiverData ExpertData => base.ExpertData as CtReceiverData;

        public ReceiverInteractor ThisInteractor => BaseInteractor as ReceiverInteractor;

        public CtReceiverViewModel(ICtBaseExpertData expert, Func<RoleType, IEnumerable<ITerminalViewModel>> getTerminalsByType, bool showSettings = false)
            : base(expert, getTerminalsByType, showSettings) { }

        #region Events

        public override void Init()
        {
            // The guard keeps the same reader across repeated Init calls, so handlers already
            // attached to it stay in place.
            if (_taskReader == null)
            {
                var specialHash = ExpertData.Guid.ToString().SpecialHash();
                _taskReader = new TaskFileReader(specialHash);
            }

            base.Init();
        }

        public override void AttachEvents()
        {
            base.AttachEvents();
            ThisInteractor.BeforeReconnectingEvent += OnBeforeReconnecting;
            ThisInteractor.AfterReconnectingEvent += OnAfterReconnecting;
            _taskReader.TaskDetectionEvent += OnTaskDetection;
        }

        public override void DetachEvents()
        {
            _taskReader.TaskDetectionEvent -= OnTaskDetection;
            ThisInteractor.AfterReconnectingEvent -= OnAfterReconnecting;
            ThisInteractor.BeforeReconnectingEvent -= OnBeforeReconnecting;
            base.DetachEvents();
        }

        private void OnTaskDetection(ReceiverTaskFileModel task)
        {
            // A task whose source could not be matched is logged as an error and dropped before it
            // reaches the pipeline.
            if (!task.IsSourceFound)
            {
                Logger.Error(
                    ExpertData.NameInScheme,
                    LoggerTag.CT_Connection,
                    $"Source not found! Task skipped: {task}"
                );
                return;
            }

            if (SettingsIsOpened)
            {
                var data = ExpertData.Clone();
            }

            var pipeline = new ReceiverPipeline(task, ExpertData, ThisInteractor);
            // When the pipeline returns false, the task ends here and no order is sent.
            if (!pipeline.Execute())
            { return; }

            ThisInteractor.SendOrder(task);
        }

        private void OnBeforeReconnecting()
        {
            // The reader is halted for the whole reconnect and is restarted only by
            // OnAfterReconnecting.
            _taskReader.Stop();
        }

        private void OnAfterReconnecting()
        {
            // The returned task is not awaited, so the handler returns while the reader processes
            // and starts.
            _taskReader.ProcessThenStartAsync();
        }

        #endregion Events

        public override async Task<bool> Start()
        {
            if (!await base.Start())
            { return false; }

            Logger.Info(
                ExpertData.NameInScheme,
                LoggerTag.CT_Event,
                $"Task folder: {ExpertData.TerminalHash}"
            );
            // Reader settings are rebuilt from the current expert data on each start, so edits
            // made while stopped take effect before processing begins.
            _taskReader.UpdateSettings(new TaskFileReaderSettings(ExpertData));
            _taskReader.ProcessThenStartAsync();

            return true;
        }

        public override void Stop(string notification = null)
        {
            // The reader is stopped before the base Stop runs, so task detection ends before the
            // terminal itself shuts down.
            _taskReader.Stop();
            base.Stop(notification);
        }

        public override void DeleteTerminal(bool saveScheme = true)
        {
            base.DeleteTerminal(saveScheme);
            _taskReader.Dispose();
        }

        protected override bool IsRestartAfterSaveSettingsRequired(IExpertData oldData)
        {
            if (base.IsRestartAfterSaveSettingsRequired(oldData))
            { return true; }

            // The cast expects the previous data to be a CtReceiverData; any other type throws
            // InvalidCastException.
            var old = (CtReceiverData)oldData;
            if (ExpertData.IsEnableIgnoreTimeOrders != old.IsEnableIgnoreTimeOrders ||
                ExpertData.ExpirationMinutes != old.ExpirationMinutes)
            { return true; }

            if (ExpertData.NumberOfTries != old.NumberOfTries ||
                ExpertData.IntervalBetweenAttempts != old.IntervalBetweenAttempts)
            { return true; }

            return false;
        }
    }
}
