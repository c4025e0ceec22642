/*
 * Holds one expert's stored settings as an abstract base for source and receiver variants: boolean
 * copy options, stop-trading thresholds, time windows and account strings. Each group of settings
 * has three methods. An Init method sets its defaults and is called by the constructor. A Clone
 * method copies the group onto another instance, and an Equals method compares it. CloneValues,
 * EqualsValues and Equals chain the groups together. Clone starts from MemberwiseClone and CopyTo
 * from the target's own values, and both then give the target its own ChartInfo.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Common.Dependency.Data;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Chart;
using WelroTor.Lib.Data.Expert.CTrader.Receiver;
using WelroTor.Lib.Data.Expert.CTrader.Source;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using WelroTor.Lib.Data.Expert.Receiver;
using WelroTor.Lib.Data.Expert.Source;

namespace WelroTor.Lib.Data.Expert;

/// <summary>
///     The expert data.
/// </summary>
[XmlInclude( typeof(BaseReceiverData) ), XmlInclude( typeof(BaseSourceData) ), XmlInclude( typeof(CtReceiverData) ),
 XmlInclude( typeof(CtSourceData) ),
 XmlInclude( typeof(ReceiverData) ), XmlInclude( typeof(SourceData) ), Serializable]
public abstract class ExpertData : IExpertData, IComparable, ICloneable, IDisposable
{
	#region Bool

	public bool AutoFixProblems { get; set; }

	public bool CloseAllPositionsOnStopTrading { get; set; }

	public bool CopyBuy { get; set; }

	public bool CopyBuyLimit { get; set; }

	public bool CopyBuyStop { get; set; }

	public bool CopyDeleteOrders { get; set; }

	public bool CopyingOrderByType { get; set; }

	public bool CopyLong { get; set; }

	public bool CopyModifyDeleteOAccountAllow { get; set; }

	public bool CopyModifyOrders { get; set; }

	public bool CopyOnlyLosingTrades { get; set; }

	public bool CopyOnlyProfitableTrades { get; set; }

	public bool CopyPendingExecutionOrders { get; set; }

	public bool CopyPendingOrders { get; set; }

	public bool CopySell { get; set; }

	public bool CopySellLimit { get; set; }

	public bool CopySellStop { get; set; }

	public bool CopyShort { get; set; }

	public bool Is64Bit { get; set; }

	public bool IsAllowedAccounts { get; set; }

	public bool IsCopyCertainHours { get; set; }

	public bool IsCopySpecificTime { get; set; }

	public bool IsEmailSend { get; set; }

	public bool ProcessPendingBuyExecution { get; set; }

	public bool ProcessPendingSellExecution { get; set; }

	public bool ShowAdvancedLogs { get; set; }

	public bool ShowInfoLabels { get; set; }

	public bool WriteLoggingFileExperts { get; set; }

	public bool IsDrawdownResetAtTime { get; set; }

	public bool IsAutoStartAfterAppLaunch { get; set; }

	public bool CopyOrdersFromObjects { get; set; }

	/// <summary>
	///     Инициализирует значения по умолчанию для логических свойств.
	/// </summary>
 protected virtual void InitBool()
{
    // Each Copy-prefixed flag starts true except CopyModifyDeleteOAccountAllow,
    // CopyOnlyLosingTrades, CopyOnlyProfitableTrades and CopyOrdersFromObjects; ShowInfoLabels is
    // the only other flag set true.
    AutoFixProblems = false;
    CloseAllPositionsOnStopTrading = false;
    CopyBuy = true;
    CopyBuyLimit = true;
    CopyBuyStop = true;
    CopyDeleteOrders = true;
    CopyingOrderByType = true;
    CopyLong = true;
    CopyModifyDeleteOAccountAllow = false;
    CopyModifyOrders = true;
    CopyOnlyLosingTrades = false;
    CopyOnlyProfitableTrades = false;
    CopyPendingExecutionOrders = true;
    CopyPendingOrders = true;
    CopySell = true;
    CopySellLimit = true;
    CopySellStop = true;
    CopyShort = true;
    Is64Bit = false;
    IsAllowedAccounts = false;
    IsCopyCertainHours = false;
    IsCopySpecificTime = false;
    IsEmailSend = IsEmailSend;
    ProcessPendingBuyExecution = false;
    ProcessPendingSellExecution = false;
    ShowAdvancedLogs = false;
    ShowInfoLabels = true;
    WriteLoggingFileExperts = false;
    IsDrawdownResetAtTime = false;
    IsAutoStartAfterAppLaunch = false;
    CopyOrdersFromObjects = false;
}

/// <summary>
///     Клонирует логические свойства.
/// </summary>
public void CloneBool(ExpertData clone)
{
    // Is64Bit stays as the target has it; every other flag is overwritten.
    clone.AutoFixProblems = AutoFixProblems;
    clone.CloseAllPositionsOnStopTrading = CloseAllPositionsOnStopTrading;
    clone.CopyingOrderByType = CopyingOrderByType;
    clone.CopyModifyDeleteOAccountAllow = CopyModifyDeleteOAccountAllow;
    clone.CopyOnlyLosingTrades = CopyOnlyLosingTrades;
    clone.CopyOnlyProfitableTrades = CopyOnlyProfitableTrades;
    clone.CopyPendingExecutionOrders = CopyPendingExecutionOrders;
    clone.IsAllowedAccounts = IsAllowedAccounts;
    clone.IsCopyCertainHours = IsCopyCertainHours;
    clone.IsCopySpecificTime = IsCopySpecificTime;
    clone.ProcessPendingBuyExecution = ProcessPendingBuyExecution;
    clone.ProcessPendingSellExecution = ProcessPendingSellExecution;
    clone.ShowAdvancedLogs = ShowAdvancedLogs;
    clone.ShowInfoLabels = ShowInfoLabels;
    clone.WriteLoggingFileExperts = WriteLoggingFileExperts;
    clone.CopyBuy = CopyBuy;
    clone.CopyBuyLimit = CopyBuyLimit;
    clone.CopyBuyStop = CopyBuyStop;
    clone.CopyDeleteOrders = CopyDeleteOrders;
    clone.CopyLong = CopyLong;
    clone.CopyModifyOrders = CopyModifyOrders;
    clone.CopyPendingOrders = CopyPendingOrders;
    clone.CopySell = CopySell;
    clone.CopySellLimit = CopySellLimit;
    clone.CopySellStop = CopySellStop;
    clone.CopyShort = CopyShort;
    clone.IsEmailSend = IsEmailSend;
    clone.IsDrawdownResetAtTime = IsDrawdownResetAtTime;
    clone.IsAutoStartAfterAppLaunch = IsAutoStartAfterAppLaunch;
    clone.CopyOrdersFromObjects = CopyOrdersFromObjects;
}

/// <summary>
///     Сравнивает логические свойства.
/// </summary>
public bool EqualsBool(IExpertData other) =>
    CloseAllPositionsOnStopTrading == other.CloseAllPositionsOnStopTrading &&
    CopyBuy == other.CopyBuy &&
    CopyBuyLimit == other.CopyBuyLimit &&
    CopyBuyStop == other.CopyBuyStop &&
    CopyDeleteOrders == other.CopyDeleteOrders &&
    CopyingOrderByType == other.CopyingOrderByType &&
    CopyLong == other.CopyLong &&
    CopyModifyDeleteOAccountAllow == other.CopyModifyDeleteOAccountAllow &&
    CopyModifyOrders == other.CopyModifyOrders &&
    CopyOnlyLosingTrades == other.CopyOnlyLosingTrades &&
    CopyOnlyProfitableTrades == other.CopyOnlyProfitableTrades &&
    CopyPendingExecutionOrders == other.CopyPendingExecutionOrders &&
    CopyPendingOrders == other.CopyPendingOrders &&
    CopySell == other.CopySell &&
    CopySellLimit == other.CopySellLimit &&
    CopySellStop == other.CopySellStop &&
    CopyShort == other.CopyShort &&
    IsAllowedAccounts == other.IsAllowedAccounts &&
    IsCopyCertainHours == other.IsCopyCertainHours &&
    IsCopySpecificTime == other.IsCopySpecificTime &&
    IsEmailSend == other.IsEmailSend &&
    ProcessPendingBuyExecution == other.ProcessPendingBuyExecution &&
    ProcessPendingSellExecution == other.ProcessPendingSellExecution &&
    ShowAdvancedLogs == other.ShowAdvancedLogs &&
    ShowInfoLabels == other.ShowInfoLabels &&
    WriteLoggingFileExperts == other.WriteLoggingFileExperts &&
    IsDrawdownResetAtTime == other.IsDrawdownResetAtTime &&
    IsAutoStartAfterAppLaunch == other.IsAutoStartAfterAppLaunch &&
    CopyOrdersFromObjects == other.CopyOrdersFromObjects;

#endregion

#region Common

	/// <summary>
	/// Identity of the expert: set fresh by the constructor, compared by EqualsBasic, ordered by
	/// CompareTo and hashed by GetHashCode, but neither copied by CopyTo nor compared by
	/// EqualsSettings.
	/// </summary>
	public Guid Guid { get; set; }

	/// <summary>
	/// Not written to the scheme file, so an instance read back through XmlSerializer keeps the
	/// empty ChartInfo the constructor creates.
	/// </summary>
	[XmlIgnore]
	public IChartInfo ChartInfo { get; set; }

	/// <summary>
	/// Base default; variants that report a specific type override it, and EqualsBasic compares it.
	/// </summary>
	public virtual EaType EaType =>
		EaType.None;

	public virtual string TerminalHash =>
		string.Empty;

	public virtual TradingPlatform TradingPlatform { get; set; }

	/// <summary>
	///     Initializes new <see cref="ExpertData" />.
	/// </summary>
	protected ExpertData()
	{
		// These virtual calls run before any derived constructor body, so an override such as
		// BaseSourceData.InitNumber must not depend on fields that the derived constructor
		// assigns.
		InitBool();
		InitNumber();
		InitDateTime();
		InitString();

		// A new Guid per instance means two freshly built experts with identical settings are not
		// equal under Equals; EqualsSettings compares them without identity.
		Guid      = Guid.NewGuid();
		ChartInfo = new ChartInfo();
	}

	public virtual string GetDllFile() =>
		string.Empty;

	public virtual string GetExpertFile() =>
		string.Empty;

	public virtual void SetCommentToReceiverInfo( string comment ) =>
		CommentToReceiverInfo = comment;

	public abstract IExpertData GetDefault();

	/// <summary>
	/// Overwrites the target's settings. The target keeps its Guid, CountDeal, install date,
	/// account fields, MtPath and NameInScheme, so it stays a distinct expert under Equals.
	/// </summary>
	public void CopyTo( ExpertData clone )
	{
		CloneValues( clone );
		CloneDeep( clone );
	}

	/// <summary>
	///     Copies all values.
	/// </summary>
	/// <param name="clone"></param>
	protected void CloneValues( ExpertData clone )
	{
		// The four groups touch separate properties, so their order does not change the result.
		CloneBool( clone );
		CloneNumber( clone );
		CloneDateTime( clone );
		CloneString( clone );
	}

	protected void CloneDeep( ExpertData clone )
	{

		// Builds a separate ChartInfo from Path instead of sharing the reference, so the two
		// experts never hold the same ChartInfo object.
		clone.ChartInfo = new ChartInfo( ChartInfo.Path );

	}

	/// <summary>
	/// This expert as the scheme file holds it: an ExpertData element with the xsi:type of its class.
	/// </summary>
	public XElement GetXElement()
	{
		// The writer adds its content to the XDocument when it is disposed, so Root is read only
		// after the using block ends. Serializing as typeof(ExpertData) needs the runtime type
		// listed in the XmlInclude attributes, or XmlSerializer throws InvalidOperationException.
		var document = new XDocument();
		using ( var writer = document.CreateWriter() )
			new XmlSerializer( typeof(ExpertData) ).Serialize( writer, this );
		return document.Root;
	}

	/// <summary>
	/// Goes through the virtual Clone so ICloneable callers get a subclass override such as the one
	/// in BaseSourceData.
	/// </summary>
	object ICloneable.Clone() =>
		Clone();

	public virtual IExpertData Clone()
	{
		// MemberwiseClone copies every field, Guid, SerialKey and MasterKey included, so the clone
		// keeps this expert's identity; only ChartInfo is then replaced.
		var clone = (ExpertData) MemberwiseClone();

		CloneDeep( clone );

		return clone;
	}

	/// <param name="other">
	///     <see cref="IExpertData" />
	/// </param>
	public bool EqualsBasic( IExpertData other ) =>
		Guid            == other.Guid        &&
		EaType          == other.EaType      &&
		TradingPlatform == other.TradingPlatform;

	/// <summary>
	/// Matches only another ExpertData with the same Guid, EaType and TradingPlatform and equal
	/// values; any other type, and null, give false.
	/// </summary>
	public override bool Equals( object obj )
	{
		switch ( obj )
		{
			case ExpertData expert when EqualsBasic( expert ) &&
			                            EqualsValues( expert ):
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Same check as Equals without Guid, EaType and TradingPlatform, so two different experts with
	/// the same settings match.
	/// </summary>
	public virtual bool EqualsSettings( IExpertData other )
	{
		switch ( other )
		{
			// With skip false, EqualsValues tests (bool && number && date && string groups) &&
			// ChartInfo. With skip true it reduces to the ChartInfo comparison alone, because &&
			// binds tighter than ||.
			case ExpertData expert when EqualsValues( expert ):
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	///     Compare basic values.
	/// </summary>
	/// <param name="other">
	///     <see cref="IExpertData" /> instance
	/// </param>
	/// <param name="skip">Indicates whether bool results should be skipped. If you only need compare some values</param>
	public bool EqualsValues( IExpertData other, bool skip = false ) =>
		(skip || EqualsBool( other )     &&
		         EqualsNumber( other )   &&
		         EqualsDateTime( other ) &&
		         EqualsString( other )) &&
		ChartInfo.Equals( other.ChartInfo );

	/// <param name="obj">
	///     <see cref="ExpertData" />
	/// </param>
	public int CompareTo( object obj )
	{
		// Orders experts by Guid, which is stable but unrelated to names or settings. A null
		// argument returns 1, so null sorts before any expert, and any other type throws.
		switch ( obj )
		{
			case null:
				return 1;

			case ExpertData expert:
				return Guid.CompareTo( expert.Guid );

			default:
				throw new Exception( "Object is not ExpertData or child of ExpertData" );
		}
	}

	/// <summary>
	/// Uses the Guid, which Equals compares, so two instances that Equals reports as equal hash
	/// the same.
	/// </summary>
	public override int GetHashCode() =>
		Guid.GetHashCode();

	/// <summary>
	/// Returns the scheme name, which starts empty and is not carried over by CopyTo.
	/// </summary>
	public override string ToString() =>
		NameInScheme;

	/// <summary>
	/// Releases nothing; it only tells the runtime not to finalize this instance.
	/// </summary>
	public void Dispose() =>
		GC.SuppressFinalize( this );

#endregion

#region DateTime

	public DateTime EndIntervalTime { get; set; }

	public DateTime InstallDate { get; set; }

	public DateTime StartIntervalTime { get; set; }

	public DateTime DrawdownResetTime { get; set; }

	public TimeSpan LastSessionActiveTerminal { get; set; }

	/// <summary>
	///     Initializes new DateTime values.
	/// </summary>
	protected virtual void InitDateTime()
	{
		// All five start at their defaults: DateTime.MinValue and TimeSpan.Zero.
		EndIntervalTime = default;
		InstallDate     = default;

		StartIntervalTime  = default;
		DrawdownResetTime  = default;
		LastSessionActiveTerminal = default;
	}

	/// <summary>
	///     Copies DateTime values.
	/// </summary>
	/// <param name="clone">DateTime clone values</param>
	public void CloneDateTime( ExpertData clone )
	{
		// Copies only the three times that EqualsDateTime compares; InstallDate and
		// LastSessionActiveTerminal keep the target's values.
		clone.EndIntervalTime   = EndIntervalTime;
		clone.StartIntervalTime = StartIntervalTime;
		clone.DrawdownResetTime = DrawdownResetTime;
	}

	/// <summary>
	///     Compare DateTime values.
	/// </summary>
	/// <param name="other">
	///     <see cref="ExpertData" />
	/// </param>
	public bool EqualsDateTime( IExpertData other ) =>
		EndIntervalTime == other.EndIntervalTime &&
		StartIntervalTime                        == other.StartIntervalTime &&
		DrawdownResetTime                        == other.DrawdownResetTime;

#endregion

#region Number

	/// <summary>
	/// Reset to 0 by InitNumber but neither copied by CloneNumber nor compared by EqualsNumber.
	/// </summary>
	public int CountDeal { get; set; }

	public decimal StopTradingOnDrawdownPercent { get; set; }

	public decimal StopTradingOnDrawdownValue { get; set; }

	public decimal StopTradingWhenEquityIsLessThan { get; set; }

	public decimal StopTradingWhenEquityPercentIsLessThan { get; set; }

	/// <summary>
	///     Initializes new
	///     <see cref="ExpertData" />
	///     number values.
	/// </summary>
	protected virtual void InitNumber()
	{
		CountDeal = 0;
		StopTradingOnDrawdownPercent = 0;
		StopTradingOnDrawdownValue   = 0;
		StopTradingWhenEquityIsLessThan = 0;
		StopTradingWhenEquityPercentIsLessThan     = 0;
	}

	/// <summary>
	///     Copies numbers values.
	/// </summary>
	/// <param name="clone">
	///     <see cref="ExpertData" />
	/// </param>
	public void CloneNumber( ExpertData clone )
	{
		// The four thresholds are decimals, so a value such as 2.5 stays exact and EqualsNumber
		// can compare them with ==.
		clone.StopTradingOnDrawdownPercent                  = StopTradingOnDrawdownPercent;
		clone.StopTradingOnDrawdownValue                    = StopTradingOnDrawdownValue;
		clone.StopTradingWhenEquityIsLessThan               = StopTradingWhenEquityIsLessThan;
		clone.StopTradingWhenEquityPercentIsLessThan        = StopTradingWhenEquityPercentIsLessThan;
	}

	/// <param name="other">
	///     <see cref="ExpertData" />
	/// </param>
	public bool EqualsNumber( IExpertData other ) =>
		StopTradingOnDrawdownPercent   == other.StopTradingOnDrawdownPercent &&
		StopTradingOnDrawdownValue     == other.StopTradingOnDrawdownValue   &&
		StopTradingWhenEquityIsLessThan == other.StopTradingWhenEquityIsLessThan                        &&
		StopTradingWhenEquityPercentIsLessThan     == other.StopTradingWhenEquityPercentIsLessThan;

#endregion

#region String

	public string AccountBroker { get; set; }

	public string AccountName { get; set; }

	public string AccountNumber { get; set; }

	public string AllowedAccounts { get; set; }

	public string CommentToReceiverInfo { get; set; }

	public string CopyMonthDay { get; set; }

	public string CopyWeekDay { get; set; }

	public string EmailToSendErrors { get; set; }

	public string IconPath { get; set; }

	public string MtPath { get; set; }

	public string NameInScheme { get; set; }

	public string RegistrationKey { get; set; }

	public string TemplateName { get; set; }

	public string ProblemTypesAutoFix { get; set; }

	public string ProblemTypesDisabled { get; set; }

	public string ProblemTypesCustomTimer { get; set; }

	public string ValuePipsSize { get; set; }

	/// <summary>
	///     Initializes new strings values.
	/// </summary>
	protected virtual void InitString()
	{
		// Defaults mix null and empty strings, and EqualsString uses ==, so a null CopyMonthDay
		// and an empty one count as different.
		AccountBroker   = null;
		AccountName     = null;
		AccountNumber   = null;
		AllowedAccounts = null;

		CommentToReceiverInfo = string.Empty;
		CopyMonthDay          = null;
		CopyWeekDay           = null;
		EmailToSendErrors     = string.Empty;
		IconPath              = string.Empty;
		MtPath                = null;
		NameInScheme          = string.Empty;
		// Default key, copied by CloneString and compared by EqualsString like any other value.
		RegistrationKey       = "UNREGISTERED";
		TemplateName          = string.Empty;

		ProblemTypesAutoFix   = string.Empty;
		ProblemTypesDisabled  = null;
		ProblemTypesCustomTimer  = null;
		ValuePipsSize         = string.Empty;
	}

	/// <summary>
	///     Copies strings values.
	/// </summary>
	/// <param name="clone">
	///     <see cref="ExpertData" />
	/// </param>
	public void CloneString( ExpertData clone )
	{
		clone.AllowedAccounts = AllowedAccounts;

		clone.CommentToReceiverInfo = CommentToReceiverInfo;
		clone.CopyMonthDay          = CopyMonthDay;
		clone.CopyWeekDay           = CopyWeekDay;
		clone.EmailToSendErrors     = EmailToSendErrors;
		clone.IconPath              = IconPath;
		clone.RegistrationKey       = RegistrationKey;
		clone.TemplateName          = TemplateName;

		clone.ProblemTypesAutoFix  = ProblemTypesAutoFix;
		clone.ProblemTypesDisabled = ProblemTypesDisabled;
		clone.ProblemTypesCustomTimer = ProblemTypesCustomTimer;
		clone.ValuePipsSize        = ValuePipsSize;
	}

	/// <summary>
	///     Compare strings.
	/// </summary>
	/// <param name="other">
	///     <see cref="ExpertData" />
	/// </param>
	public bool EqualsString( IExpertData other ) =>
		CommentToReceiverInfo == other.CommentToReceiverInfo &&
		CopyMonthDay          == other.CopyMonthDay          &&
		CopyWeekDay           == other.CopyWeekDay           &&
		RegistrationKey       == other.RegistrationKey       &&
		ValuePipsSize         == other.ValuePipsSize         &&
		EmailToSendErrors     == other.EmailToSendErrors;

	/// <summary>
	/// Kept out of the scheme file and out of CloneString, though Clone still carries both keys
	/// across through MemberwiseClone.
	/// </summary>
	[XmlIgnore]
	public string SerialKey { get; set; }

	[XmlIgnore]
	public string MasterKey { get; set; }
#endregion

}
