namespace QueryEngine
{
    using System;
    using System.Data.Common;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Threading;

    internal class ExtensionBase
    {
        public virtual void OnStatement(ConnectionBase a)
        {
        }
    }

    internal class ColumnNameList : DescriptorCollection
    {
        public ColumnNameList(ColumnInfo[] g) : base(g)
        {
        }

        public bool HasName(int i)
        {
            string text = ((NamedCollection<ColumnInfo>)this).GetItem(i).Sk();
            return !MetadataHelper.Hs(text);
        }
    }

    internal sealed class TypeLookup : ITypeResolver
    {
        private static ITypeResolver instance = null;

        public static ITypeResolver GetInstance()
        {
            // The lazy creation is not locked, so two threads can each create an instance. Either
            // one works because the class has no state.
            if (instance == null)
            {
                instance = new TypeLookup();
            }
            return instance;
        }

        public Type ResolveType(string a)
        {
            object obj2 = instance;
            bool lockTaken = false;
            Type type;
            try
            {
                Monitor.Enter(obj2, ref lockTaken);
                // Registered operation types take priority over formatter types with the same
                // name.
                if (ConnectorRegistry.OperationTypes.ContainsKey(a))
                {
                    return ConnectorRegistry.OperationTypes.Get(a);
                }
                type = FormatterRegistry.ResolveFormatterType(a);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj2);
                }
            }
            return type;
        }
    }
}
