namespace AlroVia.Modules.Generic
{
    /// <summary>
    /// A type that writes its fields into a TxNode.
    /// </summary>
    public interface ITxNodeOutputable
    {
        TxNode ToTxNode();
    }
}
