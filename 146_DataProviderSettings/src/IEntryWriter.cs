/*
 * Declares an entry writer with a flush, an entry namer bracketed by Begin and End, and a header
 * struct.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace DataProviderSettings {
    internal interface IEntryWriter {
        void Write(IEntryTree tree, IDataSource source, IValueTree row);
        void Flush();
    }

    internal interface IEntryNamer {
        void Initialize(IEntryTree tree);
        void Begin();
        void End();
        /// <summary>
        /// Gives a name for an entry, with defaultName passed in as the fallback.
        /// </summary>
        string GetName(object entry, string defaultName);
    }

    /// <summary>
    /// Mutable struct with public fields: assigning or passing it copies all six fields, so changes
    /// to a copy do not reach the original.
    /// </summary>
    internal struct ArchiveHeader {
        public string Name;
        public string Path;
        public string Description;
        public int Size;
        public Type EntryType;
        public string Version;
    }
}
