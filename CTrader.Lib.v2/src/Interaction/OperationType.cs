namespace CTrader.Lib.v2.Interaction
{
    /// <summary>
    /// What an account change did to a position or pending order.
    /// </summary>
    public enum OperationType
    {
        None,
        Open,
        Modify,
        Delete,
        Execution,
        Tick,
        Reconcile
    }
}
