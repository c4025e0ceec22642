using CTrader.Lib.v2.Tasks.File;
using CTrader.Lib.v2.Trading;

namespace CTrader.Lib.v2.Tasks
{
    /// <summary>
    /// A task record being built from a position or pending order change.
    /// </summary>
    public interface ITaskModel
    {
        TaskFileModel Task { get; }

        void SetAccountInfo(AccountModel model);

        void SetSourceInfo(string sourceTerminal);

        void LotCorrection(long lotSize);
    }
}
