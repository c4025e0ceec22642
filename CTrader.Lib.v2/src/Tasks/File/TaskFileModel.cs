/*
 * Carries one trade task as plain properties and converts it between forms. GetBody writes the
 * 19-field semicolon line that ReceiverTaskFileModel.Parse reads back by the same positions, and
 * Stringify renders a padded two-row table for logs. The Is… predicates classify the Operation
 * string. Update combines them with the lot comparison and CtFlags to set Type, which the Is…Task
 * methods read, so Update must run once Operation, volumes and flags are final.
 */
using System;
using System.Globalization;
using System.Text;
using Common.Constants;

namespace CTrader.Lib.v2.Tasks.File
{
    public class TaskFileModel
    {
        public bool IsLotsEquals { get; set; }
        public TaskType Type { get; set; }

        public string PositionId { get; set; }
        public string Ticket { get; set; }
        public string Operation { get; set; }
        public string SymbolName { get; set; }

        //Цена запроса на торговлю
        public double Price { get; set; }

        public double StopLoss { get; set; }
        public double TakeProfit { get; set; }
        public double Volume { get; set; }
        public long OpenTimeSeconds { get; set; }
        public string Comment { get; set; }

        public double PreviousVolume { get; set; }

        public long L_S_TimeDiffHours { get; set; }
        public string MagicNumber { get; set; }
        public long AccountNumber { get; set; }
        public double AccountEquity { get; set; }
        public double AccountBalance { get; set; }
        public long ExpirationTime { get; set; }
        public string CustomParameters { get; set; }
        public long Leverage { get; set; }

        public string SourceTerminal { get; set; }
        public CtFlags CtFlags { get; set; }
        public bool IsPositionFromPending { get; set; }

        public TaskFileModel()
        {
            // Only the hours part of the local UTC offset is kept, so a zone at +05:30 gives 5.
            L_S_TimeDiffHours = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours;
        }

        /// <summary>
        /// Type and IsLotsEquals are not copied and the result is always a plain TaskFileModel, so
        /// call Update on the copy when its classification is needed.
        /// </summary>
        public TaskFileModel Clone()
        {
            return new TaskFileModel
            {
                PositionId = PositionId,
                Ticket = Ticket,
                Operation = Operation,
                SymbolName = SymbolName,
                Price = Price,
                StopLoss = StopLoss,
                TakeProfit = TakeProfit,
                Volume = Volume,
                OpenTimeSeconds = OpenTimeSeconds,
                Comment = Comment,
                PreviousVolume = PreviousVolume,
                L_S_TimeDiffHours = L_S_TimeDiffHours,
                MagicNumber = MagicNumber,
                AccountNumber = AccountNumber,
                AccountEquity = AccountEquity,
                AccountBalance = AccountBalance,
                ExpirationTime = ExpirationTime,
                CustomParameters = CustomParameters,
                Leverage = Leverage,
                SourceTerminal = SourceTerminal,
                CtFlags = CtFlags,
                IsPositionFromPending = IsPositionFromPending
            };
        }

        private string GetCustomParameters()
        {
            // CtFlags is written even when zero, while PositionId is written only when non-blank;
            // e.g. PositionId "42" with flags 3 gives "PositionId:42&CtFlags:3&", whose trailing
            // separator the parser skips.
            var strb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(PositionId))
            {
                strb.Append("PositionId:" + PositionId + "&");
            }

            strb.Append($"{nameof(CtFlags)}:{(int)CtFlags}&");

            return strb.ToString();
        }

        public string GetBody()
        {
            // Invariant culture keeps dots as decimal separators. Prices get five decimals and
            // volumes and money three, so Price 1.2 becomes "1.20000" and Volume 0.1 becomes
            // "0.100". Field 16 is rebuilt by GetCustomParameters rather than taken from
            // CustomParameters, and the field order has to match the indexes used in
            // ReceiverTaskFileModel.Parse.
            return string.Format(CultureInfo.InvariantCulture,
                   "{0};" +
                   "{1};" +
                   "{2};" +
                   "{3:F5};" +
                   "{4:F5};" +
                   "{5:F5};" +
                   "{6:0.000};" +
                   "{7:D};" +
                   "{8};" +
                   "{9:0.000};" +
                   "{10};" +
                   "{11};" +
                   "{12};" +
                   "{13:0.000};" +
                   "{14:0.000};" +
                   "{15:D};" +
                   "{16};" +
                   "{17};" +
                   "{18}",
                   Ticket,
                   Operation,
                   SymbolName,
                   Price,
                   StopLoss,
                   TakeProfit,
                   Volume,
                   OpenTimeSeconds,
                   Comment,
                   PreviousVolume,
                   L_S_TimeDiffHours,
                   MagicNumber,
                   AccountNumber,
                   AccountEquity,
                   AccountBalance,
                   ExpirationTime,
                   GetCustomParameters(),
                   Leverage,
                   SourceTerminal);
        }

        public string Stringify(string terminalName = null, bool isFrom = true)
        {
            var headers = new StringBuilder("|");
            var values = new StringBuilder("|");

            // Each column is as wide as the longer of header and value, so header "SL" with value
            // "1.10000" pads both cells to seven characters.
            void Add(string header, string value)
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                var space = Math.Max(header.Length, value.Length);
                headers.Append(header.PadRight(space) + "|");
                values.Append(value.PadRight(space) + "|");
            }

            var provider = CultureInfo.InvariantCulture;

            // An explicit terminalName overrides SourceTerminal; isFrom only switches the first
            // header between "From" and "To".
            Add(isFrom ? "From" : "To", terminalName ?? SourceTerminal);
            Add("Ticket", Ticket);
            Add("Operation", Operation);
            Add("Symbol", SymbolName);
            Add("Price", Price.ToString("F5", provider));
            Add("SL", StopLoss.ToString("F5", provider));
            Add("TP", TakeProfit.ToString("F5", provider));
            Add("Lot", Volume.ToString("0.000", provider));
            Add("Prev", PreviousVolume.ToString("0.000", provider));
            Add("Comment", Comment);
            Add("M_Number", MagicNumber);
            Add("A_Leverage", Leverage.ToString());
            Add("A_Number", AccountNumber.ToString());
            Add("A_Equity", AccountEquity.ToString("0.00", provider));
            Add("A_Balance", AccountBalance.ToString("0.00", provider));

            // Time columns appear only for positive values, so the column count varies between
            // tasks. The timestamp is printed at offset zero, without converting to local time.
            if (OpenTimeSeconds > 0)
            {
                Add("T_Open", DateTimeOffset.FromUnixTimeSeconds(OpenTimeSeconds).ToString("dd.MM.yyyy HH:mm:ss", provider));
            }

            Add("T_Diff", L_S_TimeDiffHours.ToString());

            if (ExpirationTime > 0)
            {
                Add("T_Expiration", DateTimeOffset.FromUnixTimeSeconds(ExpirationTime).ToString("dd.MM.yyyy HH:mm:ss", provider));
            }

            Add("Custom", GetCustomParameters());

            return $"{headers}{Env.NL} >  {values}";
        }

        public override string ToString()
        {
            return Stringify(null, true);
        }

        public bool IsModify()
        {
            return Operation == "MODIFY";
        }

        public bool IsMarket()
        {
            // Trades reported as "EXECUTED BUY" or "EXECUTED SELL" also count as market
            // operations.
            return Operation == "BUY" || Operation == "SELL" || Operation == "EXECUTED BUY" || Operation == "EXECUTED SELL";
        }

        public bool IsLimit()
        {
            return Operation == "BUY_LIMIT" || Operation == "SELL_LIMIT";
        }

        public bool IsStop()
        {
            return Operation == "BUY_STOP" || Operation == "SELL_STOP";
        }

        public bool IsPending()
        {
            // Matches exactly the union of IsLimit and IsStop.
            return Operation == "BUY_LIMIT" || Operation == "SELL_LIMIT" || Operation == "BUY_STOP" || Operation == "SELL_STOP";
        }

        public bool IsPendingBuy()
        {
            return Operation == "BUY_LIMIT" || Operation == "BUY_STOP";
        }

        public bool IsPendingSell()
        {
            return Operation == "SELL_LIMIT" || Operation == "SELL_STOP";
        }

        public bool IsDelete()
        {
            return Operation == "DELETE";
        }

        public bool IsOpenTask()
        {
            return Type == TaskType.Open;
        }

        public bool IsPartialOpenTask()
        {
            return Type == TaskType.PartialOpen;
        }

        public bool IsPartialCloseTask()
        {
            return Type == TaskType.PartialClose;
        }

        public bool IsModifyTask()
        {
            return Type == TaskType.Modify;
        }

        public bool IsDeleteTask()
        {
            return Type == TaskType.Delete;
        }

        /// <summary>
        /// Rules are tried in order and the first match wins. Equal lots with a market or pending
        /// operation give Open. Unequal lots with DELETE give PartialClose. IS_PARTIAL_OPEN with a
        /// market operation gives PartialOpen. Then MODIFY gives Modify, DELETE gives Delete, and
        /// anything else gives None.
        /// </summary>
        public void Update()
        {
            IsLotsEquals = Volume.IsEqualsLotSize(PreviousVolume);

            // E.g. Volume 1.0 against PreviousVolume 1.0 with a market operation gives Open even
            // when IS_PARTIAL_OPEN is set, since this rule runs first.
            if (IsLotsEquals)
            {
                if (IsMarket() || IsPending())
                {
                    Type = TaskType.Open;
                    return;
                }
            }

            // E.g. Volume 0.3 against PreviousVolume 1.0 with DELETE gives PartialClose; a DELETE
            // with equal lots falls through to Delete below.
            if (!IsLotsEquals && IsDelete())
            {
                Type = TaskType.PartialClose;
                return;
            }

            // Market operations only reach this point with unequal lots, e.g. Volume 0.5 against
            // 1.0 with the flag set.
            if (CtFlags.HasFlag(CtFlags.IS_PARTIAL_OPEN) && IsMarket())
            {
                Type = TaskType.PartialOpen;
                return;
            }

            if (IsModify())
            {
                Type = TaskType.Modify;
                return;
            }

            if (IsDelete())
            {
                Type = TaskType.Delete;
                return;
            }

            Type = TaskType.None;
        }
    }
}
