/*
 * Install step contract: PerformAction runs it; ShouldRestartTerminal flags a needed terminal
 * restart.
 */
namespace MetaTrader.Lib.Services.Installation.Actions;

public interface IInstallAction
{
    bool ShouldRestartTerminal { get; }

    void PerformAction();
}
