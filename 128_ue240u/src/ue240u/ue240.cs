/*
 * Holds named, typed parameter values and renders them as text using an optional set of date and
 * time format patterns. It also defines a resizable, deep-copyable list of those values, immutable
 * metadata records for catalog objects and columns, an object that draws numeric ids from a shared
 * wrapping counter, and a two-way type-code map. The rest is a series of scalar functions derived
 * from Clr. Each calls n(args) before reading its arguments and mostly returns null when X flags
 * an argument. The numeric, string and date results are converted through Clr.K helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;  

namespace ue240u 
{
	/// <summary>
	/// Stores a name, sql type code, scale, value, stream length, signed flag and optional format
	/// set, and turns the value into text through n or j. The short constructors fill in type 16,
	/// scale 0 and signed true.
	/// </summary>
	internal class Noq
	{
		/// <summary>
		/// Fallback pattern used whenever the format set is null or the matching slot is rejected
		/// by jj.Yd. It is also used for DateTime values whose sql type is not 6, 5 or 17.
		/// </summary>
		private const string DefaultFormat = "yyyy-MM-dd HH:mm:ss";

		private string name;
		private int sqlType;
		private int scale;
		private object value;
		private int length;
		private bool isSigned;
		/// <summary>
		/// While null, every date or time value is printed with DefaultFormat.
		/// </summary>
		private NoD formats = null;

		public Noq(string name, object value) : this(name, 16, 0, value)
		{
		}

		public Noq(string name, int sqlType, object value) : this(name, sqlType, 0, value)
		{
		}

		public Noq(string name, int sqlType, int scale, object value) : this(name, sqlType, scale, value, true)
		{
		}

		public Noq(string name, int sqlType, int scale, object value, bool isSigned)
		{
			this.name = name;
			this.sqlType = sqlType;
			this.scale = scale;
			this.value = value;
			this.isSigned = isSigned;
		}

		/// <summary>
		/// Stores the stream itself as the value and keeps its length; the signed flag is always
		/// true here.
		/// </summary>
		public Noq(string name, int sqlType, int scale, IIp stream, int length)
		{
			this.name = name;
			this.sqlType = sqlType;
			this.scale = scale;
			this.value = stream;
			this.length = length;
			this.isSigned = true;
		}

		public string g()
		{
			return name;
		}

		public void O(string newName)
		{
			name = newName;
		}

		public int U()
		{
			return sqlType;
		}

		public void t(int newSqlType)
		{
			sqlType = newSqlType;
		}

		public int C()
		{
			return scale;
		}

		public bool L()
		{
			return isSigned;
		}

		public object D()
		{
			return value;
		}

		public void I(object newValue)
		{
			value = newValue;
		}

		public void g(IIp stream, int streamLength)
		{
			value = stream;
			length = streamLength;
		}

		public void m(int newScale)
		{
			scale = newScale;
		}

		public void D(NoD newFormats)
		{
			formats = newFormats;
		}

		/// <summary>
		/// Uses the invariant culture, so numbers and dates come out the same whatever culture the
		/// current thread has.
		/// </summary>
		public string j()
		{
			return n(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A null value gives null here, while FormatValue would give an empty string; strings are
		/// returned as they are, without formatting.
		/// </summary>
		public string n(System.Globalization.CultureInfo culture)
		{
			if (value == null)
			{
				return null;
			}
			if (value is string)
			{
				return (string)value;
			}
			return FormatValue(value, culture, formats, sqlType, isSigned);
		}

		/// <summary>
		/// The copy carries name, type, scale, value and signed flag through the five-argument
		/// constructor, so its length is 0 and its format set is null. The value object is shared,
		/// not cloned.
		/// </summary>
		public object R()
		{
			return new Noq(name, sqlType, scale, value, isSigned);
		}

		/// <summary>
		/// Type checks run in a fixed order: FH, vj, vu, DateTime, then unsigned conversion,
		/// IFormattable, IIp stream, byte array, and finally ToString. Moving a check changes which
		/// branch wins for a value matching several. For example, a DateTime with sql type 99 skips
		/// the three format slots and prints with DefaultFormat.
		/// </summary>
		private static string FormatValue(object value, System.Globalization.CultureInfo culture, NoD formats, int sqlType, bool isSigned)
		{
			if (value == null)
			{
				return "";
			}
			if (value is FH)
			{
				FH timestamp = (FH)value;
				// Kind 0 uses slot I, kind 1 slot X and kind 2 slot t; any other kind falls
				// through to the checks below.
				int kind = timestamp.aK();
				if (kind == 0)
				{
					return timestamp.pA(formats == null || jj.Yd(formats.I) ? DefaultFormat : formats.I);
				}
				if (kind == 1)
				{
					return timestamp.pA(formats == null || jj.Yd(formats.X) ? DefaultFormat : formats.X);
				}
				if (kind == 2)
				{
					return timestamp.pA(formats == null || jj.Yd(formats.t) ? DefaultFormat : formats.t);
				}
			}
			if (value is vj)
			{
				return ((vj)value).y(formats == null || jj.Yd(formats.X) ? DefaultFormat : formats.X);
			}
			if (value is vu)
			{
				// The format reaches vu through the J member of the options object returned by
				// vu.L, not as a direct argument.
				vu.bR options = vu.L();
				options.J = formats == null || jj.Yd(formats.t) ? DefaultFormat : formats.t;
				return ((vu)value).pF(options);
			}
			if (value is DateTime)
			{
				string format;
				if (sqlType == 6)
				{
					format = formats == null || jj.Yd(formats.N) ? DefaultFormat : formats.N;
				}
				else if (sqlType == 5)
				{
					format = formats == null || jj.Yd(formats.X) ? DefaultFormat : formats.X;
				}
				else if (sqlType == 17)
				{
					format = formats == null || jj.Yd(formats.t) ? DefaultFormat : formats.t;
				}
				else
				{
					format = DefaultFormat;
				}
				return ((DateTime)value).ToString(format, culture);
			}
			// Runs after the date checks and before IFormattable, so a negative stored number
			// prints as its unsigned bit pattern. For example, (short)-1 prints as 65535.
			if (!isSigned)
			{
				value = ToUnsigned(value);
			}
			if (value is IFormattable)
			{
				return ((IFormattable)value).ToString(null, culture);
			}
			// The whole stream is read to its end; if reading throws, the partial hex is dropped
			// and the byte array and ToString checks are tried.
			if (value is IIp)
			{
				try
				{
					return ToHex((IIp)value);
				}
				catch (Exception)
				{
				}
			}
			if (value is byte[])
			{
				return ToHex((byte[])value);
			}
			return value.ToString();
		}

		/// <summary>
		/// Only negative signed values change, and each comes back in a wider type that holds the
		/// unsigned value. Examples: sbyte -1 &amp; 255 = 255 as int; short -2 &amp; 65535 = 65534
		/// as int; int -1 masked with 4294967295L = 4294967295 as long. Other types and
		/// non-negative values are returned unchanged.
		/// </summary>
		private static object ToUnsigned(object value)
		{
			if (value is sbyte && (sbyte)value < 0)
			{
				return (sbyte)value & 255;
			}
			if (value is short && (short)value < 0)
			{
				return (short)value & 65535;
			}
			if (value is int && (int)value < 0)
			{
				// The long literal widens the int before masking, so the result fits in a long
				// instead of going negative again.
				return (int)value & 4294967295L;
			}
			if (value is long && (long)value < 0L)
			{
				// unchecked reinterprets the bits, so long -1 becomes 18446744073709551615 instead
				// of throwing.
				return unchecked((ulong)(long)value);
			}
			return value;
		}

		/// <summary>
		/// Reads 1024-byte chunks until q returns zero or less and writes two lowercase hex digits
		/// per byte, high nibble first. For example, byte 0x3C gives "3c". The stream is left at
		/// its end and not closed.
		/// </summary>
		private static string ToHex(IIp stream)
		{
			Ieu builder = new Ieu();
			byte[] buffer = new byte[1024];
			int read;
			while ((read = stream.q(buffer, 0, buffer.Length)) > 0)
			{
				for (int i = 0; i < read; i++)
				{
					builder.Gc(HexDigits[(buffer[i] & 240) >> 4]);
					builder.Gc(HexDigits[buffer[i] & 15]);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// A null array gives an empty string; an empty array also gives an empty string.
		/// </summary>
		private static string ToHex(byte[] bytes)
		{
			if (bytes == null)
			{
				return "";
			}
			Ieu builder = new Ieu();
			for (int i = 0; i < bytes.Length; i++)
			{
				builder.Gc(HexDigits[(bytes[i] & 240) >> 4]);
				builder.Gc(HexDigits[bytes[i] & 15]);
			}
			return builder.ToString();
		}

		private static char[] HexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};
		/// <summary>
		/// Shared format set with only the second constructor slot filled, the one stored in I,
		/// which FH values of kind 0 use.
		/// </summary>
		public static NoD p = new NoD(null, "yyyy-MM-dd HH:mm:ss", null, null);
	}

    /// <summary>
    /// List of Noq entries that can be padded or cut to a given count and copied element by
    /// element.
    /// </summary>
    internal sealed class NoA : CHp<Noq>
    {
        public NoA()
        {
        }

        public NoA(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Pads with null entries or removes from the end until the count matches. For example,
        /// with 2 entries, q(5) adds three nulls, and with 5 entries, q(2) removes indexes 4, 3 and
        /// 2 in that order.
        /// </summary>
        public void q(int count)
        {
            int current = a();
            if (current < count)
            {
                for (int i = current; i < count; i++)
                {
                    Add(null);
                }
            }
            else
            {
                for (int i = current; i > count; i--)
                {
                    RemoveAt(i - 1);
                }
            }
        }

        /// <summary>
        /// Makes a copy sized to the current count, cloning each entry through Noq.R, so later
        /// changes to entry fields do not reach the copy. The enumerator is disposed in finally,
        /// even when a clone throws.
        /// </summary>
        public override object Tb()
        {
            NoA copy = new NoA(a());
            CHA<Noq> enumerator = t();
            try
            {
                while (enumerator.MoveNext())
                {
                    copy.Add((Noq)enumerator.Current.R());
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return copy;
        }

        /// <summary>
        /// Shared static instance created empty.
        /// </summary>
        public static NoA m = new NoA();
    }

    /// <summary>
    /// Immutable record of a name, a description and a property list; Vr and Ad answer property
    /// queries through NoF.
    /// </summary>
    public sealed class Nos : NIv
    {
        public readonly string M;
        public readonly string c;
        public readonly System.Collections.Generic.IList<string> t;
        public Nos(string name, string description, System.Collections.Generic.IList<string> properties)
        {
            M = name;
            c = description;
            t = properties;
        }

        /// <summary>
        /// Builds a record with a new name and description that shares the same property list
        /// object as the source.
        /// </summary>
        public static Nos f(Nos source, string name, string description)
        {
            return new Nos(name, description, source.t);
        }

        public string e()
        {
            return M;
        }

        public string f()
        {
            return c;
        }

        public string Vr(string key)
        {
            return NoF.Sk(t, key);
        }

        public string[] Ad()
        {
            return NoF.t(t);
        }
    }    
    
    public class NoD
    {
        public readonly string N;
        public readonly string I;
        public readonly string X;
        public readonly string t;
        public NoD(string dateTimeFormat, string timestampFormat, string dateFormat, string timeFormat)
        {
            N = dateTimeFormat;
            I = timestampFormat;
            X = dateFormat;
            t = timeFormat;
        }
    }
    
    /// <summary>
    /// Immutable catalog object record that keeps both a current name and an original name, plus a
    /// flag and a property list shared with copies.
    /// </summary>
    public sealed class Nog : NIv
    {
        private readonly string catalog;
        private readonly string schema;
        private readonly string name;
        private readonly string originalName;
        private readonly string type;
        private readonly string remarks;
        private readonly bool flag;
        private readonly System.Collections.Generic.IList<string> properties;
        /// <summary>
        /// Uses the name as the original name too and sets the flag to false.
        /// </summary>
        public Nog(string catalog, string schema, string name, string type, string remarks, System.Collections.Generic.IList<string> properties) : this(catalog, schema, name, name, type, false, remarks, properties)
        {
        }

        public Nog(string catalog, string schema, string name, string type, bool flag, string remarks, System.Collections.Generic.IList<string> properties) : this(catalog, schema, name, name, type, flag, remarks, properties)
        {
        }

        public Nog(string catalog, string schema, string name, string originalName, string type, bool flag, string remarks, System.Collections.Generic.IList<string> properties)
        {
            this.catalog = catalog;
            this.schema = schema;
            this.name = name;
            this.originalName = originalName;
            this.type = type;
            this.flag = flag;
            this.remarks = remarks;
            this.properties = properties;
        }

        /// <summary>
        /// Keeps the source's original name and property list and replaces everything else; J below
        /// also replaces the original name.
        /// </summary>
        public static Nog l(Nog source, string catalog, string schema, string name, string type, bool flag, string remarks)
        {
            return new Nog(catalog, schema, name, source.originalName, type, flag, remarks, source.properties);
        }

        public static Nog J(Nog source, string catalog, string schema, string name, string originalName, string type, bool flag, string remarks)
        {
            return new Nog(catalog, schema, name, originalName, type, flag, remarks, source.properties);
        }

        public string X()
        {
            return catalog;
        }

        public string s()
        {
            return schema;
        }

        public string L()
        {
            return name;
        }

        public string B()
        {
            return originalName;
        }

        public string R()
        {
            return type;
        }

        public bool P()
        {
            return flag;
        }

        public string m()
        {
            return remarks;
        }

        public string Vr(string key)
        {
            return NoF.Sk(properties, key);
        }

        public string[] Ad()
        {
            return NoF.t(properties);
        }
    }
    
    /// <summary>
    /// Immutable column record with ordinal, location, type details, nullability, auto-increment,
    /// default and remarks; the short constructor uses the name as the original name.
    /// </summary>
    public sealed class NoH : NIv
    {
        private readonly int ordinal;
        private readonly string catalog;
        private readonly string schema;
        private readonly string table;
        private readonly string name;
        private readonly string originalName;
        private readonly string typeName;
        private readonly int dataType;
        private readonly int columnSize;
        private readonly int bufferLength;
        private readonly int decimalDigits;
        private readonly int radix;
        private readonly bool nullable;
        private readonly bool autoIncrement;
        private readonly string defaultValue;
        private readonly string remarks;
        private readonly System.Collections.Generic.IList<string> properties;
        public NoH(int ordinal, string catalog, string schema, string table, string name, string typeName, int dataType, int columnSize, int bufferLength, int decimalDigits, int radix, bool nullable, bool autoIncrement, string defaultValue, string remarks, System.Collections.Generic.IList<string> properties) : this(ordinal, catalog, schema, table, name, name, typeName, dataType, columnSize, bufferLength, decimalDigits, radix, nullable, autoIncrement, defaultValue, remarks, properties)
        {
        }

        public NoH(int ordinal, string catalog, string schema, string table, string name, string originalName, string typeName, int dataType, int columnSize, int bufferLength, int decimalDigits, int radix, bool nullable, bool autoIncrement, string defaultValue, string remarks, System.Collections.Generic.IList<string> properties)
        {
            this.ordinal = ordinal;
            this.catalog = catalog;
            this.schema = schema;
            this.table = table;
            this.name = name;
            this.originalName = originalName;
            this.typeName = typeName;
            this.dataType = dataType;
            this.columnSize = columnSize;
            this.bufferLength = bufferLength;
            this.decimalDigits = decimalDigits;
            this.radix = radix;
            this.nullable = nullable;
            this.autoIncrement = autoIncrement;
            this.defaultValue = defaultValue;
            this.remarks = remarks;
            this.properties = properties;
        }

        /// <summary>
        /// Keeps the source's original name and property list; X below differs only in taking a new
        /// original name.
        /// </summary>
        public static NoH A(NoH source, int ordinal, string catalog, string schema, string table, string name, string typeName, int dataType, int columnSize, int bufferLength, int decimalDigits, int radix, bool nullable, bool autoIncrement, string defaultValue, string remarks)
        {
            return new NoH(ordinal, catalog, schema, table, name, source.originalName, typeName, dataType, columnSize, bufferLength, decimalDigits, radix, nullable, autoIncrement, defaultValue, remarks, source.properties);
        }

        public static NoH X(NoH source, int ordinal, string catalog, string schema, string table, string name, string originalName, string typeName, int dataType, int columnSize, int bufferLength, int decimalDigits, int radix, bool nullable, bool autoIncrement, string defaultValue, string remarks)
        {
            return new NoH(ordinal, catalog, schema, table, name, originalName, typeName, dataType, columnSize, bufferLength, decimalDigits, radix, nullable, autoIncrement, defaultValue, remarks, source.properties);
        }

        public int P()
        {
            return ordinal;
        }

        public string R()
        {
            return catalog;
        }

        public string q()
        {
            return schema;
        }

        public string U()
        {
            return table;
        }

        public string e()
        {
            return name;
        }

        public string s()
        {
            return originalName;
        }

        public string L()
        {
            return typeName;
        }

        public int j()
        {
            return dataType;
        }

        public int D()
        {
            return columnSize;
        }

        public int g()
        {
            return bufferLength;
        }

        public int TP()
        {
            return decimalDigits;
        }

        public int TR()
        {
            return radix;
        }

        public bool Tq()
        {
            return nullable;
        }

        public bool TU()
        {
            return autoIncrement;
        }

        public string Te()
        {
            return defaultValue;
        }

        public string Ts()
        {
            return remarks;
        }

        public string Vr(string key)
        {
            return NoF.Sk(properties, key);
        }

        public string[] Ad()
        {
            return NoF.t(properties);
        }
    }

    /// <summary>
    /// Pairs an owner with a kind, a property map, an id and a text. When no usable id is given,
    /// the id is drawn from a counter shared by all instances.
    /// </summary>
    internal class NoZ
    {
        private NtD owner;
        private readonly int kind;
        private Nqp<string, object> properties;
        private string id = "";
        private string text = "";
        public NoZ(NtD owner, int kind)
        {
            this.owner = owner;
            this.kind = kind;
            id = NextId();
        }

        public NoZ(NtD owner, int kind, string id)
        {
            this.owner = owner;
            this.kind = kind;
            // A null or empty id is replaced by a generated one, so every instance ends up with a
            // non-empty id.
            if (id != null && id.Length > 0)
            {
                this.id = id;
            }
            else
            {
                this.id = NextId();
            }
        }

        public NoZ(NtD owner, int kind, string id, string text)
        {
            this.owner = owner;
            this.kind = kind;
            this.text = text;
            if (id != null && id.Length > 0)
            {
                this.id = id;
            }
            else
            {
                this.id = NextId();
            }
        }

        public NtD j()
        {
            return owner;
        }

        public void j(NtD newOwner)
        {
            owner = newOwner;
        }

        public int O()
        {
            return kind;
        }

        public void O(Nqp<string, object> newProperties)
        {
            properties = newProperties;
        }

        public Nqp<string, object> y()
        {
            return properties;
        }

        public string g()
        {
            return id;
        }

        public string B()
        {
            return text;
        }

        /// <summary>
        /// Under the shared lock, returns the current counter value and then advances it. When the
        /// counter reaches 32767 it is reset to 0 before the increment. For example, a counter at
        /// 32767 returns "32767" and the next call returns "1". Generated ids stay in 1..32767 and
        /// repeat after the wrap.
        /// </summary>
        private string NextId()
        {
            lock (idLock)
            {
                int current = nextId;
                if (nextId >= 32767)
                {
                    nextId = 0;
                }
                nextId++;
                return current.ToString();
            }
        }

        private static int nextId = 1;
        private static object idLock = new object();
    }
    
    /// <summary>
    /// Keeps a state, message, numeric code and exception in private fields; the parameterless
    /// constructor sets them to null, null, 0 and null.
    /// </summary>
    public class Nkt
    {
        private string message;
        private int code;
        private string state;
        private Exception exception;
        public Nkt() : this((string)null, (string)null, 0, (Exception)null)
        {
        }

        public Nkt(string state, string message, int code, Exception exception)
        {
            this.state = state;
            this.message = message;
            this.code = code;
            this.exception = exception;
        }
    }

    /// <summary>
    /// Immutable record of a catalog, schema, name, type, remarks, definition, flag and shared
    /// property list; identity depends on catalog, schema and name.
    /// </summary>
    public sealed class NkC : NIv
    {
        private readonly string catalog;
        private readonly string schema;
        private readonly string name;
        private readonly string type;
        private readonly string remarks;
        private readonly string definition;
        private readonly bool flag;
        private readonly System.Collections.Generic.IList<string> properties;
        public NkC(string catalog, string schema, string name, string type, string remarks, string definition, bool flag, System.Collections.Generic.IList<string> properties)
        {
            this.catalog = catalog;
            this.schema = schema;
            this.name = name;
            this.type = type;
            this.remarks = remarks;
            this.definition = definition;
            this.flag = flag;
            this.properties = properties;
        }

        public static NkC w(NkC source, string catalog, string schema, string name, string type, string remarks, string definition, bool flag)
        {
            return new NkC(catalog, schema, name, type, remarks, definition, flag, source.properties);
        }

        public string q()
        {
            return catalog;
        }

        public string t()
        {
            return schema;
        }

        public string K()
        {
            return name;
        }

        public string L()
        {
            return type;
        }

        public string n()
        {
            return remarks;
        }

        public string I()
        {
            return definition;
        }

        public bool v()
        {
            return flag;
        }

        public string Vr(string key)
        {
            return NoF.Sk(properties, key);
        }

        public string[] Ad()
        {
            return NoF.t(properties);
        }

        /// <summary>
        /// Only catalog, schema and name take part; type, remarks, definition, flag and properties
        /// are ignored.
        /// </summary>
        public override bool Equals(object other)
        {
            if (!(other is NkC))
            {
                return false;
            }
            NkC item = (NkC)other;
            return SameText(q(), item.q()) && SameText(t(), item.t()) && SameText(K(), item.K());
        }

        /// <summary>
        /// A null side matches only another null; otherwise Iex.t decides.
        /// </summary>
        private bool SameText(string left, string right)
        {
            if (left == null)
            {
                return right == null;
            }
            return Iex.t(left, right);
        }

        public override int GetHashCode()
        {
            // The hash code is built from the compared fields, ignoring case, so equal instances
            // hash alike.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (q() == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(q()));
                hash = hash * 31 + (t() == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(t()));
                hash = hash * 31 + (K() == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(K()));
                return hash;
            }
        }
    }
    
    /// <summary>
    /// Event arguments carrying a source and an item array; t is a settable array the constructor
    /// leaves null.
    /// </summary>
    public sealed class NkN : EventArgs
    {
        public readonly NtD Q;
        public readonly NIl[] K;
        public NIl[] t;
        public NkN(NtD source, NIl[] items)
        {
            Q = source;
            K = items;
        }
    }
    
    /// <summary>
    /// Maps type codes between two numbering schemes: X turns 14, 10, 11 and 12 into 2, 18, 19 and
    /// 20, and s does the reverse. Other codes pass through unchanged. The round trip is exact only
    /// from the X side: X(2) stays 2, but s(2) gives 14.
    /// </summary>
    internal class Nko
    {
        public static int X(int type)
        {
            switch (type)
            {
                case 14:
                    return 2;
                case 10:
                    return 18;
                case 11:
                    return 19;
                case 12:
                    return 20;
                default:
                    return type;
            }
        }

        public static int s(int type)
        {
            switch (type)
            {
                case 2:
                    return 14;
                case 18:
                    return 10;
                case 19:
                    return 11;
                case 20:
                    return 12;
                default:
                    return type;
            }
        }
    }

    internal class Nkk : Clr
    {
        public Nkk() : base("ABS", -99, 1, 1)
        {
        }

        /// <summary>
        /// Unsigned values come back unchanged, and int, double, decimal, long and float keep their
        /// own type. Any other value goes through K.SZ to a double, with 0 as fallback.
        /// int.MinValue or long.MinValue make Math.Abs throw OverflowException.
        /// </summary>
        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]))
            {
                return null;
            }
            object value = args[0];
            if (value is byte || value is ushort || value is uint || value is ulong)
            {
                return value;
            }
            if (value is int)
            {
                return Math.Abs((int)value);
            }
            if (value is double)
            {
                return Math.Abs((double)value);
            }
            if (value is decimal)
            {
                return Math.Abs((decimal)value);
            }
            if (value is long)
            {
                return Math.Abs((long)value);
            }
            if (value is float)
            {
                return Math.Abs((float)value);
            }
            double number = Clr.K.SZ(args[0], 0d);
            return Math.Abs(number);
        }
    }

    internal class NkM : Clr
    {
        public NkM() : base("ACOS", 8, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]))
            {
                return null;
            }
            // The fallback -2 lies outside [-1, 1], so an argument that does not convert gives
            // null, the same as an out-of-range number.
            double number = Clr.K.SZ(args[0], -2d);
            if (-1d > number || number > 1d)
            {
                return null;
            }
            return t(Math.Acos(number));
        }
    }

    internal class Nkr : Clr
    {
        public Nkr() : base("ASCII", 11, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]))
            {
                return null;
            }
            // An argument that fails conversion becomes "\0", so it yields 0, as an empty string
            // does. The result is the first UTF-16 code unit and can exceed 255.
            string text = Clr.K.SM(args[0], "\0");
            int code;
            if (text.Length <= 0)
            {
                code = 0;
            }
            else
            {
                code = (int)text[0];
            }
            return code;
        }
    }

    internal class NkF : Clr
    {
        public NkF() : base("ASIN", 8, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]))
            {
                return null;
            }
            // There is no range check here, unlike ACOS, so a number outside [-1, 1] gives NaN
            // from Math.Asin before t is applied.
            double number = Clr.K.SZ(args[0], 0d);
            return t(Math.Asin(number));
        }
    }

    internal class Nke : Clr
    {
        public Nke() : base("ATAN", 8, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]))
            {
                return null;
            }
            double number = Clr.K.SZ(args[0], 0d);
            return t(Math.Atan(number));
        }
    }

    internal class Nkv : Clr
    {
        /// <summary>
        /// ATAN2 shares ATN2's argument handling by forwarding each call to this instance, built
        /// once in the constructor.
        /// </summary>
        private Nkj atn2;
        public Nkv() : base("ATAN2", 8, 2, 2)
        {
            atn2 = new Nkj();
        }

        public override object Sh(CNH context, object[] args)
        {
            return atn2.Sh(context, args);
        }
    }

    internal class Nkj : Clr
    {
        public Nkj() : base("ATN2", 8, 2, 2)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]) || X(args[1]))
            {
                return null;
            }
            // The first argument is y and the second is x, matching the Math.Atan2 parameter
            // order.
            double y = Clr.K.SZ(args[0], 0d);
            double x = Clr.K.SZ(args[1], 0d);
            return t(Math.Atan2(y, x));
        }
    }

    internal class Nkl : Clr
    {
        public Nkl() : base("CEILING", 11, 1, 255)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]))
            {
                return null;
            }
            double number = Clr.K.SZ(args[0], 0d);
            // Rounds up, then converts to int through SJ with 0 as fallback. For example, 2.1
            // gives 3 and -2.5 gives -2.
            return Clr.K.SJ((object)Math.Ceiling(number), 0);
        }
    }

    internal class Nkb : Clr
    {
        public Nkb() : base("CHAR", 16, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]))
            {
                return null;
            }
            // The fallback -1 makes an unconvertible argument fail the range test, so only codes
            // 0..255 produce a character. For example, 65 gives "A".
            int code = Clr.K.SJ(args[0], -1);
            if (code < 0 || code > 255)
            {
                return null;
            }
            return Convert.ToChar(code).ToString();
        }
    }

    internal class Nkw : Clr
    {
        public Nkw() : base("CHARINDEX", 11, 2, 3)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]) || X(args[1]))
            {
                return null;
            }
            // The first argument is the text to find and the second is the text to search in; an
            // empty value on either side gives -1.
            string text = Clr.K.SM(args[1], null);
            string search = Clr.K.SM(args[0], null);
            if (text.Length == 0 || search.Length == 0)
            {
                return -1;
            }
            int start = 0;
            if (args.Length > 2)
            {
                // The optional start is parsed by jj.lp with default 0, then clamped into
                // 0..length-1. For example, with a 5-character text, a start of 9 becomes 4.
                start = jj.lp(Clr.K.SM(args[2], null), 0);
                start = Math.Min(start, text.Length - 1);
                start = Math.Max(start, 0);
            }
            return Nrj.I(text, search, start);
        }
    }

    internal class NkY : Clr
    {
        public NkY() : base("CHAR_LENGTH", 11, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            // Strings are measured directly; any other value, including one X would flag, is
            // handed to a new NFA.
            if (args[0] is string)
            {
                return ((string)args[0]).Length;
            }
            NFA length = new NFA();
            return length.Sh(context, args);
        }
    }

    internal class Nkx : Clr
    {
        public Nkx() : base("CONCAT", 16, 1, -1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            Ieu builder = new Ieu();
            for (int i = 0; i < args.Length; i++)
            {
                object value = args[i];
                // One flagged argument makes the whole result null, even after earlier parts were
                // appended.
                if (X(value))
                {
                    return null;
                }
                builder.Gc(Clr.K.SM(value, ""));
            }
            return builder.ToString();
        }
    }

    internal class Nkp : Clr
    {
        public Nkp() : base("CONTAINS", 11, 1, 3)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            // A flagged first argument gives 0, not null. A missing or flagged second argument
            // throws the error built by Nro.
            if (X(args[0]))
            {
                return 0;
            }
            if (args.Length < 2 || X(args[1]))
            {
                throw Nro.X("Function", Nro.e("The parameter is not a valid value.", new Object[] { }) ,new Object[] { });
            }
            string text = Clr.K.SM(args[0], null);
            string search = Clr.K.SM(args[1], null);
            return ContainsText(text, search) ? 1:0;
        }

      /// <summary>
      /// Searches case-insensitively under the current culture. A null text gives false, and an
      /// empty search string is found at index 0, so it gives true.
      /// </summary>
      private static bool ContainsText(string text, string search)
      {
        if (text == null)
        {
          return false;
        }
        return text.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) > -1;
      }
    }

    internal class Nkq : Clr
    {
        public Nkq() : base("COS", 8, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]))
            {
                return null;
            }
            double number = Clr.K.SZ(args[0], 0d);
            // The double from Math.Cos is returned directly, without passing through t.
            return Math.Cos(number);
        }
    }

    internal class NkA : Clr
    {
        public NkA() : base("COT", 8, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]))
            {
                return null;
            }
            double number = Clr.K.SZ(args[0], 0d);
            // Computed as cos/sin, so at 0 the division gives an infinite double rather than an
            // exception, and t receives that value.
            return t(Math.Cos(number)/Math.Sin(number));
        }
    }

    internal class Nku : Clr
    {
        public Nku() : base("CURRENT_DATE", 5, 0, 0)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            // Builds a new FH from the K, v and j parts of the current FH, dropping any other
            // parts of now.
            FH now = FH.a();
            return new FH(now.K(), now.v(), now.j());
        }
    }

    internal class Nks : Clr
    {
        public Nks() : base("CURRENT_TIME", 17, 0, 0)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            FH now = FH.a();
            // With the TimeAsTimeSpan option set, the result is a vu built from four parts of now;
            // the option defaults to false.
            bool asTimeSpan = q(context.hV(), NIH.TimeAsTimeSpan, false);
            if (asTimeSpan)
            {
                return vu.e(now.aa(), now.aW(), now.aO(), now.aS());
            }
            // The four parts are weighted as hours, minutes, seconds and milliseconds in
            // 100-nanosecond ticks, and the hour is reduced modulo 24. For example, 13:05:07.250
            // gives 471,072,500,000 ticks before Crt.btw is added.
            int hour = now.aa() % 24;
            long ticks = hour * 10000000L * 3600L + now.aW() * 10000000L * 60L + now.aO() * 10000000L + now.aS() * 10000L + Crt.btw;
            FH time = new FH(ticks, false);
            time.aW(2);
            return time;
        }
    }

    internal class NkD : Clr
    {
        public NkD() : base("CURRENT_TIMESTAMP", 6, 0, 0)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            // Returns the FH from FH.a() as it is, without rebuilding it.
            return FH.a();
        }
    }

    internal class Nkg : Clr
    {
        public Nkg() : base("DATE", 5, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            FH date = null;
            // An FH argument is used directly. Anything else goes through K.Yp, and a conversion
            // exception leaves the date null, so the result is null.
            if (args[0] is FH)
            {
                date = (FH)args[0];
            }
            else
            {
                try
                {
                    date = Clr.K.Yp(args[0], null);
                }
                catch (Exception)
                {
                }
            }
            if (date == null)
            {
                return null;
            }
            // Rebuilds from the K, v and j parts, so a new object is returned and an FH argument
            // is never modified by aW.
            date = new FH(date.K(), date.v(), date.j());
            date.aW(1);
            return date;
        }
    }

}
