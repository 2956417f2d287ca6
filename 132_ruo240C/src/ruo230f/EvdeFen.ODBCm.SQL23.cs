/*
 * Defines row records for key and column metadata, and builds the request buffers for remote
 * procedure calls, table-valued parameters, parameterised statements with optional per-parameter
 * encryption, and batched or bulk inserts. pNG turns a statement and its parameter values into a
 * poF list, and pNw writes such a list into an RPC buffer. pNj works like pNw, but its constructor
 * first turns each DataTable parameter into a pNF and runs a catalog query to learn the column
 * types that its jT later writes. pNY and pNi queue statements or parameter rows into operations
 * of up to batchSize entries. GX runs those operations in order and fills results and errors by
 * position, and GK resets them for reuse. pNN first sends its insert statement and then streams
 * the column metadata and every queued row.
 */
using System;

namespace ruo230f
{
	/// <summary>
	/// Immutable record built from one metadata result row; the six fields take the constructor
	/// arguments in order.
	/// </summary>
	internal sealed class pNe
	{
		public readonly string j;

		public readonly string N;

		public readonly string M;

		public readonly string D;

		public readonly string b;

		public readonly short s;

		public pNe(string catalog, string owner, string table, string column, string keyName, short keySequence)
		{
			j = catalog;
			N = owner;
			M = table;
			D = column;
			b = keyName;
			s = keySequence;
		}

		internal static pNe x(pYr reader)
		{
			// Each value is read by column name and cast directly, so the reader must return a
			// string for the text columns and a boxed short for KEY_SEQ, or the unboxing cast
			// throws.
			pNe result = new pNe((string)reader.C("TABLE_QUALIFIER"), (string)reader.C("TABLE_OWNER"), (string)reader.C("TABLE_NAME"), (string)reader.C("COLUMN_NAME"), (string)reader.C("PK_NAME"), (short)reader.C("KEY_SEQ"));
			return result;
		}
	}
	internal sealed class pNK
	{
		public readonly string X;

		public readonly string v;

		public readonly string g;

		public readonly string P;

		private pNK(string catalog, string schema, string table, string column)
		{
			X = catalog;
			v = schema;
			g = table;
			P = column;
		}

		internal static pNK x(pYr reader)
		{
			// Reads four columns by name; the constructor is private, so this factory is the only
			// way to build a pNK.
			pNK result = new pNK((string)reader.C("TABLE_CATALOG"), (string)reader.C("TABLE_SCHEMA"), (string)reader.C("TABLE_NAME"), (string)reader.C("COLUMN_NAME"));
			return result;
		}
	}
	internal sealed class pNm
	{
		public readonly string j;

		public readonly string N;

		public readonly string M;

		public readonly string D;

		public readonly string b;

		private pNm(string catalog, string schema, string table, string column, string dataType)
		{
			j = catalog;
			N = schema;
			M = table;
			D = column;
			b = dataType;
		}

		internal static pNm d(pYr reader)
		{
			// Same four name columns as pNK, plus DATA_TYPE, which h hands back on a match.
			pNm result = new pNm((string)reader.C("TABLE_CATALOG"), (string)reader.C("TABLE_SCHEMA"), (string)reader.C("TABLE_NAME"), (string)reader.C("COLUMN_NAME"), (string)reader.C("DATA_TYPE"));
			return result;
		}

		public string h(string catalog, string schema, string table, string column)
		{
			// Returns the stored data type only when all four names match exactly (case-sensitive
			// string.Equals), and null otherwise; the arguments must be non-null, because Equals
			// is called on them.
			return ((catalog.Equals(j) && schema.Equals(N) && table.Equals(M) && column.Equals(D)) ? b : null);
		}
	}
	internal sealed class pNB
	{
		public readonly string y;

		public readonly string k;

		public readonly string s;

		public pNB(string first, string second, string third)
		{
			y = first;
			k = second;
			s = third;
		}
	}
	internal sealed class pNq
	{
		public readonly string j;

		public readonly string N;

		public readonly string M;

		public readonly string D;

		public pNq(string catalog, string schema, string table, string column)
		{
			j = catalog;
			N = schema;
			M = table;
			D = column;
		}
	}
	/// <summary>
	/// Builds one RPC request that names its target either by name or by numeric id, then writes
	/// each parameter; jT sends it and wraps the reply in pNc.
	/// </summary>
	internal sealed class pNw : pia
	{
		private readonly int procedureId;

		private readonly string procedureName;

		private readonly XYX<poF> parameters;

		private short options;

		public pNw(pad session, int procedureId, XYX<poF> parameters, piL context)
			: this(session, procedureId, null, parameters, context)
		{
		}

		public pNw(pad session, string procedureName, XYX<poF> parameters, piL context)
			: this(session, -1, procedureName, parameters, context)
		{
		}

		private pNw(pad session, int procedureId, string procedureName, XYX<poF> parameters, piL context)
			: base(session, context)
		{
			this.procedureId = procedureId;
			this.procedureName = procedureName;
			this.parameters = parameters;
		}

		/// <summary>
		/// Fills a fresh buffer with the header from R, the target, the options and the parameters,
		/// then sends it; the order of the writes is the layout the server reads.
		/// </summary>
		public override pYr jT()
		{
			pYV buffer = new pYV();
			R(j, buffer);
			// A non-null name takes priority; otherwise the value 65535 is written, followed by
			// the procedure id.
			if (procedureName != null)
			{
				phG.k(buffer, procedureName);
			}
			else
			{
				phG.O(buffer, 65535);
				phG.O(buffer, procedureId);
			}
			phG.O(buffer, (int)options);
			// Each parameter is written as name, status byte s, type, then value, all using the
			// session settings in y.d.
			using (peG<poF> enumerator = parameters.O())
			{
				while (enumerator.MoveNext())
				{
					poF current = enumerator.Current;
					phG.U(buffer, current.L);
					phG.s(buffer, current.s);
					phX.k(buffer, y.d, current.c);
					phX.M(buffer, y.d, current.c, current.m);
					// b holds the extra type metadata that pNG attaches only to encrypted
					// parameters; plain parameters leave it null and add nothing.
					if (current.b != null)
					{
						phG.t(buffer, current.b);
					}
				}
			}
			ptt response = D.k(buffer.mT(), 3);
			return new pNc(response, base.b);
		}
	}
	/// <summary>
	/// Turns a statement and its bound values into the poF list for an RPC: statement text, a
	/// declaration string, then one entry for each value, encrypted when encryption info is present
	/// for its name.
	/// </summary>
	internal sealed class pNG
	{
		private readonly XNt statement;

		private readonly dXY parameters;

		private readonly phU collation;

		private readonly pra cipher;

		private readonly long flags;

		public pNG(XNt statement, dXY parameters, phU collation, long flags)
		{
			this.statement = statement;
			this.parameters = parameters;
			this.collation = collation;
			cipher = new pra();
			this.flags = flags;
		}

		/// <summary>
		/// Builds the two leading entries, both typed by poz.A(4000, collation): the statement
		/// text, then the declarations from GetParameterDeclarations.
		/// </summary>
		public XYX<poF> P()
		{
			XYX<poF> list = new XYX<poF>();
			poF statementParameter = new poF();
			statementParameter.c = poz.A(4000, collation);
			statementParameter.m = GetStatementText();
			list.Add(statementParameter);
			poF declarationParameter = new poF();
			declarationParameter.c = poz.A(4000, collation);
			declarationParameter.m = GetParameterDeclarations();
			list.Add(declarationParameter);
			return list;
		}

		/// <summary>
		/// Full list: the two leading entries from P, followed by one entry for each bound
		/// parameter in index order.
		/// </summary>
		public XYX<poF> Q(XYX<phi> encryptionInfos)
		{
			XYX<poF> list = P();
			AddParameters(list, encryptionInfos);
			return list;
		}

		private void AddParameters(XYX<poF> list, XYX<phi> encryptionInfos)
		{
			pro hmac = new pro();
			for (int index = 0; index < parameters.V(); index++)
			{
				dXF parameter = parameters.e(index);
				string name = "@" + parameter.R();
				phi info = phX.MM(encryptionInfos, name);
				poz type = piz.g(parameter.d());
				// Index 0 is taken as precision and index 1 as scale; both are narrowed to short
				// on the type.
				int[] precisionScale = piz.Q(parameter.g());
				type.ejk = (short)precisionScale[0];
				type.X = (short)precisionScale[1];
				// Serialises the value to raw bytes using the type's id, collation, length,
				// precision and scale, so it can be encrypted.
				byte[] plainValue = phX.H(flags, type.eiy, type.ejf, (int)type.ejb, type.ejk, type.X, parameter.A());
				// Encrypted path only when info and its key material d exist; otherwise the value
				// is sent as is.
				if (info != null && info.d != null)
				{
					// The IV is not random: it is the first 16 bytes of the keyed hash of the
					// plain bytes under key d.y, so equal values give equal IVs.
					byte[] hash = hmac.Q(info.d.y, plainValue);
					byte[] iv = new byte[16];
					pLV.t(hash, 0, iv, 0, iv.Length);
					// Reserves whole 16-byte blocks plus one: 20 plain bytes give 20/16+1 = 2
					// blocks (32 bytes), and 16 bytes also give 2.
					int blockCount = plainValue.Length / 16 + 1;
					int macLength = 32;
					int ivOffset = 1 + macLength;
					int dataOffset = ivOffset + 16;
					// Layout is version byte 1, 32-byte MAC, 16-byte IV, ciphertext; for 2 blocks
					// that is 1+32+16+32 = 81 bytes.
					int totalLength = 1 + macLength + iv.Length + blockCount * 16;
					byte[] encryptedValue = new byte[totalLength];
					encryptedValue[0] = 1;
					pLV.t(iv, 0, encryptedValue, ivOffset, iv.Length);
					byte[] cipherText = cipher.t(info.d.egz, iv, plainValue);
					pLV.t(cipherText, 0, encryptedValue, dataOffset, cipherText.Length);
					// MAC input is byte 1, IV, ciphertext, then a trailing byte 1; with 32
					// ciphertext bytes it is 1+16+32+1 = 50 bytes.
					byte[] macInput = new byte[1 + iv.Length + cipherText.Length + 1];
					macInput[0] = 1;
					pLV.t(iv, 0, macInput, 1, iv.Length);
					pLV.t(cipherText, 0, macInput, 1 + iv.Length, cipherText.Length);
					macInput[macInput.Length - 1] = 1;
					// The second keyed hash uses key d.ehb, and its first 32 bytes fill the MAC
					// slot at offset 1.
					hash = hmac.Q(info.d.ehb, macInput);
					pLV.t(hash, 0, encryptedValue, 1, macLength);
					byte[] typeInfo = BuildTypeInfo(type, parameter, info);
					// Encrypted entries carry the generic type poz.y(), status 8, and the real
					// type description in b, which pNw writes after the value.
					poF item = new poF
					{
						L = name,
						c = poz.y(),
						m = encryptedValue,
						s = 8,
						b = typeInfo
					};
					list.Add(item);
				}
				else
				{
					// Plain entries send the original value with the session collation and status
					// 0.
					type.ejf = collation;
					poF item = new poF
					{
						L = name,
						c = type,
						m = parameter.A(),
						s = 0
					};
					list.Add(item);
				}
			}
		}

		/// <summary>
		/// Serialises the real type of an encrypted parameter: the type id, then type-specific
		/// length fields, then the 23-byte block from BuildEncryptionMetadata. The first switch
		/// counts the bytes, and the second writes them.
		/// </summary>
		private byte[] BuildTypeInfo(poz type, dXF parameter, phi info)
		{
			int length = 0;
			int typeId = type.eiy;
			length++;
			int collationId = 0;
			byte sortId = 0;
			int maxLength = 0;
			byte precision = 0;
			byte scale = 0;
			// Each case sets maxLength, precision, scale or collation and adds their byte counts
			// to length; the leading type byte is already counted.
			switch (typeId)
			{
			// Both ids are written as 108 with a fixed length of 11, followed by precision and
			// scale bytes.
			case 106:
			case 108:
			{
				typeId = 108;
				maxLength = 11;
				length++;
				int[] precisionScale = piz.Q(parameter.g());
				// A precision of 0 is replaced by 1.
				precision = ((precisionScale[0] != 0) ? ((byte)precisionScale[0]) : (byte)1);
				length++;
				scale = (byte)precisionScale[1];
				length++;
				break;
			}
			case 104:
				maxLength = 1;
				length++;
				break;
			case 109:
				maxLength = 8;
				length++;
				break;
			case 36:
			case 38:
				maxLength = (int)type.ejb;
				length++;
				break;
			// Ids 42 and 111 both become 111; the value's Xs() selects the layout below.
			case 111:
			case 42:
				typeId = 111;
				// Xs()==0 adds a length byte; 1 adds nothing; any other value adds a scale byte.
				switch ((int)((mi)parameter.A()).Xs())
				{
				case 0:
					maxLength = (int)type.ejb;
					length++;
					break;
				case 1:
					maxLength = 0;
					break;
				default:
					scale = (byte)type.X;
					length++;
					break;
				}
				break;
			// Length is taken from the value's Q array and written in 2 bytes.
			case 165:
				maxLength = (int)((dzt)parameter.A()).Q.Length;
				length += 2;
				break;
			// Length is the character count of parameter.g(), followed by a 4-byte collation id
			// and a sort byte: 2+4+1 = 7 bytes after the type.
			case 175:
				maxLength = parameter.g().Length;
				length += 2;
				collationId = collation.C();
				length += 4;
				sortId = collation.h();
				length++;
				break;
			case 231:
				// Same as 175, except the length is twice the character count, so 10 characters
				// give 20.
				maxLength = parameter.g().Length * 2;
				length += 2;
				collationId = collation.C();
				length += 4;
				sortId = collation.h();
				length++;
				break;
			default:
				// Any other type id has no layout here and stops the parameter build.
				throw new Exception("Type " + typeId + " is not supported.");
			}
			byte[] metadata = BuildEncryptionMetadata(info);
			// For 175, length = 1+2+4+1 = 8; adding the 23 metadata bytes gives 31.
			int totalLength = (length += metadata.Length);
			int offset = 0;
			byte[] result = new byte[totalLength];
			result[0] = (byte)typeId;
			offset++;
			// Writes the bytes that the first switch counted, in the same order; offset ends where
			// the metadata starts.
			switch (typeId)
			{
			case 36:
			case 38:
			case 104:
			case 109:
				result[offset] = (byte)maxLength;
				offset++;
				break;
			case 108:
				result[offset] = (byte)maxLength;
				offset++;
				result[offset] = precision;
				offset++;
				result[offset] = scale;
				offset++;
				break;
			case 111:
				switch ((int)((mi)parameter.A()).Xs())
				{
				case 0:
					result[offset] = (byte)maxLength;
					offset++;
					break;
				// This case overwrites the type byte with 40 and writes no length.
				case 1:
					result[0] = 40;
					break;
				default:
					// This case overwrites the type byte with 41, followed by the scale.
					result[0] = 41;
					result[offset] = scale;
					offset++;
					break;
				}
				break;
			case 165:
				pYm.w(result, offset, maxLength);
				offset += 2;
				break;
			case 175:
			case 231:
				pYm.w(result, offset, maxLength);
				offset += 2;
				pYm.C(result, offset, collationId);
				offset += 4;
				result[offset] = sortId;
				offset++;
				break;
			}
			pLV.t(metadata, 0, result, offset, metadata.Length);
			return result;
		}

		/// <summary>
		/// Fixed 23-byte block: two single bytes (J, M), three 4-byte ints (d.n, d.V, d.P), 8 bytes
		/// of d.egy, then c.
		/// </summary>
		private byte[] BuildEncryptionMetadata(phi info)
		{
			int length = 0;
			length++;
			length++;
			length += 4;
			length += 4;
			length += 4;
			length += 8;
			length++;
			byte[] result = new byte[length];
			int dest = 0;
			result[dest++] = info.J;
			result[dest++] = info.M;
			pYm.C(result, dest, info.d.n);
			dest += 4;
			pYm.C(result, dest, info.d.V);
			dest += 4;
			pYm.C(result, dest, info.d.P);
			dest += 4;
			// The slot reserves 8 bytes, so d.egy is expected to hold exactly 8; the final byte c
			// is written at dest.
			pLV.t(info.d.egy, 0, result, dest, info.d.egy.Length);
			dest += info.d.egy.Length;
			result[dest] = info.c;
			return result;
		}

		private string GetParameterDeclarations()
		{
			peh text = new peh();
			for (int index = 0; index < parameters.V(); index++)
			{
				if (text.h() > 0)
				{
					text.aa(", ");
				}
				dXF parameter = parameters.e(index);
				text.aa("@").aa(parameter.R());
				text.aa(" ");
				text.aa(piz.C(parameter.d(), parameter));
			}
			return text.ToString();
		}

		private string GetStatementText()
		{
			string result = statement.ToString();
			return result;
		}
	}
	/// <summary>
	/// RPC builder like pNw that also accepts DataTable parameters and writes them as table-valued
	/// parameters, using column types looked up from the server.
	/// </summary>
	internal sealed class pNj : pia
	{
		private readonly int procedureId;

		private readonly string procedureName;

		private readonly XYX<poF> parameters;

		private XYX<pNs> tableTypeColumns;

		private short options;

		/// <summary>
		/// Lists the columns of user-defined table types; LoadTableTypeColumns appends an OR filter
		/// on t.name.
		/// </summary>
		private static string TableTypeColumnsQuery = "SELECT t.name [table_type_name] ,schema_name(t.schema_id) [schema_name] ,c.name [column_name] ,y.name [data_type] ,c.max_length ,c.precision ,c.scale ,c.is_identity ,c.is_nullable FROM sys.table_types t INNER JOIN sys.columns c ON c.object_id = t.type_table_object_id INNER JOIN sys.types y ON y.user_type_id = c.user_type_id WHERE t.is_user_defined = 1 AND t.is_table_type = 1";

		public pNj(pad session, string procedureName, XYX<poF> parameters, piL context)
			: this(session, -1, procedureName, parameters, context)
		{
		}

		private pNj(pad session, int procedureId, string procedureName, XYX<poF> parameters, piL context)
			: base(session, context)
		{
			this.procedureId = procedureId;
			this.procedureName = procedureName;
			this.parameters = parameters;
			// The constructor makes a round trip to the server whenever a DataTable parameter is
			// present, before jT is ever called.
			LoadTableTypeColumns();
		}

		private void LoadTableTypeColumns()
		{
			peh filter = new peh();
			peh escaped = new peh();
			using (peG<poF> enumerator = parameters.O())
			{
				while (enumerator.MoveNext())
				{
					poF current = enumerator.Current;
					// Only parameters whose type id equals poz.Od and whose value is a DataTable
					// take part.
					if (poz.Od.eiy == current.c.eiy && current.m is System.Data.DataTable)
					{
						// The DataTable is swapped in place for a pNF copy, so jT later sees a
						// pNF, not a DataTable.
						current.m = pNF.h((System.Data.DataTable)current.m);
						string typeName = EscapeLiteral(escaped, current.g);
						if (filter.h() == 0)
						{
							// For type names T1 and T2 this builds " t.name='T1' OR t.name='T2'",
							// which is wrapped as " AND (...)".
							filter.aa(" t.name='").aa(typeName).aa("'");
						}
						else
						{
							filter.aa(" OR t.name='").aa(typeName).aa("'");
						}
					}
				}
			}
			// tableTypeColumns is loaded only when at least one DataTable parameter was found.
			if (filter.h() > 0)
			{
				Xaq query = Xaq.h(TableTypeColumnsQuery + " AND (" + filter.ToString() + ")");
				pNX command = new pNX(D, base.b, paL.y(query, null));
				pYr reader = command.jT();
				tableTypeColumns = new XYX<pNs>();
				while (reader.mG())
				{
					string tableTypeName = (string)reader.C("table_type_name");
					string columnName = (string)reader.C("column_name");
					string dataType = (string)reader.C("data_type");
					// max_length is unboxed as short and widened to int; precision and scale must
					// arrive as bytes.
					int maxLength = (short)reader.C("max_length");
					byte precision = (byte)reader.C("precision");
					byte scale = (byte)reader.C("scale");
					tableTypeColumns.Add(new pNs(tableTypeName, columnName, dataType, maxLength, precision, scale));
				}
				// The reader is closed before the enclosing request is built on the same session.
				reader.l();
			}
		}

		/// <summary>
		/// Reuses the caller's builder: it is cleared, then each character is copied with single
		/// quotes doubled, so a'b becomes a''b.
		/// </summary>
		private static string EscapeLiteral(peh builder, string value)
		{
			if (!qr.Oz(value))
			{
				builder.B(0);
				for (int i = 0; i < value.Length; i++)
				{
					char ch = value[i];
					if (ch == '\'')
					{
						builder.aa('\'');
					}
					builder.aa(ch);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Same layout as pNw.jT, except that pNF values are written as a table: column metadata,
		/// then rows, then a terminator.
		/// </summary>
		public override pYr jT()
		{
			pYV buffer = new pYV();
			R(j, buffer);
			if (procedureName != null)
			{
				phG.k(buffer, procedureName);
			}
			else
			{
				phG.O(buffer, 65535);
				phG.O(buffer, procedureId);
			}
			phG.O(buffer, (int)options);
			using (peG<poF> enumerator = parameters.O())
			{
				while (enumerator.MoveNext())
				{
					poF current = enumerator.Current;
					if (poz.Od.eiy == current.c.eiy && current.m is pNF)
					{
						phG.U(buffer, current.L);
						phG.s(buffer, current.s);
						phX.k(buffer, y.d, current.c);
						// Three zero bytes follow the table-type header before the column count.
						buffer.ab(0);
						buffer.ab(0);
						buffer.ab(0);
						pNF table = (pNF)current.m;
						int columnCount = table.t();
						poz[] columnTypes = new poz[columnCount];
						buffer.aY(columnCount);
						// Each column writes a zero value, the value 1, its resolved type and a
						// zero byte; the types are kept for the row loop.
						for (int i = 0; i < columnCount; i++)
						{
							buffer.az(0);
							buffer.aY(1);
							// Types are found by the table type name in g and the column name, so
							// every DataTable column must exist in the queried type.
							poz columnType = FindColumnType(tableTypeColumns, current.g, table.t(i));
							columnTypes[i] = columnType;
							phX.k(buffer, y.d, columnType);
							buffer.ab(0);
						}
						buffer.ab(0);
						for (int rowIndex = 0; rowIndex < table.O(); rowIndex++)
						{
							object[] row = table.e(rowIndex);
							// Each row starts with the byte 1; its values follow in column order,
							// using the matching columnTypes entry.
							buffer.ab(1);
							for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
							{
								phX.M(buffer, y.d, columnTypes[columnIndex], row[columnIndex]);
							}
						}
						// A zero byte ends the rows; continue skips the scalar write below.
						buffer.ab(0);
						continue;
					}
					phG.U(buffer, current.L);
					phG.s(buffer, current.s);
					phX.k(buffer, y.d, current.c);
					phX.M(buffer, y.d, current.c, current.m);
				}
			}
			ptt response = D.k(buffer.mT(), 3);
			return new pNc(response, base.b);
		}

		/// <summary>
		/// Linear search matching both names through qr.cj; the first match becomes a poz built
		/// from the catalog values, with the collation from y.e.
		/// </summary>
		private poz FindColumnType(XYX<pNs> columns, string tableTypeName, string columnName)
		{
			using (peG<pNs> enumerator = columns.O())
			{
				while (enumerator.MoveNext())
				{
					pNs current = enumerator.Current;
					if (qr.cj(tableTypeName, current.I()) && qr.cj(columnName, current.O()))
					{
						poz result = phw.t(Xqm.k(current.e()), y.d, current.l(), current.V(), current.t(), true);
						result.ejf = pri.l(y.e);
						return result;
					}
				}
			}
			// A column missing from the catalog result fails the whole request.
			throw new Exception("Unknown table:column " + tableTypeName + ":" + columnName);
		}
	}
	internal sealed class pNs
	{
		private readonly string tableTypeName;

		private readonly string columnName;

		private readonly string dataType;

		private readonly int maxLength;

		private readonly byte precision;

		private readonly byte scale;

		public pNs(string tableTypeName, string columnName, string dataType, int maxLength, byte precision, byte scale)
		{
			this.tableTypeName = tableTypeName;
			this.columnName = columnName;
			this.dataType = dataType;
			this.maxLength = maxLength;
			this.precision = precision;
			this.scale = scale;
		}

		public string I()
		{
			string result = tableTypeName;
			return result;
		}

		public string O()
		{
			string result = columnName;
			return result;
		}

		public string e()
		{
			string result = dataType;
			return result;
		}

		public int l()
		{
			int result = maxLength;
			return result;
		}

		public byte V()
		{
			byte result = precision;
			return result;
		}

		public byte t()
		{
			byte result = scale;
			return result;
		}
	}
	/// <summary>
	/// Copy of a DataTable holding column names and row arrays in their original order; row values
	/// are positional.
	/// </summary>
	internal sealed class pNF
	{
		private readonly string[] columnNames;

		private XYX<object[]> rows = new XYX<object[]>();

		private pNF(string[] columnNames)
		{
			this.columnNames = columnNames;
		}

		public int t()
		{
			int result = columnNames.Length;
			return result;
		}

		public string t(int index)
		{
			string result = columnNames[index];
			return result;
		}

		public object[] e(int index)
		{
			object[] result = rows.SL(index);
			return result;
		}

		private void AddRow(object[] values)
		{
			rows.Add(values);
		}

		public int O()
		{
			int result = rows.Ec();
			return result;
		}

		/// <summary>
		/// Copies each column name and each row's ItemArray, so a table with no rows gives zero
		/// rows.
		/// </summary>
		public static pNF h(System.Data.DataTable table)
		{
			pNF result = null;
			string[] names = new string[table.Columns.Count];
			for (int i = 0; i < table.Columns.Count; i++)
			{
				names[i] = table.Columns[i].ColumnName;
			}
			result = new pNF(names);
			foreach (System.Data.DataRow row in table.Rows)
			{
				result.AddRow(row.ItemArray);
			}
			return result;
		}
	}
	/// <summary>
	/// Batch that queues either raw INSERT text or prepared parameter rows for bulk insert, but not
	/// both; GX runs the queue.
	/// </summary>
	internal sealed class pNY : wt
	{
		private readonly YN catalog;

		private readonly pad session;

		private readonly piL context;

		/// <summary>
		/// Read once from the context; a value of 0 or less puts every entry in its own operation.
		/// </summary>
		private readonly int batchSize;

		private Xaq preparedStatement;

		private XYX<pNN> bulkOperations;

		private XYX<pNX> sqlOperations;

		private int count;

		private Xao table;

		private dcN[] columns;

		private int[] results;

		private Exception[] errors;

		private int position;

		public pNY(YN catalog, pad session, piL context)
		{
			this.catalog = catalog;
			this.session = session;
			this.context = context;
			batchSize = this.context.mD().K;
		}

		/// <summary>
		/// Adds a raw statement; the statement kind must be XrY.gH, and prepared mode must not
		/// already be in use.
		/// </summary>
		public void Nr(ie caller, Xaq statement)
		{
			if (statement.h() != XrY.gH)
			{
				throw new Xqa("BCP batch mode only supports INSERT statement.");
			}
			if (preparedStatement != null)
			{
				throw new mF("TDSBatchOperationImpl", "prepare mode not allow mixed SQL");
			}
			if (sqlOperations == null)
			{
				sqlOperations = new XYX<pNX>();
				pNX item = new pNX(session, context, "" + statement.M());
				sqlOperations.Add(item);
			}
			else
			{
				// With batchSize 3, entries 0, 3 and 6 start new commands, while entries 1, 2, 4
				// and 5 are appended to the last command by M.
				if (batchSize <= 0 || count % batchSize == 0)
				{
					pNX item = new pNX(session, context, "" + statement.M());
					sqlOperations.Add(item);
				}
				else
				{
					sqlOperations.SL(sqlOperations.Ec() - 1).M("" + statement.M(), true);
				}
			}
			count++;
		}

		public void NX(ie caller, Xaq statement, dXY values)
		{
			if (statement.h() != XrY.gH)
			{
				throw new Xqa("BCP batch mode only supports INSERT statement.");
			}
			// The target table is switched whenever the statement names a different table, and the
			// cached columns are cleared so they are loaded again for the new table.
			if (table == null || !qr.cj(table.U(), statement.M().Ea().U()))
			{
				table = statement.M().Ea();
				columns = null;
			}
			if (columns == null)
			{
				zB tableInfo = rd.cr(catalog, table.U());
				XUd<XUm> columnList = statement.M().Eq();
				// With no column list in the statement, all table columns are used; otherwise only
				// the listed ones, in the statement's order.
				if (columnList.V() == 0)
				{
					columns = tableInfo.V();
				}
				else
				{
					XYX<dcN> selected = new XYX<dcN>();
					for (int i = 0; i < columnList.V(); i++)
					{
						dcN item = tableInfo.O(columnList.e(i).C());
						selected.Add(item);
					}
					columns = selected.e();
				}
			}
			if (sqlOperations != null)
			{
				throw new mF("TDSBatchOperationImpl", "mixed SQL mode not allow prepare param");
			}
			// A different prepared statement is rejected while queued rows have not been run;
			// after the batch has run, it clears the previous batch and starts a new one.
			if (preparedStatement != null && (object)preparedStatement != statement)
			{
				if (results == null)
				{
					throw new mF("TDSBatchOperationImpl", "prepare mode not allow mixed statement");
				}
				GK();
			}
			// Each bound value is unwrapped via M() to a dXF and placed at its position in the
			// row.
			dXF[] row = new dXF[values.V()];
			for (int i = 0; i < values.V(); i++)
			{
				row[i] = (dXF)values.e(i).M();
			}
			// The first row fixes preparedStatement; later rows are grouped by batchSize like the
			// raw statements in Nr.
			if (bulkOperations == null)
			{
				preparedStatement = statement;
				bulkOperations = new XYX<pNN>();
				pNN operation = new pNN(session, context, table, columns, new XYX<dXF[]>());
				operation.y(row);
				bulkOperations.Add(operation);
			}
			else if (batchSize <= 0 || count % batchSize == 0)
			{
				pNN operation = new pNN(session, context, table, columns, new XYX<dXF[]>());
				operation.y(row);
				bulkOperations.Add(operation);
			}
			else
			{
				bulkOperations.SL(bulkOperations.Ec() - 1).y(row);
			}
			count++;
		}

		/// <summary>
		/// Clears the queue, counters and results so the batch can be reused with any mode or
		/// statement.
		/// </summary>
		public void GK()
		{
			preparedStatement = null;
			bulkOperations = null;
			sqlOperations = null;
			count = 0;
			position = 0;
			results = null;
			errors = null;
		}

		/// <summary>
		/// Arrays are sized by count, and each operation's reply fills them in queue order through
		/// position. Results staying non-null afterwards is what lets NX start a new statement.
		/// </summary>
		public int[] GX()
		{
			results = new int[count];
			errors = new Exception[count];
			position = 0;
			if (preparedStatement != null && bulkOperations != null)
			{
				using (peG<pNN> enumerator = bulkOperations.O())
				{
					while (enumerator.MoveNext())
					{
						pNN current = enumerator.Current;
						// pNN.jT returns a pYh, and the cast relies on that.
						ReadResults((pYh)current.jT());
					}
				}
			}
			else if (sqlOperations != null)
			{
				using (peG<pNX> enumerator = sqlOperations.O())
				{
					while (enumerator.MoveNext())
					{
						pNX current = enumerator.Current;
						ReadResults(current.A());
					}
				}
			}
			return results;
		}

		/// <summary>
		/// Indexes results directly, so GX must have run first.
		/// </summary>
		public int oG(int index)
		{
			int result = results[index];
			return result;
		}

		public Exception oo(int index)
		{
			Exception result = errors[index];
			return result;
		}

		public int Ga()
		{
			int result = count;
			return result;
		}

		public void Nz(string name, string value)
		{
		}

		/// <summary>
		/// Each reply row fills the next slot, either as an error built from J() or as a count from
		/// n(); the reader is closed afterwards.
		/// </summary>
		private void ReadResults(pYh reader)
		{
			while (reader.mG())
			{
				if (reader.V())
				{
					errors[position++] = new mF("TDSBatchOperationImpl", reader.J());
				}
				else
				{
					results[position++] = reader.n();
				}
			}
			reader.l();
		}
	}
	/// <summary>
	/// Counterpart of pNY for any statement kind; prepared rows go through pir operations instead
	/// of bulk insert.
	/// </summary>
	internal sealed class pNi : wt
	{
		private readonly YN catalog;

		private readonly pad session;

		private readonly piL context;

		private int[] results;

		private Exception[] errors;

		private Xaq preparedStatement;

		private XYX<pir> preparedOperations;

		private XYX<pNX> sqlOperations;

		private int count;

		private int position;

		private int batchSize;

		public pNi(YN catalog, pad session, piL context)
		{
			this.catalog = catalog;
			this.session = session;
			this.context = context;
			batchSize = this.context.mD().K;
		}

		public void Nr(ie caller, Xaq statement)
		{
			// Unlike pNY, Nr accepts any statement kind; only mixing with prepared mode is
			// rejected.
			if (preparedStatement != null)
			{
				throw new mF("TDSBatchOperationImpl", "prepare mode not allow mixed SQL");
			}
			if (sqlOperations == null)
			{
				sqlOperations = new XYX<pNX>();
				pNX item = new pNX(session, context, "" + statement.M());
				sqlOperations.Add(item);
			}
			else
			{
				if (batchSize <= 0 || count % batchSize == 0)
				{
					pNX item = new pNX(session, context, "" + statement.M());
					sqlOperations.Add(item);
				}
				else
				{
					sqlOperations.SL(sqlOperations.Ec() - 1).M("" + statement.M(), true);
				}
			}
			count++;
		}

		public void NX(ie caller, Xaq statement, dXY values)
		{
			if (sqlOperations != null)
			{
				throw new mF("TDSBatchOperationImpl", "mixed SQL mode not allow prepare param");
			}
			if (preparedStatement != null && (object)preparedStatement != statement)
			{
				if (results == null)
				{
					throw new mF("TDSBatchOperationImpl", "prepare mode not allow mixed statement");
				}
				GK();
			}
			if (preparedOperations == null)
			{
				preparedStatement = statement;
				preparedOperations = new XYX<pir>();
				// Each new pir receives F(values) once, before its first row; later rows in the
				// same batch only call x.
				pir operation = new pir(session, catalog, context, statement);
				operation.F(values);
				operation.x(values);
				preparedOperations.Add(operation);
			}
			else if (batchSize <= 0 || count % batchSize == 0)
			{
				pir newOperation = new pir(session, catalog, context, statement);
				newOperation.F(values);
				newOperation.x(values);
				preparedOperations.Add(newOperation);
			}
			else
			{
				pir lastOperation = preparedOperations.SL(preparedOperations.Ec() - 1);
				lastOperation.x(values);
			}
			count++;
		}

		public void GK()
		{
			preparedStatement = null;
			preparedOperations = null;
			sqlOperations = null;
			count = 0;
			position = 0;
			results = null;
			errors = null;
		}

		/// <summary>
		/// Runs prepared operations if present, otherwise raw commands; each reply fills results
		/// and errors in order.
		/// </summary>
		public int[] GX()
		{
			results = new int[count];
			errors = new Exception[count];
			position = 0;
			if (preparedStatement != null && preparedOperations != null)
			{
				using (peG<pir> enumerator = preparedOperations.O())
				{
					while (enumerator.MoveNext())
					{
						pir current = enumerator.Current;
						ReadResults(current.V());
					}
				}
			}
			else if (sqlOperations != null)
			{
				using (peG<pNX> enumerator = sqlOperations.O())
				{
					while (enumerator.MoveNext())
					{
						pNX current = enumerator.Current;
						ReadResults(current.A());
					}
				}
			}
			return results;
		}

		private void ReadResults(pYh reader)
		{
			while (reader.mG())
			{
				if (reader.V())
				{
					errors[position++] = new mF("TDSBatchOperationImpl", reader.J());
				}
				else
				{
					results[position++] = reader.n();
				}
			}
			reader.l();
		}

		public int oG(int index)
		{
			// Returns 0 or null instead of indexing when GX has not run.
			int result = ((results == null) ? 0 : results[index]);
			return result;
		}

		public Exception oo(int index)
		{
			Exception result = ((errors == null) ? null : errors[index]);
			return result;
		}

		public int Ga()
		{
			int result = count;
			return result;
		}

		public void Nz(string name, string value)
		{
		}
	}
	/// <summary>
	/// Bulk insert of queued rows into one table: the insert statement is sent first, then column
	/// metadata and row data.
	/// </summary>
	internal sealed class pNN : pia
	{
		private readonly Xao table;

		private readonly dcN[] columns;

		private readonly XYX<dXF[]> rows;

		protected internal pNN(pad session, piL context, Xao table, dcN[] columns, XYX<dXF[]> rows)
			: base(session, context)
		{
			this.table = table;
			this.columns = columns;
			this.rows = rows;
		}

		public override pYr jT()
		{
			// The insert statement must be answered and its reader closed before the data stream
			// is sent.
			SendInsertBulk();
			pYV buffer = new pYV();
			buffer.ab(129);
			buffer.aY(columns.Length);
			string[] tableNameParts = phq.k(table);
			poz[] columnTypes = new poz[columns.Length];
			for (int i = 0; i < columns.Length; i++)
			{
				dcN column = columns[i];
				// Bit 1 is set when ed() is true, and bit 8 when ee() is false; a column with both
				// gives 9.
				short columnFlags = 0;
				if (column.ed())
				{
					columnFlags = (short)(columnFlags | 1);
				}
				if (!column.ee())
				{
					columnFlags = (short)(columnFlags | 8);
				}
				columnTypes[i] = phw.I(column.x(), base.y.d, column.t(), (byte)column.k(), (byte)column.g(), column.ed(), column.Da("SystemDataType"), true);
				// Every column type gets the collation from y.e; the types are reused for each
				// row.
				columnTypes[i].ejf = pri.l(base.y.e);
				phX.q(buffer, base.y.d, tableNameParts, column.R(), 0, columnTypes[i], columnFlags);
			}
			for (int rowIndex = 0; rowIndex < rows.Ec(); rowIndex++)
			{
				dXF[] row = rows.SL(rowIndex);
				// Each row is marked with byte 209; values are written by position, so a row must
				// not be longer than columns.
				buffer.ab(209);
				for (int columnIndex = 0; columnIndex < row.Length; columnIndex++)
				{
					phX.D(buffer, base.y.d, columnTypes[columnIndex].eiy, columnTypes[columnIndex].ejf, (int)columnTypes[columnIndex].ejb, columnTypes[columnIndex].ejk, columnTypes[columnIndex].X, row[columnIndex].A());
				}
			}
			// The trailer carries the row count; the buffer is then sent with request kind 7.
			phX.x(buffer, base.y.d, 1, 0, rows.Ec());
			ptt response = D.k(buffer.mT(), 7);
			return new pYh(response, b);
		}

		public void y(dXF[] row)
		{
			rows.Add(row);
		}

		/// <summary>
		/// Runs the statement that pNt builds from columns and table, and closes its reader before
		/// the row data is sent.
		/// </summary>
		private void SendInsertBulk()
		{
			pNt statement = new pNt(columns, table, null);
			pNX command = new pNX(D, b, statement.jW());
			pYr reader = command.jT();
			reader.l();
		}
	}
}
