namespace QueryEngine
{
    using System;
    using System.Data.Common;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    /// <summary>
    /// Default translator that pushes nothing down: parse methods return null and render methods
    /// return empty strings. Subclasses override what the service supports.
    /// </summary>
    internal class DefaultQueryVisitor : IQueryTranslator
    {
        public virtual Quoter CreateContext()
        {
            return Quoter.X;
        }

        public virtual ISqlExpression ParseQuery(AggregateFormatter a)
        {
            return null;
        }

        public virtual string RenderExpression(AggregateFormatter a)
        {
            // Returns the configured name that matches the formatter's token, in the stored
            // spelling. Returns null when nothing matches or no list is configured.
            string[] names = ConnectorRegistry.Settings.y((SettingKey)0x30);
            if (names != null)
            {
                SqlToken token = a.I();
                foreach (string text in names)
                {
                    if (token.Equals(text))
                    {
                        return text;
                    }
                }
            }
            return null;
        }

        public virtual SqlExpression ParseFilter(AggregateFormatter a)
        {
            return null;
        }

        public virtual string RenderFilter(SqlExpression a)
        {
            return "";
        }

        public virtual string RenderQuery(ISqlExpression a)
        {
            return "";
        }
    }
}
