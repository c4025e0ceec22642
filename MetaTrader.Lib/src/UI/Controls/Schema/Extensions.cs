/*
 * Creates MetaTrader terminal controls for a schema. They are built either around existing expert
 * data or around new source or receiver data. Each view model gets the schema's
 * GetAllTerminalByType lookup.
 */
using System;
using Common.Dependency.Schema;
using Common.Dependency.Terminal;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.MetaTrader.Source;
using WelroTor.Lib.Data.Expert.MetaTrader.Receiver;
using MetaTrader.Lib.UI.Controls.Terminal;

namespace MetaTrader.Lib.UI.Controls.Schema
{
    public static class Extensions
    {
        public static MtTerminal CreateMtTerminal(this ISchemaViewModel schema, Common.Dependency.Data.IExpertData data)
            => new MtTerminal(new MtTerminalViewModel(data, schema.GetAllTerminalByType, false));

        public static MtTerminal CreateMtTerminal(this ISchemaViewModel schema, RoleType type)
        {
            switch (type)
            {
                case RoleType.Source:
                    return new MtTerminal(new MtTerminalViewModel(new SourceData(), schema.GetAllTerminalByType, false));
                case RoleType.Receiver:
                    // The receiver relies on the constructor's default showSettings, which is
                    // false, so both roles start with the same setting.
                    return new MtTerminal(new MtTerminalViewModel(new ReceiverData(), schema.GetAllTerminalByType));
                default:
                    // Any role other than Source or Receiver throws NotSupportedException.
                    throw new NotSupportedException($"{nameof(CreateMtTerminal)} : {type}");
            }
        }
    }
}
