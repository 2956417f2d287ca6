/*
 * Parses the bodies of backend protocol messages into typed objects, one sealed OGr subclass per
 * message kind, each reporting its kind through AK and decoding in TH. Every TH reads a byte
 * buffer positioned at the body and returns that same buffer. Strings are taken with P and located
 * with j, and big-endian integers are read through OGc. The column-description parser resolves
 * table and type metadata through the statement's connection, and its column types and format
 * codes are what YJJ.B needs to decode row values.
 */
using System;
using System.Text;

namespace frp240r {
	internal sealed class YdW : OGr {
		private string name;

		private string value;

		public override MessageType AK() {
			return BackendMessageType.G;
		}

		/// <summary>
		/// Reads a name and, when bytes remain after it, a value. The j results are treated as one
		/// past each string's terminator, so the length passed to P drops that terminator. If the
		/// name fills the body, value becomes empty.
		/// </summary>
		protected internal override byte[] TH(byte[] data, YJS statement) {
			int num = j(data, 0);
			name = P(data, 0, num - 1);
			int num2;
			if (num < data.Length - 1) {
				num2 = num;
				num = j(data, num2);
				value = P(data, num2, num - num2 - 1);
			} else {
				value = "";
			}
			return data;
		}

		public string eT() {
			return name;
		}

		public string eb() {
			return value;
		}

		public override string ToString() {
			return "ParameterStatus{name='" + name + '\'' + ", value='" + value + '\'' + '}';
		}
	}

	internal sealed class Ydl : OGr {
		private string status;

		public override MessageType AK() {
			return BackendMessageType.b;
		}

		/// <summary>
		/// Only the first byte is kept, as a one-character status string that q maps.
		/// </summary>
		protected internal override byte[] TH(byte[] data, YJS statement) {
			status = P(data, 0, 1);
			return data;
		}

		/// <summary>
		/// For example, "T" gives 0, "E" gives 1, and any other status, such as "I", gives 2.
		/// </summary>
		public OSu q() {
			string a = status;
			OSu result;
			if (OKV.B(a, "T")) {
				result = (OSu)0;
			} else if (OKV.B(a, "E")) {
				result = (OSu)1;
			} else {
				result = (OSu)2;
			}
			return result;
		}

		public override string ToString() {
			return base.ToString() + "(trans. status: " + status + ")";
		}
	}

	internal sealed class YdG : OGr {
		private string tag;

		public override MessageType AK() {
			return BackendMessageType.T;
		}

		protected internal override byte[] TH(byte[] data, YJS statement) {
			int start = 0;
			int num = j(data, start);
			tag = P(data, start, num - start - 1);
			return data;
		}

		public string a() {
			return tag;
		}
	}

	internal sealed class Ydb : OGr {
		private TTz[] columns;

		private short[] formatCodes;

		public override MessageType AK() {
			return BackendMessageType.y;
		}

		/// <summary>
		/// The body holds a 2-byte column count. For each column it then holds a name, a 4-byte
		/// table id, a 2-byte attribute number, a 4-byte type id, a 2-byte size, a 4-byte modifier
		/// and a 2-byte format code.
		/// </summary>
		protected internal override byte[] TH(byte[] data, YJS statement) {
			int num = 0;
			int columnCount = OGc.R(data, num);
			num += 2;
			TTz[] array = new TTz[columnCount];
			formatCodes = new short[columnCount];
			// A per-call cache is used either when the connection's eH is false and the statement
			// is a YTO but not a YTH, or when a YTO reports x.
			bool useCache = !statement.n().eH() && (statement is YTO && !(statement is YTH));
			if (!useCache) {
				useCache = statement is YTO && ((YTO)statement).x();
			}
			TNV<string, TTz> cache = useCache ? new TNV<string, TTz>() : null;
			bool flag;
			try {
				for (int i = 0; i < columnCount; i++) {
					int num3 = j(data, num);
					string columnName = P(data, num, num3 - num - 1);
					num = num3;
					long tableOid = OGc.k(data, num);
					num += 4;
					string tableId = Convert.ToString(tableOid);
					short attributeNumber = OGc.R(data, num);
					num += 2;
					string attributeId = Convert.ToString(attributeNumber);
					string catalogName = "";
					string schemaName = "";
					string tableName = "";
					TTz cached = null;
					// The lookup is skipped when no cache exists, when cJ.vm holds for the table
					// id, or when either id is "0".
					flag = cache == null || cJ.vm(tableId) || tableId.Equals("0") || attributeId.Equals("0");
					if (!flag) {
						string key = cJ.WX("[{0}][{1}]", new string[] {
							tableId,
							attributeId
						});
						if (cache.ContainsKey(key)) {
							cached = cache.t(key);
						} else {
							try {
								// On a miss, the connection fills the cache for this table and
								// attribute. A failure is logged and rethrown, which aborts the
								// whole parse.
								statement.n().E(tableId, attributeId, cache);
								if (cache.ContainsKey(key)) {
									cached = cache.t(key);
								}
							} catch (Exception ex) {
								YTc.n(2, statement.n(), "Result set metadata could not be fetched: " + ex.Message);
								throw;
							}
						}
					}
					TTz result;
					if (cached == null) {
						// The uncached path reads 12 bytes of type data: 4 + 2 + 4 for type id,
						// size and modifier, then 2 for the format code.
						long typeOid = OGc.k(data, num);
						num += 4;
						short typeSize = OGc.R(data, num);
						num += 2;
						int typeModifier = OGc.t(data, num);
						num += 4;
						formatCodes[i] = OGc.R(data, num);
						num += 2;
						string nativeTypeName = statement.n().P(Convert.ToString(typeOid), useCache);
						// A native type name with a leading underscore yields an element type name
						// with that first character removed, for example "_int4" gives "int4".
						string elementTypeName = (nativeTypeName != null && nativeTypeName.StartsWith("_")) ? OKV.u(nativeTypeName, 1) : null;
						int[] typeInfo = statement.n().em().GZ(typeSize, typeModifier, nativeTypeName, elementTypeName);
						int columnSize = typeInfo[0];
						int precision = typeInfo[1];
						int scale = typeInfo[2];
						int dataType = statement.n().em().DH(nativeTypeName);
						JbX jbX = statement.n().AT().n(dataType, columnSize, precision, scale);
						int m = jbX.m;
						int f = jbX.f;
						int d = jbX.D;
						JMJ<string> properties = new JMJ<string>();
						properties.Add("native type");
						properties.Add(nativeTypeName);
						// A negative scale is recorded as unlimited only when the type mapper's Ap
						// allows it.
						flag = (scale < 0 && statement.n().em().Ap());
						if (flag) {
							properties.Add("native scale");
							properties.Add("unlimited");
						}
						result = new TTz(i, catalogName, schemaName, tableName, tableName, columnName, columnName, dataType, 0, m, f, d, false, false, false, false, false, false, false, null, null, properties);
					} else {
						// The cached path skips the 10 bytes of type id, size and modifier but
						// still reads the 2-byte format code, so both paths end at the same
						// offset.
						num += 10;
						formatCodes[i] = OGc.R(data, num);
						num += 2;
						result = TTz.D(i, cached.Y(), cached.mX(), cached.R(), columnName, cached);
					}
					array[i] = result;
				}
			} finally {
				// The finally block runs ey whether or not metadata loading threw. Columns are
				// assigned only after every column parsed.
				statement.n().ey();
			}
			columns = array;
			return data;
		}

		public TTz[] h() {
			return columns;
		}

		public short[] L() {
			return formatCodes;
		}
	}

	internal sealed class YdF : OGr {
		public override MessageType AK() {
			return BackendMessageType.J;
		}

		/// <summary>
		/// Nothing is decoded here. The body is returned as is.
		/// </summary>
		protected internal override byte[] TH(byte[] data, YJS statement) {
			return data;
		}
	}

	internal sealed class YdS : OGr {
		private string[] parts = new string[] {
			"",
			""
		};

		public override MessageType AK() {
			return BackendMessageType.F;
		}


		/// <summary>
		/// A leading zero byte leaves both parts empty. Otherwise the first character goes to
		/// parts[0], and the rest up to the terminator goes to parts[1] with length num - 2.
		/// </summary>
		protected internal override byte[] TH(byte[] data, YJS statement) {
			if (data[0] == 0) {
				return data;
			}
			parts[0] = P(data, 0, 1);
			int num = j(data, 0);
			parts[1] = P(data, 1, num - 2);
			return data;
		}

		public string[] n() {
			return parts;
		}
	}

	internal sealed class Ydz : OGr {
		private bool isEmpty;

		public Ydz(bool emptyQuery) {
			isEmpty = emptyQuery;
		}

		public override MessageType AK() {
			return BackendMessageType.Q;
		}

		/// <summary>
		/// The message fails only when it was constructed with emptyQuery set to true.
		/// </summary>
		protected internal override byte[] TH(byte[] data, YJS statement) {
			bool flag = isEmpty;
			if (flag) {
				throw new Exception("Query sentence is empty");
			}
			return data;
		}
	}

	internal sealed class YJd : OGr {
		private long[] parameterTypes;

		public override MessageType AK() {
			return BackendMessageType.i;
		}

		/// <summary>
		/// The body holds a 2-byte count and then one 4-byte type id per parameter, so a count of 2
		/// takes 2 + 8 = 10 bytes.
		/// </summary>
		protected internal override byte[] TH(byte[] data, YJS statement) {
			int start = 0;
			int count = OGc.R(data, start);
			parameterTypes = new long[count];
			start += 2;
			for (int i = 0; i < count; i++) {
				long num = OGc.k(data, start);
				parameterTypes[i] = num;
				start += 4;
			}
			return data;
		}

		public long[] x() {
			return parameterTypes;
		}

		public override string ToString() {
			return base.ToString() + " (Count = " + parameterTypes.Length + ")";
		}
	}

	internal sealed class YJJ : OGr {
		public override MessageType AK() {
			return BackendMessageType.X;
		}

		protected internal override byte[] TH(byte[] data, YJS statement) {
			return data;
		}

		/// <summary>
		/// Decodes the raw row from c() when asked rather than in TH. The row holds a 2-byte field
		/// count and then, per field, a 4-byte length and its bytes. A length of -1 leaves the slot
		/// null and consumes no data. Fields beyond the supplied formats or columns are skipped by
		/// length and stay null.
		/// </summary>
		public object[] B(Encoding encoding, TJz[] columns, short[] formats) {
			byte[] array = c();
			int num = 0;
			int num2 = OGc.R(array, num);
			object[] array2 = new object[num2];
			num += 2;

			for (int i = 0; i < num2; i++) {
				int num3 = OGc.t(array, num);
				num += 4;
				if (num3 != -1) {
					bool flag = i < formats.Length && i < columns.Length;
					if (flag) {
						array2[i] = ReadValue(array, num, num3, columns[i].W(), formats[i] != 0, encoding);
					}
					num += num3;
				}
			}

			return array2;
		}

		/// <summary>
		/// A non-zero format code selects binary decoding by the column's data type. Binary types
		/// not listed here return null, and text values are decoded with the given encoding over
		/// exactly length bytes.
		/// </summary>
		private object ReadValue(byte[] data, int start, int length, int dataType, bool binary, Encoding encoding) {
			if (binary) {
				switch (dataType) {
					case 11:
						return OGc.t(data, start);
					case 10:
						return OGc.R(data, start);
					case 12:
						return OGc.h(data, start);
					case 15:
						// On little-endian machines OGc.u is applied to the value's bytes in the
						// buffer before BitConverter reads them, to match the big-endian wire
						// order.
						if (BitConverter.IsLittleEndian)
							OGc.u(data, start, 4);
						return BitConverter.ToSingle(data, start);
					case 8:
						if (BitConverter.IsLittleEndian)
							OGc.u(data, start, 8);
						return BitConverter.ToDouble(data, start);
					case 3:
						return (data[start] != 0);
				}
				return null;
			}

			return encoding.GetString(data, start, length);
		}
	}

	internal sealed class YJT : OGr {
		public override MessageType AK() {
			return BackendMessageType.C;
		}

		protected internal override byte[] TH(byte[] data, YJS statement) {
			return data;
		}
	}

	internal sealed class YJO : OGr {

		public override MessageType AK() {
			return BackendMessageType.m;
		}

		protected internal override byte[] TH(byte[] data, YJS statement) {
			return data;
		}
	}

	internal sealed class YJY : OGr {
		public override MessageType AK() {
			return BackendMessageType.U;
		}

		protected internal override byte[] TH(byte[] data, YJS statement) {
			return data;
		}
	}

	internal sealed class YJu : OGr {

		public override MessageType AK() {
			return BackendMessageType.o;
		}


		protected internal override byte[] TH(byte[] data, YJS statement) {
			return data;
		}
	}

	internal sealed class YJV : OGr {
		private int overallFormat;

		private int[] columnFormats;

		private int columnCount;
		public override MessageType AK() {
			return BackendMessageType.S;
		}

		/// <summary>
		/// The body holds a 1-byte overall format, a 2-byte column count at offset 1, and then
		/// 2-byte column formats. Adding 2 before each read makes the first read land at offset 3.
		/// </summary>
		protected internal override byte[] TH(byte[] data, YJS statement) {
			int num = 0;
			overallFormat = data[num];
			num++;
			columnCount = OGc.R(data, num);
			columnFormats = new int[columnCount];
			for (int i = 0; i < columnCount; i++) {
				num += 2;
				columnFormats[i] = OGc.R(data, num);
			}
			return data;
		}
	}
}
