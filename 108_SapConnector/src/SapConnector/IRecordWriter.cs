/*
 * Declares one write that takes a name and an integer index.
 */
using System;

namespace SapConnector
{
    interface IRecordWriter
    {
        void WriteNamed(String name, Int32 index);
    }
}
