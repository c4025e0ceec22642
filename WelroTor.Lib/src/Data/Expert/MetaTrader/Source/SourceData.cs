/*
 * MetaTrader source settings that add the terminal hash, DLL and expert file paths, typed cloning
 * and a default instance to BaseSourceData, and that push this source's comment setting out to the
 * receivers linked to it in the schema.
 */
using Common.Constants;
using Common.Dependency;
using Common.Dependency.Data;
using Common.Dependency.Schema;
using Common.Dependency.Terminal;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Source;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelroTor.Lib.Data.Expert.MetaTrader.Source
{
	[System.Xml.Serialization.XmlRoot("SourceData")]
	public class SourceData : BaseSourceData
	{
		public override EaType EaType => EaType.MtSource;

		public override string TerminalHash => string.IsNullOrWhiteSpace(MtPath) ? string.Empty : Utils.SpecialHash(MtPath.ToLower());

		/// <summary>
		/// Stores the comment, then copies it onto every terminal in the schema's receiver list
		/// whose expert data Guid matches one of this source's Receivers; the schema lookup runs
		/// through Host.Dispatcher, and with no linked receivers only the local field changes.
		/// </summary>
		public override void SetCommentToReceiverInfo(string comment)
		{
			CommentToReceiverInfo = comment;
			IEnumerable<Guid> receiversGuid = Receivers.Select(x => x.Guid);
			ISchemaViewModel schema = Host.GetService<ISchemaViewModel>();
			IEnumerable<ITerminal> receivers = Host.Dispatcher.Invoke(() => schema.Receivers.Where(x => receiversGuid.Any(y => y == x.Context.ExpertData.Guid)));
			receivers.ForEach(x => x.Context.ExpertData.CommentToReceiverInfo = CommentToReceiverInfo);
		}

		public override string GetDllFile()
		{
			return Path.Combine(Const.GetPath[ConstPath.Files], Is64Bit ? "64" : string.Empty, Const.GetFile[ConstFile.MtSourceEACpp_DLL]);
		}

		public override string GetExpertFile()
		{
			string dir = Const.GetPath[ConstPath.Files];
			switch (TradingPlatform)
			{
			// MT4 and MT5 use different expert file formats; any other platform throws
			// NotSupportedException.
			case TradingPlatform.Mt4Terminal:
				return Path.Combine(dir, Const.GetFile[ConstFile.MtSourceEA_EX4]);
			case TradingPlatform.Mt5Terminal:
				return Path.Combine(dir, Const.GetFile[ConstFile.MtSourceEA_EX5]);
			}
			throw new NotSupportedException();
		}

		public override IExpertData Clone()
		{
			SourceData clone = (SourceData)MemberwiseClone();
			CloneDeep(clone);
			return clone;
		}

		public override IExpertData GetDefault()
		{
			return new SourceData();
		}
	}
}
