/*
 * Holds the settings of a receiver expert, grouped by type into bool, number, DateTime and string
 * blocks plus several list-valued members, with an Init, Clone and Equals method per block that
 * first calls the ExpertData version. Clone starts from a shallow MemberwiseClone and CloneDeep
 * then swaps the lists for copies, while CopyTo writes the scalar blocks and the lists onto an
 * existing instance. Equals and EqualsSettings both end in EqualsValues, which checks the scalar
 * blocks before the lists. For XML the symbol mapping travels as text through SymbolsMappingList.
 */
using Common.Constants;
using Common.Dependency;
using Common.Dependency.Data;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Symbols;
using System;
using System.Linq;

namespace WelroTor.Lib.Data.Expert.Receiver
{
	[System.Xml.Serialization.XmlRoot("BaseReceiverData")]
	public class BaseReceiverData : ExpertData
	{
		/// <summary>
		/// The bool block: flags set in InitBool, copied in CloneBool and compared in EqualsBool.
		/// </summary>
		public bool AddPipsToSLTP { get; set; }

		public bool AllowAccess { get; set; }

		public bool AllowAutoAdjustingSymbolName { get; set; }

		public bool AutoAdjustLotSizeBasedOnAccountEquity { get; set; }

		public bool AutoAdjustLotSizeBasedOnBalance { get; set; }

		public bool CloseAnywayByMaxLoss { get; set; }

		public bool ConsiderPendingInMaxLotSum { get; set; }

		public bool CopyExactCommentsFromMaster { get; set; }

		public bool CopyMagicNumberToComment { get; set; }

		public bool CurrencyPairFilterEnabled { get; set; }

		public bool DoNotCopyEmptyComment { get; set; }

		public bool DoNotPlayAnySounds { get; set; }

		public bool EnableExecutionPriceBorders { get; set; }

		public bool Ignore_SL_TP_ForMarketOrders { get; set; }

		public bool IgnoreSlTpForPendingOrders { get; set; }

		public bool IgnoreNewOrderBuy { get; set; }

		public bool IgnoreNewOrderSell { get; set; }

		public bool IsEnableCertainValue { get; set; }

		public bool IsEnableCloseAllOrders { get; set; }

		public bool IsEnabledAllowedComments { get; set; }

		public bool IsEnabledAllowedSymbols { get; set; }

		public bool IsEnabledMaxLotSize { get; set; }

		public bool IsEnabledMaxNumberOfOrders { get; set; }

		public bool IsEnabledMaxNumberOfOrdersPerSymbol { get; set; }

		public bool IsEnabledMinLotSize { get; set; }

		public bool IsEnabledSplitOrders { get; set; }

		public bool IsEnablePercentClose { get; set; }

		public bool IsEnableSourceLeverage { get; set; }

		public bool IsExpirationDate { get; set; }

		public bool Reverse_SL_TP_InReverseMode { get; set; }

		public bool ReverseMode { get; set; }

		public bool SelectSymbolInMarket { get; set; }

		public bool SetBreakEvenForNonClosed { get; set; }

		public bool SetEmptyComment { get; set; }

		public bool UseFixedLot { get; set; }

		public bool UseMaxLotSum { get; set; }

		public bool UseSpreadsInReverseMode { get; set; }

		public bool WaitForOpenPrice { get; set; }

		public bool IsEnableMaxDiffPrice { get; set; }

		public bool IsEnableIgnoreTimeOrders { get; set; }

		/// <summary>
		/// Calls the base first so the assignments below win; CopyOnlyLosingTrades,
		/// CopyOnlyProfitableTrades and the two ProcessPending flags are not declared here and get
		/// the receiver defaults of true. Most receiver flags start false; those starting true are
		/// AllowAccess, AllowAutoAdjustingSymbolName, AutoAdjustLotSizeBasedOnAccountEquity,
		/// CloseAnywayByMaxLoss, Ignore_SL_TP_ForMarketOrders, SelectSymbolInMarket,
		/// IgnoreSlTpForPendingOrders, IsEnableMaxDiffPrice and IsEnableIgnoreTimeOrders.
		/// </summary>
		protected override void InitBool()
		{
			base.InitBool();
			CopyOnlyLosingTrades = true;
			CopyOnlyProfitableTrades = true;
			ProcessPendingBuyExecution = true;
			ProcessPendingSellExecution = true;
			AddPipsToSLTP = false;
			AllowAccess = true;
			AllowAutoAdjustingSymbolName = true;
			AutoAdjustLotSizeBasedOnAccountEquity = true;
			AutoAdjustLotSizeBasedOnBalance = false;
			CloseAnywayByMaxLoss = true;
			ConsiderPendingInMaxLotSum = false;
			CopyExactCommentsFromMaster = false;
			CopyMagicNumberToComment = false;
			CurrencyPairFilterEnabled = false;
			DoNotCopyEmptyComment = false;
			DoNotPlayAnySounds = false;
			EnableExecutionPriceBorders = false;
			Ignore_SL_TP_ForMarketOrders = true;
			IgnoreNewOrderBuy = false;
			IgnoreNewOrderSell = false;
			IsEnableCertainValue = false;
			IsEnableCloseAllOrders = false;
			IsEnabledAllowedComments = false;
			IsEnabledAllowedSymbols = false;
			IsEnabledMaxLotSize = false;
			IsEnabledMaxNumberOfOrders = false;
			IsEnabledMaxNumberOfOrdersPerSymbol = false;
			IsEnabledMinLotSize = false;
			IsEnabledSplitOrders = false;
			IsEnablePercentClose = false;
			IsEnableSourceLeverage = false;
			IsExpirationDate = false;
			Reverse_SL_TP_InReverseMode = false;
			ReverseMode = false;
			SelectSymbolInMarket = true;
			SetBreakEvenForNonClosed = false;
			SetEmptyComment = false;
			UseFixedLot = false;
			UseMaxLotSum = false;
			UseSpreadsInReverseMode = false;
			WaitForOpenPrice = false;
			IgnoreSlTpForPendingOrders = true;
			IsEnableMaxDiffPrice = true;
			IsEnableIgnoreTimeOrders = true;
		}

		/// <summary>
		/// Copies the base flags through base.CloneBool, then the flags declared here; a new flag
		/// has to be added here, in InitBool and in EqualsBool too, or CopyTo and the equality
		/// checks will miss it.
		/// </summary>
		public void CloneBool(BaseReceiverData clone)
		{
			base.CloneBool(clone);
			clone.AddPipsToSLTP = AddPipsToSLTP;
			clone.AllowAccess = AllowAccess;
			clone.AllowAutoAdjustingSymbolName = AllowAutoAdjustingSymbolName;
			clone.AutoAdjustLotSizeBasedOnAccountEquity = AutoAdjustLotSizeBasedOnAccountEquity;
			clone.AutoAdjustLotSizeBasedOnBalance = AutoAdjustLotSizeBasedOnBalance;
			clone.CloseAnywayByMaxLoss = CloseAnywayByMaxLoss;
			clone.ConsiderPendingInMaxLotSum = ConsiderPendingInMaxLotSum;
			clone.CopyExactCommentsFromMaster = CopyExactCommentsFromMaster;
			clone.CopyMagicNumberToComment = CopyMagicNumberToComment;
			clone.CurrencyPairFilterEnabled = CurrencyPairFilterEnabled;
			clone.DoNotCopyEmptyComment = DoNotCopyEmptyComment;
			clone.DoNotPlayAnySounds = DoNotPlayAnySounds;
			clone.EnableExecutionPriceBorders = EnableExecutionPriceBorders;
			clone.Ignore_SL_TP_ForMarketOrders = Ignore_SL_TP_ForMarketOrders;
			clone.IgnoreNewOrderBuy = IgnoreNewOrderBuy;
			clone.IgnoreNewOrderSell = IgnoreNewOrderSell;
			clone.IsEnableCertainValue = IsEnableCertainValue;
			clone.IsEnableCloseAllOrders = IsEnableCloseAllOrders;
			clone.IsEnabledAllowedComments = IsEnabledAllowedComments;
			clone.IsEnabledAllowedSymbols = IsEnabledAllowedSymbols;
			clone.IsEnabledMaxLotSize = IsEnabledMaxLotSize;
			clone.IsEnabledMaxNumberOfOrders = IsEnabledMaxNumberOfOrders;
			clone.IsEnabledMaxNumberOfOrdersPerSymbol = IsEnabledMaxNumberOfOrdersPerSymbol;
			clone.IsEnabledMinLotSize = IsEnabledMinLotSize;
			clone.IsEnabledSplitOrders = IsEnabledSplitOrders;
			clone.IsEnablePercentClose = IsEnablePercentClose;
			clone.IsEnableSourceLeverage = IsEnableSourceLeverage;
			clone.IsExpirationDate = IsExpirationDate;
			clone.Reverse_SL_TP_InReverseMode = Reverse_SL_TP_InReverseMode;
			clone.ReverseMode = ReverseMode;
			clone.SelectSymbolInMarket = SelectSymbolInMarket;
			clone.SetBreakEvenForNonClosed = SetBreakEvenForNonClosed;
			clone.SetEmptyComment = SetEmptyComment;
			clone.UseFixedLot = UseFixedLot;
			clone.UseMaxLotSum = UseMaxLotSum;
			clone.UseSpreadsInReverseMode = UseSpreadsInReverseMode;
			clone.WaitForOpenPrice = WaitForOpenPrice;
			clone.IgnoreSlTpForPendingOrders = IgnoreSlTpForPendingOrders;
			clone.IsEnableMaxDiffPrice = IsEnableMaxDiffPrice;
			clone.IsEnableIgnoreTimeOrders = IsEnableIgnoreTimeOrders;
		}

		/// <summary>
		/// Short-circuits on the first differing flag, base flags first; it is one of the four
		/// scalar checks that EqualsValues runs before it compares lists.
		/// </summary>
		public bool EqualsBool(BaseReceiverData other)
		{
			return base.EqualsBool(other) && AddPipsToSLTP == other.AddPipsToSLTP && AllowAccess == other.AllowAccess && AllowAutoAdjustingSymbolName == other.AllowAutoAdjustingSymbolName && AutoAdjustLotSizeBasedOnAccountEquity == other.AutoAdjustLotSizeBasedOnAccountEquity && AutoAdjustLotSizeBasedOnBalance == other.AutoAdjustLotSizeBasedOnBalance && CloseAnywayByMaxLoss == other.CloseAnywayByMaxLoss && ConsiderPendingInMaxLotSum == other.ConsiderPendingInMaxLotSum && CopyExactCommentsFromMaster == other.CopyExactCommentsFromMaster && CopyMagicNumberToComment == other.CopyMagicNumberToComment && CurrencyPairFilterEnabled == other.CurrencyPairFilterEnabled && DoNotCopyEmptyComment == other.DoNotCopyEmptyComment && DoNotPlayAnySounds == other.DoNotPlayAnySounds && EnableExecutionPriceBorders == other.EnableExecutionPriceBorders && Ignore_SL_TP_ForMarketOrders == other.Ignore_SL_TP_ForMarketOrders && IgnoreNewOrderBuy == other.IgnoreNewOrderBuy && IgnoreNewOrderSell == other.IgnoreNewOrderSell && IsEnableCertainValue == other.IsEnableCertainValue && IsEnableCloseAllOrders == other.IsEnableCloseAllOrders && IsEnabledAllowedComments == other.IsEnabledAllowedComments && IsEnabledAllowedSymbols == other.IsEnabledAllowedSymbols && IsEnabledMaxLotSize == other.IsEnabledMaxLotSize && IsEnabledMaxNumberOfOrders == other.IsEnabledMaxNumberOfOrders && IsEnabledMaxNumberOfOrdersPerSymbol == other.IsEnabledMaxNumberOfOrdersPerSymbol && IsEnabledMinLotSize == other.IsEnabledMinLotSize && IsEnabledSplitOrders == other.IsEnabledSplitOrders && IsEnablePercentClose == other.IsEnablePercentClose && IsEnableSourceLeverage == other.IsEnableSourceLeverage && IsExpirationDate == other.IsExpirationDate && Reverse_SL_TP_InReverseMode == other.Reverse_SL_TP_InReverseMode && ReverseMode == other.ReverseMode && SelectSymbolInMarket == other.SelectSymbolInMarket && SetBreakEvenForNonClosed == other.SetBreakEvenForNonClosed && SetEmptyComment == other.SetEmptyComment && UseFixedLot == other.UseFixedLot && UseMaxLotSum == other.UseMaxLotSum && UseSpreadsInReverseMode == other.UseSpreadsInReverseMode && WaitForOpenPrice == other.WaitForOpenPrice && IgnoreSlTpForPendingOrders == other.IgnoreSlTpForPendingOrders && IsEnableIgnoreTimeOrders == other.IsEnableIgnoreTimeOrders && IsEnableMaxDiffPrice == other.IsEnableMaxDiffPrice;
		}

		/// <summary>
		/// The four filter lists are reference members: CloneDeep gives each copy its own instances
		/// and EqualsValues compares them with Equals.
		/// </summary>
		public MqlCompatibleList AllowedMagicNumbers { get; set; }

		public MqlCompatibleList AllowedSymbols { get; set; }

		public MqlCompatibleList DisallowedMagicNumbers { get; set; }

		public MqlCompatibleList DisallowedSymbols { get; set; }

		/// <summary>
		/// Not written to XML directly; it round-trips as text through SymbolsMappingList.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public SymbolNameMappingList SymbolsMapping { get; set; }

		/// <summary>
		/// The getter renders the mapping with ToString and the setter hands the text to CopyFrom
		/// on the existing list, so SymbolsMapping must be non-null before deserialization sets
		/// this property, which both constructors ensure.
		/// </summary>
		public string SymbolsMappingList
		{
			get { return SymbolsMapping.ToString(); }
			set { SymbolsMapping.CopyFrom(value); }
		}

		public WaitForCloseTypes WaitForCloseType { get; set; }

		/// <summary>
		/// Creates empty filter lists and either the built-in symbol aliases or an empty mapping,
		/// and starts WaitForCloseType at None.
		/// </summary>
		public BaseReceiverData(bool initDefaultSymbolsMapping)
		{
			AllowedMagicNumbers = new MqlCompatibleList();
			AllowedSymbols = new MqlCompatibleList();
			DisallowedMagicNumbers = new MqlCompatibleList();
			DisallowedSymbols = new MqlCompatibleList();
			SymbolsMapping = initDefaultSymbolsMapping ? GetSymbolMappingWithDefault() : new SymbolNameMappingList();
			WaitForCloseType = WaitForCloseTypes.None;
		}

		/// <summary>
		/// XmlSerializer needs a parameterless constructor; this one chains to the default-mapping
		/// form, so a deserialized object holds the default aliases before the SymbolsMappingList
		/// setter passes the stored text to CopyFrom.
		/// </summary>
		public BaseReceiverData() : this(true)
		{

		}

		/// <summary>
		/// Builds ten mapping groups, each a collection initializer listing several spellings of
		/// one instrument, for example "XAUUSD" together with "GOLD".
		/// </summary>
		private SymbolNameMappingList GetSymbolMappingWithDefault()
		{
			return new SymbolNameMappingList
			{
				new SymbolNameMapping { "CRUDE_OIL", "OIL", "Oil", "CL-OIL", "US-OIL", "OILUSD", "USOIL" },
				new SymbolNameMapping { "XPTUSD", "Platinum" },
				new SymbolNameMapping { "XPDUSD", "Palladium" },
				new SymbolNameMapping { "XAUUSD", "GOLD" },
				new SymbolNameMapping { "XAGUSD", "SILVER" },
				new SymbolNameMapping { "INX", "S&P 500", "S&P500", "SP 500", "SP500" },
				new SymbolNameMapping { "US30", "DJI", "DJIA", "Dow" },
				new SymbolNameMapping { "NAS100", "NASDAQ", "NASDAQ 100", "NASDAQ100" },
				new SymbolNameMapping { "GER30", "DAX" },
				new SymbolNameMapping { "UK 100", "UK100", "FTSE 100", "FTSE", "FTSE100" }
			};
		}

		/// <summary>
		/// Writes this object's settings onto an existing instance: CloneValues copies the four
		/// scalar blocks, then CloneDeep gives the target its own copies of the lists rather than
		/// sharing these. Members those methods do not touch keep the target's values.
		/// </summary>
		public void CopyTo(BaseReceiverData clone)
		{
			CloneValues(clone);
			CloneDeep(clone);
		}

		protected void CloneValues(BaseReceiverData clone)
		{
			CloneBool(clone);
			CloneNumber(clone);
			CloneDateTime(clone);
			CloneString(clone);
		}

		/// <summary>
		/// MemberwiseClone copies references, so without this step a clone would share its filter
		/// lists and symbol mapping with the original and an edit to one would show in the other;
		/// base.CloneDeep runs first for the inherited members.
		/// </summary>
		protected void CloneDeep(BaseReceiverData clone)
		{
			base.CloneDeep(clone);
			clone.AllowedMagicNumbers = AllowedMagicNumbers.Clone();
			clone.AllowedSymbols = AllowedSymbols.Clone();
			clone.DisallowedMagicNumbers = DisallowedMagicNumbers.Clone();
			clone.DisallowedSymbols = DisallowedSymbols.Clone();
			clone.SymbolsMapping = SymbolsMapping.Clone();
		}

		/// <summary>
		/// MemberwiseClone keeps the runtime type and copies every field, including any the Clone
		/// helpers do not list; CloneDeep then detaches the reference members.
		/// </summary>
		public override IExpertData Clone()
		{
			BaseReceiverData clone = (BaseReceiverData)MemberwiseClone();
			CloneDeep(clone);
			return clone;
		}

		/// <summary>
		/// Returns null at this level; ReceiverData overrides it with a new instance.
		/// </summary>
		public override IExpertData GetDefault()
		{
			return null;
		}

		/// <summary>
		/// Null or a non-BaseReceiverData object gives false through the as cast; otherwise both
		/// EqualsBasic and all settings must match.
		/// </summary>
		public override bool Equals(object obj)
		{
			BaseReceiverData other = obj as BaseReceiverData;
			return other != null && EqualsBasic(other) && EqualsValues(other);
		}

		/// <summary>
		/// Compares settings only and leaves out EqualsBasic, so two receivers that differ only in
		/// what EqualsBasic checks still match here.
		/// </summary>
		public override bool EqualsSettings(IExpertData other)
		{
			BaseReceiverData other_ = other as BaseReceiverData;
			return other_ != null && EqualsValues(other_);
		}

		/// <summary>
		/// The conditional binds loosest, so this reads (skip || all four scalar checks) ? list
		/// checks : false; with skip true only the base values and the lists are compared.
		/// base.EqualsValues gets true because the scalar checks above already called their base
		/// versions. Mappings are compared in order with SequenceEqual, so the same groups in a
		/// different order do not match.
		/// </summary>
		public bool EqualsValues(BaseReceiverData other, bool skip = false)
		{
			return skip || EqualsBool(other) && EqualsNumber(other) && EqualsDateTime(other) && EqualsString(other)
				? base.EqualsValues(other, true) && AllowedMagicNumbers.Equals(other.AllowedMagicNumbers) && AllowedSymbols.Equals(other.AllowedSymbols) && DisallowedMagicNumbers.Equals(other.DisallowedMagicNumbers) && DisallowedSymbols.Equals(other.DisallowedSymbols) && SymbolsMapping.SequenceEqual(other.SymbolsMapping)
				: false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public DateTime ExpirationTime { get; set; }

		/// <summary>
		/// new DateTime() is DateTime.MinValue, so ExpirationTime starts at that value.
		/// </summary>
		protected override void InitDateTime()
		{
			base.InitDateTime();
			ExpirationTime = new DateTime();
		}

		public void CloneDateTime(BaseReceiverData clone)
		{
			base.CloneDateTime(clone);
			clone.ExpirationTime = ExpirationTime;
		}

		public bool EqualsDateTime(BaseReceiverData other)
		{
			return base.EqualsDateTime(other);
		}

		/// <summary>
		/// The number block: values set in InitNumber, copied in CloneNumber and compared in
		/// EqualsNumber.
		/// </summary>
		public int ExpirationMinutes { get; set; }

		public int IgnoreNewOrderBuyCount { get; set; }

		public int IgnoreNewOrderSellCount { get; set; }

		public int MaxLosesInPipsWhileWaitForClose { get; set; }

		public int MaxNumberOfOrders { get; set; }

		public int MaxNumberOfOrdersPerSymbol { get; set; }

		public int MinProfitPipsWhileWaitForClose { get; set; }

		public int NumberOfTries { get; set; }

		public int IntervalBetweenAttempts { get; set; }

		public int OrderCloseInSeconds { get; set; }

		public int PriceDifferencePips { get; set; }

		public int Slippage { get; set; }

		public int StopLossPips { get; set; }

		public int TakeProfitPips { get; set; }

		public float MaximumOrderSize { get; set; }

		public float PercentToCloseOrders { get; set; }

		public decimal BottomExecutionPriceBorderLong { get; set; }

		public decimal BottomExecutionPriceBorderShort { get; set; }

		public decimal LotMultiplier { get; set; }

		public decimal LotSize { get; set; }

		public decimal MaxLotSum { get; set; }

		public decimal RiskPercentage { get; set; }

		public decimal RiskBalancePercentage { get; set; }

		public decimal TopExecutionPriceBorderLong { get; set; }

		public decimal TopExecutionPriceBorderShort { get; set; }

		public decimal MaxLotSize { get; set; }

		public decimal MinLotSize { get; set; }

		/// <summary>
		/// Base first, then receiver defaults: counts, pip limits, sizes and borders start at 0,
		/// while ExpirationMinutes is 60, NumberOfTries 10, IntervalBetweenAttempts 200,
		/// PriceDifferencePips 10, Slippage 10 and LotMultiplier 1.
		/// </summary>
		protected override void InitNumber()
		{
			base.InitNumber();
			ExpirationMinutes = 60;
			IgnoreNewOrderBuyCount = 0;
			IgnoreNewOrderSellCount = 0;
			MaxLosesInPipsWhileWaitForClose = 0;
			MaxNumberOfOrders = 0;
			MaxNumberOfOrdersPerSymbol = 0;
			MinProfitPipsWhileWaitForClose = 0;
			NumberOfTries = 10;
			IntervalBetweenAttempts = 200;
			OrderCloseInSeconds = 0;
			PriceDifferencePips = 10;
			Slippage = 10;
			StopLossPips = 0;
			TakeProfitPips = 0;
			MaximumOrderSize = 0;
			PercentToCloseOrders = 0;
			BottomExecutionPriceBorderLong = 0;
			BottomExecutionPriceBorderShort = 0;
			LotMultiplier = 1;
			LotSize = 0;
			MaxLotSum = 0;
			RiskPercentage = 0;
			RiskBalancePercentage = 0;
			TopExecutionPriceBorderLong = 0;
			TopExecutionPriceBorderShort = 0;
			MaxLotSize = 0;
			MinLotSize = 0;
		}

		/// <summary>
		/// Every member here is a value type, so plain assignment is a full copy.
		/// </summary>
		public void CloneNumber(BaseReceiverData clone)
		{
			base.CloneNumber(clone);
			clone.ExpirationMinutes = ExpirationMinutes;
			clone.IgnoreNewOrderBuyCount = IgnoreNewOrderBuyCount;
			clone.IgnoreNewOrderSellCount = IgnoreNewOrderSellCount;
			clone.MaxLosesInPipsWhileWaitForClose = MaxLosesInPipsWhileWaitForClose;
			clone.MaxNumberOfOrders = MaxNumberOfOrders;
			clone.MaxNumberOfOrdersPerSymbol = MaxNumberOfOrdersPerSymbol;
			clone.MinProfitPipsWhileWaitForClose = MinProfitPipsWhileWaitForClose;
			clone.NumberOfTries = NumberOfTries;
			clone.IntervalBetweenAttempts = IntervalBetweenAttempts;
			clone.OrderCloseInSeconds = OrderCloseInSeconds;
			clone.PriceDifferencePips = PriceDifferencePips;
			clone.Slippage = Slippage;
			clone.StopLossPips = StopLossPips;
			clone.TakeProfitPips = TakeProfitPips;
			clone.MaximumOrderSize = MaximumOrderSize;
			clone.PercentToCloseOrders = PercentToCloseOrders;
			clone.BottomExecutionPriceBorderLong = BottomExecutionPriceBorderLong;
			clone.BottomExecutionPriceBorderShort = BottomExecutionPriceBorderShort;
			clone.LotMultiplier = LotMultiplier;
			clone.LotSize = LotSize;
			clone.MaxLotSum = MaxLotSum;
			clone.RiskPercentage = RiskPercentage;
			clone.RiskBalancePercentage = RiskBalancePercentage;
			clone.TopExecutionPriceBorderLong = TopExecutionPriceBorderLong;
			clone.TopExecutionPriceBorderShort = TopExecutionPriceBorderShort;
			clone.MaxLotSize = MaxLotSize;
			clone.MinLotSize = MinLotSize;
		}

		/// <summary>
		/// Compares with ==, so the two float members must match bit for bit, while decimal
		/// equality ignores scale: a LotSize of 0.10 equals one of 0.1.
		/// </summary>
		public bool EqualsNumber(BaseReceiverData other)
		{
			return base.EqualsNumber(other) && ExpirationMinutes == other.ExpirationMinutes && IgnoreNewOrderBuyCount == other.IgnoreNewOrderBuyCount && IgnoreNewOrderSellCount == other.IgnoreNewOrderSellCount && MaxLosesInPipsWhileWaitForClose == other.MaxLosesInPipsWhileWaitForClose && MaxNumberOfOrders == other.MaxNumberOfOrders && MaxNumberOfOrdersPerSymbol == other.MaxNumberOfOrdersPerSymbol && MinProfitPipsWhileWaitForClose == other.MinProfitPipsWhileWaitForClose && NumberOfTries == other.NumberOfTries && IntervalBetweenAttempts == other.IntervalBetweenAttempts && OrderCloseInSeconds == other.OrderCloseInSeconds && PriceDifferencePips == other.PriceDifferencePips && Slippage == other.Slippage && StopLossPips == other.StopLossPips && TakeProfitPips == other.TakeProfitPips && MaximumOrderSize == other.MaximumOrderSize && PercentToCloseOrders == other.PercentToCloseOrders && BottomExecutionPriceBorderLong == other.BottomExecutionPriceBorderLong && BottomExecutionPriceBorderShort == other.BottomExecutionPriceBorderShort && LotMultiplier == other.LotMultiplier && LotSize == other.LotSize && MaxLotSum == other.MaxLotSum && RiskPercentage == other.RiskPercentage && RiskBalancePercentage == other.RiskBalancePercentage && TopExecutionPriceBorderLong == other.TopExecutionPriceBorderLong && TopExecutionPriceBorderShort == other.TopExecutionPriceBorderShort && MaxLotSize == other.MaxLotSize && MinLotSize == other.MinLotSize;
		}

		public string AddSymbolPrefix { get; set; }

		public string AddSymbolSuffix { get; set; }

		public string BlackList { get; set; }

		public string CloseOrderSound { get; set; }

		public string LotMultiplierSize { get; set; }

		public string LotMultiply { get; set; }

		public string ModifyOrderSound { get; set; }

		public string OpenOrderSound { get; set; }

		public string OpenPendingOrderSound { get; set; }

		public string ReplaceCommentWith { get; set; }

		public string ValueFromBalance { get; set; }

		public string WhiteList { get; set; }

		/// <summary>
		/// Replaces the inherited ValuePipsSize with semicolon-separated symbol:value pairs such as
		/// EURUSD:0.0001; LotMultiply and ValueFromBalance start as null while the other strings
		/// start empty.
		/// </summary>
		protected override void InitString()
		{
			base.InitString();
			ValuePipsSize = "EURUSD:0.0001;USDJPY:0.01;XAUUSD:0.1;CL:0.01;Bitcoin:0.1";
			AddSymbolPrefix = string.Empty;
			AddSymbolSuffix = string.Empty;
			BlackList = string.Empty;
			CloseOrderSound = string.Empty;
			LotMultiplierSize = string.Empty;
			LotMultiply = null;
			ModifyOrderSound = string.Empty;
			OpenOrderSound = string.Empty;
			OpenPendingOrderSound = string.Empty;
			ReplaceCommentWith = string.Empty;
			ValueFromBalance = null;
			WhiteList = string.Empty;
		}

		/// <summary>
		/// Copying string references is enough, since strings are immutable.
		/// </summary>
		public void CloneString(BaseReceiverData clone)
		{
			base.CloneString(clone);
			clone.AddSymbolPrefix = AddSymbolPrefix;
			clone.AddSymbolSuffix = AddSymbolSuffix;
			clone.BlackList = BlackList;
			clone.CloseOrderSound = CloseOrderSound;
			clone.LotMultiplierSize = LotMultiplierSize;
			clone.ModifyOrderSound = ModifyOrderSound;
			clone.OpenOrderSound = OpenOrderSound;
			clone.OpenPendingOrderSound = OpenPendingOrderSound;
			clone.ReplaceCommentWith = ReplaceCommentWith;
			clone.WhiteList = WhiteList;
		}

		/// <summary>
		/// String == is ordinal and case-sensitive, so null and empty differ and a suffix that
		/// changes only in letter case counts as a change.
		/// </summary>
		public bool EqualsString(BaseReceiverData other)
		{
			return base.EqualsString(other) && AddSymbolPrefix == other.AddSymbolPrefix && AddSymbolSuffix == other.AddSymbolSuffix && BlackList == other.BlackList && CloseOrderSound == other.CloseOrderSound && LotMultiplierSize == other.LotMultiplierSize && ModifyOrderSound == other.ModifyOrderSound && OpenOrderSound == other.OpenOrderSound && OpenPendingOrderSound == other.OpenPendingOrderSound && ReplaceCommentWith == other.ReplaceCommentWith && WhiteList == other.WhiteList;
		}
	}
}
