/*
 * Extends the expert settings with a list of ReceiverInfo entries, pip minimums, a lot multiplier
 * and extra string options. It adds overloads of the clone and compare methods that take
 * BaseSourceData. Because these overload rather than override, the derived version runs only when
 * the argument is typed BaseSourceData, as in this class's own CopyTo, Clone and Equals. Both copy
 * paths give the copy its own receiver list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Common.Dependency.Data;
using Common.Primitives.Enums;

namespace WelroTor.Lib.Data.Expert.Source;

/// <summary>
///     The base source data.
/// </summary>
[XmlRoot( "BaseSourceData" )]
public class BaseSourceData : ExpertData
{

	/// <summary>
	/// Compared in order by SequenceEqual, so the same receivers in a different order make two
	/// sources unequal.
	/// </summary>
	public List<ReceiverInfo> Receivers { get; set; }

	/// <summary>
	///     Initializes a new instance of the <see cref="BaseSourceData" /> class.
	/// </summary>
	public BaseSourceData() =>
		Receivers = new List<ReceiverInfo>();

	/// <summary>
	///     Copies all.
	/// </summary>
	/// <param name="clone">
	///     <see cref="BaseSourceData" />
	/// </param>
	public void CopyTo( BaseSourceData clone )
	{
		// Both calls resolve to the BaseSourceData overloads, so the pip, lot and string extras
		// and the receiver list are copied as well.
		CloneValues( clone );
		CloneDeep( clone );
	}

	/// <summary>
	///     Copies all values.
	/// </summary>
	/// <param name="clone">
	///     <see cref="BaseSourceData" />
	/// </param>
	protected void CloneValues( BaseSourceData clone )
	{
		CloneBool( clone );
		CloneNumber( clone );
		CloneDateTime( clone );
		CloneString( clone );
	}

	/// <summary>
	///     Copies all deep values.
	/// </summary>
	/// <param name="clone">
	///     <see cref="BaseSourceData" />
	/// </param>
	protected void CloneDeep( BaseSourceData clone )
	{
		base.CloneDeep( clone );

		// Builds a new list from CloneAs of each receiver, so adding or removing receivers on one
		// source leaves the other's list unchanged.
		clone.Receivers = Receivers.Select( r => r.CloneAs() ).ToList();
	}

	/// <summary>
	///     Clones this instance.
	/// </summary>
	/// <returns>
	///     <see cref="IExpertData" />
	/// </returns>
	public override IExpertData Clone()
	{
		// After MemberwiseClone both sources share one Receivers list; the CloneDeep overload here
		// replaces it along with ChartInfo.
		var clone = (BaseSourceData) MemberwiseClone();

		CloneDeep( clone );

		return clone;
	}

	/// <summary>
	/// Returns null, so callers of GetDefault must handle a missing default for this type.
	/// </summary>
	public override IExpertData GetDefault() =>
		null;

	public override bool Equals( object obj )
	{
		switch ( obj )
		{
			// The BaseSourceData EqualsValues overload compares every group, extras included. It
			// then calls the base with skip true, which adds only ChartInfo, and finally compares
			// receivers.
			case BaseSourceData expert when EqualsBasic( expert ) &&
			                                EqualsValues( expert ):
				return true;
			default:
				return false;
		}
	}

	public override bool EqualsSettings( IExpertData other )
	{
		switch ( other )
		{
			case BaseSourceData expert when EqualsValues( expert ):
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	///     Compare values.
	/// </summary>
	/// <param name="other">
	///     <see cref="BaseSourceData" />
	/// </param>
	/// <param name="skip">Indicates whether bool results should be skipped. If you only need compare some values</param>
	public bool EqualsValues( BaseSourceData other, bool skip = false ) =>
		(skip || EqualsBool( other )     &&
		         EqualsNumber( other )   &&
		         EqualsDateTime( other ) &&
		         EqualsString( other )) &&
		base.EqualsValues( other, true )                              &&
		Receivers.SequenceEqual( other.Receivers );

	/// <summary>
	/// Keeps the Guid hash, consistent with Equals still requiring equal Guids.
	/// </summary>
	public override int GetHashCode() =>
		base.GetHashCode();

#region Number

	public int MinimumLosingPips { get; set; }

	public int MinimumProfitPips { get; set; }

	/// <summary>
	///     The value of lot multiplier
	/// </summary>
	public double LotMultiplier { get; set; }

	protected override void InitNumber()
	{
		// Called from the ExpertData constructor before Receivers is assigned, so this override
		// must not touch Receivers.
		base.InitNumber();
		MinimumLosingPips = 0;
		MinimumProfitPips = 0;
		LotMultiplier     = 1.0;
	}

	public void CloneNumber( BaseSourceData clone )
	{
		base.CloneNumber( clone );
		clone.MinimumLosingPips = MinimumLosingPips;
		clone.MinimumProfitPips = MinimumProfitPips;

		clone.LotMultiplier = LotMultiplier;
	}

	/// <summary>
	/// LotMultiplier is a double compared with ==, so 0.1 + 0.2 and 0.3 count as different
	/// multipliers.
	/// </summary>
	public bool EqualsNumber( BaseSourceData other ) =>
		base.EqualsNumber( other )                        &&
		MinimumLosingPips == other.MinimumLosingPips &&
		MinimumProfitPips == other.MinimumProfitPips &&
		LotMultiplier     == other.LotMultiplier;
#endregion

#region String

	public string CustomCommentAllReceiver { get; set; }

	public string EventSound { get; set; }

	public string OpenOrdersTrack { get; set; }

	public string RemoveSymbolPrefix { get; set; }

	public string RemoveSymbolSuffix { get; set; }

	protected override void InitString()
	{
		base.InitString();
		// The added string options start empty rather than null.
		CustomCommentAllReceiver = string.Empty;
		EventSound               = string.Empty;
		OpenOrdersTrack          = string.Empty;
		RemoveSymbolPrefix       = string.Empty;
		RemoveSymbolSuffix       = string.Empty;
	}

	public void CloneString( BaseSourceData clone )
	{
		base.CloneString( clone );
		clone.CustomCommentAllReceiver = CustomCommentAllReceiver;
		clone.EventSound               = EventSound;
		clone.OpenOrdersTrack          = OpenOrdersTrack;
		clone.RemoveSymbolPrefix       = RemoveSymbolPrefix;
		clone.RemoveSymbolSuffix       = RemoveSymbolSuffix;
	}

	public bool EqualsString( BaseSourceData other ) =>
		base.EqualsString( other                   ) &&
		CustomCommentAllReceiver == other.CustomCommentAllReceiver &&
		EventSound               == other.EventSound               &&
		OpenOrdersTrack          == other.OpenOrdersTrack          &&
		RemoveSymbolPrefix       == other.RemoveSymbolPrefix       &&
		RemoveSymbolSuffix       == other.RemoveSymbolSuffix;
#endregion

}
