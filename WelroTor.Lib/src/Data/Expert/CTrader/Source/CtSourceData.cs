/*
 * cTrader source settings on BaseSourceData, using the same four-group layout (bool, number,
 * DateTime, string). In each group, the Init, Clone and Equals steps run the base step before this
 * level's fields. Besides the shared cTrader account fields, it adds an auto-decrement flag and
 * two string fields, PipsLevelCollection and OpenOrdersTrackCounters, which are stored, copied and
 * compared as plain text. No constructor is declared, so the implicit parameterless one, which
 * XmlSerializer can use, calls the base's.
 */
using Common.Dependency.Data;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Source;
using System;
using System.Xml.Serialization;

namespace WelroTor.Lib.Data.Expert.CTrader.Source
{
    /// <summary>
    ///Класс с параметрами для источника
    /// </summary>
    [XmlRoot ("CtSourceData")]
    public class CtSourceData : BaseSourceData, ICtBaseExpertData
    {
        #region Public Properties

        /// <summary>
        /// Derived on each read from the lower-cased Guid text, so it changes whenever Guid does.
        /// </summary>
        public override string TerminalHash => Utils.SpecialHash(Guid.ToString ().ToLower ());
        public override EaType EaType => EaType.CtSource;
        public override TradingPlatform TradingPlatform => TradingPlatform.CTrader;

        #endregion Public Properties

        #region Clone

        /// <summary>
        /// Fresh instance from the implicit constructor, so it carries only the defaults.
        /// </summary>
        public override IExpertData GetDefault() => new CtSourceData();

        /// <summary>
        /// Copies into an existing instance: group values first, then CloneDeep.
        /// </summary>
        public void CopyTo(CtSourceData clone)
        {
            CloneValues(clone);
            CloneDeep(clone);
        }

        protected void CloneValues(CtSourceData clone)
        {
            CloneBool(clone);
            CloneNumber(clone);
            CloneDateTime(clone);
            CloneString(clone);
        }

        /// <summary>
        /// Shallow MemberwiseClone, then CloneDeep on the copy. Reference fields that CloneDeep
        /// does not replace remain shared with this instance.
        /// </summary>
        public override IExpertData Clone()
        {
            var clone = (CtSourceData)MemberwiseClone();
            CloneDeep(clone);
            return clone;
        }

        public override bool Equals(object? obj)
        {
            return obj is CtSourceData data && EqualsBasic(data) && EqualsValues(data);
        }

        /// <summary>
        /// Compares settings only; unlike Equals, EqualsBasic is skipped.
        /// </summary>
        public override bool EqualsSettings(IExpertData other)
        {
            return other is CtSourceData data && EqualsValues(data);
        }

        /// <summary>
        /// With skip: true, this level's groups are not compared. The base call always passes skip:
        /// true, and each group check above already calls its base counterpart.
        /// </summary>
        public bool EqualsValues(CtSourceData other, bool skip = false)
        {
            var parentValues = skip || EqualsBool(other) && EqualsNumber(other) && EqualsDateTime(other) && EqualsString(other);
            return parentValues && base.EqualsValues(other, skip: true);
        }

        /// <summary>
        /// The hash comes from the base alone; no field added here is mixed in.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Clone

        #region Bool

        public bool IsOpenOrdersTrackAutoDecrement { get; set; }
        public bool CtIsLive { get; set; }
        protected override void InitBool()
        {
            base.InitBool();
            IsOpenOrdersTrackAutoDecrement = false;
            CtIsLive = false;
        }

        public void CloneBool(CtSourceData clone)
        {
            base.CloneBool(clone);
            clone.IsOpenOrdersTrackAutoDecrement = this.IsOpenOrdersTrackAutoDecrement;
            clone.CtIsLive = this.CtIsLive;
        }

        public bool EqualsBool(CtSourceData other)
        {
            return base.EqualsBool(other) && this.IsOpenOrdersTrackAutoDecrement == other.IsOpenOrdersTrackAutoDecrement && this.CtIsLive == other.CtIsLive;
        }

        #endregion Bool

        #region Number

        public long CtExpiry { get; set; }
        public long CtAccountId { get; set; }
        public long CtLogin { get; set; }

        /// <summary>
        /// Unlike the receiver, IntervalBetweenAttempts keeps whatever the base sets.
        /// </summary>
        protected override void InitNumber()
        {
            base.InitNumber();
            CtAccountId = 0;
            CtExpiry = 2628000;
            CtLogin = 0;
        }

        public void CloneNumber(CtSourceData clone)
        {
            base.CloneNumber(clone);
            clone.CtAccountId = this.CtAccountId;
            clone.CtExpiry = this.CtExpiry;
            clone.CtLogin = this.CtLogin;
        }

        public bool EqualsNumber(CtSourceData other)
        {
            return base.EqualsNumber(other)
                && this.CtAccountId == other.CtAccountId
                && this.CtExpiry == other.CtExpiry
                && this.CtLogin == other.CtLogin;
        }

        #endregion Number

        #region DateTime

        /// <summary>
        /// No DateTime fields of its own; forwards to the base to keep the group pattern.
        /// </summary>
        public void CloneDateTime(CtSourceData clone)
        {
            base.CloneDateTime(clone);
        }

        public bool EqualsDateTime(CtSourceData other)
        {
            return base.EqualsDateTime(other);
        }

        #endregion DateTime

        #region String

        public string CtAccessToken { get; set; }
        public string CtRefreshToken { get; set; }
        public string PipsLevelCollection { get; set; }
        public string OpenOrdersTrackCounters { get; set; }
        /// <summary>
        /// All four strings start empty rather than null.
        /// </summary>
        protected override void InitString()
        {
            base.InitString();
            CtAccessToken = string.Empty;
            CtRefreshToken = string.Empty;
            PipsLevelCollection = string.Empty;
            OpenOrdersTrackCounters = string.Empty;
        }

        public void CloneString(CtSourceData clone)
        {
            base.CloneString(clone);
            clone.CtAccessToken = this.CtAccessToken;
            clone.CtRefreshToken = this.CtRefreshToken;
            clone.PipsLevelCollection = this.PipsLevelCollection;
            clone.OpenOrdersTrackCounters = this.OpenOrdersTrackCounters;
        }

        /// <summary>
        /// String == is ordinal, so text that differs only in case counts as a change.
        /// </summary>
        public bool EqualsString(CtSourceData other)
        {
            return base.EqualsString(other)
                && this.CtAccessToken == other.CtAccessToken
                && this.CtRefreshToken == other.CtRefreshToken
                && this.PipsLevelCollection == other.PipsLevelCollection
                && this.OpenOrdersTrackCounters == other.OpenOrdersTrackCounters;
        }

        #endregion String
    }
}
