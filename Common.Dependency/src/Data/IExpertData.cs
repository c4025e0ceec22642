/*
 * Full settings record for one expert: copy filters by direction, order type and result,
 * stop-trading limits on drawdown and equity, copy time windows, allowed accounts, logging and
 * e-mail options, and identity such as account details, paths, template name, registration key and
 * Guid. It is comparable, cloneable and disposable, and adds a typed Clone, GetDefault and
 * EqualsSettings for comparing the settings of two records.
 */
using Common.Primitives.Enums;
using System;

namespace Common.Dependency.Data
{
    /// <summary>
    /// ICloneable.Clone returns object and the typed Clone below differs only by return type, so an
    /// implementing class must give at least one of the two as an explicit interface
    /// implementation.
    /// </summary>
    public interface IExpertData : IComparable, ICloneable, IDisposable
    {
        bool AutoFixProblems { get; set; }

        bool CloseAllPositionsOnStopTrading { get; set; }

        bool CopyBuy { get; set; }

        bool CopyBuyLimit { get; set; }

        bool CopyBuyStop { get; set; }

        bool CopyDeleteOrders { get; set; }

        bool CopyingOrderByType { get; set; }

        bool CopyLong { get; set; }

        bool CopyModifyDeleteOAccountAllow { get; set; }

        bool CopyModifyOrders { get; set; }

        bool CopyOnlyLosingTrades { get; set; }

        bool CopyOnlyProfitableTrades { get; set; }

        bool CopyPendingExecutionOrders { get; set; }

        bool CopyPendingOrders { get; set; }

        bool CopySell { get; set; }

        bool CopySellLimit { get; set; }

        bool CopySellStop { get; set; }

        bool CopyShort { get; set; }

        bool Is64Bit { get; set; }

        bool IsAllowedAccounts { get; set; }

        bool IsCopyCertainHours { get; set; }

        bool IsCopySpecificTime { get; set; }

        bool IsEmailSend { get; set; }

        bool ProcessPendingBuyExecution { get; set; }

        bool ProcessPendingSellExecution { get; set; }

        bool ShowAdvancedLogs { get; set; }

        bool ShowInfoLabels { get; set; }

        bool WriteLoggingFileExperts { get; set; }

        bool IsDrawdownResetAtTime { get; set; }

        bool IsAutoStartAfterAppLaunch { get; set; }

        bool CopyOrdersFromObjects { get; set; }

        int CountDeal { get; set; }

        /// <summary>
        /// The drawdown and equity limits are decimal and come in both an absolute and a percent
        /// form.
        /// </summary>
        decimal StopTradingOnDrawdownPercent { get; set; }

        decimal StopTradingOnDrawdownValue { get; set; }

        decimal StopTradingWhenEquityIsLessThan { get; set; }

        decimal StopTradingWhenEquityPercentIsLessThan { get; set; }

        string AccountBroker { get; set; }

        string AccountName { get; set; }

        string AccountNumber { get; set; }

        string AllowedAccounts { get; set; }

        string CommentToReceiverInfo { get; set; }

        string CopyMonthDay { get; set; }

        string CopyWeekDay { get; set; }

        string EmailToSendErrors { get; set; }

        string IconPath { get; set; }

        string MtPath { get; set; }

        string NameInScheme { get; set; }

        string RegistrationKey { get; set; }

        string TemplateName { get; set; }

        /// <summary>
        /// The problem-type lists for auto-fix, disabling and custom timers are plain strings, so
        /// their format is set by the implementation.
        /// </summary>
        string ProblemTypesAutoFix { get; set; }

        string ProblemTypesDisabled { get; set; }

        string ProblemTypesCustomTimer { get; set; }

        string ValuePipsSize { get; set; }

        DateTime EndIntervalTime { get; set; }

        DateTime InstallDate { get; set; }

        DateTime StartIntervalTime { get; set; }

        DateTime DrawdownResetTime { get; set; }

        TimeSpan LastSessionActiveTerminal { get; set; }

        Guid Guid { get; set; }

        IChartInfo ChartInfo { get; set; }

        /// <summary>
        /// EaType has no setter, so the expert type is fixed by the implementation while
        /// TradingPlatform stays settable; ISettingsTemplateService takes this pair to find and
        /// delete templates.
        /// </summary>
        EaType EaType { get; }

        TradingPlatform TradingPlatform { get; set; }

        /// <summary>
        /// Read-only here, whereas IOrder carries a settable TerminalHash string of its own.
        /// </summary>
        string TerminalHash { get; }

        string GetDllFile();

        string GetExpertFile();

        void SetCommentToReceiverInfo(string comment);

        /// <summary>
        /// A settings comparison kept apart from the IComparable ordering and from object equality.
        /// </summary>
        bool EqualsSettings(IExpertData other);

        IExpertData Clone();

        IExpertData GetDefault();
    }
}
