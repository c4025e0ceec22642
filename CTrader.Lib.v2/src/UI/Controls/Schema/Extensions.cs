/*
 * Extension methods on a schema view model that build a CtTerminal around a source or receiver
 * view model. The view model is chosen either from the runtime type of existing expert data or
 * from a role for new data, and both paths pass schema.GetAllTerminalByType to it.
 */
using System;
using WelroTor.Lib.Data.Expert.CTrader;
using WelroTor.Lib.Data.Expert.CTrader.Source;
using WelroTor.Lib.Data.Expert.CTrader.Receiver;
using Common.Dependency.Schema;
using CTrader.Lib.v2.UI.Controls.Terminal;
using Common.Primitives.Enums;

namespace CTrader.Lib.v2.UI.Controls.Schema
{
    public static class Extensions
    {
        public static CtTerminal CreateCtTerminal(this ISchemaViewModel schema, ICtBaseExpertData data)
        {
            // The match is on the concrete data type. Any other ICtBaseExpertData implementation
            // throws NotSupportedException naming the data.
            return new CtTerminal(data switch
            {
                CtSourceData _ => new CtSourceViewModel(data, schema.GetAllTerminalByType),
                CtReceiverData _ => new CtReceiverViewModel(data, schema.GetAllTerminalByType),
                _ => throw new NotSupportedException($"{nameof(CreateCtTerminal)} : {data}")
            });
        }

        public static CtTerminal CreateCtTerminal(this ISchemaViewModel schema, RoleType type)
        {
            // Creates fresh default data for the role. Any role other than Source or Receiver
            // throws.
            return new CtTerminal(type switch
            {
                RoleType.Source => new CtSourceViewModel(new CtSourceData(), schema.GetAllTerminalByType),
                RoleType.Receiver => new CtReceiverViewModel(new CtReceiverData(), schema.GetAllTerminalByType),
                _ => throw new NotSupportedException($"{nameof(CreateCtTerminal)} : {type}")
            });
        }
    }
}
