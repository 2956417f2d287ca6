/*
 * Declares indexed writes, payload writes with name, path, type and flags, and catalog and schema
 * setters.
 */
using System;

namespace SapConnector
{
    interface IMultiWriter
    {
        void WriteIndexed(Int32 index, String value);
        void WriteMulti(byte[] data, String name, String path, String type, bool[] flags);

        void SetCatalog(String catalog);


        void SetSchema(String schema);
    }
}
