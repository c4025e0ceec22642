/*
 * cTrader receiver settings built on BaseReceiverData. Fields are handled in four groups: bool,
 * number, DateTime and string. Each group has an Init override, a Clone method and an Equals
 * method, and each of these runs the base's step before handling this level's fields. CopyTo,
 * Clone, Equals and EqualsSettings are all built from these group steps.
 */
using Common.Dependency.Data;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;
using System;
using System.Xml.Serialization;

namespace WelroTor.Lib.Data.Expert.CTrader.Receiver
{
    /// <summary>
    /// Класс с параметрами для приемника
    /// </summary>
    [XmlRoot ("CtReceiverData")]
    public class CtReceiverData : BaseReceiverData, ICtBaseExpertData
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor, as XmlSerializer needs; it asks the base to set up the
        /// default symbol mapping.
        /// </summary>
        public CtReceiverData() : base(true)
        {
        }

        public CtReceiverData(bool initDefaultSymbolsMapping) : base(initDefaultSymbolsMapping) { }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Recomputed on every read from the lower-cased Guid text, so it follows any change to
        /// Guid.
        /// </summary>
        public override string TerminalHash => Utils.SpecialHash(Guid.ToString ().ToLower());
        public override EaType EaType => EaType.CtReceiver;
        public override TradingPlatform TradingPlatform => TradingPlatform.CTrader;

        #endregion Public Properties

        #region Clone

        public override IExpertData GetDefault() => new CtReceiverData();

        public void CopyTo(CtReceiverData clone)
        {
            CloneValues(clone);
            CloneDeep(clone);
        }

        protected void CloneValues(CtReceiverData clone)
        {
            CloneBool(clone);
            CloneNumber(clone);
            CloneDateTime(clone);
            CloneString(clone);
        }

        /// <summary>
        /// MemberwiseClone copies every field, so reference-typed fields are shared until CloneDeep
        /// runs on the copy. Any field CloneDeep leaves alone stays shared with the original.
        /// </summary>
        public override IExpertData Clone()
        {
            var clone = (CtReceiverData)MemberwiseClone();
            CloneDeep(clone);
            return clone;
        }

        public override bool Equals(object? obj)
        {
            return obj is CtReceiverData data && EqualsBasic(data) && EqualsValues(data);
        }

        /// <summary>
        /// Unlike Equals, this skips EqualsBasic, so two receivers with the same settings compare
        /// equal even if their basic data differs.
        /// </summary>
        public override bool EqualsSettings(IExpertData other)
        {
            return other is CtReceiverData data && EqualsValues(data);
        }

        /// <summary>
        /// skip: true bypasses this level's group checks. Each group check above already calls its
        /// base counterpart, and the base EqualsValues is always called with skip: true.
        /// </summary>
        public bool EqualsValues(CtReceiverData other, bool skip = false)
        {
            var parentValues = skip || EqualsBool(other) && EqualsNumber(other) && EqualsDateTime(other) && EqualsString(other);
            return parentValues && base.EqualsValues(other, skip: true);
        }

        /// <summary>
        /// No cTrader field is mixed in here; the hash is whatever the base computes.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Clone

        #region Bool

        public bool CtIsLive { get; set; }
        protected override void InitBool()
        {
            base.InitBool();
            CtIsLive = false;
        }

        public void CloneBool(CtReceiverData clone)
        {
            base.CloneBool(clone);
            clone.CtIsLive = this.CtIsLive;
        }

        public bool EqualsBool(CtReceiverData other)
        {
            return base.EqualsBool(other) && this.CtIsLive == other.CtIsLive;
        }

        #endregion Bool

        #region Number

        public long CtExpiry { get; set; }
        public long CtAccountId { get; set; }
        public long CtLogin { get; set; }

        /// <summary>
        /// IntervalBetweenAttempts is set after base.InitNumber, so 50 replaces any value the base
        /// set. Swapping the two steps would let the base value win.
        /// </summary>
        protected override void InitNumber()
        {
            base.InitNumber();
            IntervalBetweenAttempts = 50;
            CtAccountId = 0;
            CtExpiry = 2628000;
            CtLogin = 0;
        }

        public void CloneNumber(CtReceiverData clone)
        {
            base.CloneNumber(clone);

            clone.CtAccountId = this.CtAccountId;
            clone.CtExpiry = this.CtExpiry;
            clone.CtLogin = this.CtLogin;
        }

        public bool EqualsNumber(CtReceiverData other)
        {
            return base.EqualsNumber(other)
                && this.CtAccountId == other.CtAccountId
                && this.CtExpiry == other.CtExpiry
                && this.CtLogin == other.CtLogin;
        }

        #endregion Number

        #region DateTime

        /// <summary>
        /// The DateTime group adds no fields and only forwards to the base, which keeps the
        /// four-group pattern that CloneValues and EqualsValues call.
        /// </summary>
        public void CloneDateTime(CtReceiverData clone)
        {
            base.CloneDateTime(clone);
        }

        public bool EqualsDateTime(CtReceiverData other)
        {
            return base.EqualsDateTime(other);
        }

        #endregion DateTime

        #region String

        public string CtAccessToken { get; set; }
        public string CtRefreshToken { get; set; }

        protected override void InitString()
        {
            base.InitString();
            CtAccessToken = string.Empty;
            CtRefreshToken = string.Empty;
        }

        public void CloneString(CtReceiverData clone)
        {
            base.CloneString(clone);
            clone.CtAccessToken = this.CtAccessToken;
            clone.CtRefreshToken = this.CtRefreshToken;
        }

        public bool EqualsString(CtReceiverData other)
        {
            return base.EqualsString(other)
                && this.CtAccessToken == other.CtAccessToken
                && this.CtRefreshToken == other.CtRefreshToken;
        }

        #endregion String
    }
}
