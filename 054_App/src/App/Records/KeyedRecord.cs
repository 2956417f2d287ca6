/*
 * Record whose only constructor takes an id and name, passed to RecordBase.
 */
using System.Web;
using Microsoft.VisualBasic;

namespace App.Records
{
    internal class KeyedRecord : RecordBase
    {
        public KeyedRecord(int id, string name) : base(id, name)
        {
        }
    }
}
