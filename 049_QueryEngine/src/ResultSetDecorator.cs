/*
 * Wraps a result set so that its column metadata comes from an IColumnMapper while values, row
 * movement, affected count and closing are passed through to the inner result. Mapping runs lazily
 * on the first GetColumns call and is cached.
 */
using System;


namespace QueryEngine
{

    internal sealed class ResultSetDecorator : DbConnection2
    {

        private SqlText statement;

        private IColumnMapper mapper;

        private DbConnection2 inner;

        private ColumnMetadata[] columns;

        private kac context;

        public ResultSetDecorator(IColumnMapper columnMapper, SqlText text, DbConnection2 source)
        {
            statement = text;
            mapper = columnMapper;
            inner = source;
            // The context captures the inner result's HK columns once, at construction.
            context = new kac(statement, inner.HK());
        }

        public bool IsOpen()
        {
            bool result = false;
            return result;
        }

        public bool HasRows()
        {
            bool result = inner.HP();
            return result;
        }

        public bool IsPositioned(int position)
        {
            bool result = false;
            return result;
        }

        public void Close()
        {
            inner.HH();
        }

        /// <summary>
        /// The mapper runs only on the first call. If it leaves n null, the inner columns are used
        /// and cached instead.
        /// </summary>
        public ColumnMetadata[] GetColumns()
        {
            if (columns == null)
            {
                mapper.KU(context);
                columns = (context.n == null) ? inner.HK() : context.n;
            }
            return columns;
        }

        public object GetValue(int index)
        {
            object result = inner.HP(index);
            return result;
        }

        public object GetValueAt(int index, int dataType)
        {
            object result = inner.VD(index, dataType);
            return result;
        }

        /// <summary>
        /// Any exception from mapping is reported as zero columns instead of propagating.
        /// </summary>
        public int GetColumnCount()
        {
            try
            {
                return this.GetColumns().Length;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        public int GetAffectedRows()
        {

            return inner.Hm();
        }

        public void CloseWith(IStateSink sink)
        {
        }

    }
}
