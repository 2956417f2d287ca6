/*
 * Abstract base that stores a source given at construction and a level, leaving subclasses to
 * supply a description and two result sets.
 */
using System;

namespace ProviderMetadata
{
    internal abstract class ProviderBase
    {
        protected internal ISource Source;
        protected internal int Level;

        public abstract String Describe();
        public abstract ResultSet GetPrimary();
        public abstract ResultSet GetSecondary();

        protected internal ProviderBase(ISource source)
        {
            Source = source;
        }

        /// <summary>
        /// The constructor never sets Level, so it stays 0 until this is called.
        /// </summary>
        protected internal void SetLevel(int level)
        {
            Level = level;
        }
    }
}
