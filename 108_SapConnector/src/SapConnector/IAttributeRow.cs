/*
 * Declares a row of named attributes that can be read and written by name with an occurrence
 * index, or by position. A row can also carry namespace prefixes, copy another row, and expose or
 * replace its backing hashtable key index and ArrayList of values.
 */
using System;

namespace SapConnector
{
    interface IAttributeRow
    {
        String GetNamespace(string prefix);

        void SetNamespace(string prefix, string uri);

        String GetAttr(string name);

        /// <summary>
        /// The second integer selects one value when a name holds several, and GetAttrCount reports
        /// how many there are.
        /// </summary>
        String GetAttr(string name, int index);

        int GetAttrCount(string name);

        String[] ListAttrs();

        String[] ListAttrs(string prefix);

        void SetAttr(string name, string value);

        void SetAttr(string name, string value, int index);

        void ClearAttrs(string name);

        void CopyFrom(SapConnector.IAttributeRow source);


        void UseVectorItem(bool useVector);

        bool IsVectorItem();

        System.Collections.Hashtable GetKeyIndex();

        void SetKeyIndex(System.Collections.Hashtable keyIndex);

        int GetAttrIndex(String name);

        System.Collections.ArrayList GetValues();

        void SetValues(System.Collections.ArrayList values);

        void AppendAttr(String name, String value);

        void SetAttrValues(String name, System.Collections.ArrayList values);

        String GetAttr(int index);

        String GetAttr(int index, int valueIndex);

        int GetAttrCount(int index);
    }
}
