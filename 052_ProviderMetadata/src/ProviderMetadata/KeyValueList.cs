/*
 * Holds keys and values in two parallel ItemLists and reads them by position, answering any
 * out-of-range position with an empty string instead of throwing.
 */
namespace ProviderMetadata
{
    #pragma warning disable

    using System;

    internal sealed class KeyValueList : System.ICloneable
    {
        public string GetValueAt(int index)
        {
            // Both -1 and an index equal to the count fall outside the range and give "".
            if ((index > -1) && (index < values.K()))
            {
                return values.U(index);
            }
            else
            {
                return "";
            }
        }

        public string GetKeyAt(int index)
        {
            if ((index > -1) && (index < keys.K()))
            {
                return keys.U(index);
            }
            else
            {
                return "";
            }
        }

        public int GetCount()
        {
            // The count comes from values alone.
            int command = values.K();
            return command;
        }

        public void ClearAll()
        {
            values.e();
            keys.e();
        }

        public object Clone()
        {
            // MemberwiseClone copies the keys and values fields as they are; the lists themselves
            // are not cloned.
            object command = MemberwiseClone();
            return command;
        }

        private ProviderMetadata.ItemList values = new ProviderMetadata.ItemList();
        private ProviderMetadata.ItemList keys = new ProviderMetadata.ItemList();
    }
}
