/*
 * Wraps one scalar value together with a type tag, and compares, adds, subtracts, divides by a
 * whole number and converts such values across mixed types. The constructor normalizes the
 * incoming object: a DateTime becomes a dK, and a dK may become a time value bi. H then sorts the
 * object's runtime type into one of fourteen DG tags, whose indices 0 to 13 pick the row and
 * column of the static handler matrix cgk. Each binary operation deals with null operands itself,
 * then calls eB, eK, eu or es on the handler stored for the pair (left tag, right tag). Most
 * handlers for a reversed pair subclass the forward handler, swap the operands and negate the
 * result. Several handlers parse a string or date operand and pass the converted value to that
 * operand's qd hook, which does nothing here unless a subclass overrides it.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlTypes;

using System.Data.Common;

using System.Reflection;

namespace dwo230R
{
    /// <summary>
    /// Base for tagged values. The stored object and its DG tag are only ever assigned together
    /// inside J, so ma() and me() always describe the same value. Subclasses supply mr() and may
    /// override qd to keep the values that comparison handlers hand back.
    /// </summary>
    abstract class Nap : Nax
    {
        #region Internal Data Types

        #region ATTRIBUTES

        /// <summary>
        /// Tag of P as chosen by H. Its index from I() is the row or column used for every cgk
        /// lookup in which this value takes part.
        /// </summary>
        private DG B;
        /// <summary>
        /// The wrapped object. Null marks an empty value: mO() then returns true, arithmetic yields
        /// a null Nav, and ax sorts it below every non-null value.
        /// </summary>
        private object P = null;

        #endregion
        #region OPERATIONS

        #region Interface Nax

        /// <summary>
        /// Supplied by subclasses. Its result is passed as the type code when th or tt parse a
        /// string operand against a date operand.
        /// </summary>
        public abstract int mr();

        #endregion
        #endregion

        #endregion
        #region Operations

        #region Constructors

        /// <summary>
        /// Normalization must run before J so that the tag is computed from the converted object.
        /// For example, a DateTime argument is stored as a dK and tagged as a date. If it skipped
        /// p, H would find no match for a raw DateTime and tag it with the null tag U.
        /// </summary>
        protected Nap(object d, bool e)
        {
            d = p(d, e);
            this.J(d);
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Chooses the object to store. A DateTime is wrapped in a new dK. A dK becomes a bi time
        /// value only when e is true and its iL() returns 2. Anything else, including null, is
        /// returned unchanged.
        /// </summary>
        private static object p(object d, bool e)
        {
            object h;

            bool i = d is dK;
            if (!i)
            {
                i = !(d is DateTime);
                if (!i)
                    h = new dK((DateTime)d);    // From System.DateTime
                else
                    h = d;
            }
            else
            {
                dK f = (dK)d;
                // i stays true, and the dK is kept as it is, unless e is set and iL() equals 2 at
                // the same time.
                i = !e || !(f.iL() == 2);
                if (!i)
                    h = b(f);
                else
                    h = f;
            }

            return h;
        }


        #region Timestamps, Dates, Timetypes

        /// <summary>
        /// Builds a time value from four components read from the dK through bi.P. The constructor
        /// uses it, as do DC when a parsed time comes back as a dK, and Dn and Df when a date is
        /// compared with a time.
        /// </summary>
        private static bi b(dK d)
        {
            bi e = bi.P(d.iG(), d.iN(), d.ij(), d.@is());
            return e;
        }

        #endregion Timestamps, Dates, Timetypes

        #region Utilities

        /// <summary>
        /// Turns a value's tag index into a lower-case type name that appears only in exception
        /// messages. It tests the index against each DG tag in turn. For an index matching none of
        /// the listed tags, it uses the runtime type name of the stored value.
        /// </summary>
        private static string E(Nax d)
        {
            int e = d.ma();
            string f;

            // Each test sets h to false on a match, so the first matching tag assigns the name and
            // the remaining branches are skipped.
            bool h = !(e == DG.cgl.I());
            if (!h) f = "byte";
            else
            {
                h = !(e == DG.R.I());
                if (!h) f = "short";
                else
                {
                    h = !(e == DG.C.I());
                    if (!h) f = "integer";
                    else
                    {
                        h = !(e == DG.l.I());
                        if (!h) f = "long";
                        else
                        {
                            h = !(e == DG.T.I());
                            if (!h) f = "float";
                            else
                            {
                                h = !(e == DG.P.I());
                                if (!h) f = "double";
                                else
                                {
                                    h = !(e == DG.e.I());
                                    if (!h) f = "string";
                                    else
                                    {
                                        h = !(e == DG.x.I());
                                        if (!h) f = "boolean";
                                        else
                                        {
                                            h = !(e == DG.F.I());
                                            if (!h) f = "date";
                                            else
                                            {
                                                h = !(e == DG.cgm.I());
                                                if (!h) f = "decimal";
                                                else
                                                {
                                                    h = !(e == DG.D.I());
                                                    if (!h) f = "binary";
                                                    else
                                                    {
                                                        h = !(e == DG.v.I());
                                                        if (!h) f = "time";
                                                        else
                                                        {
                                                            h = !(e == DG.H.I());
                                                            if (!h) f = "uuid";
                                                            else f = d.me().GetType().ToString();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return f;
        }

        #endregion Utilities


        #endregion Private methods
        #region Public methods

        #region Getters and Setters

        #region Attributes

        #region DataType

        /// <summary>
        /// Stores a value and recomputes its tag in one step. The constructor and qx both go
        /// through here, so the tag can never lag behind the value.
        /// </summary>
        private void J(object d)
        {
            // The tag is derived from the very object that is stored on the next line, so both
            // fields describe the same value.
            this.B = H(d);
            P = d;
        }


        /// <summary>
        /// Returns this value's tag index, from 0 for byte up to 13 for the null tag. cgk, E and
        /// the static operations all depend on these fixed positions.
        /// </summary>
        public int ma()
        {
            int d = this.B.I();
            return d;
        }

        #endregion DataType
        #region Value

        /// <summary>
        /// Returns the stored object as is. After construction, a DateTime argument shows up here
        /// as a dK.
        /// </summary>
        public virtual object me()
        {
            object d = P;
            return d;
        }

        /*See<summary>For setting the value in the Nax</summary>*/
        public virtual void qx(object d)
        {
            // Replaces the value by calling J directly. Unlike the constructor, it does not run p,
            // so the object is tagged exactly as passed; a raw DateTime therefore gets the null
            // tag 13 even though mO() is false.
            this.J(d);
        }

        /*See<summary>For setting the original value; does nothing by default</summary>*/
        public virtual void qd(object d)
        { }

        #endregion Value


        #endregion Attributes

        #endregion Getters and Setters


        #region Implementation of Interface Nax
        /*See<summary>Method that calculates a unique Hash for the objects of this Interface</summary>*/

        private static int g(long d)
        {
            // Folds a 64-bit value into 32 bits by XORing its high and low halves. For example,
            // 0x0000000500000003 gives 5 ^ 3 = 6.
            int e = (int)(d >> 32) ^ (int)(d);
            return e;
        }

        /// <summary>
        /// Every null value hashes to -1. A dK hashes through g applied to the long from its k(),
        /// so two dKs with the same k() share a hash. Any other value uses its own GetHashCode.
        /// </summary>
        public override int GetHashCode()
        {
            int d = mO() ? -1 : P is dK ? g(((dK)P).k()) : P.GetHashCode();
            return d;
        }

        /// <summary>
        /// Equality means ax returns 0. It therefore follows ax's null rules, so two null values
        /// are equal, and each pair handler's cross-type rules; for example, int 2 equals double
        /// 2.0 through tp.
        /// </summary>
        public virtual bool A(Nax d, NFF e)
        {
            bool f = this.ax(d, e) == 0;
            return f;
        }

        /// <summary>
        /// True only when no object is stored. ax and the static operations test this before they
        /// consult cgk.
        /// </summary>
        public virtual bool mO()
        {
            bool d = P == null;
            return d;
        }

        /// <summary>
        /// Returns a negative, zero or positive int in the manner of CompareTo, with d as the
        /// right-hand operand. Nulls are settled before any dispatch: both null gives 0, only d
        /// null gives int.MaxValue, and only this null gives -int.MaxValue. Otherwise the handler
        /// at cgk[this tag][d tag] decides. Any exception from it is rethrown with both type names
        /// and the original as the inner exception.
        /// </summary>
        public virtual int ax(Nax d, NFF e)
        {
            string h, i, l;

            try
            {
                // -int.MaxValue is used rather than int.MinValue so that the two one-sided null
                // results are exact negatives. For example, x.ax(null) gives int.MaxValue, and a
                // null value compared against x gives -int.MaxValue.
                return d == null || d.mO() ? (this.mO() ? 0 : int.MaxValue) : this.mO() ? -int.MaxValue : cgk[this.ma()][d.ma()].eu(this, d, e);
            }
            catch (Exception f)
            {
                // The message names d's type first and this value's type second, the reverse of
                // the operand order.
                h = E(this);
                i = E(d);
                l = "Cannot compare data type of " + i + " to " + h + " [" + f.Message + "]";
                throw new Exception(l, f);
            }
        }


        /// <summary>
        /// Maps a runtime object to its tag through exact type tests in a fixed order. Null and any
        /// unlisted type, such as a raw DateTime, char or uint, both map to U. An unlisted object
        /// therefore has index 13 while mO() is still false, and its comparisons fall to tx.
        /// </summary>
        private static DG H(object d)
        {
            DG e;
            bool f = !(d == null);
            if (!f) e = DG.U;
            else
            {
                f = !(d is long);
                if (!f) e = DG.l;
                else
                {
                    f = !(d is int);
                    if (!f) e = DG.C;
                    else
                    {
                        f = !(d is double);
                        if (!f) e = DG.P;
                        else
                        {
                            f = !(d is float);
                            if (!f) e = DG.T;
                            else
                            {
                                f = !(d is bool);
                                if (!f) e = DG.x;
                                else
                                {
                                    f = !(d is string);
                                    if (!f) e = DG.e;
                                    else
                                    {
                                        f = !(d is dK);
                                        if (!f) e = DG.F;
                                        else
                                        {
                                            f = !(d is short);
                                            if (!f) e = DG.R;
                                            else
                                            {
                                                f = !(d is byte);
                                                if (!f) e = DG.cgl;
                                                else
                                                {
                                                    f = !(d is decimal);
                                                    if (!f) e = DG.cgm;
                                                    else
                                                    {
                                                        f = !(d is byte[]);
                                                        if (!f) e = DG.D;
                                                        else
                                                        {
                                                            f = !(d is bi);
                                                            if (!f) e = DG.v;
                                                            else
                                                            {
                                                                f = !(d is Guid);
                                                                if (!f) e = DG.H;
                                                                else e = DG.U;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return e;
        }


        #endregion
        #region Static methods

        /*See<summary>Adds two Nax values. [FOR PERFORMING ARITHMETIC OPERATIONS, IN SELECT (or WHERE <expression> = <value>, etc.)]</summary>*/
        public static Nax X(Nax d, Nax e, NFF f)
        {
            // Adds through the pair handler's eB and wraps the result in a new Nav. A null operand
            // yields a null Nav. So do bool-bool and other pairs whose cell holds tx, because
            // tx.eB returns null. Numeric results follow C# promotion; for example, short 3 + int
            // 4 goes through KI and gives int 7.
            Nax h = d.mO() || e.mO() ? new Nav(null) : new Nav(cgk[d.ma()][e.ma()].eB(d, e, f));
            return h;
        }

        /*See<summary>Subtracts two Nax values. [FOR PERFORMING ARITHMETIC OPERATIONS, IN SELECT (or WHERE <expression> = <value>, etc.)]</summary>*/
        public static Nax D(Nax d, Nax e, NFF f)
        {
            // Subtracts through eK. For numeric pairs this is the arithmetic difference; for
            // example, long 10 - int 4 goes through KY and gives long 6. For string-string, date,
            // time, binary and uuid pairs, eK returns the handler's comparison value instead, so
            // the Nav holds an int ordering value.
            Nax h = d.mO() || e.mO() ? new Nav(null) : new Nav(cgk[d.ma()][e.ma()].eK(d, e, f));
            return h;
        }


        /*See<summary>Returns a Fraction of a Nax (in this version, for arithmetic comparisons)</summary>*/
        public static Nax J(Nax d, long e)
        {
            // Divides a numeric value by e. Byte, short, int, long, float and double inputs give a
            // double, and decimal input gives a decimal; for example, int 7 / 2 gives 3.5, not 3.
            // A null d, a null value, e equal to 0, and any non-numeric value such as a string all
            // return NIh.m instead.
            object f;
            Nax h;

            // i is true when the division must not go ahead. Testing e != 0 here also keeps the
            // decimal branch from throwing DivideByZeroException.
            bool i = !(d != null && !d.mO() && e != 0);
            if (i) h = NIh.m;
            else
            {
                f = d.me();
                i = !(f is float);
                // A float is widened to double before dividing, so float input also produces a
                // double result.
                if (!i) h = new Nav((double)(float)f / (double)e);
                else
                {
                    i = !(f is double);
                    if (!i) h = new Nav((double)f / e);
                    else
                    {
                        i = !(f is short);
                        if (!i) h = new Nav((double)(short)f / (double)e);
                        else
                        {
                            i = !(f is int);
                            if (!i) h = new Nav((double)(int)f / (double)e);
                            else
                            {
                                i = !(f is long);
                                if (!i) h = new Nav((double)(long)f / (double)e);
                                else
                                {
                                    i = !(f is byte);
                                    if (!i) h = new Nav((double)(byte)f / (double)e);
                                    else
                                    {
                                        i = !(f is decimal);
                                        // Decimal division keeps decimal precision; for example,
                                        // 1m / 3 gives 0.3333333333333333333333333333.
                                        if (!i) h = new Nav((decimal)f / (decimal)e);
                                        else h = NIh.m;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return h;
        }

        #region Other Static methods

        /*See<summary>Gets a Nax that is the Default value for a Data Type</summary>*/
        public static Nax k(int d, NFF e)
        {
            Nax f;
            // h is false only for the Byte code when e.ua() is true. Every other code, including
            // Byte when ua() is false, goes through the switch.
            bool h = !(d == (int)DbType.Byte) || !e.ua();
            if (!h) f = Ds.i;
            else
            {
                int i = d;
                switch (i)
                {
                    case (int)DbType.Byte: f = Ds.a; break;
                    case (int)DbType.String: f = Ds.l; break;
                    case (int)DbType.Int32: f = Ds.W; break;
                    case (int)DbType.Int64: f = Ds.s; break;
                    case (int)DbType.Int16: f = Ds.X; break;
                    case (int)DbType.Boolean: f = Ds.G; break;
                    case (int)DbType.Single: f = Ds.E; break;
                    case (int)DbType.Double: f = Ds.t; break;
                    // VarNumeric shares the decimal default, so converting to either code targets
                    // the decimal column.
                    case (int)DbType.Decimal: case (int)DbType.VarNumeric: f = Ds.r; break;
                    case (int)DbType.DateTime: f = Ds.o; break;
                    case (int)DbType.Date: f = Ds.o; break;
                    case (int)DbType.Time: f = Ds.o; break;
                    case (int)DbType.Binary: f = Ds.N; break;
                    default: f = Ds.J; break;
                }
            }

            return f;
        }


        /*See<summary>Converts a given Nax value to the desired Type</summary>*/
        public static Nax C(Nax d, int e, int f, NFF h)
        {
            // Converts d toward the type with tag index e by calling es on the handler at cgk[d
            // tag][e]; f is passed along as the requested DbType code. A null d or a null value is
            // returned as is. Many handlers' es returns d unchanged, mostly where the row type is
            // wider than the column type; for example, long to int through KY keeps the long.
            string l, n;

            try
            {
                // Parse and cast failures inside es are caught below and rethrown with the source
                // type name.
                return d == null || d.mO() ? d : cgk[d.ma()][e].es(d, f, h);
            }
            catch (Exception i)
            {
                l = E(d);
                n = "Cannot convert value of type " + l + " [" + i.Message + "]";
                throw new Exception(n, i);
            }
        }

        /*See<summary>Converts a Nax to another of the desired Type</summary>*/
        public static Nax I(Nax d, int e, NFF f)
        {
            // Joins k and C. The DbType code e becomes a tag index through the default value's
            // ma(); for example, DbType.Int32 selects Ds.W, an int zero, so a short value goes
            // through KI.es and becomes an int.
            Nax h = C(d, k(e, f).ma(), e, f);
            return h;
        }
        #endregion Other Static methods

        #endregion Static methods

        #endregion Public methods

        #region Matrices and Arrays

        #region Math. Operations

        /// <summary>
        /// Dispatch table indexed [left tag][right tag]. Rows and columns follow the DG creation
        /// order: byte, short, int, long, float, double, string, boolean, date, decimal, binary,
        /// time, uuid, null. For example, an int left operand and a string right operand use row 2,
        /// column 6, which is KB.I. Adding a tag means adding a row and a column at the same
        /// position. Unsupported cells hold tx.R, and every handler has only static fields.
        /// </summary>
        private static readonly Nap.tR[][] cgk = { new Nap.tR[] 
        {
			/** ARITHMETIC **/

			/***********/
			/*   BYTE   */
			/***********/

			/*   BYTE   */
			oG.W,
			/*   SHORT   */
			os.d,
			/*   INT   */
			oJ.Y,
			/*   LONG   */
			oz.x,
			/*   FLOAT   */
			DW.y,
			/*   DOUBLE   */
			DU.S,
			/*   STRING   */
			DK.E,
			/*   BOOLEAN   */
			DD.p,
			/*   DATE   */
			tx.R,
			/*   DECIMAL   */
			Dt.X,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			tx.R,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R
		},
		new Nap.tR[] 
        {
			/** ARITHMETIC **/

			/***********/
			/*   SHORT   */
			/***********/

			/*   BYTE   */
			DE.d,
			/*   SHORT   */
			Kv.C,
			/*   INT   */
			KI.E,
			/*   LONG   */
			Kn.u,
			/*   FLOAT   */
			to.J,
			/*   DOUBLE   */
			tl.M,
			/*    STRING   */
			KE.Y,
			/*   BOOLEAN   */
			tC.k,
			/*   DATE   */
			tx.R,
			/*   DECIMAL   */
			ol.n,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			tx.R,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R
		},
		new Nap.tR[] 
        {
			/** ARITHMETIC **/

			/***********/
			/*   INT   */
			/***********/

			/*   BYTE   */
			DB.X,
			/*   SHORT   */
			Kf.H,
			/*   INT   */
			KC.h,
			/*   LONG   */
			Km.l,
			/*   FLOAT   */
			tD.r,
			/*   DOUBLE   */
			tp.d,
			/*   STRING   */
			KB.I,
			/*   BOOLEAN   */
			tI.J,
			/*   DATE   */
			tx.R,
			/*   DECIMAL   */
			op.n,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			tx.R,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R
		},
		new Nap.tR[] 
        {
			/***********/
			/*   LONG   */
			/***********/

			/*   BYTE   */
			DR.Y,
			/*   SHORT   */
			KA.Y,
			/*   INT   */
			KY.F,
			/*   LONG   */
			KG.F,
			/*   FLOAT   */
			Kl.g,
			/*   DOUBLE   */
			Kp.E,
			/*   STRING   */
			KQ.q,
			/*   BOOLEAN   */
			tA.p,
			/*   DATE   */
			tx.R,
			/*   DECIMAL   */
			oK.S,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			tx.R,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R
		},
		new Nap.tR[] 
        {
			/*************/
			/*   FLOAT   */
			/*************/

			/*   BYTE   */
			Dx.J,
			/*   SHORT   */
			Ks.F,
			/*   INT   */
			KJ.P,
			/*   LONG   */
			oU.C,
			/*   FLOAT   */
			oB.P,
			/*   DOUBLE   */
			ox.P,
			/*   STRING   */
			Kt.C,
			/*   BOOLEAN   */
			tG.u,
			/*   DATE   */
			tx.R,
			/*   DECIMAL   */
			oC.x,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			tx.R,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R
		},
		new Nap.tR[] 
        {
			/**************/
			/*   DOUBLE   */
			/**************/

			/*   BYTE   */
			DQ.y,
			/*   SHORT   */
			Kz.P,
			/*   INT   */
			oW.P,
			/*   LONG   */
			oE.P,
			/*   FLOAT   */
			oR.P,
			/*   DOUBLE   */
			oQ.S,
			/*   STRING   */
			Ko.y,
			/*   BOOLEAN   */
			tJ.q,
			/*   DATE   */
			tx.R,
			/*   DECIMAL   */
			on.I,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			tx.R,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R
		},
		new Nap.tR[]
        {
			/**************/
			/*   STRING   */
			/**************/

			/*   BYTE   */
			Do.E,
			/*   SHORT   */
			KR.q,
			/*   INT   */
			Kx.K,
			/*   LONG   */
			Kh.O,
			/*   FLOAT   */
			KK.D,
			/*   DOUBLE   */
			KD.F,
			/*   STRING   */
			tK.n,
			/*   BOOLEAN   */
			KW.G,
			/*   DATE   */
			th.x,
			/*   DECIMAL   */
			om.W,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			DI.I,
			/*   UUID   */
			DA.n,
			/*   NULL   */
			tx.R
		},
		new Nap.tR[] 
        {
			/***************/
			/*   BOOLEAN   */
			/***************/

			/*   BYTE   */
			Dl.o,
			/*   SHORT   */
			tn.w,
			/*   INT   */
			tf.l,
			/*   LONG   */
			tY.k,
			/*   FLOAT   */
			ts.g,
			/*   DOUBLE   */
			tz.f,
			/*   STRING   */
			KU.S,
			/*   BOOLEAN   */
			tx.R,
			/*   DATE   */
			tx.R,
			/*   DECIMAL   */
			oY.W,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			tx.R,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R
		},

		new Nap.tR[] 
        { 
			/**************/
			/*   DATE   */
			/**************/

			/*   BYTE   */
			tx.R,
			/*   SHORT   */
			tx.R,
			/*   INT   */
			tx.R,
			/*   LONG   */
			tx.R,
			/*   FLOAT   */
			tx.R,
			/*   DOUBLE   */
			tx.R,
			/*   STRING   */
			tt.v,
			/*   BOOLEAN  */
			tx.R,
			/*   DATE   */
			tQ.g,
			/*   DECIMAL   */
			tx.R,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			Df.n,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R
		},

		new Nap.tR[] 
        {
			/***************/
			/*   DECIMAL   */
			/***************/

			/*   BYTE   */
			Dh.y,
			/*   SHORT   */
			oo.T,
			/*   INT   */
			oD.T,
			/*   LONG   */
			ot.T,
			/*   FLOAT   */
			ov.x,
			/*   DOUBLE   */
			oI.n,
			/*   STRING   */
			of.I,
			/*   BOOLEAN   */
			oA.W,
			/*   DATE   */
			tx.R,
			/*   DECIMAL   */
			oh.P,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			tx.R,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R
		},

		new Nap.tR[] 
        {
			/***************/
			/*   BINARY   */
			/***************/

			/*   BYTE   */
			tx.R,
			/*   SHORT   */
			tx.R,
			/*   INT   */
			tx.R,
			/*   LONG   */
			tx.R,
			/*   FLOAT   */
			tx.R,
			/*   DOUBLE   */
			tx.R,
			/*   STRING   */
			tx.R,
			/*   BOOLEAN   */
			tx.R,
			/*   DATE   */
			tx.R,
			/*   DECIMAL   */
			tx.R,
			/*   BINARY   */
			Dp.o,
			/*   TIME   */
			tx.R,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R
		},

		new Nap.tR[] 
        {
			/***************/
			/*   TIME   */
			/***************/

			/*   BYTE   */
			tx.R,
			/*   SHORT   */
			tx.R,
			/*   INT   */
			tx.R,
			/*   LONG   */
			tx.R,
			/*   FLOAT   */
			tx.R,
			/*   DOUBLE   */
			tx.R,
			/*   STRING   */
			DC.t,
			/*   BOOLEAN   */
			tx.R,
			/*   DATE   */
			Dn.T,
			/*   DECIMAL   */
			tx.R,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			Dv.T,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R
		},

		new Nap.tR[] 
        {
			/***************/
			/*   UUID   */
			/***************/

			/*   BYTE   */
			tx.R,
			/*   SHORT   */
			tx.R,
			/*   INT   */
			tx.R,
			/*   LONG   */
			tx.R,
			/*   FLOAT   */
			tx.R,
			/*   DOUBLE   */
			tx.R,
			/*   STRING   */
			DY.V,
			/*   BOOLEAN   */
			tx.R,
			/*   DATE   */
			tx.R,
			/*   DECIMAL   */
			tx.R,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			tx.R,
			/*   UUID   */
			Dm.H,
			/*   NULL   */
			tx.R
		},

		new Nap.tR[] 
        {
			/***************/
			/*   NULL   */
			/***************/

			/*   BYTE   */
			tx.R,
			/*   SHORT   */
			tx.R,
			/*   INT   */
			tx.R,
			/*   LONG   */
			tx.R,
			/*   FLOAT   */
			tx.R,
			/*   DOUBLE   */
			tx.R,
			/*   STRING   */
			tx.R,
			/*   BOOLEAN   */
			tx.R,
			/*   DATE   */
			tx.R,
			/*   DECIMAL   */
			tx.R,
			/*   BINARY   */
			tx.R,
			/*   TIME   */
			tx.R,
			/*   UUID   */
			tx.R,
			/*   NULL   */
			tx.R }};

        #region CLASS tR

        /// <summary>
        /// Contract for one ordered pair of tags. eB and eK take the row-type value as the first
        /// operand and the column-type value as the second. eu returns a CompareTo-style int. es
        /// converts a row-type value toward the column type and receives the DbType code from C.
        /// </summary>
        private abstract class tR
        {
            /*See<summary>Adds the values passed</summary>*/
            public abstract object eB(Nax p0, Nax p1, NFF p2);
            /*See<summary>Subtracts the values passed</summary>*/
            public abstract object eK(Nax p0, Nax p1, NFF p2);
            /*See<summary>Returns an int that tells whether the first value is greater, lower or equal in comparison to the second</summary>*/
            public abstract int eu(Nax p0, Nax p1, NFF p2);
            /*See<summary>Converts the value passed</summary>*/
            public abstract Nax es(Nax p0, int p1, NFF p2);
        }

        #endregion CLASS tR

        #region (Global) CLASS tx - Default operations

        /// <summary>
        /// Fallback handler for cells without dedicated arithmetic. Addition yields null,
        /// subtraction and comparison both return the ordering from J, and conversion returns the
        /// input unchanged. th, tt, tK, Dp and the uuid handlers inherit from it.
        /// </summary>
        private class tx : tR
        {
            /// <summary>
            /// The one shared instance, placed in most cells of cgk.
            /// </summary>
            public static readonly tx R = new tx();

            /// <summary>
            /// Returning null makes X produce a null Nav for every pair routed here.
            /// </summary>
            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = null;
                return h;
            }

            /// <summary>
            /// Compares two raw values only when one runtime type is assignable from the other; for
            /// example, two bools compare with CompareTo, false before true. Types that are
            /// unrelated in both directions, such as an int and a dK, make it throw. Related but
            /// non-comparable objects are ordered by the difference of their hash codes.
            /// </summary>
            private int J(Nax d, Nax e)
            {
                object f = d.me();
                object h = e.me();
                string i, l;
                int n;

                // o is true when neither type can be assigned to the other, which is the only case
                // that throws here.
                bool o = !(f.GetType().IsAssignableFrom(h.GetType()) || h.GetType().IsAssignableFrom(f.GetType()));
                if (o)
                {
                    i = E(d);
                    l = E(e);
                    throw new Exception("Impossible to cast type of " + i + " to " + l + " for value '" + f.ToString() + "'");
                }

                // Both sides must implement IComparable; otherwise the hash-code difference on the
                // next branch is used.
                o = f is IComparable && h is IComparable;
                if (o) n = ((IComparable)f).CompareTo(h);
                else n = f.GetHashCode() - h.GetHashCode();

                return n;
            }

            /// <summary>
            /// Returns the comparison as a boxed int, so D on a fallback pair gives an ordering
            /// value rather than a difference.
            /// </summary>
            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = J(d, e);
                return h;
            }

            /// <summary>
            /// Both operands must hold non-null values. ax and the static operations ensure this
            /// before dispatch.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = J(d, e);
                return h;
            }

            /// <summary>
            /// Conversion through a fallback cell does nothing, so the value keeps its own type and
            /// tag.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region CLASS tQ - String and Date Comparisons (only default comparison/equality)

        // String or Date comparison:
        // Tries to convert the value of the otherOperand to a Date
        // and then just compares dKs.
        private class tQ : tx
        {
            /// <summary>
            /// Shared instance for the date-date cell. th and tt reuse the parsing in R and the
            /// ordering in L.
            /// </summary>
            public static readonly tQ g = new tQ();

            /// <summary>
            /// Orders two dK values by the long from k(). When f is true, both are first rounded
            /// down to a multiple of TICKS_IN_DAY, so two values on the same day compare equal. For
            /// example, with f true, 2*864000000000+5 and 2*864000000000+900 both become
            /// 1728000000000, and the result is 0.
            /// </summary>
            protected int L(dK d, dK e, bool f)
            {
                long h = d.k();
                long i = e.k();

                // If only dates are compared, the time of day is removed from both values
                const long TICKS_IN_DAY = 864000000000L;
                if (f)
                {
                    // Subtracting the remainder rounds each value down to the start of its day.
                    h -= h % TICKS_IN_DAY;
                    i -= i % TICKS_IN_DAY;
                }

                // An explicit three-way test, rather than casting the long difference to int,
                // keeps large gaps from being truncated.
                int n = (h == i ? 0 : (h > i ? 1 : -1));
                return n;
            }

            /// <summary>
            /// Subtracting one date from another gives the comparison result, not a time span.
            /// </summary>
            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = eu(d, e, f);
                return h;
            }

            /// <summary>
            /// Parses the string form of d's value into a dK. When f.ui() is true it uses Ud;
            /// otherwise it uses A with type code e and casts the result to dK. A null result
            /// throws "Wrong date/time/timestamp literal.", which ax then wraps with the type
            /// names.
            /// </summary>
            protected dK R(Nax d, int e, NFF f)
            {
                object h = d.me();
                string i = Convert.ToString(h);

                // A non-null result of A that is not a dK makes the cast throw
                // InvalidCastException.
                dK n = f.ui()
                    ? f.Pa(true).Ud(i)
                    : (dK)f.Pa(true).A(i, e, 0);
                dK o;

                // q is false only when parsing produced nothing. That case is reported as a bad
                // literal, not as a null comparison.
                bool q = !(n == null);
                if (!q)
                    throw new Exception("Wrong date/time/timestamp literal.");

                o = n;
                return o;
            }

            /// <summary>
            /// Both operands must already hold dK values, or the casts throw. Whether the time of
            /// day is ignored is decided by f.ui().
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                dK h = (dK)d.me();
                dK i = (dK)e.me();

                int n = L(h, i, f.ui());
                return n;
            }
        }

        #endregion CLASS tQ - String and Date Comparisons (only default comparison/equality)

        #region CLASS's tQ - String and Date
        /// <summary>
        /// Handler for a string on the left and a date on the right, row 6 and column 8. The string
        /// is parsed with the date operand's mr() as the type code and then ordered by L.
        /// </summary>
        private sealed class th : tQ
        {
            public static readonly th x = new th();

            /// <summary>
            /// Parsing runs on every call. A string that does not parse throws instead of being
            /// ordered as text.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                // The type code comes from the right-hand date operand, because the left operand
                // is only text.
                dK h = R(d, e.mr(), f);
                dK i = (dK)e.me();

                // It's necessary to give a Date type to the parameter.
                d.qd(h);

                int n = L(h, i, f.ui());
                return n;
            }

            /// <summary>
            /// Converting a string to a date parses it with the requested code e as the type code
            /// and wraps the resulting dK in a new Nav.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(R(d, e, f));
                return h;
            }
        }

        /// <summary>
        /// Mirror of th for a date on the left and a string on the right. The result is not
        /// negated, because each side is read from its own position.
        /// </summary>
        private sealed class tt : tQ
        {
            public static readonly tt v = new tt();

            public override int eu(Nax d, Nax e, NFF f)
            {
                dK h = (dK)d.me();
                // The left date's mr() supplies the type code for parsing the right-hand string.
                dK i = R(e, d.mr(), f);

                // It's necessary to give a Date type to the parameter.
                e.qd(i);

                int n = L(h, i, f.ui());
                return n;
            }

            /// <summary>
            /// A date is not converted to a string; the dK value is returned unchanged.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion CLASS's tQ

        #region CLASS tK - STRINGS

        /// <summary>
        /// String-string handler. + concatenates, and comparison uses NWG.J when f.uV() is true and
        /// NWG.F otherwise. Subtraction is inherited from tx and so uses plain CompareTo, which
        /// ignores uV().
        /// </summary>
        private sealed class tK : tx
        {
            public static readonly tK n = new tK();

            public override object eB(Nax d, Nax e, NFF f)
            {
                // For example, "ab" + "cd" gives "abcd". X has already returned a null Nav if
                // either side is null.
                object h = (string)d.me() + (string)e.me();
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                // f.uV() selects between the two NWG comparisons, and es makes the same choice to
                // decide on lower-casing.
                int h = f.uV() ? (NWG.J((string)d.me(), (string)e.me())) : (NWG.F((string)d.me(), (string)e.me()));
                return h;
            }

            /// <summary>
            /// Conversion into the string column only reaches this cell for string inputs. The
            /// value is turned into text and lower-cased when f.uV() is true.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                string h = Convert.ToString(d.me());
                Nax i = new Nav(f.uV() ? h.ToLower() : h);
                return i;
            }
        }

        #endregion

        #region CLASS to - SHORT - FLOAT

        /// <summary>
        /// Short on the left, float on the right. The short is widened to float for arithmetic,
        /// comparison and conversion. Ks, at row float and column short, reuses it with the
        /// operands swapped.
        /// </summary>
        private class to : tR
        {
            public static readonly to J = new to();

            private float b(Nax d, Nax e)
            {
                // Every short converts to float exactly, so only float rounding applies; for
                // example, 3 - 0.5f gives 2.5f.
                float f = (short)d.me() - (float)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (short)d.me() + (float)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = b(d, e);
                return h;
            }

            /// <summary>
            /// Uses an explicit three-way test. When the float is NaN, neither == nor &gt; holds,
            /// so the result is -1.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                float h = (short)d.me();
                float i = (float)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            /// <summary>
            /// Converting short to float always succeeds exactly, so this conversion has no error
            /// path.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((float)(short)d.me());
                return h;
            }
        }

        #endregion

        #region CLASS tD - int - float

        /// <summary>
        /// Int on the left, float on the right, with the int widened to float. Ints beyond 2^24 may
        /// lose precision; for example, 16777217 becomes 16777216f and compares equal to it. KJ
        /// covers the reversed order.
        /// </summary>
        private class tD : tR
        {
            public static readonly tD r = new tD();

            private float T(Nax d, Nax e)
            {
                float f = (int)d.me() - (float)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (int)d.me() + (float)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = T(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                // Implicit int-to-float conversion happens here, before the comparison, so
                // rounding affects the result.
                float h = (int)d.me();
                float i = (float)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((float)(int)d.me());
                return h;
            }
        }

        #endregion

        #region CLASS tl - short - double

        /// <summary>
        /// Short on the left, double on the right. Every short widens exactly to double, so
        /// comparisons have no rounding. Kz covers double on the left and short on the right.
        /// </summary>
        private class tl : tR
        {
            public static readonly tl M = new tl();

            private double T(Nax d, Nax e)
            {
                double f = (short)d.me() - (double)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (short)d.me() + (double)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = T(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                // Widening to double is exact, unlike the float cases, so equality tests are
                // reliable for every short value.
                double h = (short)d.me();
                double i = (double)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((double)(short)d.me());
                return h;
            }
        }

        #endregion

        #region CLASS tp - int - double

        /// <summary>
        /// Int on the left, double on the right. Every int is exact in double, so comparisons have
        /// no rounding. oW covers double on the left and int on the right.
        /// </summary>
        private class tp : tR
        {
            public static readonly tp d = new tp();

            private double k(Nax e, Nax f)
            {
                double h = (int)e.me() - (double)f.me();
                return h;
            }

            public override object eB(Nax e, Nax f, NFF h)
            {
                object i = (int)e.me() + (double)f.me();
                return i;
            }

            public override object eK(Nax e, Nax f, NFF h)
            {
                object i = k(e, f);
                return i;
            }

            public override int eu(Nax e, Nax f, NFF h)
            {
                double i = (int)e.me();
                double l = (double)f.me();

                int n = (i == l ? 0 : (i > l ? 1 : -1));
                return n;
            }

            public override Nax es(Nax e, int f, NFF h)
            {
                // Converting int to double is exact for every int value.
                Nax i = new Nav((double)((int)e.me()));
                return i;
            }
        }

        #endregion

        /*See<summary>Class that has the common methods for BOOL comparison for the NAP matrix</summary>*/
        #region CLASS tv - For Boolean comparisons

        private abstract class tv : tR
        {
            /// <summary>
            /// Used by both eB and eK, so adding or subtracting with a bool operand always throws.
            /// Subclasses supply only eu and es. KW also routes its parse failures here through eK.
            /// </summary>
            private void b(Nax d, Nax e)
            {
                string f = E(d);
                string h = E(e);
                // The message shows the left operand's text and names its type before the right
                // operand's type.
                throw new Exception("Cannot cast data type of " + f + " to " + h + " for value '" + d.me().ToString() + "'");
            }

            /// <summary>
            /// The null returns after b are never reached, because b always throws.
            /// </summary>
            public override object eB(Nax d, Nax e, NFF f)
            {
                b(d, e);
                object h = null;
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                b(d, e);
                object h = null;
                return h;
            }

            /// <summary>
            /// Protected, so only the concrete bool handlers create instances.
            /// </summary>
            protected tv()
            { }
        }

        #endregion

        #region CLASS tC - short - bool

        /// <summary>
        /// Short against bool. Bool pairs cannot be added or subtracted, because tv's arithmetic
        /// throws.
        /// </summary>
        private class tC : tv
        {
            public static readonly tC k = new tC();

            /// <summary>
            /// Any nonzero short counts as 1 and zero as 0, then true is subtracted as 1, so the
            /// result is -1, 0 or 1. For example, short 5 against true gives 1 - 1 = 0.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = ((short)d.me() == 0) ? 0 : 1;
                int i = (bool)e.me() ? 1 : 0;

                int l = h - i;
                return l;
            }

            /// <summary>
            /// Converting short to bool gives true only for exactly 1. For example, 1 gives true,
            /// while 0 and 5 give false.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((short)d.me() == 1);
                return h;
            }
        }

        #endregion

        #region CLASS tI - int - bool

        /// <summary>
        /// Int against bool, with the same rules as tC. tf covers bool on the left.
        /// </summary>
        private class tI : tv
        {
            public static readonly tI J = new tI();

            /// <summary>
            /// For example, int -3 against false gives 1 - 0 = 1, because any nonzero int counts as
            /// 1.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = ((int)d.me() == 0) ? 0 : 1;
                int i = (bool)e.me() ? 1 : 0;

                int l = h - i;
                return l;
            }

            /// <summary>
            /// True only when the int equals 1; for example, 2 converts to false.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((int)d.me() == 1);
                return h;
            }
        }

        #endregion

        #region CLASS tn - bool - short   [and Inverse comparison]

        /// <summary>
        /// Bool on the left, short on the right. Comparison swaps the operands into tC and negates;
        /// for example, false against short 7 gives -(1 - 0) = -1.
        /// </summary>
        private sealed class tn : tC
        {
            public static readonly tn w = new tn();

            // Inverted operands
            public override int eu(Nax d, Nax e, NFF f)
            {
                // The negation restores the left-to-right sense after tC has compared with the
                // short first.
                int h = -base.eu(e, d, f);
                return h;
            }

            /// <summary>
            /// A bool is not converted to short; the value is returned unchanged.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region CLASS tf - bool - int   [and Inverse comparison]

        /// <summary>
        /// Bool on the left, int on the right. Comparison swaps the operands into tI and negates,
        /// and conversion returns the bool unchanged.
        /// </summary>
        private sealed class tf : tI
        {
            public static readonly tf l = new tf();

            // Inverted operands
            public override int eu(Nax d, Nax e, NFF f)
            {
                // For example, true against int 0 gives -(0 - 1) = 1.
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region CLASS tA - LONG-(bool)

        /// <summary>
        /// Long against bool. Nonzero counts as 1 and zero as 0, as in the other numeric-bool
        /// handlers.
        /// </summary>
        private class tA : tv
        {
            public static readonly tA p = new tA();

            /// <summary>
            /// For example, long 0 against true gives 0 - 1 = -1.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = ((long)d.me() == 0) ? 0 : 1;
                int i = (bool)e.me() ? 1 : 0;

                int l = h - i;
                return l;
            }

            /// <summary>
            /// True only for exactly 1L.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((long)d.me() == 1);
                return h;
            }
        }

        #endregion

        #region bool-LONG

        /// <summary>
        /// Bool on the left, long on the right. The operands are swapped into tA and the result is
        /// negated.
        /// </summary>
        private sealed class tY : tA
        {
            public static readonly tY k = new tY();

            // Inverted operands
            public override int eu(Nax d, Nax e, NFF f)
            {
                // For example, true against long 9 gives -(1 - 1) = 0.
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region CLASS tG - Float and boolean (Not-inverted-and-inverted)

        /// <summary>
        /// Float against bool. Any nonzero float, including 0.5f and NaN, counts as 1.
        /// </summary>
        private class tG : tv
        {
            public static readonly tG u = new tG();

            /// <summary>
            /// NaN is not equal to 0, so it counts as true in this comparison.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = ((float)d.me() == 0) ? 0 : 1;
                int i = (bool)e.me() ? 1 : 0;

                int l = h - i;
                return l;
            }

            /// <summary>
            /// True only when the float equals exactly 1; for example, 0.5f converts to false.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((float)d.me() == 1);
                return h;
            }
        }

        // Inverted operand
        private sealed class ts : tG
        {
            /// <summary>
            /// Shared instance for bool on the left and float on the right. Comparison is swapped
            /// and negated, and conversion returns the bool unchanged.
            /// </summary>
            public static readonly ts g = new ts();

            // Inverted operands
            public override int eu(Nax d, Nax e, NFF f)
            {
                // For example, false against 2.5f gives -(1 - 0) = -1.
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region CLASS tJ - Double and boolean (Not-inverted-and-inverted)

        /// <summary>
        /// Double against bool, with the same rules as tG at double precision.
        /// </summary>
        private class tJ : tv
        {
            public static readonly tJ q = new tJ();

            /// <summary>
            /// For example, double 0.0 against false gives 0 - 0 = 0.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = ((double)d.me() == 0) ? 0 : 1;
                int i = (bool)e.me() ? 1 : 0;

                int l = h - i;
                return l;
            }

            /// <summary>
            /// True only when the double equals exactly 1.0.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((double)d.me() == 1);
                return h;
            }
        }

        // Inverted operand
        private sealed class tz : tJ
        {
            /// <summary>
            /// Shared instance for bool on the left and double on the right. Comparison is swapped
            /// and negated, and conversion returns the bool unchanged.
            /// </summary>
            public static readonly tz f = new tz();

            // Inverted operands
            public override int eu(Nax d, Nax e, NFF h)
            {
                int i = -base.eu(e, d, h);
                return i;
            }

            public override Nax es(Nax d, int e, NFF h)
            {
                Nax i = d;
                return i;
            }
        }

        #endregion

        #region STRING COMPARISONS

        #region CLASS KW- USING STRING

        /// <summary>
        /// String on the left, bool on the right. The string is read as a bool before comparing,
        /// and es converts strings to bool with the same rules. Arithmetic throws through tv.
        /// </summary>
        private class KW : tv
        {
            public static readonly KW G = new KW();

            /// <summary>
            /// Treats "true", "t" and "1" as true and "false", "f" and "0" as false, each matched
            /// through NWG.U. Any other text calls eK, which throws through tv.b, so a string that
            /// cannot be read as a bool aborts the operation.
            /// </summary>
            private bool N(Nax d, Nax e, NFF f)
            {
                string h = (string)d.me();

                // i already holds the final answer whenever the text is one of the recognized
                // forms.
                bool i = (NWG.U(h, "true") || NWG.U(h, "t") || NWG.U(h, "1"));
                bool n = i;
                if (!n)
                {
                    // The false forms are checked only to decide whether the text is valid; a
                    // match leaves i false.
                    n = (NWG.U(h, "false") || NWG.U(h, "f") || NWG.U(h, "0"));
                    // e is passed only so that the error message can name the other operand's
                    // type.
                    if (!n)
                        eK(d, e, f);
                }

                // Returning i is correct for both recognized groups, because the unrecognized case
                // has already thrown.
                bool l = i;
                return l;
            }

            /// <summary>
            /// Compares the parsed bool with the right-hand bool as 1 and 0; for example, "t"
            /// against false gives 1 - 0 = 1.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                bool h = N(d, e, f);
                // The parsed bool is handed to the string operand's qd before comparing.
                d.qd(h);

                int i = (h ? 1 : 0);
                int l = ((bool)e.me() ? 1 : 0);
                int n = i - l;
                return n;
            }

            /// <summary>
            /// Converting a string to bool uses the same recognized forms; any other text throws.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                // d is passed twice because there is no second operand, so an error message names
                // string on both sides.
                Nax h = new Nav(N(d, d, f));
                return h;
            }
        }
        #endregion

        #region bool - string

        /// <summary>
        /// Bool on the left, string on the right. Comparison swaps the operands into KW and
        /// negates, so the string is still the one that is parsed.
        /// </summary>
        private sealed class KU : KW
        {
            public static readonly KU S = new KU();

            // Inverted operands
            public override int eu(Nax d, Nax e, NFF f)
            {
                // For example, true against "0" gives -(0 - 1) = 1.
                int h = -base.eu(e, d, f);
                return h;
            }

            /// <summary>
            /// A bool is not converted to string; the value is returned unchanged.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region STRING INT2

        /// <summary>
        /// Short on the left, string on the right. The string is parsed with short.Parse and the
        /// parsed short is passed to the string operand's qd. Comparison returns the raw difference
        /// W, not a clamped sign; for example, short 7 against "3" gives 4.
        /// </summary>
        private class KE : tR
        {
            public static readonly KE Y = new KE();

            /// <summary>
            /// Both values fit in int after promotion, so the difference cannot overflow; it lies
            /// between -65535 and 65535.
            /// </summary>
            private int W(Nax d, Nax e)
            {
                int f = (short)d.me() - X(e);
                return f;
            }

            /// <summary>
            /// Parses the operand's text as a short and reports the parsed value through qd. It is
            /// protected so that KR can convert strings with it.
            /// </summary>
            protected short X(Nax d)
            {
                try
                {
                    // short.Parse uses the current culture and throws for text outside -32768 to
                    // 32767, such as "40000".
                    short e = short.Parse(d.me().ToString());
                    d.qd(e);        // Convert the ignored param to Short
                    return e;
                }
                catch (Exception f)
                {
                    // The new exception carries the offending text and the inner message, but not
                    // the inner exception object.
                    throw new Exception("Error parsing '" + d.me() + "' as short: " + f.Message);
                }
            }

            /// <summary>
            /// short + short promotes to int; for example, short 5 + "6" gives int 11.
            /// </summary>
            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (short)d.me() + X(e);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = W(d, e);
                return h;
            }

            /// <summary>
            /// A short is not converted to string; the value is returned unchanged.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            /// <summary>
            /// Because this returns the difference, callers get magnitudes beyond 1, so any code
            /// that tests the result must check only its sign.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = W(d, e);
                return h;
            }
        }

        /// <summary>
        /// String on the left, short on the right. Every operation delegates to KE with the
        /// operands swapped, so the string is always the side that gets parsed.
        /// </summary>
        private sealed class KR : KE
        {
            public static readonly KR q = new KR();

            /// <summary>
            /// Addition commutes, so swapping the operands needs no adjustment.
            /// </summary>
            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                // Negates KE's comparison, which for this base equals the raw difference. For
                // example, "10" - short 3 gives -(3 - 10) = 7 as a boxed int.
                object h = -base.eu(e, d, f);
                return h;
            }

            /// <summary>
            /// Converting a string to short parses with the same rules and error text as the
            /// comparison.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(X(d));
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion

        #region STRING INT4

        /// <summary>
        /// Int on the left, string on the right, parsed with int.Parse. Unlike KE, eu compares
        /// rather than subtracts, so the result is -1, 0 or 1 and cannot overflow. For example, int
        /// 5 against "12" gives -1.
        /// </summary>
        private class KB : tR
        {
            public static readonly KB I = new KB();

            /// <summary>
            /// Used for subtraction only; comparison avoids it.
            /// </summary>
            private int g(Nax d, Nax e)
            {
                int f = (int)d.me() - W(e);
                return f;
            }

            /// <summary>
            /// Parses the operand's text as an int and reports the parsed value through qd. It is
            /// protected so that Kx can convert strings with it.
            /// </summary>
            protected int W(Nax d)
            {
                try
                {
                    int e = int.Parse(d.me().ToString());
                    d.qd(e);        // Convert the ignored param to Int
                    return e;
                }
                catch (Exception f)
                {
                    throw new Exception("Error parsing '" + d.me() + "' as integer: " + f.Message);
                }
            }

            /// <summary>
            /// Addition uses the parsed int; for example, int 5 + "12" gives 17.
            /// </summary>
            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (int)d.me() + W(e);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = g(d, e);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            /// <summary>
            /// The string operand's qd receives the parsed int before the comparison.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = (int)d.me();
                int i = W(e);

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }
        }

        /// <summary>
        /// String on the left, int on the right. Every operation swaps the operands into KB,
        /// negating where order matters.
        /// </summary>
        private sealed class Kx : KB
        {
            public static readonly Kx K = new Kx();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            /// <summary>
            /// For example, "20" - int 5 gives -(5 - 20) = 15.
            /// </summary>
            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(int)base.eK(e, d, f);
                return h;
            }

            /// <summary>
            /// Converting a string to int parses it with int.Parse and wraps the result in a new
            /// Nav.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(W(d));
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion

        #region STRING INT8

        /// <summary>
        /// Long on the left, string on the right, parsed with long.Parse. Comparison returns -1, 0
        /// or 1; for example, long 9 against "9" gives 0.
        /// </summary>
        private class KQ : tR
        {
            public static readonly KQ q = new KQ();

            private long I(Nax d, Nax e)
            {
                long f = (long)d.me() - C(e);
                return f;
            }

            /// <summary>
            /// Parses the operand's text as a long and reports the parsed value through qd. It is
            /// protected so that Kh can reuse it for conversion.
            /// </summary>
            protected long C(Nax d)
            {
                try
                {
                    // Text outside the long range makes long.Parse throw, and the error is
                    // rewrapped below.
                    long e = long.Parse(d.me().ToString());
                    d.qd(e);        // Convert the ignored parameter as long
                    return e;
                }
                catch (Exception f)
                {
                    throw new Exception("Error parsing '" + d.me() + "' as long: " + f.Message);
                }
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (long)d.me() + C(e);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = I(d, e);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            /// <summary>
            /// Compares with explicit tests, because the difference of two longs may not fit in an
            /// int.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                long h = (long)d.me();
                long i = C(e);

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }
        }

        /// <summary>
        /// String on the left, long on the right. Every operation swaps the operands into KQ,
        /// negating where order matters; for example, "20" - long 5 gives 15.
        /// </summary>
        private sealed class Kh : KQ
        {
            public static readonly Kh O = new Kh();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(long)base.eK(e, d, f);
                return h;
            }

            /// <summary>
            /// Converting a string to long parses it and wraps the long in a new Nav.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(C(d));
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion

        #region STRING FLOAT

        /// <summary>
        /// Float on the left, string on the right, parsed with float.Parse. For example, float 2.5f
        /// against "2.5" gives 0 in a culture whose decimal separator is a period.
        /// </summary>
        private class Kt : tR
        {
            public static readonly Kt C = new Kt();

            private float F(Nax d, Nax e)
            {
                float f = (float)d.me() - o(e);
                return f;
            }

            protected float o(Nax d)
            {
                try
                {
                    // float.Parse follows the current culture's number format, so the same text
                    // can parse differently on machines with different settings.
                    float e = float.Parse(d.me().ToString());
                    d.qd(e);        // Convert the ignored parameter to float
                    return e;
                }
                catch (Exception f)
                {
                    throw new Exception("Error parsing '" + d.me() + "' as float: " + f.Message);
                }
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (float)d.me() + o(e);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = F(d, e);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            /// <summary>
            /// A NaN on either side makes the result -1, because both the == test and the &gt; test
            /// fail.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                float h = (float)d.me();
                float i = o(e);

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }
        }

        /// <summary>
        /// String on the left, float on the right. Every operation swaps the operands into Kt,
        /// negating where order matters.
        /// </summary>
        private sealed class KK : Kt
        {
            public static readonly KK D = new KK();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(float)base.eK(e, d, f);
                return h;
            }

            /// <summary>
            /// Converting a string to float parses it with the current culture and wraps the result
            /// in a new Nav.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(o(d));
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion

        #region STRING DOUBLE

        /// <summary>
        /// Double on the left, string on the right, parsed with double.Parse and the current
        /// culture.
        /// </summary>
        private class Ko : tR
        {
            public static readonly Ko y = new Ko();

            private double I(Nax d, Nax e)
            {
                double f = (double)d.me() - I(e);
                return f;
            }

            /// <summary>
            /// Parses the operand's text as a double and reports the parsed value through qd. It is
            /// protected so that KD can reuse it for conversion.
            /// </summary>
            protected double I(Nax d)
            {
                try
                {
                    // Text such as "abc" throws FormatException, which is rewrapped with the
                    // offending text below.
                    double e = double.Parse(d.me().ToString());
                    d.qd(e);        // Convert the ignored param as double
                    return e;
                }
                catch (Exception f)
                {
                    throw new Exception("Error parsing '" + d.me() + "' as double: " + f.Message);
                }
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (double)d.me() + I(e);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = I(d, e);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                double h = (double)d.me();
                double i = I(e);

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }
        }

        /// <summary>
        /// String on the left, double on the right. Every operation swaps the operands into Ko,
        /// negating where order matters; for example, "7.5" - double 2 gives 5.5 in a culture using
        /// a period as the decimal separator.
        /// </summary>
        private sealed class KD : Ko
        {
            public static readonly KD F = new KD();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(double)base.eK(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(I(d));
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion
        #endregion


        #region LONG COMPARISON

        #region LONG FLOAT

        /// <summary>
        /// Long on the left, float on the right, with the long widened to float. Longs beyond 2^24
        /// may round; for example, 16777217L compares equal to 16777216f.
        /// </summary>
        private class Kl : tR
        {
            public static readonly Kl g = new Kl();

            private float p(Nax d, Nax e)
            {
                float f = (long)d.me() - (float)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (long)d.me() + (float)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = p(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                // The implicit long-to-float conversion loses precision before the comparison
                // runs.
                float h = (long)d.me();
                float i = (float)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((float)(long)d.me());
                return h;
            }
        }

        #endregion

        #region LONG DOUBLE

        /// <summary>
        /// Long on the left, double on the right, with the long widened to double. Longs beyond
        /// 2^53 may round; for example, 9007199254740993L becomes 9007199254740992.0.
        /// </summary>
        private class Kp : tR
        {
            public static readonly Kp E = new Kp();

            private double Q(Nax d, Nax e)
            {
                double f = (long)d.me() - (double)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (long)d.me() + (double)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = Q(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                // The long-to-double conversion happens before comparing, so very large longs can
                // compare equal to a nearby double.
                double h = (long)d.me();
                double i = (double)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((double)(long)d.me());
                return h;
            }
        }

        #endregion

        #region SHORT-SHORT

        /// <summary>
        /// Short-short handler. Addition and subtraction promote to int; for example, short 30000 +
        /// short 30000 gives int 60000, which is outside the short range.
        /// </summary>
        private sealed class Kv : tR
        {
            public static readonly Kv C = new Kv();

            private int W(Nax d, Nax e)
            {
                int f = (short)d.me() - (short)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                // The int result is boxed, so callers receive an int, not a short.
                object h = (short)d.me() + (short)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = W(d, e);
                return h;
            }

            /// <summary>
            /// Returns the raw difference, between -65535 and 65535, not only -1, 0 or 1.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = W(d, e);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region INT-INT

        /// <summary>
        /// Int-int handler. Comparison uses explicit tests, while subtraction uses the arithmetic
        /// difference.
        /// </summary>
        private sealed class KC : tR
        {
            public static readonly KC h = new KC();

            private int M(Nax d, Nax e)
            {
                int f = (int)d.me() - (int)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                // Addition of two ints stays int.
                object i = (int)d.me() + (int)e.me();
                return i;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object i = M(d, e);
                return i;
            }

            /// <summary>
            /// Compares directly instead of subtracting. For example, int.MinValue against 1 gives
            /// -1, whereas the difference would not fit in an int.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int i = (int)d.me();
                int l = (int)e.me();

                int n = (i == l ? 0 : (i > l ? 1 : -1));
                return n;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax i = d;
                return i;
            }
        }

        #endregion

        #region SHORT-INT

        /// <summary>
        /// Short on the left, int on the right. The short is widened to int for every operation; Kf
        /// covers the reversed order.
        /// </summary>
        private class KI : tR
        {
            public static readonly KI E = new KI();

            private int S(Nax d, Nax e)
            {
                int f = (short)d.me() - (int)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (short)d.me() + (int)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = S(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = (short)d.me();
                int i = (int)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            /// <summary>
            /// Converting short to int is exact and always succeeds.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((int)(short)d.me());
                return h;
            }
        }

        #endregion

        #region SHORT-LONG

        /// <summary>
        /// Short on the left, long on the right. Arithmetic is done in long; KA covers the reversed
        /// order.
        /// </summary>
        private class Kn : tR
        {
            public static readonly Kn u = new Kn();

            private long b(Nax d, Nax e)
            {
                long f = (short)d.me() - (long)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (short)d.me() + (long)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = b(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                long h = (short)d.me();
                long i = (long)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            /// <summary>
            /// Converting short to long is exact and always succeeds.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((long)(short)d.me());
                return h;
            }
        }

        // INV OPERATION
        private sealed class Kf : KI
        {
            /// <summary>
            /// Shared instance for int on the left and short on the right. Operations swap the
            /// operands into KI, and conversion keeps the int, so an int is never narrowed to short
            /// here.
            /// </summary>
            public static readonly Kf H = new Kf();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                // For example, int 10 - short 4 gives -(4 - 10) = 6.
                object h = -(int)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            /// <summary>
            /// An int is not narrowed to short; the value is returned unchanged.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region INT-LONG

        /// <summary>
        /// Int on the left, long on the right. The int is widened to long for arithmetic and
        /// comparison; KY covers the reversed order.
        /// </summary>
        private class Km : tR
        {
            public static readonly Km l = new Km();

            private long X(Nax d, Nax e)
            {
                long f = (int)d.me() - (long)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (int)d.me() + (long)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = X(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                long h = (int)d.me();
                long i = (long)e.me();

                int n = (h == i ? 0 : (h > i ? 1 : -1));
                return n;
            }

            /// <summary>
            /// Converting int to long is exact and always succeeds.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((long)(int)d.me());
                return h;
            }
        }

        #endregion

        #region LONG-SHORT, LONG-INT

        // LONG-SHORT INV COMPARISON
        private sealed class KA : Kn
        {
            /// <summary>
            /// Shared instance for long on the left and short on the right. Operations swap the
            /// operands into Kn and negate where order matters; conversion keeps the long.
            /// </summary>
            public static readonly KA Y = new KA();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(long)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        // LONG-INT INV COMPARISON
        private sealed class KY : Km
        {
            /// <summary>
            /// Shared instance for long on the left and int on the right. Operations swap the
            /// operands into Km and negate where order matters; conversion keeps the long.
            /// </summary>
            public static readonly KY F = new KY();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                // For example, long 10 - int 4 gives -(4 - 10) = 6.
                object h = -(long)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region LONG-LONG

        /// <summary>
        /// Long-long handler. Comparison uses explicit tests, because the long difference may not
        /// fit in an int.
        /// </summary>
        private sealed class KG : tR
        {
            public static readonly KG F = new KG();

            private long S(Nax d, Nax e)
            {
                long f = (long)d.me() - (long)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (long)d.me() + (long)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = S(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                // For example, long.MaxValue against -1L gives 1, with no subtraction involved.
                long h = (long)d.me();
                long i = (long)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion
        #endregion

        #region FLOAT COMPARISONS

        #region FLOAT-SHORT

        /// <summary>
        /// Shared instance for float on the left and short on the right. Operations swap the
        /// operands into to and negate where order matters; conversion keeps the float.
        /// </summary>
        private sealed class Ks : to
        {
            public static readonly Ks F = new Ks();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(float)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region FLOAT-INT

        /// <summary>
        /// Shared instance for float on the left and int on the right. Operations swap the operands
        /// into tD and negate where order matters; conversion keeps the float.
        /// </summary>
        private sealed class KJ : tD
        {
            public static readonly KJ P = new KJ();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(float)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region DOUBLE-SHORT

        /// <summary>
        /// Shared instance for double on the left and short on the right. Operations swap the
        /// operands into tl and negate where order matters; conversion keeps the double.
        /// </summary>
        private sealed class Kz : tl
        {
            public static readonly Kz P = new Kz();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(double)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region DOUBLE-INT

        /// <summary>
        /// Shared instance for double on the left and int on the right. Operations swap the
        /// operands into tp and negate where order matters; conversion keeps the double.
        /// </summary>
        private sealed class oW : tp
        {
            public static readonly oW P = new oW();

            public override object eB(Nax e, Nax f, NFF h)
            {
                object i = base.eB(f, e, h);
                return i;
            }

            public override object eK(Nax e, Nax f, NFF h)
            {
                object i = -(double)base.eK(f, e, h);
                return i;
            }

            public override int eu(Nax e, Nax f, NFF h)
            {
                int i = -base.eu(f, e, h);
                return i;
            }

            public override Nax es(Nax e, int f, NFF h)
            {
                Nax i = e;
                return i;
            }
        }

        #endregion

        #region FLOAT-LONG

        /// <summary>
        /// Shared instance for float on the left and long on the right. Operations swap the
        /// operands into Kl and negate where order matters; conversion keeps the float.
        /// </summary>
        private sealed class oU : Kl
        {
            public static readonly oU C = new oU();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(float)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region DOUBLE-LONG

        /// <summary>
        /// Shared instance for double on the left and long on the right. Operations swap the
        /// operands into Kp and negate where order matters; conversion keeps the double.
        /// </summary>
        private sealed class oE : Kp
        {
            public static readonly oE P = new oE();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(double)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region FLOAT-FLOAT

        /// <summary>
        /// Float-float handler. Arithmetic stays in float and comparison uses explicit tests.
        /// </summary>
        private sealed class oB : tR
        {
            public static readonly oB P = new oB();

            private float k(Nax d, Nax e)
            {
                float f = (float)d.me() - (float)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (float)d.me() + (float)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = k(d, e);
                return h;
            }

            /// <summary>
            /// A NaN on either side gives -1, so a NaN compared with itself is not equal.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                float h = (float)d.me();
                float i = (float)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region DOUBLE-FLOAT

        /// <summary>
        /// Double on the left, float on the right. The float is widened to double, which is exact
        /// but keeps the float's rounding.
        /// </summary>
        private class oR : tR
        {
            public static readonly oR P = new oR();

            private double M(Nax d, Nax e)
            {
                double f = (double)d.me() - (float)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (double)d.me() + (float)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = M(d, e);
                return h;
            }

            /// <summary>
            /// For example, double 0.1 against float 0.1f gives -1, because 0.1f widens to about
            /// 0.10000000149.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                double h = (double)d.me();
                double i = (float)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        /// <summary>
        /// Float on the left, double on the right. Operations swap the operands into oR and negate
        /// where order matters.
        /// </summary>
        private sealed class ox : oR
        {
            public static readonly ox P = new ox();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(double)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            /// <summary>
            /// Converting float to double is exact and keeps the float's rounding.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((double)(float)d.me());
                return h;
            }
        }

        #endregion


        #region DOUBLE-DOUBLE

        /// <summary>
        /// Double-double handler. Arithmetic stays in double, and comparison gives -1 whenever a
        /// NaN is involved.
        /// </summary>
        private sealed class oQ : tR
        {
            public static readonly oQ S = new oQ();

            private double J(Nax d, Nax e)
            {
                double f = (double)d.me() - (double)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (double)d.me() + (double)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = J(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                double h = (double)d.me();
                double i = (double)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #endregion


        #region DECIMAL COMPARISONS

        #region DECIMAL-DECIMAL

        /// <summary>
        /// Decimal-decimal handler and base of every decimal-numeric handler. Decimal addition and
        /// subtraction throw OverflowException when the result is beyond the decimal range, so X
        /// and D can throw here, and ax does not catch those arithmetic calls.
        /// </summary>
        private class oh : tR
        {
            public static readonly oh P = new oh();

            public override object eB(Nax d, Nax e, NFF f)
            {
                // Unlike the float and double handlers, decimal arithmetic always checks for
                // overflow.
                object h = (Decimal)d.me() + (Decimal)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = (Decimal)d.me() - (Decimal)e.me();
                return h;
            }

            /// <summary>
            /// CompareTo ignores scale; for example, 1.0m against 1.00m gives 0.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                Decimal h = (Decimal)d.me();
                Decimal i = (Decimal)e.me();

                int l = h.CompareTo(i);
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region DECIMAL-INT8

        /// <summary>
        /// Decimal on the left, long on the right. The long converts to decimal exactly before each
        /// operation.
        /// </summary>
        private class ot : oh
        {
            public static readonly ot T = new ot();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (Decimal)d.me() + new Decimal((long)e.me());
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = (Decimal)d.me() - new Decimal((long)e.me());
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                Decimal h = (Decimal)d.me();
                Decimal i = new Decimal((long)e.me());

                int l = h.CompareTo(i);
                return l;
            }
        }

        #endregion

        #region INT8-DECIMAL

        /// <summary>
        /// Long on the left, decimal on the right. Operations swap the operands into ot and negate
        /// where order matters.
        /// </summary>
        private sealed class oK : ot
        {
            public static readonly oK S = new oK();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(decimal)base.eK(e, d, f);
                return h;
            }

            /// <summary>
            /// Converting long to decimal is exact for every long value.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(new Decimal((long)d.me()));
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion

        #region DECIMAL-INT2

        /// <summary>
        /// Decimal on the left, short on the right. The short goes through int into decimal, which
        /// is exact.
        /// </summary>
        private class oo : oh
        {
            public static readonly oo T = new oo();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (Decimal)d.me() + new Decimal((int)((short)e.me()));
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = (Decimal)d.me() - new Decimal((int)(short)e.me());
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                Decimal h = (Decimal)d.me();
                Decimal i = new Decimal((int)((short)e.me()));

                int l = h.CompareTo(i);
                return l;
            }
        }

        #endregion

        #region DECIMAL-INT4

        /// <summary>
        /// Decimal on the left, int on the right. The int converts to decimal exactly.
        /// </summary>
        private class oD : oh
        {
            public static readonly oD T = new oD();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (Decimal)d.me() + new Decimal((int)e.me());
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = (Decimal)d.me() - new Decimal((int)e.me());
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                Decimal h = (Decimal)d.me();
                Decimal i = new Decimal((int)e.me());

                int l = h.CompareTo(i);
                return l;
            }
        }

        #endregion

        #region INT2-DECIMAL

        /// <summary>
        /// Short on the left, decimal on the right. Operations swap the operands into oo and negate
        /// where order matters; conversion turns the short into a decimal.
        /// </summary>
        private sealed class ol : oo
        {
            public static readonly ol n = new ol();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(decimal)base.eK(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(new Decimal((int)(short)d.me()));
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion

        #region INT4-DECIMAL

        /// <summary>
        /// Int on the left, decimal on the right. Operations swap the operands into oD and negate
        /// where order matters; conversion turns the int into a decimal.
        /// </summary>
        private sealed class op : oD
        {
            public static readonly op n = new op();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(decimal)base.eK(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(new Decimal((int)d.me()));
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion

        #region DECIMAL-FLOAT4

        /// <summary>
        /// Decimal on the left, float on the right. new Decimal(float) rounds to at most 7
        /// significant digits and throws OverflowException for NaN, infinity or a magnitude beyond
        /// decimal.
        /// </summary>
        private class ov : oh
        {
            public static readonly ov x = new ov();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (Decimal)d.me() + new Decimal((float)e.me());
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = (Decimal)d.me() - new Decimal((float)e.me());
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                Decimal h = (Decimal)d.me();
                // Because of that rounding, decimal 0.1 against float 0.1f gives 0 here, unlike
                // the double-float comparison.
                Decimal i = new Decimal((float)e.me());

                int l = h.CompareTo(i);
                return l;
            }
        }

        #endregion

        #region FLOAT4-DECIMAL

        /// <summary>
        /// Float on the left, decimal on the right. Operations swap the operands into ov and negate
        /// where order matters; conversion turns the float into a decimal.
        /// </summary>
        private sealed class oC : ov
        {
            public static readonly oC x = new oC();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(decimal)base.eK(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(new Decimal((float)d.me()));
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion

        #region DECIMAL-FLOAT8

        /// <summary>
        /// Decimal on the left, double on the right. new Decimal(double) rounds to at most 15
        /// significant digits and throws OverflowException for NaN, infinity or a magnitude beyond
        /// decimal.
        /// </summary>
        private class oI : oh
        {
            public static readonly oI n = new oI();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (decimal)d.me() + new decimal((double)(e.me()));
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = (decimal)d.me() - new decimal((double)e.me());
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                decimal h = (decimal)d.me();
                // For example, decimal 0.1 against double 0.1 gives 0, because the double rounds
                // to 0.1m.
                decimal i = new decimal((double)(e.me()));

                int l = h.CompareTo(i);
                return l;
            }
        }

        // FLOAT8-DECIMAL
        private sealed class on : oI
        {
            /// <summary>
            /// Shared instance for double on the left and decimal on the right. Operations swap the
            /// operands into oI and negate where order matters; conversion turns the double into a
            /// decimal.
            /// </summary>
            public static readonly on I = new on();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(decimal)base.eK(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(new decimal((double)d.me()));
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion
        #region DECIMAL-STRING

        /// <summary>
        /// Decimal on the left, string on the right, parsed with decimal.Parse and the current
        /// culture.
        /// </summary>
        private class of : oh
        {
            public static readonly of I = new of();

            protected decimal Y(Nax d)
            {
                try
                {
                    // The parsed decimal is passed to the string operand's qd before the caller
                    // uses it.
                    decimal e = decimal.Parse(d.me().ToString());
                    d.qd(e);
                    return e;
                }
                catch (Exception f)
                {
                    // The rewrapped message does not include the offending text, unlike the short,
                    // int, long, float and double parsers.
                    throw new Exception("Parsing error " + f.Message);
                }
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (decimal)d.me() + Y(e);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = (decimal)d.me() - Y(e);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                decimal h = (decimal)d.me();
                decimal i = Y(e);

                int l = h.CompareTo(i);
                return l;
            }
        }

        /// <summary>
        /// String on the left, decimal on the right. Operations swap the operands into of and
        /// negate where order matters; conversion parses the string into a decimal.
        /// </summary>
        private sealed class om : of
        {
            public static readonly om W = new om();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(decimal)base.eK(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(Y(d));
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion
        #region DECIMAL-BOOL

        /// <summary>
        /// Decimal against bool. The bool becomes 0 or 1, but the decimal is not collapsed; for
        /// example, 2 against true gives 1, and 0.5 against false gives 1.
        /// </summary>
        private class oA : tv
        {
            public static readonly oA W = new oA();

            /// <summary>
            /// CompareTo returns only the sign, so the result is always -1, 0 or 1.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                Decimal h = (decimal)d.me();
                Decimal i = (bool)e.me() ? new Decimal(1) : new Decimal(0);

                int l = h.CompareTo(i);
                return l;
            }

            /// <summary>
            /// True only when the decimal equals 1 at any scale; for example, 1.00m gives true and
            /// 2m gives false.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                bool h = (Decimal.Compare((decimal)d.me(), new Decimal(1)) == 0);
                Nax i = new Nav(h);
                return i;
            }
        }

        // BOOL-DECIMAL
        private sealed class oY : oA
        {
            /// <summary>
            /// Shared instance for bool on the left and decimal on the right. Comparison is swapped
            /// and negated, and conversion returns the bool unchanged.
            /// </summary>
            public static readonly oY W = new oY();

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #endregion

        #region BYTE comparison

        #region BYTE byte

        #region BYTE-BYTE

        /// <summary>
        /// Byte-byte handler. Arithmetic promotes to int; for example, byte 200 + byte 100 gives
        /// int 300, not a wrapped byte.
        /// </summary>
        private sealed class oG : tR
        {
            public static readonly oG W = new oG();

            private int F(Nax d, Nax e)
            {
                int f = (byte)d.me() - (byte)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                // The boxed int result can exceed 255.
                object h = (byte)d.me() + (byte)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = F(d, e);
                return h;
            }

            /// <summary>
            /// Returns the raw difference, between -255 and 255; for example, 200 against 100 gives
            /// 100.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = F(d, e);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region BYTE-SHORT

        /// <summary>
        /// Byte on the left, short on the right. Arithmetic and comparison use the raw int
        /// difference, and conversion widens the byte to short.
        /// </summary>
        private class os : tR
        {
            public static readonly os d = new os();

            private int b(Nax e, Nax f)
            {
                int h = (byte)e.me() - (short)f.me();
                return h;
            }

            public override object eB(Nax e, Nax f, NFF h)
            {
                object i = (byte)e.me() + (short)f.me();
                return i;
            }

            public override object eK(Nax e, Nax f, NFF h)
            {
                object i = b(e, f);
                return i;
            }

            public override int eu(Nax e, Nax f, NFF h)
            {
                int i = b(e, f);
                return i;
            }

            public override Nax es(Nax e, int f, NFF h)
            {
                // Every byte fits in a short, so this conversion cannot fail.
                Nax i = new Nav((short)(byte)e.me());
                return i;
            }
        }

        #endregion

        #region BYTE int

        /// <summary>
        /// Byte on the left, int on the right. Comparison clamps the result to -1, 0 or 1, and
        /// conversion widens the byte to int.
        /// </summary>
        private class oJ : tR
        {
            public static readonly oJ Y = new oJ();

            private int T(Nax d, Nax e)
            {
                int f = (byte)d.me() - (int)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (byte)d.me() + (int)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = T(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = (byte)d.me();
                int i = (int)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((int)(byte)d.me());
                return h;
            }
        }

        #endregion

        #region BYTE long

        /// <summary>
        /// Byte on the left, long on the right, with arithmetic done in long.
        /// </summary>
        private class oz : tR
        {
            public static readonly oz x = new oz();

            private long T(Nax d, Nax e)
            {
                long f = (byte)d.me() - (long)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (byte)d.me() + (long)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = T(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                long h = (byte)d.me();
                long i = (long)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((long)(byte)d.me());
                return h;
            }
        }

        #endregion

        #region byte-float

        /// <summary>
        /// Byte on the left, float on the right. Every byte is exact in float.
        /// </summary>
        private class DW : tR
        {
            public static readonly DW y = new DW();

            private float k(Nax d, Nax e)
            {
                float f = (byte)d.me() - (float)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (byte)d.me() + (float)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = k(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                float h = (byte)d.me();
                float i = (float)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((float)(byte)d.me());
                return h;
            }
        }

        #endregion

        #region byte-double

        /// <summary>
        /// Byte on the left, double on the right. Every byte is exact in double.
        /// </summary>
        private class DU : tR
        {
            public static readonly DU S = new DU();

            private double b(Nax d, Nax e)
            {
                double f = (byte)d.me() - (double)e.me();
                return f;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (byte)d.me() + (double)e.me();
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = b(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                double h = (byte)d.me();
                double i = (double)e.me();

                int l = (h == i ? 0 : (h > i ? 1 : -1));
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav((double)(byte)d.me());
                return h;
            }
        }

        #endregion

        #endregion

        #region Inverted comparison
        /*See<summary>More or less 'inverted operation' because of the order of the parameters in the comparison</summary>*/

        #region short-byte

        private sealed class DE : os
        {
            /// <summary>
            /// Shared instance for short on the left and byte on the right. Operations swap the
            /// operands into os and negate where order matters; for example, short 10 - byte 3
            /// gives -(3 - 10) = 7.
            /// </summary>
            public static readonly DE d = new DE();

            public override object eB(Nax e, Nax f, NFF h)
            {
                object i = base.eB(f, e, h);
                return i;
            }

            public override object eK(Nax e, Nax f, NFF h)
            {
                // os returns a boxed int, so the cast to int matches the boxed type.
                object i = -(int)base.eK(f, e, h);
                return i;
            }

            public override int eu(Nax e, Nax f, NFF h)
            {
                int i = -base.eu(f, e, h);
                return i;
            }

            public override Nax es(Nax e, int f, NFF h)
            {
                Nax i = e;
                return i;
            }
        }

        #endregion

        #region int-byte

        private sealed class DB : oJ
        {
            /// <summary>
            /// Shared instance for int on the left and byte on the right. Operations swap the
            /// operands into oJ and negate where order matters; conversion keeps the int.
            /// </summary>
            public static readonly DB X = new DB();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(int)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region long-byte

        private sealed class DR : oz
        {
            /// <summary>
            /// Shared instance for long on the left and byte on the right. Operations swap the
            /// operands into oz; the boxed long from oz.eK is unboxed as long before it is negated.
            /// </summary>
            public static readonly DR Y = new DR();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(long)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region float-byte

        private sealed class Dx : DW
        {
            /// <summary>
            /// Shared instance for float on the left and byte on the right. Operations swap the
            /// operands into DW and negate where order matters.
            /// </summary>
            public static readonly Dx J = new Dx();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(float)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region double-byte

        private sealed class DQ : DU
        {
            /// <summary>
            /// Shared instance for double on the left and byte on the right. Operations swap the
            /// operands into DU and negate where order matters.
            /// </summary>
            public static readonly DQ y = new DQ();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(double)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #endregion


        #region BYTE DECIMAL

        /// <summary>
        /// Decimal on the left, byte on the right. The byte goes through int into decimal, which is
        /// exact.
        /// </summary>
        private class Dh : oh
        {
            public static readonly Dh y = new Dh();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (decimal)d.me() + new decimal((int)((byte)e.me()));
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = (decimal)d.me() - new decimal((int)((byte)e.me()));
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                decimal h = (decimal)d.me();
                decimal i = new decimal((int)((byte)e.me()));

                int l = h.CompareTo(i);
                return l;
            }
        }

        // Invert
        private sealed class Dt : Dh
        {
            /// <summary>
            /// Shared instance for byte on the left and decimal on the right. Operations swap the
            /// operands into Dh; for example, byte 5 - decimal 2.5 gives -(2.5 - 5) = 2.5.
            /// </summary>
            public static readonly Dt X = new Dt();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(decimal)base.eK(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                // Converting byte to decimal is exact.
                decimal h = new Decimal((int)((byte)d.me()));
                Nax i = new Nav(h);
                return i;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }
        }

        #endregion

        #region BYTE STRING

        /// <summary>
        /// Byte on the left, string on the right. The string is parsed as a byte, and comparison
        /// returns the raw difference; for example, byte 10 against "3" gives 7.
        /// </summary>
        private class DK : tR
        {
            public static readonly DK E = new DK();

            private int U(Nax d, Nax e)
            {
                int f = (byte)d.me() - F(e);
                return f;
            }

            protected byte F(Nax d)
            {
                try
                {
                    // NumberStyles.Integer allows surrounding whitespace and a leading sign, so "
                    // 42 " parses as 42, while "256" throws OverflowException.
                    byte e = byte.Parse(d.me().ToString(), System.Globalization.NumberStyles.Integer);
                    d.qd(e);
                    return e;
                }
                catch (Exception f)
                {
                    // As in of, the rewrapped message does not include the offending text.
                    throw new Exception("Parsing error " + f.Message);
                }
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = (byte)d.me() + F(e);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = U(d, e);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = U(d, e);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        // Version inverted
        private sealed class Do : DK
        {
            /// <summary>
            /// Shared instance for string on the left and byte on the right. Operations swap the
            /// operands into DK and negate where order matters; conversion parses the string as a
            /// byte.
            /// </summary>
            public static readonly Do E = new Do();

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = base.eB(e, d, f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = -(int)base.eK(e, d, f);
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(F(d));
                return h;
            }
        }

        #endregion

        #region BYTE BOOL

        /// <summary>
        /// Byte against bool. Nonzero counts as 1; arithmetic throws through tv.
        /// </summary>
        private class DD : tv
        {
            public static readonly DD p = new DD();

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = ((byte)d.me() == 0) ? 0 : 1;
                int i = (bool)e.me() ? 1 : 0;

                int l = h - i;
                return l;
            }

            /// <summary>
            /// Unlike the other numeric-to-bool conversions, any nonzero byte becomes true; for
            /// example, 5 gives true.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(!((byte)d.me() == 0));
                return h;
            }
        }

        // Version inverted
        private sealed class Dl : DD
        {
            /// <summary>
            /// Shared instance for bool on the left and byte on the right. Comparison is swapped
            /// and negated, and conversion returns the bool unchanged.
            /// </summary>
            public static readonly Dl o = new Dl();

            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region BINARY BINARY

        /// <summary>
        /// Binary-binary handler. Subtraction returns the comparison, and addition falls back to
        /// tx, which yields null.
        /// </summary>
        private sealed class Dp : tx
        {
            public static readonly Dp o = new Dp();

            public override object eK(Nax d, Nax e, NFF h)
            {
                object i = eu(d, e, h);
                return i;
            }

            /// <summary>
            /// Multiplier for the rolling hash built in es.
            /// </summary>
            private const int PrimeIntegers = 31;
            /// <summary>
            /// Orders arrays first by length, then by the first differing byte. For example,
            /// {1,2,3} against {1,5} gives 3 - 2 = 1, {1,2} against {1,5} gives 2 - 5 = -3, and two
            /// empty arrays give 0.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                byte[] h = (byte[])d.me();
                byte[] i = (byte[])e.me();

                int l = h.Length;
                int n = i.Length;

                int t;
                // Arrays of different lengths are never compared byte by byte.
                if (!(l == n))
                    t = (l - n);
                else
                {
                    int q = 0;

                    // The loop stops at the first nonzero difference, which becomes the result.
                    for (int r = 0; q == 0 && r < l; r++)
                        q = h[r] - i[r];

                    t = q;
                }

                return t;
            }

            /// <summary>
            /// Converting binary to binary produces an int hash of the bytes rather than a byte
            /// array. For example, {1,2} gives 31*(31*1 + 1) + 2 = 994, and an empty array gives 1.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                byte[] h = (byte[])d.me();
                int i = 1;
                // Each step multiplies the running value by 31 before adding the next byte, so
                // byte order changes the result.
                foreach (byte l in h)
                    i = PrimeIntegers * i + l;

                Nax n = new Nav(i);
                return n;
            }
        }

        #endregion

        #region TIME TIME

        /// <summary>
        /// Time-time handler. Ordering comes from bi.yx, subtraction returns that ordering, and
        /// addition yields null.
        /// </summary>
        private sealed class Dv : tR
        {
            public static readonly Dv T = new Dv();

            private int W(bi d, bi e)
            {
                // yx on the left value decides the sign of the result.
                int f = d.yx(e);
                return f;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = eu(d, e, f);
                return h;
            }

            /// <summary>
            /// Null makes X return a null Nav for two times.
            /// </summary>
            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = null;
                return h;
            }

            public override int eu(Nax d, Nax e, NFF f)
            {
                bi h = (bi)d.me();
                bi i = (bi)e.me();

                int l = this.W(h, i);
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion

        #region TIME STRING

        /// <summary>
        /// Time on the left, string on the right. The string is parsed as a time before comparing,
        /// and the parsed value is passed to the string operand's qd.
        /// </summary>
        private class DC : tR
        {
            public static readonly DC t = new DC();

            protected bi g(Nax d, NFF e)
            {
                object f = d.me();
                string h = Convert.ToString(f);
                // Parses with DbType.Time as the code. The parser may return either a bi or a dK,
                // and both are accepted.
                object i = e.Pa(true).A(h, (int)DbType.Time, 0);
                bi l; dK n; bi o;

                // A null result is not a bi, so it takes the second branch and throws "Wrong time
                // literal." there. A result of any other type makes the dK cast throw.
                bool q = !(i is bi);
                if (!q)
                {
                    l = (bi)i;
                    q = !(l == null);
                    if (!q)
                        throw new Exception("Wrong time literal.");

                    o = l;
                }
                else
                {
                    // A dK result is cut down to a time through b before comparing.
                    n = (dK)i;
                    q = !(n == null);
                    if (!q)
                        throw new Exception("Wrong time literal.");

                    // b keeps only the four components that bi.P needs.
                    o = b(n);
                }
                return o;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = eu(d, e, f);
                return h;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = null;
                return h;
            }

            /// <summary>
            /// Only the right-hand operand is parsed; the left must already hold a bi, or the cast
            /// throws.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                bi h = (bi)d.me();
                bi i = g(e, f);

                // The string operand receives its parsed bi through qd.
                e.qd(i);        // Setting time value.

                int l = h.yx(i);
                return l;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        /// <summary>
        /// String on the left, time on the right. The left string is parsed with the same rules as
        /// DC.
        /// </summary>
        private sealed class DI : DC
        {
            public static readonly DI I = new DI();

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = eu(d, e, f);
                return h;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = null;
                return h;
            }

            /// <summary>
            /// The result is not negated, because the parsed value stays on the left.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                bi h = g(d, f);
                bi i = (bi)e.me();

                d.qd(h);        // Setting time value in the ignored parameter

                int l = h.yx(i);
                return l;
            }

            /// <summary>
            /// Converting a string to a time parses it and builds a Nav with DbType.Time as the
            /// code.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(g(d, f), (int)DbType.Time, false);
                return h;
            }
        }

        #endregion

        #region TIME DATE

        /// <summary>
        /// Time on the left, date on the right. The date is reduced to a time through b before
        /// comparing, so only those components count.
        /// </summary>
        private class Dn : tR
        {
            public static readonly Dn T = new Dn();

            /// <summary>
            /// Reads the operand's dK and converts it with b. It is protected so that Df can
            /// convert the date on its left.
            /// </summary>
            protected bi k(Nax d)
            {
                dK e = (dK)d.me();
                bi f = b(e);
                return f;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = eu(d, e, f);
                return h;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = null;
                return h;
            }

            /// <summary>
            /// The date operand receives the derived bi through qd before the comparison.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                bi h = (bi)d.me();
                bi i = k(e);

                e.qd(i);        // Setting time value.

                int l = h.yx(i);
                return l;
            }

            /// <summary>
            /// A time is not converted to a date; the value is returned unchanged.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        /// <summary>
        /// Date on the left, time on the right. The left date is reduced to a time; the result is
        /// not negated, because the order is kept.
        /// </summary>
        private sealed class Df : Dn
        {
            public static readonly Df n = new Df();

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = eu(d, e, f);
                return h;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = null;
                return h;
            }

            /// <summary>
            /// For example, a date whose time components equal those of the right-hand time gives 0
            /// regardless of the day.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                bi h = k(d);
                bi i = (bi)e.me();

                d.qd(h);        // Setting time value in the ignored parameter

                int l = h.yx(i);
                return l;
            }

            /// <summary>
            /// Converting a date to a time builds a Nav from the derived bi with DbType.Time as the
            /// code.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(k(d), (int)DbType.Time, false);
                return h;
            }
        }

        #endregion

        #region UUID

        /// <summary>
        /// Uuid-uuid handler, also the base for the string-uuid pairs. Subtraction returns the
        /// comparison, addition yields null, and conversion falls back to tx.
        /// </summary>
        private class Dm : tx
        {
            public static readonly Dm H = new Dm();

            /// <summary>
            /// Parses a string operand into a Guid through Pa(true).jo. The value must be a string,
            /// or the cast throws.
            /// </summary>
            protected Guid E(Nax d, NFF e)
            {
                string f = (string)d.me();

                // Whatever jo returns or throws passes straight to the caller.
                Guid h = e.Pa(true).jo(f);
                return h;
            }

            public override object eK(Nax d, Nax e, NFF f)
            {
                object h = eu(d, e, f);
                return h;
            }

            public override object eB(Nax d, Nax e, NFF f)
            {
                object h = null;
                return h;
            }

            /// <summary>
            /// Guid.CompareTo gives the ordering; both sides must already hold Guid values.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                Guid h = (Guid)d.me();
                Guid i = (Guid)e.me();

                int l = h.CompareTo(i);
                return l;
            }
        }

        /// <summary>
        /// String on the left, uuid on the right. The string is parsed into a Guid and the Guid is
        /// passed to its qd.
        /// </summary>
        private class DA : Dm
        {
            public static readonly DA n = new DA();

            /// <summary>
            /// The result is not negated, because the parsed value stays on the left.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                Guid h = E(d, f);
                Guid i = (Guid)e.me();

                d.qd(h);

                int l = h.CompareTo(i);
                return l;
            }

            /// <summary>
            /// Converting a string to uuid builds a Nav from the parsed Guid with DbType.Guid as
            /// the code.
            /// </summary>
            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = new Nav(E(d, f), (int)DbType.Guid, false);
                return h;
            }
        }

        /// <summary>
        /// Uuid on the left, string on the right. Comparison swaps the operands into DA and
        /// negates, and conversion returns the Guid unchanged.
        /// </summary>
        private sealed class DY : DA
        {
            public static readonly DY V = new DY();

            /// <summary>
            /// DA parses the right-hand string after the swap, so the string operand still receives
            /// its parsed value.
            /// </summary>
            public override int eu(Nax d, Nax e, NFF f)
            {
                int h = -base.eu(e, d, f);
                return h;
            }

            public override Nax es(Nax d, int e, NFF f)
            {
                Nax h = d;
                return h;
            }
        }

        #endregion
        #endregion

        #region TYPE class


        /// <summary>
        /// Type tags whose index selects rows and columns of cgk. There are exactly fourteen
        /// instances, created by static field initializers.
        /// </summary>
        public sealed class DG : System.IComparable<DG>
        {
            /// <summary>
            /// Counter read by each constructor. Its initializer precedes the tag fields, so the
            /// first tag gets 0.
            /// </summary>
            static int b = 0;

            /// <summary>
            /// Field initializers run in textual order and each takes the next counter value, so
            /// creation order fixes the indices. Moving a field renumbers the tags and misaligns
            /// cgk, E and H.
            /// </summary>
            public static DG cgl = new DG();             //BYTE         0

            public static DG R = new DG();                  //SHORT     1

            public static DG C = new DG();                  // INT        2

            public static DG l = new DG();                  //LONG      3
            public static DG T = new DG();                  //FLOAT       4
            public static DG P = new DG();                  //DOUBLE 5
            public static DG e = new DG();                  //STRING 6
            public static DG x = new DG();                  // BOOLEAN 7
            public static DG F = new DG();                  //DATE  8 

            public static DG cgm = new DG();                //DECIMAL 9
            public static DG D = new DG();                  //BINARY   10

            public static DG v = new DG();                  //TIME       11

            public static DG H = new DG();                  // UUID      12

            /// <summary>
            /// Also assigned by H to null values and to unrecognized object types.
            /// </summary>
            public static DG U = new DG();                  // Null      13

            /// <summary>
            /// This tag's index, assigned once in the constructor and never changed.
            /// </summary>
            int r = 0;

            /// <summary>
            /// Private, so no tags exist beyond the static fields.
            /// </summary>
            private DG()
            {
                r = b++;
            }

            public int I()
            {
                int d = r;
                return d;
            }

            /// <summary>
            /// Orders tags by index. The subtraction cannot overflow, because the indices lie
            /// between 0 and 13.
            /// </summary>
            public int CompareTo(DG d)
            {
                int f = r - d.r;
                return f;
            }
        }

        #endregion

        #region CLASS STATICS

        /// <summary>
        /// Default values returned by k, one per type, each created once and shared by every
        /// caller. o therefore holds the clock reading from when Ds was initialized, not the time
        /// of each call. N is a single zero byte, G is true, and J is built from a null object.
        /// </summary>
        private sealed class Ds
        {
            // valores de relleno para las conversiones

            /*See<summary>BYTE static</summary>*/
            public static Nax a = new Nav((byte)0);
            /*See<summary>SHORT static</summary>*/
            public static Nax X = new Nav((short)0);
            /*See<summary>INT static</summary>*/
            public static Nax W = new Nav((int)0);
            /*See<summary>LONG static</summary>*/
            public static Nax s = new Nav((long)0);
            /*See<summary>FLOAT static</summary>*/
            public static Nax E = new Nav((float)0);
            /*See<summary>DOUBLE static</summary>*/
            public static Nax t = new Nav((double)0);
            /*See<summary>STRING static</summary>*/
            public static Nax l = new Nav((string)"");
            /*See<summary>BOOL static</summary>*/
            public static Nax G = new Nav(true);
            /*See<summary>DATE static</summary>*/
            public static Nax o = new Nav(new dK(DateTime.Now));
            /*See<summary>DECIMAL static</summary>*/
            public static Nax r = new Nav(new decimal(0));
            /*See<summary>BINARY static</summary>*/
            public static Nax N = new Nav(new byte[1]);
            /*See<summary>TIME static</summary>*/
            public static Nax i = new Nav((bi)bi.P(0, 0, 0, 0));
            /*See<summary>NULL static</summary>*/
            public static Nax J = new Nav((object)null);
        }

        #endregion

        #endregion Math. Operations

        #endregion Matrices and Arrays

        #endregion Operations
    }
}
