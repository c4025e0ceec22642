/*
 * Concrete receiver settings for a MetaTrader terminal, adding to BaseReceiverData the terminal
 * hash, the paths of the native DLL and the expert file, typed cloning and a default instance.
 */
using Common.Constants;
using Common.Dependency;
using Common.Dependency.Data;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using System.IO;

namespace WelroTor.Lib.Data.Expert.MetaTrader.Receiver
{
	[System.Xml.Serialization.XmlRoot("ReceiverData")]
	public class ReceiverData : BaseReceiverData
	{
		public override EaType EaType => EaType.MtReceiver;

		/// <summary>
		/// Empty when MtPath is null or blank; the path is lowercased before hashing, so two paths
		/// differing only in letter case give the same hash.
		/// </summary>
		public override string TerminalHash => string.IsNullOrWhiteSpace(MtPath) ? string.Empty : Utils.SpecialHash(MtPath.ToLower());

		public ReceiverData() : base()
		{

		}

		public ReceiverData(bool initDefaultSymbolsMapping) : base(initDefaultSymbolsMapping)
		{

		}

		public override string GetDllFile()
		{
			// Path.Combine skips the empty segment, so a 32-bit setup resolves straight into the
			// Files folder and a 64-bit one into its "64" subfolder.
			return Path.Combine(Const.GetPath[ConstPath.Files], Is64Bit ? "64" : string.Empty, Const.GetFile[ConstFile.MtReceiverEACpp_DLL]);
		}

		public override string GetExpertFile()
		{
			string dir = Const.GetPath[ConstPath.Files];
			switch (TradingPlatform)
			{
			case TradingPlatform.Mt4Terminal:
				return Path.Combine(dir, Const.GetFile[ConstFile.MtReceiverEA_EX4]);
			case TradingPlatform.Mt5Terminal:
				return Path.Combine(dir, Const.GetFile[ConstFile.MtReceiverEA_EX5]);
			}
			throw new System.NotSupportedException();
		}

		public override IExpertData Clone()
		{
			ReceiverData clone = (ReceiverData)MemberwiseClone();
			CloneDeep(clone);
			return clone;
		}

		public override IExpertData GetDefault()
		{
			return new ReceiverData();
		}
	}
}
