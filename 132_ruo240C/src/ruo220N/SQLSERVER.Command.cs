/*
 * Builds SQL Server request payloads and the record types read from their results. UHt, UHQ and
 * UHS turn named columns of the current USb reader row into immutable rows. UHM and UHF serialize
 * a procedure call, by name or numeric id, with its parameters into a USz request, send it through
 * the session's G.m and wrap the reply in UHj. UHF first turns DataTable values into UHw and
 * resolves their column types with a catalog query. UHe produces the parameter list for a
 * parameterized statement, encrypting values that have key metadata, and UHO groups plain or
 * prepared statements into commands and collects per-statement results in queue order.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace ruo220N {
			#region UHt

		/// <summary>
		/// Immutable row whose fields N, P, c, L, q and a keep the six constructor arguments in the
		/// order given.
		/// </summary>
		internal sealed class UHt {
			public readonly string N;
			public readonly string P;
			public readonly string c;
			public readonly string L;
			public readonly string q;
			public readonly short a;
			
			public UHt(string qualifier, string owner, string tableName, string columnName, string keyName, short keySequence) {
				this.N = qualifier;
				this.P = owner;
				this.c = tableName;
				this.L = columnName;
				this.q = keyName;
				this.a = keySequence;
			}
			
			/// <summary>
			/// Reads the six named columns of the current reader row; the KEY_SEQ value must be
			/// boxed as a short for the unboxing cast to succeed, and each string column must hold
			/// a string or null.
			/// </summary>
			internal static UHt w(USb reader) {
				UHt row = new UHt(((string)(reader.x("TABLE_QUALIFIER"))), ((string)(reader.x("TABLE_OWNER"))), ((string)(reader.x("TABLE_NAME"))), ((string)(reader.x("COLUMN_NAME"))), ((string)(reader.x("PK_NAME"))), ((short)(reader.x("KEY_SEQ"))));
				return row;
			}
			
		}
		

			#endregion
			

			#region UHQ

		/// <summary>
		/// Immutable column location; the constructor is private, so instances come only from P
		/// reading a reader row.
		/// </summary>
		internal sealed class UHQ {
			public readonly string E;
			public readonly string H;
			public readonly string O;
			public readonly string n;
			
			private UHQ(string catalog, string schema, string tableName, string columnName) {
				this.E = catalog;
				this.H = schema;
				this.O = tableName;
				this.n = columnName;
			}
			
			internal static UHQ P(USb reader) {
				UHQ row = new UHQ(((string)(reader.x("TABLE_CATALOG"))), ((string)(reader.x("TABLE_SCHEMA"))), ((string)(reader.x("TABLE_NAME"))), ((string)(reader.x("COLUMN_NAME"))));
				return row;
			}
			
		}
		

			#endregion
			
			#region UHS

		internal sealed class UHS {
			public readonly string F;
			public readonly string q;
			public readonly string K;
			public readonly string T;
			public readonly string u;
			
			private UHS(string catalog, string schema, string tableName, string columnName, string dataType) {
				this.F = catalog;
				this.q = schema;
				this.K = tableName;
				this.T = columnName;
				this.u = dataType;
			}
			
			/// <summary>
			/// Reads the five named columns of the current reader row; each must hold a string or
			/// null for the casts to succeed.
			/// </summary>
			internal static UHS m(USb reader) {
				UHS row = new UHS(((string)(reader.x("TABLE_CATALOG"))), ((string)(reader.x("TABLE_SCHEMA"))), ((string)(reader.x("TABLE_NAME"))), ((string)(reader.x("COLUMN_NAME"))), ((string)(reader.x("DATA_TYPE"))));
				return row;
			}
			
			/// <summary>
			/// Returns the stored data type only when all four arguments equal the stored names
			/// under ordinal, case-sensitive string.Equals, otherwise null; a row for column Id
			/// asked for id gives null. A null argument throws once its Equals call is reached,
			/// since the calls short-circuit left to right.
			/// </summary>
			public string m(string catalog, string schema, string tableName, string columnName) {
				string dataType;
				bool differs = !catalog.Equals(this.F) || !schema.Equals(this.q) || !tableName.Equals(this.K) || !columnName.Equals(this.T);
				if ( !differs ) {
					dataType = this.u;
				}
				else {
					dataType = null;
				}
				return dataType;
			}
			
		}
		

			#endregion
			
			#region UHl

		/// <summary>
		/// Holder that keeps its three constructor arguments in n, O and r.
		/// </summary>
		internal sealed class UHl {
			public readonly string n;
			public readonly string O;
			public readonly string r;
			
			public UHl(string first, string second, string third) {
				this.n = first;
				this.O = second;
				this.r = third;
			}
			
		}
		

			#endregion
			
			#region UHH

		/// <summary>
		/// Holder that keeps its four constructor arguments in q, B, i and E.
		/// </summary>
		internal sealed class UHH {
			public readonly string q;
			public readonly string B;
			public readonly string i;
			public readonly string E;
			
			public UHH(string first, string second, string third, string fourth) {
				this.q = first;
				this.B = second;
				this.i = third;
				this.E = fourth;
			}
			
		}
		

			#endregion
			
			#region UHM

		/// <summary>
		/// Procedure-call command: one public constructor stores a name with id -1, the other an id
		/// with a null name, and OT serializes and sends the call.
		/// </summary>
		internal sealed class UHM : Uli {
			private readonly int procedureId;
			private readonly string procedureName;
			private readonly RMS<UOQ> parameters;
			/// <summary>
			/// Written after the procedure reference in each request; nothing in this class changes
			/// it from 0.
			/// </summary>
			private short options = 0;
			
			public UHM(UeD session, int procedureId, RMS<UOQ> parameters, Ult settings) : 
					this(session, procedureId, ((string)(null)), parameters, settings) {
			}
			
			public UHM(UeD session, string procedureName, RMS<UOQ> parameters, Ult settings) : 
					this(session, -1, procedureName, parameters, settings) {
			}
			
			private UHM(UeD session, int procedureId, string procedureName, RMS<UOQ> parameters, Ult settings)
					: 
					base(session, settings) {
				this.procedureId = procedureId;
				this.procedureName = procedureName;
				this.parameters = parameters;
			}
			
			public override USb OT() {
				USz request = new USz();
				// Uli.m writes the header for T before any call data, so it has to come first in
				// the buffer.
				Uli.m(this.T, request);
				// A non-null name takes precedence; otherwise 65535 is written as a marker
				// followed by the numeric id.
				if ( (this.procedureName != null) ) {
					Uwt.Z(request, this.procedureName);
				}
				else {
					Uwt.h(request, 65535);
					Uwt.h(request, this.procedureId);
				}
				Uwt.h(request, this.options);
				// Each parameter goes out in list order as name, status V, type info and value;
				// the extra Y bytes follow only when present, which UHe sets for encrypted
				// parameters.
				nVO<UOQ> enumerator = this.parameters.h();
				try {
					while (enumerator.MoveNext()) {
						UOQ parameter = enumerator.Current;
						Uwt.Y(request, parameter.G);
						Uwt.j(request, parameter.V);
						UYa.s(request, this.V.k, parameter.U);
						UYa.U(request, this.V.k, parameter.U, parameter.F);
						if ( (parameter.Y != null) ) {
							Uwt.G(request, parameter.Y);
						}
					}
				}
				finally {
					if ( (enumerator != null) ) {
						((IDisposable)(enumerator)).Dispose();
					}
				}
				// The bytes are sent through the session G with code 3, and the reply is wrapped
				// in a UHj reader bound to D.
				Uek response = this.G.m(request.ry(), ((short)(3)));
				USb result = new UHj(response, this.D);
				return result;
			}
			
		}
		

			#endregion
			
			#region UHe

		/// <summary>
		/// Produces the parameter list for running a parameterized statement. The UYw cipher is
		/// created once per instance and reused for every encrypted value.
		/// </summary>
		internal sealed class UHe {
			private readonly RFb commandText;
			private readonly Rbt parameters;
			private readonly Uwe collation;
			private readonly UYw cipher;
			private readonly long serializerOptions;
			
			public UHe(RFb commandText, Rbt parameters, Uwe collation, long serializerOptions) {
				this.commandText = commandText;
				this.parameters = parameters;
				this.collation = collation;
				this.cipher = new UYw();
				this.serializerOptions = serializerOptions;
			}
			
			/// <summary>
			/// The first two entries are the statement text and the declaration string, each typed
			/// by UOg.t with length 4000 and the instance collation; value entries must follow
			/// them.
			/// </summary>
			public RMS<UOQ> d() {
				RMS<UOQ> values = new RMS<UOQ>();
				UOQ statement = new UOQ();
				statement.U = UOg.t(((short)(4000)), this.collation);
				statement.F = this.GetCommandText();
				values.Add(statement);
				UOQ declarations = new UOQ();
				declarations.U = UOg.t(((short)(4000)), this.collation);
				declarations.F = this.BuildParameterDeclarations();
				values.Add(declarations);
				return values;
			}
			
			/// <summary>
			/// Appends one value entry per parameter after the two leading entries from d.
			/// </summary>
			public RMS<UOQ> f(RMS<UwM> encryptionMetadata) {
				RMS<UOQ> values = this.d();
				this.AddParameters(values, encryptionMetadata);
				return values;
			}
			
			/// <summary>
			/// Each parameter's metadata is looked up by its @-prefixed name; without it the value
			/// is sent as-is, with it the value is encrypted and described by extra type bytes.
			/// </summary>
			private void AddParameters(RMS<UOQ> values, RMS<UwM> encryptionMetadata) {
				UYg mac = new UYg();
				int i = 0;
				for ( ; (i < this.parameters.P()); i++) {
					RbX parameter = this.parameters.h(i);
					// For a parameter named id the lookup key is @id, which has to match how the
					// encryptionMetadata entries are named.
					string name = String.Concat("@", parameter.B());
					UwM metadata = UYa.KL(encryptionMetadata, name);
					UOg type = Ulz.U(parameter.x());
					// Ulz.x gives precision at index 0 and scale at index 1; they are set on the
					// type before UYa.w serializes the value with them.
					int[] precisionScale = Ulz.x(parameter.C());
					type.T = ((short)(precisionScale[0x0]));
					type.J = ((short)(precisionScale[0x1]));
					// Serialized before the branch; only the encrypted path uses these bytes.
					byte[] plainValue = UYa.w(this.serializerOptions, type.dfb, type.dfc, ((int)(type.C)), type.T, type.J, parameter.q());
					// Without metadata or without its key material G, the parameter keeps its
					// original value, takes the instance collation and gets status 0.
					if ( ((metadata == null) 
								|| (metadata.G == null)) ) {
						type.dfc = this.collation;
						UOQ plainParameter = new UOQ();
						plainParameter.G = name;
						plainParameter.U = type;
						plainParameter.F = parameter.q();
						plainParameter.V = 0;
						values.Add(plainParameter);
						continue;
					}
					// The IV is the first 16 bytes of a MAC of the plaintext under key H, so equal
					// plaintexts under one key give equal IVs and equal ciphertexts.
					byte[] digest = mac.G(metadata.G.H, plainValue);
					byte[] iv = new byte[16];
					nVn.V(digest, 0x0, iv, 0x0, iv.Length);
					// Layout: byte 0 holds 1, bytes 1-32 the MAC, bytes 33-48 the IV, then
					// blockCount 16-byte blocks. A 20-byte value gives 20/16+1 = 2 blocks and
					// 1+32+16+32 = 81 bytes; a 16-byte value also gets 2 blocks, since the formula
					// adds one.
					int blockCount = (plainValue.Length / 16 + 1);
					int macLength = 32;
					int ivOffset = (1 + macLength);
					int cipherOffset = (ivOffset + iv.Length);
					int totalLength = (1 + macLength + iv.Length + (blockCount * 16));
					byte[] encryptedValue = new byte[totalLength];
					encryptedValue[0x0] = ((byte)(1));
					nVn.V(iv, 0x0, encryptedValue, ivOffset, iv.Length);
					// Encrypts with key G and the derived IV; the ciphertext lands at offset 49.
					byte[] cipherText = this.cipher.v(metadata.G.G, iv, plainValue);
					nVn.V(cipherText, 0x0, encryptedValue, cipherOffset, cipherText.Length);
					// The MAC input is a leading 1, the IV, the ciphertext and a trailing 1; its
					// digest under key r fills bytes 1 to 32.
					byte[] macInput = new byte[(1 + iv.Length + cipherText.Length + 1)];
					macInput[0x0] = ((byte)(1));
					nVn.V(iv, 0x0, macInput, 1, iv.Length);
					nVn.V(cipherText, 0x0, macInput, (1 + iv.Length), cipherText.Length);
					macInput[(macInput.Length - 0x1)] = ((byte)(1));
					digest = mac.G(metadata.G.r, macInput);
					nVn.V(digest, 0x0, encryptedValue, 1, macLength);
					byte[] typeInfo = this.BuildEncryptedTypeInfo(type, parameter, metadata);
					UOQ encryptedParameter = new UOQ();
					encryptedParameter.G = name;
					// Encrypted entries use the type from UOg.Y() and status 8, with the value's
					// own type and key data carried in Y.
					encryptedParameter.U = UOg.Y();
					encryptedParameter.F = encryptedValue;
					encryptedParameter.V = 0x8;
					encryptedParameter.Y = typeInfo;
					values.Add(encryptedParameter);
				}
			}
			
			/// <summary>
			/// Two passes: the first switch computes the buffer size and gathers length, precision,
			/// scale and collation for the type id, the second writes them after the type byte, and
			/// the BuildEncryptionMetadata bytes go last. For id 231 and a 5-character value:
			/// length 10, size 1+2+4+1 = 8, plus 23 metadata bytes, 31 in all.
			/// </summary>
			private byte[] BuildEncryptedTypeInfo(UOg type, RbX parameter, UwM metadata) {
				int size = 0;
				int typeId = type.dfb;
				size++;
				int collationInfo = 0;
				byte collationFlags = ((byte)(0));
				int length = 0;
				byte precision = ((byte)(0));
				byte scale = ((byte)(0));
				switch (typeId) {
					case 36:
					case 38: {
						length = ((int)(type.C));
						size++;
						break;
					}
					// Ids 42 and 111 are both written as 111; the temporal value's fR() picks the
					// form: 0 adds a length byte, 1 adds nothing and the type byte becomes 40,
					// anything else adds the scale and the type byte becomes 41.
					case 42:
					case 111: {
						typeId = 111;
						tp temporal = ((tp)(parameter.q()));
						if ( (temporal.fR() == 0) ) {
							length = ((int)(type.C));
							size++;
						}
						else {
							if ( (temporal.fR() != 1) ) {
								scale = ((byte)(type.J));
								size++;
							}
						}
						break;
					}
					case 104: {
						length = 1;
						size++;
						break;
					}
					case 106:
					// Ids 106 and 108 are both written as 108, with a fixed length of 11.
					case 108: {
						typeId = 108;
						length = 11;
						size++;
						int[] precisionScale = Ulz.x(parameter.C());
						// A precision of 0 is written as 1.
						precision = (precisionScale[0x0] == 0 ? ((byte)(1)) : ((byte)(precisionScale[0x0])));
						size++;
						scale = ((byte)(precisionScale[0x1]));
						size++;
						break;
					}
					case 109: {
						length = 8;
						size++;
						break;
					}
					case 165: {
						// Length is the byte count of the value's r array, written later as two
						// bytes.
						length = ((int)(((ngV)(parameter.q())).r.Length));
						size += 2;
						break;
					}
					case 175: {
						length = parameter.C().Length;
						size += 2;
						collationInfo = this.collation.P();
						size += 4;
						collationFlags = this.collation.E();
						size++;
						break;
					}
					case 231: {
						// Two bytes per character, so a 5-character value gives length 10; id 175
						// uses the plain character count.
						length = (parameter.C().Length * 2);
						size += 2;
						collationInfo = this.collation.P();
						size += 4;
						collationFlags = this.collation.E();
						size++;
						break;
					}
					default: {
						// Any id not listed above throws, so only these types can be encrypted.
						throw new System.Exception(String.Concat("Type ", typeId, " is not supported."));
					}
				}
				byte[] encryptionInfo = this.BuildEncryptionMetadata(metadata);
				size += encryptionInfo.Length;
				int offset = 0;
				byte[] typeInfo = new byte[size];
				typeInfo[0x0] = ((byte)(typeId));
				offset++;
				switch (typeId) {
					case 36:
					case 38:
					case 104:
					case 109: {
						typeInfo[offset++] = ((byte)(length));
						break;
					}
					case 108: {
						typeInfo[offset++] = ((byte)(length));
						typeInfo[offset++] = precision;
						typeInfo[offset++] = scale;
						break;
					}
					case 111: {
						tp temporal = ((tp)(parameter.q()));
						if ( (temporal.fR() == 0) ) {
							typeInfo[offset++] = ((byte)(length));
						}
						else {
							if ( (temporal.fR() == 1) ) {
								typeInfo[0x0] = 40;
							}
							else {
								typeInfo[0x0] = 41;
								typeInfo[offset] = scale;
								offset++;
							}
						}
						break;
					}
					case 165: {
						USw.q(typeInfo, offset, length);
						offset += 2;
						break;
					}
					case 175:
					case 231: {
						USw.q(typeInfo, offset, length);
						offset += 2;
						USw.t(typeInfo, offset, collationInfo);
						offset += 4;
						typeInfo[offset] = collationFlags;
						offset++;
						break;
					}
				}
				nVn.V(encryptionInfo, 0x0, typeInfo, offset, encryptionInfo.Length);
				return typeInfo;
			}
			
			/// <summary>
			/// Fixed 23-byte block: b, y, then G.s, G.C and G.M as four-byte values, dec copied at
			/// offset 14 and R after it. The size assumes an 8-byte dec.
			/// </summary>
			private byte[] BuildEncryptionMetadata(UwM metadata) {
				int size = 0;
				size++;
				size++;
				size += 0x4;
				size += 0x4;
				size += 0x4;
				size += 0x8;
				size++;
				byte[] buffer = new byte[size];
				int i = 0;
				buffer[i++] = metadata.b;
				buffer[i++] = metadata.y;
				USw.t(buffer, i, metadata.G.s);
				i += 0x4;
				USw.t(buffer, i, metadata.G.C);
				i += 0x4;
				USw.t(buffer, i, metadata.G.M);
				i += 0x4;
				nVn.V(metadata.G.dec, 0x0, buffer, i, metadata.G.dec.Length);
				i += metadata.G.dec.Length;
				buffer[i] = metadata.R;
				return buffer;
			}
			
			private string BuildParameterDeclarations() {
				nDj builder = new nDj();
				for ( int i = 0; (i < this.parameters.P()); i++ ) {
					if ( (builder.K() > 0x0) ) {
						builder.yl(", ");
					}
					RbX parameter = this.parameters.h(i);
					builder.yl("@").yl(parameter.B());
					builder.yl(" ");
					builder.yl(Ulz.B(parameter.x(), parameter));
				}
				string declarations = builder.ToString();
				return declarations;
			}
			
			private string GetCommandText() {
				string text = this.commandText.ToString();
				return text;
			}
			
		}
		

			#endregion
			
			#region UHF

		/// <summary>
		/// Procedure-call command like UHM that can also send DataTable values as table data; its
		/// constructor converts those values and queries the server for their column types before
		/// OT runs.
		/// </summary>
		internal sealed class UHF : Uli {
			private readonly int procedureId;
			private readonly string procedureName;
			private readonly RMS<UOQ> parameters;
			/// <summary>
			/// Set only when at least one DataTable parameter is found; stays null otherwise.
			/// </summary>
			private RMS<UHY> tableTypeColumns;
			private short options = 0;
			
			public UHF(UeD session, string procedureName, RMS<UOQ> parameters, Ult settings) : 
					this(session, -1, procedureName, parameters, settings) {
			}
			
			private UHF(UeD session, int procedureId, string procedureName, RMS<UOQ> parameters, Ult settings)
					: 
					base(session, settings) {
				this.procedureId = procedureId;
				this.procedureName = procedureName;
				this.parameters = parameters;
				// Must run here: it replaces DataTable values with UHw, which OT looks for.
				this.LoadTableTypeColumns();
			}
			
			private void LoadTableTypeColumns() {
				nDj filter = new nDj();
				nDj escaped = new nDj();
				nVO<UOQ> enumerator = this.parameters.h();
				try {
					while (enumerator.MoveNext()) {
						UOQ parameter = enumerator.Current;
						// A parameter qualifies only when its type id equals that of UOg.Rk and
						// its value is a DataTable.
						if ( ((UOg.Rk.dfb == parameter.U.dfb) 
									&& (parameter.F is System.Data.DataTable)) ) {
							parameter.F = UHw.t(((System.Data.DataTable)(parameter.F)));
							// The table type name comes from parameter.c; for names A and B the
							// filter becomes " t.name='A' OR t.name='B'".
							string typeName = UHF.EscapeLiteral(escaped, parameter.c);
							if ( (filter.K() == 0x0) ) {
								filter.yl(" t.name='").yl(typeName).yl("'");
								continue;
							}
							filter.yl(" OR t.name='").yl(typeName).yl("'");
						}
					}
				}
				finally {
					if ( (enumerator != null) ) {
						((IDisposable)(enumerator)).Dispose();
					}
				}
				if ( (filter.K() > 0x0) ) {
					// The filter is appended as AND (...) to the catalog query and run as a
					// separate UHR command on the same session.
					ROH query = ROH.K(String.Concat(UHF.TableTypeQuery, " AND (", filter.ToString(), ")"));
					UHR command = new UHR(base.G, this.D, UFj.w(query, null));
					USb reader = command.OT();
					this.tableTypeColumns = new RMS<UHY>();
					while (reader.rk()) {
						string typeName = ((string)(reader.x("table_type_name")));
						string columnName = ((string)(reader.x("column_name")));
						string dataType = ((string)(reader.x("data_type")));
						// max_length arrives as a short and precision and scale as bytes; the
						// unboxing casts need exactly those types.
						int maxLength = ((short)(reader.x("max_length")));
						byte precision = ((byte)(reader.x("precision")));
						byte scale = ((byte)(reader.x("scale")));
						this.tableTypeColumns.Add(new UHY(typeName, columnName, dataType, maxLength, precision, scale));
					}
					reader.i();
				}
			}
			
			/// <summary>
			/// Doubles each single quote so the name fits inside a quoted SQL literal: a'b becomes
			/// a''b. When Sc.Cu(value) is false the shared builder is cleared with U(0) and filled;
			/// its content is returned in either case.
			/// </summary>
			private static string EscapeLiteral(nDj builder, string value) {
				if ( !Sc.Cu(value) ) {
					builder.U(0x0);
					for ( int i = 0; (i < value.Length); i++ ) {
						char ch = value[i];
						if ( (ch == '\'') ) {
							builder.yl('\'');
						}
						builder.yl(ch);
					}
				}
				string escaped = builder.ToString();
				return escaped;
			}
			
			/// <summary>
			/// Same framing as UHM.OT, except that UHw values are written as tables.
			/// </summary>
			public override USb OT() {
				USz request = new USz();
				Uli.m(this.T, request);
				if ( (this.procedureName != null) ) {
					Uwt.Z(request, this.procedureName);
				}
				else {
					Uwt.h(request, 65535);
					Uwt.h(request, this.procedureId);
				}
				Uwt.h(request, this.options);
				nVO<UOQ> enumerator = this.parameters.h();
				try {
					while (enumerator.MoveNext()) {
						UOQ parameter = enumerator.Current;
						// Table value: name, status, type, three zeros via yu and the column
						// count, then per column yD(0), yA(1), its type and a zero, with a zero
						// closing the columns. Each row starts with 1 and holds its values in
						// column order, and a final 0 ends the rows.
						if ( ((UOg.Rk.dfb == parameter.U.dfb) 
									&& (parameter.F is UHw)) ) {
							Uwt.Y(request, parameter.G);
							Uwt.j(request, parameter.V);
							UYa.s(request, this.V.k, parameter.U);
							request.yu(0);
							request.yu(0);
							request.yu(0);
							UHw table = ((UHw)(parameter.F));
							int columnCount = table.d();
							UOg[] columnTypes = new UOg[columnCount];
							request.yA(columnCount);
							for ( int column = 0; (column < columnCount); column++ ) {
								request.yD(0);
								request.yA(1);
								// The resolved types are kept so each row's values are encoded
								// with the same type as their column.
								UOg columnType = this.ResolveColumnType(this.tableTypeColumns, parameter.c, table.j(column));
								columnTypes[column] = columnType;
								UYa.s(request, this.V.k, columnType);
								request.yu(0);
							}
							request.yu(0);
							for ( int row = 0; (row < table.f()); row++ ) {
								object[] values = table.R(row);
								request.yu(1);
								for ( int column = 0; (column < columnCount); column++ ) {
									UYa.U(request, this.V.k, columnTypes[column], values[column]);
								}
							}
							request.yu(0);
							continue;
						}
						// Other parameters are written as in UHM, without extra Y bytes.
						Uwt.Y(request, parameter.G);
						Uwt.j(request, parameter.V);
						UYa.s(request, this.V.k, parameter.U);
						UYa.U(request, this.V.k, parameter.U, parameter.F);
					}
				}
				finally {
					if ( (enumerator != null) ) {
						((IDisposable)(enumerator)).Dispose();
					}
				}
				Uek response = base.G.m(request.ry(), ((short)(3)));
				USb result = new UHj(response, this.D);
				return result;
			}
			
			/// <summary>
			/// Returns the type of the first entry whose type and column names both match under
			/// Sc.Cf, built by UwX.w from data type, max length, precision and scale, with the
			/// session collation; throws when none matches.
			/// </summary>
			private UOg ResolveColumnType(RMS<UHY> columns, string typeName, string columnName) {
				nVO<UHY> enumerator = columns.h();
				try {
					while (enumerator.MoveNext()) {
						UHY column = enumerator.Current;
						if ( (Sc.Cf(typeName, column.q()) 
									&& Sc.Cf(columnName, column.t())) ) {
							UOg type = UwX.w(RXp.m(column.m()), this.V.k, column.i(), column.o(), column.s(), true);
							type.dfc = UYM.B(this.V.G);
							return type;
						}
					}
				}
				finally {
					if ( (enumerator != null) ) {
						((IDisposable)(enumerator)).Dispose();
					}
				}
				throw new System.Exception(String.Concat("Unknown table:column ", typeName, ":", columnName));
			}
			
			private static string TableTypeQuery;
			
			/// <summary>
			/// Lists user-defined table types with their columns; LoadTableTypeColumns appends the
			/// name filter and reads six of the selected columns.
			/// </summary>
			static UHF() {
				UHF.TableTypeQuery = "SELECT t.name [table_type_name] ,schema_name(t.schema_id) [schema_name] ,c.name [c" +
"olumn_name] ,y.name [data_type] ,c.max_length ,c.precision ,c.scale ,c.is_identity ,c.is_" +
"nullable FROM sys.table_types t INNER JOIN sys.columns c ON c.object_id = t.type_table_ob" +
"ject_id INNER JOIN sys.types y ON y.user_type_id = c.user_type_id WHERE t.is_user_defined" +
" = 1 AND t.is_table_type = 1";
			}
			
		}
		

			#endregion
			
			#region UHY

		/// <summary>
		/// Immutable column description of a user-defined table type, filled from the catalog query
		/// and read through its accessors.
		/// </summary>
		internal sealed class UHY {
			private readonly string typeName;
			private readonly string columnName;
			private readonly string dataType;
			private readonly int maxLength;
			private readonly byte precision;
			private readonly byte scale;
			
			public UHY(string typeName, string columnName, string dataType, int maxLength, byte precision, byte scale) {
				this.typeName = typeName;
				this.columnName = columnName;
				this.dataType = dataType;
				this.maxLength = maxLength;
				this.precision = precision;
				this.scale = scale;
			}
			
			public string q() {
				return this.typeName;
			}
			
			public string t() {
				return this.columnName;
			}
			
			public string m() {
				return this.dataType;
			}
			
			public int i() {
				return this.maxLength;
			}
			
			public byte o() {
				return this.precision;
			}
			
			public byte s() {
				return this.scale;
			}
			
		}
		

			#endregion
			
			#region UHw

		/// <summary>
		/// Column names plus rows of values; rows are added only in t, so an instance is filled
		/// once and then read by index.
		/// </summary>
		internal sealed class UHw {
			private readonly string[] columnNames;
			private RMS<object[]> rows = new RMS<object[]>();
			
			private UHw(string[] columnNames) {
				this.columnNames = columnNames;
			}
			
			public int d() {
				return this.columnNames.Length;
			}
			
			public string j(int index) {
				return this.columnNames[index];
			}
			
			public object[] R(int index) {
				return this.rows.DH(index);
			}
			
			private void AddRow(object[] values) {
				this.rows.Add(values);
			}
			
			public int f() {
				return this.rows.Sy();
			}
			
			/// <summary>
			/// Copies the column names in order and each row's ItemArray in row order, so values
			/// line up with the names.
			/// </summary>
			public static UHw t(System.Data.DataTable table) {
				UHw result = null;
				string[] names = new string[table.Columns.Count];
				for ( int i = 0; (i < table.Columns.Count); i++ ) {
					names[i] = table.Columns[i].ColumnName;
				}
				result = new UHw(names);
				foreach (System.Data.DataRow row in table.Rows) {
					result.AddRow(row.ItemArray);
				}
				return result;
			}
			
		}
		

			#endregion
			
			#region UHO

		/// <summary>
		/// Batch runner with two modes that cannot be mixed: pu queues plain SQL, QA queues
		/// parameter sets for one prepared statement. pp runs the queued commands and fills update
		/// counts and errors read by pA and pW; pQ clears everything.
		/// </summary>
		internal sealed class UHO : ll {
			private readonly FQ connection;
			private readonly UeD session;
			private readonly Ult settings;
			/// <summary>
			/// Null until pp runs; QA also uses it to tell whether the batch has run.
			/// </summary>
			private int[] updateCounts;
			private System.Exception[] errors;
			private ROH preparedStatement;
			private RMS<Ula> preparedCommands;
			private RMS<UHR> sqlCommands;
			private int count;
			/// <summary>
			/// Shared across commands in CollectResults, so results land in queue order.
			/// </summary>
			private int resultIndex;
			/// <summary>
			/// From settings; a value of 0 or less puts every statement into one command.
			/// </summary>
			private int batchSize;
			
			public UHO(FQ connection, UeD session, Ult settings) {
				this.connection = connection;
				this.session = session;
				this.settings = settings;
				this.batchSize = this.settings.rc().dbc;
			}
			
			/// <summary>
			/// The first statement creates a command; later ones are appended with G(text, true)
			/// unless count is a multiple of batchSize. With batchSize 100, statements 0-99 share
			/// the first command and the 101st, at count 100, starts a second.
			/// </summary>
			public void pu(ROH statement) {
				if ( (this.preparedStatement != null) ) {
					throw new tg("TDSBatchOperationImpl", "prepare mode not allow mixed SQL");
				}
				if ( (this.sqlCommands == null) ) {
					this.sqlCommands = new RMS<UHR>();
					UHR command = new UHR(this.session, this.settings, String.Concat(((object)(statement.t()))));
					this.sqlCommands.Add(command);
				}
				else {
					if ( ((this.batchSize > 0) 
								&& ((this.count % this.batchSize) == 0)) ) {
						UHR command = new UHR(this.session, this.settings, String.Concat(((object)(statement.t()))));
						this.sqlCommands.Add(command);
					}
					else {
						this.sqlCommands.DH((this.sqlCommands.Sy() - 1)).G(String.Concat(((object)(statement.t()))), true);
					}
				}
				this.count++;
			}
			
			/// <summary>
			/// Groups like pu: a new command receives the statement's parameters via m and their
			/// values via C, later sets only via C.
			/// </summary>
			public void QA(ROH statement, Rbt parameters) {
				if ( (this.sqlCommands != null) ) {
					throw new tg("TDSBatchOperationImpl", "mixed SQL mode not allow prepare param");
				}
				// A different prepared statement is rejected while queued parameters have not been
				// run; after the batch has run, it resets the batch. Only the same object is treated
				// as the same statement.
				if ( ((this.preparedStatement != null) 
							&& (((object)(this.preparedStatement)) != ((object)(statement)))) ) {
					if ( (this.updateCounts == null) ) {
						throw new tg("TDSBatchOperationImpl", "prepare mode not allow mixed statement");
					}
					this.pQ();
				}
				if ( (this.preparedCommands == null) ) {
					this.preparedStatement = statement;
					this.preparedCommands = new RMS<Ula>();
					Ula command = new Ula(this.session, this.connection, this.settings, statement);
					command.m(parameters);
					command.C(parameters);
					this.preparedCommands.Add(command);
				}
				else {
					if ( ((this.batchSize > 0) 
								&& ((this.count % this.batchSize) == 0)) ) {
						Ula command = new Ula(this.session, this.connection, this.settings, statement);
						command.m(parameters);
						command.C(parameters);
						this.preparedCommands.Add(command);
					}
					else {
						this.preparedCommands.DH((this.preparedCommands.Sy() - 1)).C(parameters);
					}
				}
				this.count++;
			}
			
			public void pQ() {
				this.preparedStatement = null;
				this.preparedCommands = null;
				this.sqlCommands = null;
				this.count = 0;
				this.resultIndex = 0;
				this.updateCounts = null;
				this.errors = null;
			}
			
			/// <summary>
			/// Arrays are sized by count, so each queued entry expects one result; prepared
			/// commands run when present, else plain ones, and with nothing queued empty arrays are
			/// returned.
			/// </summary>
			public int[] pp() {
				this.updateCounts = new int[this.count];
				this.errors = new System.Exception[this.count];
				this.resultIndex = 0;
				if ( ((this.preparedStatement != null) 
							&& (this.preparedCommands != null)) ) {
					nVO<Ula> enumerator = this.preparedCommands.h();
					try {
						while (enumerator.MoveNext()) {
							Ula command = enumerator.Current;
							this.CollectResults(command.m());
						}
					}
					finally {
						if ( (enumerator != null) ) {
							((IDisposable)(enumerator)).Dispose();
						}
					}
				}
				else {
					if ( (this.sqlCommands != null) ) {
						nVO<UHR> enumerator = this.sqlCommands.h();
						try {
							while (enumerator.MoveNext()) {
								UHR command = enumerator.Current;
								this.CollectResults(command.m());
							}
						}
						finally {
							if ( (enumerator != null) ) {
								((IDisposable)(enumerator)).Dispose();
							}
						}
					}
				}
				return this.updateCounts;
			}
			
			/// <summary>
			/// An entry flagged by v() stores an exception with message a() and leaves its count 0;
			/// otherwise s() is stored. The results are closed with i().
			/// </summary>
			private void CollectResults(USV results) {
				while (results.rk()) {
					if ( results.v() ) {
						this.errors[this.resultIndex++] = new tg("TDSBatchOperationImpl", results.a());
						continue;
					}
					this.updateCounts[this.resultIndex++] = results.s();
				}
				results.i();
			}
			
			/// <summary>
			/// Returns 0 before pp has run or after pQ.
			/// </summary>
			public int pA(int index) {
				if ( (this.updateCounts != null) ) {
					return this.updateCounts[index];
				}
				return 0;
			}
			
			/// <summary>
			/// Returns null before pp has run or after pQ.
			/// </summary>
			public System.Exception pW(int index) {
				if ( (this.errors != null) ) {
					return this.errors[index];
				}
				return null;
			}
			
			/// <summary>
			/// Number of statements or parameter sets queued since the last reset.
			/// </summary>
			public int pJ() {
				return this.count;
			}
			
		}
		

			#endregion
			
}
