/*
 * Mutable holder for one column's metadata, filled field by field by the code that reads it.
 * Numeric fields start at 0; the strings, TableNameParts and TextPointer start as null. Collation
 * and TimeStamp start as zero-filled arrays of 4 and 6 bytes, so they are never null until someone
 * reassigns them.
 */
using System;

namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsColumnInfo
    {
        public long Length = 0 ;
        public long MaxLength = 0 ;
        public long DataLength = 0;
        public long UserType = 0 ;
        public long Flags = 0 ;
        public long TextPointerLength = 0 ;
        public byte TypeId = 0;
        public byte Precision = 0;
        public byte Scale = 0;
        public byte Status = 0;
        public int CodePage = 0 ;
        public byte[] Collation = new byte[ 4];
        public string SchemaName = null   ;
        public string DatabaseName = null   ;
        public string OwningSchema = null   ;
        public string TypeName = null   ;
        public string AssemblyName = null   ;
        public TdsNamePart[] TableNameParts = null ;
        public string ColumnName = null   ;
        public string XmlSchemaDatabase = null ;
        public string XmlSchemaOwner = null ;
        public byte[] TimeStamp = new byte[ 6];
        public byte[] TextPointer = null ;
        public string XmlSchemaCollection = null   ;
        public string UdtTypeName = null ;
        public long ValueLength = 0 ;
    }
}
#pragma warning restore 1591
