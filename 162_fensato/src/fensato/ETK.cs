/*
 * Runs a SQL string through its EUb base and exposes the result through the SN and zA members,
 * converting raw values with a fixed zy value type. The first call to Jd fetches column metadata
 * from the generator and caches it. Jt indexes that cache, so Jd must be called before Jt; JH
 * reports 0 until then. Several members return fixed values or do nothing.
 */
using System.Data.Sql;
using System.Data.SqlTypes;
namespace fensato
{
    internal sealed class ETK : global::fensato.EUb, global::fensato.SN, global::fensato.zA
    {
        /// <summary>
        /// Builds a default EIL generator from io.c() and uses zy.i as the value type.
        /// </summary>
        public ETK(global::fensato.EUW io, string sql, bool noResp) :
        this(io, sql, new global::fensato.EIL(null, null, io.c(), new global::fensato.Ch(null)), global::fensato.zy.i, noResp)
        {
        }
        public ETK(global::fensato.EUW io, string sql, global::fensato.EIy generator, global::fensato.zy in_Renamed,
        bool noResp) : base(io, sql, null, // mTable
        true, // mConvertArrayColumns
        noResp)
        {
            this._valueType = in_Renamed;
            // Starts with an empty array so that the first Jd call fills it.
            _columnInfos = new global::fensato.Vzb[0];
            this._generator = generator;
        }
        public bool JE()
        {
            // NOTE: HARDCODED
            bool retVal = false;
            return retVal;
        }
        public bool JA()
        {
            bool r = xu();
            return r;
        }
        public bool Ju(int i)
        {
            bool retVal;
            // -1 selects X(); any other index is passed to V.
            if (i != -1)
            {
                retVal = V(i);
            }
            else
            {
                retVal = X();
            }
            return retVal;
        }
        public global::fensato.Vzb[] Jd()
        {
            global::fensato.Vzb[] columns;

            // An empty array counts as not loaded, so a result with no columns asks the generator
            // again on every call.
            if (_columnInfos == null || _columnInfos.Length == 0)
            {
                _columnInfos = _generator.yF(f());
            }
            columns = _columnInfos;
            return columns;
        }
        public object Jt(int column)
        {
            global::fensato.Vzb ci = _columnInfos[column];
            int jdbcType = ci.I();
            object retVal = Wi(column, jdbcType);
            return retVal;
        }
        public object Wi(int column, int jdbcType)
        {
            object raw = yx(column);
            object retVal;
            // When EIO.r(raw) is false, the value is wrapped together with the column's f() entry
            // and converted by EIO. Otherwise EUM.V converts it using _valueType, the column's Q()
            // and the given type code.
            if (!global::fensato.EIO.r(raw))
            {
                object[] v = new object[1];
                v[0] = f()[column];
                retVal = global::fensato.EIO.e(global::fensato.EIO.r(v, raw), false, dgl.c().dfy);
            }
            else
            {
                retVal = global::fensato.EUM.V(_valueType, raw, f()[column].Q(), jdbcType);
            }
            return retVal;
        }
        public int JH()
        {
            // Counts only the cached columns, so the result is 0 until Jd has run.
            int i = _columnInfos != null ? _columnInfos.Length : 0;
            return i;
        }
        public int JR()
        {
            int i = -1;
            return i;
        }
        public void JW(global::fensato.zL i)
        { }
        public bool Od(int i)
        {
            bool retVal = V(i);
            return retVal;
        }
        public int EH()
        {
            int i = g();
            return i;
        }
        public void OH(int i)
        { }
        public int ER()
        {
            int i = 0;
            return i;
        }
        public bool El()
        {
            //   NOTE:: HARDCODED
            bool i = false;
            return i;
        }
        public bool Ei()
        {
            bool i = n();
            return i;
        }
        public bool Es()
        {
            bool i = this.S;
            return i;
        }
        private readonly global::fensato.zy _valueType;
        private global::fensato.Vzb[] _columnInfos;
        private readonly global::fensato.EIy _generator;
    }
}
