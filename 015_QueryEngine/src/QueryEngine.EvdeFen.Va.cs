/*
 * Provides base pieces for the query layer. A field-metadata base reports nothing (empty indexes,
 * a null name, false, a null value) until a subclass overrides it. A helper matches a parsed
 * reference's name against configured reserved names, and a query-provider base stores a
 * connection context while leaving query creation and release to subclasses.
 */
namespace QueryEngine
{
    using System;

    internal abstract class DefaultMapperBase : IFieldMetadata
    {
        protected DefaultMapperBase()
        {
        }

        public virtual int[] GetFieldIndexes()
        {
            int[] @int = new int[0];
            return @int;
        }

        public virtual string GetFieldName(ColumnDefinition a)
        {
            string value = null;
            return value;
        }

        public virtual bool IsFieldAt(ColumnDefinition a, int c)
        {
            bool flag = false;
            return flag;
        }

        public virtual object SetFieldValue(object a, ColumnDefinition c, int d)
        {
            object obj = null;
            return obj;
        }
    }

    internal class ReservedNameFilter : IConnectionHelper
    {
        public ReservedNameFilter()
        {
        }

        public override string FindMatchingName(ReferenceParser a)
        {
            // The list is fetched from configuration on every call, and a null list means no name
            // is reserved.
            string[] value = ConfigurationLookup.Instance.GetValues(SettingKey.ReservedNames);
            if (value != null)
            {
                ColumnName name = a.GetName();
                string[] strArray = value;
                for (int i = 0; i < strArray.Length; i++)
                {
                    if (name.Equals(strArray[i]))
                    {
                        // Returns the configured entry for the first match. If nothing matches,
                        // the method returns null.
                        return strArray[i];
                    }
                }
            }
            return null;
        }
    }

    internal abstract class ResultSourceBase : IQueryProvider, IContextHolder
    {
        /// <summary>
        /// Null until SetContextHolder or a subclass assigns it, and GetContextHolder returns it as
        /// is.
        /// </summary>
        protected internal IConnectionContext Source;

        protected ResultSourceBase()
        {
        }

        public abstract IValueConverter CreateQuery(IGroupTerm p0);

        public abstract IValueConverter CreateQueryFor(string p0, int p1);

        public abstract void ReleaseQuery(IValueConverter p0);

        public IConnectionContext GetContextHolder()
        {
            IConnectionContext value = this.Source;
            return value;
        }

        public void SetContextHolder(IConnectionContext a)
        {
            this.Source = a;
        }

        public abstract bool TryCreateQuery(string p0, IGroupTerm p1);
    }

}
