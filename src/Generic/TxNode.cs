using System.Collections.Generic;

namespace AlroVia.Modules.Generic
{
    /// <summary>
    /// The tree every route, rule and traffic message travels in: ordered values, messages and
    /// children, and one buffer of bin data. Value 0 is the node's type tag.
    /// </summary>
    public class TxNode
    {
        private List<long> _values = new List<long>();
        private List<string> _msgs = new List<string>();
        private List<TxNode> _children = new List<TxNode>();
        private byte[] _binData;

        public void addValue(long value)
        {
            _values.Add(value);
        }

        public long valueAt(int index)
        {
            return _values[index];
        }

        public int getValuesCount()
        {
            return _values.Count;
        }

        public void addMsg(string msg)
        {
            _msgs.Add(msg);
        }

        /// <summary>
        /// Returns null past the last message.
        /// </summary>
        public string msgAt(int index)
        {
            return index < _msgs.Count ? _msgs[index] : null;
        }

        public int getMsgCount()
        {
            return _msgs.Count;
        }

        public void addChild(TxNode child)
        {
            _children.Add(child);
        }

        /// <summary>
        /// Returns null past the last child.
        /// </summary>
        public TxNode childAt(int index)
        {
            return index < _children.Count ? _children[index] : null;
        }

        public int getChildrenCount()
        {
            return _children.Count;
        }

        public void setBinData(byte[] data)
        {
            _binData = data;
        }

        public byte[] getBinData()
        {
            return _binData;
        }

        /// <summary>
        /// The type tag in value 0, or -1 for a node with no values.
        /// </summary>
        public int getNodeType()
        {
            return _values.Count > 0 ? (int)_values[0] : -1;
        }
    }
}
