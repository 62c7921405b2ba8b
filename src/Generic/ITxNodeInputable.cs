namespace AlroVia.Modules.Generic
{
    /// <summary>
    /// A type that reads its fields back from a TxNode.
    /// </summary>
    public interface ITxNodeInputable
    {
        void FromTxNode(TxNode node);
    }
}
