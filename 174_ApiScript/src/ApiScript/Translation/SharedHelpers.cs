/*
 * Static helpers for translation: checks over lists of field nodes, 12-byte id generation,
 * collection-kind lookup, byte reordering for UUIDs, argument checks that throw ArgumentException,
 * SQL-to-BSON type names and parsing of typed text. Apart from the id counter, guarded by a lock,
 * the methods keep no state between calls.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Net;

namespace ApiScript.Translation
{
	internal sealed class SharedHelpers
	{
		public static CultureInfo Culture = CultureInfo.InvariantCulture;
		public static readonly string[] AggregateOperators = new string[]
		{
			"AVG",
			"SUM",
			"MIN",
			"MAX",
			"COUNT",
			"COUNT_DISTINCT"
	    };
		public static readonly string[] IndexTypes = new string[]
		{
			"DOCUMENT",
			"TEXT"
		};
		public static readonly long MinDateMillis = -62135596800000L;
		private static object counterLock = new object();
		private static int counter = new Random().Next();

		/// <summary>
		/// The private constructor keeps the class from being instantiated; all members are static.
		/// </summary>
		private SharedHelpers()
		{
		}

        /// <summary>
        /// Returns false as soon as one path starts with another path in the list and the separator
        /// g, for example "a.b" and "a"; an empty or single-item list gives true.
        /// </summary>
        public static bool HasOverlappingPaths(ElementContainer d, char g = '.')
		{
            bool flag = true;
			// Each pair is compared both ways, so two equal paths also give false. "a.bc" against
			// "a.b" is not an overlap, since "a.bc" does not start with "a.b.".
			for (int i = 0; i < d.RW().j(); i++)
			{
                Document document = d.RW().c(i);
                bool flag2 = false;
				for (int j = 0; j < d.RW().j(); j++)
				{
                    Document other = d.RW().c(j);
					if (j != i)
					{
					    string e = document.K();
						// A path overlaps another when it equals it or starts with it followed by g.
						if (e == other.K() || e.StartsWith(other.K() + g))
						{
							flag2 = true;
							break;
						}
					}
				}
				if (flag2)
				{
					flag = false;
					break;
				}
			}
			bool result = flag;
			return result;
		}

        public static bool ContainsAnyName(ElementContainer d, string[] e)
		{
			using (ElementEnumerator<Document> enumerator = d.RW().P())
			{
                while (enumerator.MoveNext())
				{
					Document document = enumerator.Current;
					// Group expressions are skipped; the first other element whose K() matches any
					// name under SY ends the search with true.
					if (!(document is GroupExpression))
					{
						bool flag = false;
						for (int i = 0; i < e.Length; i++)
						{
							if (StringHelper.SY(e[i], document.K()))
							{
								flag = true;
								break;
							}
						}
						if (flag)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

        public static string GenerateObjectId()
        {
            long ticks = 621355968000000000;
            byte[] array = new byte[12];
            BsonDateTime now = BsonDateTime.o();
            // Current ticks minus the constant, divided by ticks per second, give whole seconds;
            // the mask keeps the low 32 bits, stored low byte first in bytes 0 to 3.
            int value = (int)(4294967295L & ((now.n() - ticks) / TimeSpan.TicksPerSecond));
            array[0] = (byte)(value & 255);
            array[1] = (byte)(value >> 8 & 255);
            array[2] = (byte)(value >> 16 & 255);
            array[3] = (byte)(value >> 24 & 255);
            // Bytes 4 to 6 are the first three bytes of HashString's result for the host name.
            // Bytes 7 and 8 are the low two bytes of the process id, and bytes 9 to 11 the low
            // three bytes of the next counter value, each low byte first.
            byte[] array2 = SharedHelpers.HashString(SharedHelpers.GetHostName());
            array[4] = array2[0];
            array[5] = array2[1];
            array[6] = array2[2];
            int value2 = SharedHelpers.GetProcessId();
            array[7] = (byte)(value2 & 255);
            array[8] = (byte)(value2 >> 8 & 255);
            int value3 = SharedHelpers.NextCounter();
            array[9] = (byte)(value3 & 255);
            array[10] = (byte)(value3 >> 8 & 255);
            array[11] = (byte)(value3 >> 16 & 255);
            // The twelve bytes go through kY, and that result is read as ASCII text.
            byte[] data = StringHelper.kY(array, false);
            string result = System.Text.Encoding.ASCII.GetString(data);
            return result;
        }

        public static string ResolveName(QueryShape d, ConnectionSettings e)
        {
            string text = (d.n() != null) ? d.n() : e.Database;
            return text;
        }

        /// <summary>
        /// Looks up the collection info from one source first and then from a second source; gives
        /// Missing when the second lookup throws or finds nothing.
        /// </summary>
        public static CollectionKind GetCollectionKind(DatabaseSession d, string e, string g)
		{
			CollectionHandle handle = new CollectionHandle(d.SI(d.CZ(), e, g));
            CollectionInfo info = null;
			try
			{
				// An exception from the first lookup is ignored and only leads to the second
				// lookup; a failure there yields Missing.
				info = handle.n(g);
			}
            catch (Exception)
			{
            }
			if (info == null)
			{
				CollectionHandle handle2 = new CollectionHandle(d.SO(d.CZ(), e, g));
				try
				{
					info = handle2.n(g);
				}
				catch (Exception)
				{
					return CollectionKind.Missing;
				}
				if (info == null)
				{
					return CollectionKind.Missing;
				}
			}
			// The NativeTableType property decides the kind; any text other than View, ArrayObject
			// or Collection under SY gives Unknown.
			string text = info.Wx("NativeTableType");
			if (StringHelper.SY("View", text))
			{
				return CollectionKind.View;
			}
			if (StringHelper.SY("ArrayObject", text))
			{
				return CollectionKind.ArrayObject;
			}
			if (StringHelper.SY("Collection", text))
			{
				return CollectionKind.Collection;
			}
			return CollectionKind.Unknown;
		}

        public static CollectionKind ParseCollectionKind(string d)
		{
			if (StringHelper.SY("View", d))
			{
				return CollectionKind.View;
			}
			if (StringHelper.SY("ArrayObject", d))
			{
				return CollectionKind.ArrayObject;
			}
			if (StringHelper.SY("Collection", d))
			{
				return CollectionKind.Collection;
			}
			// Unlike GetCollectionKind, "TABLE" is also accepted as a collection here.
			if (StringHelper.SY("TABLE", d))
			{
				return CollectionKind.Collection;
			}
			return CollectionKind.Unknown;
		}

        public static bool ContainsCollectionNamed(DatabaseSession d, bool e, string g, string h)
		{
			bool flag = false;
			CollectionInfo[] array = new CollectionInfo[0];
			// e picks the SO listing over SI; the search ends at the first info whose j() matches
			// h under SY.
			if (e)
			{
				array = d.SO(null, g, null);
			}
			else
			{
				array = d.SI(null, g, null);
			}
			CollectionInfo[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				CollectionInfo info = array2[i];
				if (StringHelper.SY(info.j(), h))
				{
					flag = true;
					break;
				}
			}
			bool result = flag;
			return result;
		}


		private static int NextCounter()
		{
			int result;
			// The lock makes each increment and its read one step, so concurrent callers get
			// distinct values; the start value is random.
			lock (SharedHelpers.counterLock)
			{
				SharedHelpers.counter++;
				result = SharedHelpers.counter;
			}
			return result;
		}

        private static string GetHostName()
        {
			string hostName = Dns.GetHostName();
			string name = hostName;
			return name;
		}

		private static int GetProcessId()
		{
			int num = 0;
			num = Process.GetCurrentProcess().Id;
			int id = num;
			return id;
		}

        private static byte[] HashString(string d)
        {
            byte[] array = new byte[0];
            byte[] result;
            try
            {
                result = SharedHelpers.ComputeMd5(StringHelper.sC(d));
            }
            catch (Exception)
            {
                result = array;
            }
            return result;
        }

        /// <summary>
        /// Any exception from Ck is swallowed, and an empty array is returned instead of a digest.
        /// </summary>
        public static byte[] ComputeMd5(byte[] d)
        {
            byte[] array = new byte[0];
            try
            {
                array = StringHelper.Ck("MD5", d);
            }
            catch (Exception)
            {
            }
            byte[] result = array;
            return result;
        }

        /// <summary>
        /// Copies the properties of e into a new ColumnDefinition2, with d as its first argument, g
        /// inserted after U(), and metadata built from e by ColumnMetaFactory.
        /// </summary>
        public static ColumnDefinition2 ToColumnMetadata(int d, ColumnDefinition e, string g)
        {
            ColumnDefinition2 column = new ColumnDefinition2(d, e.K(), e.y(), e.t(), e.pl(), e.U(), g, e.Q(), e.d(), e.v(), e.A(), e.s(), e.f(), e.z(), e.gc(), e.gK(), e.gy(), e.gt(), e.gU(), e.gQ(), e.gd(), ColumnMetaFactory.y(e));
            return column;
        }

        /// <summary>
        /// Reorders d in place and returns the same array. Standard and PythonLegacy leave it as
        /// is, and CSharpLegacy reverses bytes 0 to 3, 4 to 5 and 6 to 7. JavaLegacy reverses each
        /// eight-byte half, and any other value leaves it unchanged.
        /// </summary>
        public static byte[] ReorderGuidBytes(byte[] d, UuidRepresentation e)
		{
			bool flag = e == UuidRepresentation.Standard || e == UuidRepresentation.PythonLegacy;
			byte[] result;
			if (flag)
			{
				result = d;
			}
			else
			{
				bool flag2 = e == UuidRepresentation.CSharpLegacy;
				if (flag2)
				{
					SharedHelpers.ReverseBytes(d, 0, 4);
					SharedHelpers.ReverseBytes(d, 4, 2);
					SharedHelpers.ReverseBytes(d, 6, 2);
				}
				else
				{
					bool flag3 = e == UuidRepresentation.JavaLegacy;
					if (flag3)
					{
						SharedHelpers.ReverseBytes(d, 0, 8);
						SharedHelpers.ReverseBytes(d, 8, 8);
					}
				}
				result = d;
			}
			return result;
		}

		public static T RequireNotNull<T>(T d, string e)
		{
			bool flag = d != null;
			T result;
			if (flag)
			{
				result = d;
			}
			else
			{
				throw new ArgumentException("The value of '" + e + "' can not be NULL.");
			}
			return result;
		}

		public static T RequireEqual<T>(T d, object e, string g)
		{
			// Passes when d.Equals(e) and returns d; the message shows e and names g.
			bool flag = d.Equals(e);
			T result;
			if (flag)
			{
				result = d;
			}
			else
			{
				throw new ArgumentException(string.Concat(new string[]
				{
					"The value of '",
					g,
					"' should be equal to ",
					e.ToString(),
					"."
				}));
			}
			return result;
		}

        public static T RequireOneOf<T>(T d, string e, params object[] g)
		{
			object[] array = g;
			for (int i = 0; i < array.Length; i++)
			{
				object obj = array[i];
				// Null candidates are skipped, and d is returned at its first equal candidate;
				// with no candidates it always throws.
				bool flag = obj != null && obj.Equals(d);
				if (flag)
				{
					return d;
				}
			}
			throw new ArgumentException(string.Concat(new string[]
			{
				"The value ",
				d.ToString(),
				" of '",
				e,
				"' is not expected."
			}));
		}

		public static void RequireMinimumServerVersion(ServerVersion d, ConnectionSettings e)
		{
			// Passes when MinServerVersion compares equal to or above d; otherwise it throws
			// ServerVersionException.
			bool flag = e.MinServerVersion.CompareTo(d) >= 0;
			if (!flag)
			{
				throw new ServerVersionException(null, "The MongoDB server version should be higher or equal to " + d.ToString() + ".");
			}
		}

		public static string MapSqlTypeToBsonType(string d)
		{
			string result;
			// Upper-casing makes the match ignore case, so "int" maps to "int" and "Bigint" to
			// "long". Any unlisted name maps to "string", while a null d throws on ToUpper.
			switch (d.ToUpper())
			{
			case "BIGINT":
				result = "long";
				return result;
			case "VARBINARY":
				result = "binData";
				return result;
			case "BIT":
			case "BOOLEAN":
				result = "bool";
				return result;
			case "TIMESTAMP":
				result = "timestamp";
				return result;
			case "DECIMAL":
				result = "decimal";
				return result;
			case "DOUBLE":
				result = "double";
				return result;
			case "INTEGER":
			case "INT":
				result = "int";
				return result;
			case "VARCHAR":
				result = "string";
				return result;
			}
			result = "string";
			return result;
		}

        public static object ReadTypedValue(int d, byte[] e, int g, int h)
		{
			string text;
			// Type 5 text comes from qD and type 10 has no text; every other type decodes the
			// bytes with BinaryHelper.b and BsonDateTimeUtility.Utf8.
			if (d == 5)
			{
				text = StringHelper.qD(e, g, h);
			}
			else
			{
				if (d == 10)
				{
					text = null;
				}
				else
				{
					text = BinaryHelper.b(e, g, h, BsonDateTimeUtility.Utf8);
				}
			}
			int num = d;
			object result;
			switch (num)
			{
			case 1:
				result = StringHelper.Sx(text, 0.0);
				return result;
			case 8:
				result = StringHelper.SM(text, false);
				return result;
			case 9:
			case 17:
			case 18:
				result = StringHelper.Sq(text, 0L);
				return result;
			case 16:
				result = StringHelper.SB(text, 0);
				return result;
			case 19:
				// Unlike the other cases this can throw, on null or bad text; the invariant
				// culture is used.
				result = decimal.Parse(text, CultureInfo.InvariantCulture);
				return result;
			}
			result = text;
			return result;
		}

		private static void ReverseBytes(byte[] d, int e, int g)
		{
			int num = e;
			// Swaps from both ends toward the middle, so e=4 and g=2 swaps only bytes 4 and 5, and
			// a g of 0 or 1 changes nothing.
			int num2 = e + g - 1;
			while (num < num2)
			{
				byte b = d[num];
				d[num] = d[num2];
				d[num2] = b;
				num++;
				num2--;
			}
		}
	}
}
