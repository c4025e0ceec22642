namespace CTrader.Lib.v2.Interaction
{
    /// <summary>
    /// A setting the interactor reads from and writes back to the terminal's expert data.
    /// </summary>
    public interface ICtSettings
    {
    }

    /// <summary>
    /// A setting stored as Field and used as a value of type TValue.
    /// </summary>
    public interface ICtSettings<TSelf, TField, TValue> : ICtSettings
        where TSelf : ICtSettings<TSelf, TField, TValue>
    {
        TField Field { get; set; }

        TValue GetValue();

        TSelf SetField(TValue value);
    }
}
