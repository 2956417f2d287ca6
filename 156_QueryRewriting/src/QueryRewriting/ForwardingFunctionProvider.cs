/*
 * Forwards metadata and row queries to an inner SP provider, which is set either directly or by
 * wrapping a Connection in an XmlConverter. Each override checks the inner provider first and
 * falls back to a neutral value when none is set: null for row queries and 0 for integer lookups.
 * Callers must therefore set a provider before querying, or treat null and 0 as "no provider"
 * rather than as real results.
 */
namespace QueryRewriting
{
    internal class ForwardingFunctionProvider : MetadataReaderBase, IHandleProvider
    {
        private SP inner;

        /// <summary>
        /// A null argument is ignored, so this method cannot clear an existing inner provider.
        /// </summary>
        public void SetInnerProvider(SP provider)
        {
            if (provider != null)
            {
                this.inner = provider;
            }
        }

        /// <summary>
        /// Replaces any provider set by SetInnerProvider. The cast throws InvalidCastException when
        /// the host is not a Connection, and in that case the previous inner provider is kept.
        /// </summary>
        public void SetHandle(IConnectionHost host)
        {
            this.inner = new XmlConverter((Connection)host);
        }

        /// <summary>
        /// Does not return the host given to SetHandle. The result is null on every call.
        /// </summary>
        public IConnectionHost GetHandle()
        {
            IConnectionHost handle = null;
            return handle;
        }

        public override TypeDescriptor QueryRows(int kind, object first, object second, object third)
        {
            if (this.inner != null)
            {
                return this.inner.df(kind, first, second, third);
            }
            return null;
        }

        public override TypeDescriptor QueryRowsFlagged(int kind, object first, object second, object third, bool flag)
        {
            if (this.inner != null)
            {
                return this.inner.dy(kind, first, second, third, flag);
            }
            return null;
        }

        /// <summary>
        /// Sends the integer arguments to the same df call that QueryRows uses, so both overloads
        /// reach one inner entry point.
        /// </summary>
        public override TypeDescriptor QueryRowsByIndex(int kind, int first, int second, int third)
        {
            if (this.inner != null)
            {
                return this.inner.df(kind, first, second, third);
            }
            return null;
        }

        /// <summary>
        /// Shares the dy entry point with QueryRowsFlagged.
        /// </summary>
        public override TypeDescriptor QueryRowsByIndexFlagged(int kind, int first, int second, int third, bool flag)
        {
            if (this.inner != null)
            {
                return this.inner.dy(kind, first, second, third, flag);
            }
            return null;
        }

        public override TypeDescriptor QueryRowsOrdered(int kind, object first, object second, object third, bool flag)
        {
            if (this.inner != null)
            {
                return this.inner.du(kind, first, second, third, flag);
            }
            return null;
        }

        /// <summary>
        /// Returns 0 without an inner provider, which callers cannot tell apart from a real index
        /// of 0.
        /// </summary>
        public override int ResolveColumnIndex(int kind, int first, int second, string name, bool flag)
        {
            if (this.inner != null)
            {
                return this.inner.dg(kind, first, second, name, flag);
            }
            return 0;
        }

        /// <summary>
        /// This and the four column getters below all return 0 without an inner provider. Otherwise
        /// each one maps to a single inner member.
        /// </summary>
        public override int GetDataTypeCode(int column)
        {
            if (this.inner != null)
            {
                return this.inner.sM(column);
            }
            return 0;
        }

        public override int GetPrecision(int column)
        {
            if (this.inner != null)
            {
                return this.inner.sz(column);
            }
            return 0;
        }

        public override int GetMaxLength(int column)
        {
            if (this.inner != null)
            {
                return this.inner.Kj(column);
            }
            return 0;
        }

        public override int GetCharacterSetId(int column)
        {
            if (this.inner != null)
            {
                return this.inner.Kd(column);
            }
            return 0;
        }

        public override int GetDecimalDigits(int column)
        {
            if (this.inner != null)
            {
                return this.inner.Kn(column);
            }
            return 0;
        }
    }
}
