/*
 * Builds and reads the frames of a binary database wire protocol and authenticates against a
 * directory server. Request classes derive from CXG and write themselves in yU: each first writes
 * a header through COq.X with Y and k from the base class, then its own body. Responses derive
 * from Ciz and take a Csd header plus a Cie body. Csq reads the result kind at construction, keeps
 * column metadata, and decodes rows one at a time on demand through DecodeValue, which recurses
 * into collection, field and tuple values. Csi gathers parameters into index-aligned arrays that
 * fit Cst.X.
 */
using System;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.Data.Common;
using EvdeFen.ODBCm;

namespace rcp240Y {
/// <summary>
/// Holds the five header values given to the constructor. Csq.ReadRow reads q() as the version, and
/// the fifth value x has no getter in this class.
/// </summary>
internal class Csd
{
	
	public byte dgp;
	public byte O;
	public short dgq;
	public byte s;
	public int x;

	public Csd(byte version, byte flags, short stream, byte opcode, int length)
	{
		dgp = version;
		O = flags;
		dgq = stream;
		s = opcode;
		x = length;
	}
	
	public byte q()
	{
		byte version = dgp;
		return version;
	}
	
	public byte R()
	{
		byte flags = O;
		return flags;
	}
	
	public short Y()
	{
		short stream = dgq;
		return stream;
	}
	
	public byte L()
	{
		byte opcode = s;
		return opcode;
	}
	
}

/// <summary>
/// Directory-server authenticator. The bind and search calls report through the ILdapCallbacks callbacks, and
/// the results are kept in the flag fields checked after each call.
/// </summary>
internal class CsN : FV, ILdapCallbacks
{
	
	private eRR ldap;
	private string foundDn;
	private bool bindSucceeded;
	private bool searchSucceeded;

	public CsN(CXd settings)
	{
		// Passing this registers the callbacks below, through which bind and search results reach
		// the flag fields.
		ldap = new eRR(this);
		ldap.C(settings.ME);
		ldap.k(settings.deo);
		ldap.L(3);
		// Any exception while reading the connection repository is swallowed. Construction then
		// continues with base.x unchanged.
		try
		{
			Ow repository = (Ow) this.R.ot("connection");
			FJ.V(ldap, repository);
			base.x = FJ.P(repository);
		}
		catch (System.Exception)
		{
		}

		ldap.M("SSLIncludeCertChain=true");
		// agr is set to the same eRR instance only after all options have been applied.
		agr = ldap;
	}
	
	/// <summary>
	/// Rejects a non-empty dn with an empty password before contacting the server, while an empty
	/// dn with an empty password is passed through. bindSucceeded is reset first so a success from
	/// an earlier bind cannot carry over. The check right after X() only sees a result that py
	/// reported before X() returned.
	/// </summary>
	public void I(string dn, string password)
	{
		bindSucceeded = false;
		if (!string.IsNullOrEmpty(dn) && string.IsNullOrEmpty(password))
		{
			throw CXs.X("bind", "LDAP bind failed!");
		}
		ldap.n(dn);
		ldap.j(password);
		ldap.X();
		if (!bindSucceeded)
		{
			throw CXs.X("bind", "LDAP bind failed!");
		}
	}
	
	public string P(string dn, string filter)
	{
		// The search succeeds when a result code of 0 arrives. If no entry matched, foundDn is
		// null.
		searchSucceeded = false;
		this.foundDn = null;
		ldap.n(dn);
		ldap.P(filter);
		string result;
		if (!searchSucceeded)
		{
			throw CXs.X("search", "LDAP serach failed!");
		}
		
		result = this.foundDn;
		return result;
	}
	
	/// <summary>
	/// A nonzero result code leaves the flag false, and P then throws.
	/// </summary>
	public void pN(int messageId, string dn, int resultCode, string description)
	{
		if (resultCode == 0)
		{
			searchSucceeded = true;
		}
		
	}
	
	/// <summary>
	/// Overwrites foundDn on every reported entry, so when several entries match, P returns the
	/// last one.
	/// </summary>
	public void mg(int messageId, string dn)
	{
		this.foundDn = dn;
	}
	
	public void mK(int messageId, string dn)
	{
	}
	
	public void ww(string text, int code, string detail)
	{
	}
	
	public void mQ(int messageId, string dn)
	{
	}
	
	public void mH(int messageId, string dn)
	{
	}
	
	public void py(int messageId, string dn, int resultCode, string description)
	{
		if (resultCode == 0)
		{
			bindSucceeded = true;
		}
		
	}
	
	public void we(int messageId, string dn, string value)
	{
	}
	
	public void DD(int messageId, string dn, int resultCode, string description, bool[] flags)
	{
	}
	
	public void mv(int messageId, string dn)
	{
	}
	
	public void f(int messageId, string dn, int resultCode, string description, string name, byte[] data)
	{
	}
	
	public void Nx(string text)
	{
	}
	
	public void wB(string first, string second, string third)
	{
	}
	
	public void Dp(string first, string second, string third, string fourth, string fifth)
	{
	}
	
	public void Dx(string first, string second, string third, int code, string fifth)
	{
	}
	
}

/// <summary>
/// Request whose body is only the query string, written after a header built from Y, flags 0, k and
/// 9.
/// </summary>
internal class Csm : CXG
{
	
	private readonly string query;

	public Csm(byte protocolVersion, short streamId, short consistency, string query) : base(protocolVersion, streamId, consistency)
	{
		this.query = query;
	}
	
	public override void yU(Cib output)
	{
		COq.X(output, Y, 0, k, 9);
		COq.a(output, this.query);
	}
	
}

/// <summary>
/// Request carrying a query plus optional values, page size and paging state. yU picks one of three
/// body layouts by Y, and the flags byte from GetFlags tells which optional parts follow.
/// </summary>
internal class Cst : CXG
{
	
	private string query;
	private int pageSize;
	private bool skipMetadata;
	private string[] valueNames;
	private object[] values;
	private int[] valueTypes;
	private byte[] pagingState;
	private long timestamp;
	private short serialConsistency;

	public Cst(byte protocolVersion, short streamId, short consistency, string query, int pageSize, byte[] pagingState) : base(protocolVersion, streamId, consistency)
	{
		this.query = query;
		this.pageSize = pageSize;
		skipMetadata = false;
		this.valueNames = null;
		values = null;
		this.pagingState = pagingState;
		timestamp = 0L;
		serialConsistency = 0;
	}
	
	/// <summary>
	/// The three arrays are matched by index. types needs an entry for every value, and names are
	/// sent only when none of them is null.
	/// </summary>
	public void X(string[] names, object[] values, int[] types)
	{
		this.valueNames = names;
		this.values = values;
		valueTypes = types;
	}
	
	public override void yU(Cib output)
	{
		COq.X(output, Y, 0, base.k, 7);
		COq.a(output, query);
		// Y equal to 1 and Y equal to 2 each get their own layout; any other value uses
		// WriteCurrent.
		if (Y == 1)
		{
			WriteV1(output);
		}
		else if (Y == 2)
		{
			WriteV2(output);
		}
		else
		{
			WriteCurrent(output);
		}
		
	}
	
	/// <summary>
	/// Has no flags byte: values, when there are any, come before the consistency M, and names are
	/// never written.
	/// </summary>
	private void WriteV1(Cib output)
	{
		if (values != null && values.Length > 0)
		{
			WriteValues(output, null, values, valueTypes);
		}
		
		output.yB(M);
	}
	
	private void WriteV2(Cib output)
	{
		// Bit 64 is cleared, so names are never sent in this layout. For example, flags 69 from
		// GetFlags become 5.
		byte flags = (byte)(this.GetFlags() & ~64);
		output.yB(M);
		output.iZ(flags);
		if ((flags & 1) > 0)
		{
			WriteValues(output, null, values, valueTypes);
		}
		
		if ((flags & 4) > 0)
		{
			output.yA(pageSize);
		}
		
		if ((flags & 8) > 0)
		{
			COq.P(output, this.pagingState);
		}
		
		if ((flags & 16) > 0)
		{
			output.yB(serialConsistency);
		}
		
	}
	
	/// <summary>
	/// Writes M and the flags byte, then each optional part in the fixed order of bits 1 or 64, 4,
	/// 8, 16 and 32.
	/// </summary>
	private void WriteCurrent(Cib output)
	{
		byte flags = this.GetFlags();
		output.yB(M);
		output.iZ(flags);
		if ((flags & 1) > 0 || (flags & 64) > 0)
		{
			// GetFlags sets 64 only when every name is non-null, so either all names are written
			// or none.
			WriteValues(output, (flags & 64) > 0 ? this.valueNames : null, values, valueTypes);
		}
		
		if ((flags & 4) > 0)
		{
			output.yA(pageSize);
		}
		
		if ((flags & 8) > 0)
		{
			COq.P(output, this.pagingState);
		}
		
		if ((flags & 16) > 0)
		{
			output.yB(serialConsistency);
		}
		
		if ((flags & 32) > 0)
		{
			output.yf(timestamp);
		}
		
	}
	
	/// <summary>
	/// Writes the count, then for each value an optional name followed by the value encoded by its
	/// type code. With null values nothing is written at all, not even a zero count.
	/// </summary>
	private static void WriteValues(Cib output, string[] names, object[] values, int[] types)
	{
		if (values != null)
		{
			output.yB(values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				if (names != null && names[i] != null)
				{
					COq.E(output, names[i]);
				}
				
				COq.X(output, types[i], values[i]);
			}
			
		}
		
	}
	
	/// <summary>
	/// Sets 4 for a positive page size, 64 for a non-empty name array without nulls, 1 for
	/// non-empty values, 2 for skipMetadata, 8 for a paging state, 16 for a nonzero serial
	/// consistency and 32 for a positive timestamp. Example: page size 100 and two named values
	/// give 4 | 64 | 1 = 69.
	/// </summary>
	private byte GetFlags()
	{
		byte result = 0;
		if (pageSize > 0)
		{
			result = (byte) (result | 4);
		}
		
		if (this.valueNames != null && this.valueNames.Length > 0)
		{
			bool flag = true;
			for (int i = 0; i < this.valueNames.Length; i++)
			{
				string text = this.valueNames[i];
				if (text == null)
				{
					flag = false;
					break;
				}
			}
			
			if (flag)
			{
				result = (byte) (result | 64);
			}
			
		}
		
		if (values != null && values.Length > 0)
		{
			result = (byte) (result | 1);
		}
		
		if (skipMetadata)
		{
			result = (byte) (result | 2);
		}
		
		if (this.pagingState != null)
		{
			result = (byte) (result | 8);
		}
		
		if (serialConsistency != 0)
		{
			result = (byte) (result | 16);
		}
		
		if (timestamp > 0L)
		{
			result = (byte) (result | 32);
		}
		
		byte result_1 = result;
		return result_1;
	}
	
}

/// <summary>
/// Collects parameters one at a time into three parallel lists. X(name, value, type) appends to all
/// three, so X(), W() and O() return arrays that line up by index and fit Cst.X.
/// </summary>
internal sealed class Csi
{
	
	private readonly KJV<string> names = new KJV<string>();
	private readonly KJV<object> values = new KJV<object>();
	private readonly KJV<int> types = new KJV<int>();

	public Csi()
	{
	}

	public void X(string name, object value, int type)
	{
		this.names.Add(name);
		this.values.Add(value);
		types.Add(type);
	}
	
	public string[] X()
	{
		string[] result = this.names.d();
		return result;
	}
	
	public object[] W()
	{
		object[] result = this.values.d();
		return result;
	}
	
	public int[] O()
	{
		int[] result = types.d();
		return result;
	}
	
	/// <summary>
	/// The value count, which equals the length of each returned array.
	/// </summary>
	public int E()
	{
		int result = this.values.mB();
		return result;
	}
	
}

/// <summary>
/// Adds nothing to Ciz; header and body go straight to the base constructor.
/// </summary>
internal sealed class CsX : Ciz
{
	
	public CsX(Csd header, Cie body) : base(header, body)
	{
	}
	
}

/// <summary>
/// Request whose body is the fixed list of three event names, written after a header built from Y,
/// k and 11. The consistency passed to the base is always 1.
/// </summary>
internal class CsO : CXG
{
	
	private KJV<string> events;

	public CsO(byte protocolVersion, short streamId) : base(protocolVersion, streamId, 1)
	{
		events = new KJV<string>();
		events.Add("STATUS_CHANGE");
		events.Add("TOPOLOGY_CHANGE");
		events.Add("SCHEMA_CHANGE");
	}
	
	public override void yU(Cib output)
	{
		COq.X(output, Y, 0, k, 11);
		COq.u(output, events);
	}
	
}

/// <summary>
/// Parses a result response. The constructor reads the kind and its kind-specific body, but for row
/// results only the metadata and row count are read up front; q() reads each row later from the
/// same body.
/// </summary>
internal class Csq : Ciz
{
	
	private int kind;
	private string keyspaceName;
	private byte[] pagingState;
	private COw[] columns;
	private int rowCount;
	private int rowIndex;
	/// <summary>
	/// A single array reused for every row. ReadRow overwrites it in place, so the array returned
	/// by M() changes on the next q() and must be copied to keep a row.
	/// </summary>
	private object[] row;
	private Cie body;
	private Cqy schemaChange;
	private byte[] preparedId;
	/// <summary>
	/// Serializes q(), so each increment of rowIndex pairs with exactly one ReadRow on the body.
	/// </summary>
	private object rowLock = new object();

	public Csq(Csd header, Cie body) : base(header, body)
	{
		this.body = body;
		this.Initialize(header);
	}
	
	public string n()
	{
		string result = keyspaceName;
		return result;
	}
	
	public COw[] L()
	{
		COw[] result = columns;
		return result;
	}
	
	public byte[] j()
	{
		byte[] result = preparedId;
		return result;
	}
	
	public Cqy C()
	{
		Cqy result = schemaChange;
		return result;
	}
	
	public bool q(int index)
	{
		bool result = false;
		return result;
	}
	
	/// <summary>
	/// Returns the row count only for kind 2; every other kind reports 0.
	/// </summary>
	public int k()
	{
		int result;
		if (kind == 2)
		{
			result = rowCount;
		}
		else
		{
			result = 0;
		}

		return result;
	}
	
	/// <summary>
	/// Kinds other than 2 throw. rowIndex starts at -1, so with rowCount 3 the first three calls
	/// read rows 0 to 2 and return true, and every later call returns false without reading.
	/// </summary>
	public bool q()
	{
		if (kind != 2)
		{
			string message = "read";
			string text = "The stream mode is not supported in the response type: {0}.";
			object[] array = new object[1];
			array[0] = kind;
			throw CXs.X(message, text, array);
		}
		
		lock (rowLock)
		{
			if (++rowIndex < rowCount)
			{
				ReadRow(body);
				return true;
			}
		}

		return false;
	}
	
	public object[] M()
	{
		object[] result = row;
		return result;
	}
	
	public bool P()
	{
		bool result = pagingState != null;
		return result;
	}
	
	public byte[] X()
	{
		byte[] result = pagingState;
		return result;
	}
	
	/// <summary>
	/// Kind 1 has no further body, kinds 2 to 5 each read their own part, and any other value
	/// throws. rowCount stays 0 for every kind except 2.
	/// </summary>
	private void Initialize(Csd header)
	{
		rowCount = 0;
		rowIndex = -1;
		kind = body.NQ();
		if (kind != 1)
		{
			if (kind == 2)
			{
				ReadRows(body);
			}
			else if (kind == 3)
			{
				ReadSetKeyspace(body);
			}
			else if (kind == 4)
			{
				ReadPrepared(body);
			}
			else if (kind == 5)
			{
				ReadSchemaChange(body);
			}
			else
			{
				string message = "ResultResponse";
				string text = "Unknown response type: {0}.";
				object[] array = new object[1];
				array[0] = kind;
				throw CXs.X(message, text, array);
			}
		}
		
	}
	
	private void ReadSchemaChange(Cie input)
	{
		schemaChange = CqO.T(base.F, input);
	}
	
	private void ReadSetKeyspace(Cie input)
	{
		keyspaceName = COq.d(input);
	}
	
	private void ReadPrepared(Cie input)
	{
		int idLength = input.Nm();
		preparedId = input.yH(idLength);
		columns = ReadPreparedMetadata(input);
		row = new object[columns.Length];
	}
	
	/// <summary>
	/// Metadata is read first because it precedes the count in the body. The row array is sized
	/// from the columns, so a result without column specs yields empty rows.
	/// </summary>
	private void ReadRows(Cie input)
	{
		columns = ReadRowsMetadata(input);
		row = new object[columns.Length];
		rowCount = input.NQ();
	}
	
	/// <summary>
	/// Flag bit 2 brings a paging state. Bit 4 means no column specs follow, and an empty array is
	/// returned. Bit 1 means one keyspace and table pair, read once, applies to every column
	/// instead of a pair per column.
	/// </summary>
	private COw[] ReadRowsMetadata(Cie input)
	{
		pagingState = null;
		int flags = input.NQ();
		int columnCount = input.NQ();
		if ((flags & 2) > 0)
		{
			pagingState = COq.O(input);
		}
		
		if ((flags & 4) > 0)
		{
			return new COw[0];
		}
		
		string globalKeyspace = null;
		string globalTable = null;
		if ((flags & 1) > 0)
		{
			globalKeyspace = COq.d(input);
			globalTable = COq.d(input);
		}
		
		KJV<COw> list = new KJV<COw>();
		for (int i = 0; i < columnCount; i++)
		{
			string columnKeyspace;
			string columnTable;
			if ((flags & 1) > 0)
			{
				columnKeyspace = globalKeyspace;
				columnTable = globalTable;
			}
			else
			{
				columnKeyspace = COq.d(input);
				columnTable = COq.d(input);
			}
			
			string name = COq.d(input);
			int columnTypeCode = input.Nm();
			CyF columnType = COq.I(input, columnTypeCode);
			list.Add(new COw(columnKeyspace, columnTable, name, columnTypeCode, null, columnType));
		}
		
		COw[] result = list.j(typeof(COw));
		return result;
	}
	
	/// <summary>
	/// Uses the same column layout as row metadata, but it is preceded by a partition key count,
	/// checked to lie between 0 and the column count, and that many key indexes. The paging and
	/// no-metadata bits are not examined here.
	/// </summary>
	private COw[] ReadPreparedMetadata(Cie input)
	{
		int flags = input.NQ();
		int columnCount = input.NQ();
		int partitionKeyCount = Csq.CheckCount(input.NQ(), columnCount);
		int[] partitionKeyIndexes = new int[partitionKeyCount];
		for (int i = 0; i < partitionKeyIndexes.Length; i++)
		{
			int partitionKeyIndex = input.Nm();
			partitionKeyIndexes[i] = partitionKeyIndex;
		}
		
		string globalKeyspace = null;
		string globalTable = null;
		if ((flags & 1) > 0)
		{
			globalKeyspace = COq.d(input);
			globalTable = COq.d(input);
		}
		
		KJV<COw> list = new KJV<COw>();
		for (int i = 0; i < columnCount; i++)
		{
			string columnKeyspace;
			string columnTable;
			if ((flags & 1) > 0)
			{
				columnKeyspace = globalKeyspace;
				columnTable = globalTable;
			}
			else
			{
				columnKeyspace = COq.d(input);
				columnTable = COq.d(input);
			}
			
			string name = COq.d(input);
			int columnTypeCode = input.Nm();
			CyF columnType = COq.I(input, columnTypeCode);
			list.Add(new COw(columnKeyspace, columnTable, name, columnTypeCode, null, columnType));
		}
		
		COw[] result = list.j(typeof(COw));
		return result;
	}
	
	/// <summary>
	/// Reads one length-prefixed value per column, in column order. A negative length gives null. A
	/// zero length also gives null, except for type code 13, which still goes through DecodeValue
	/// with an empty array.
	/// </summary>
	private void ReadRow(Cie input)
	{
		byte version = base.F.q();
		for (int i = 0; i < row.Length; i++)
		{
			COw column = columns[i];
			int length = input.NQ();
			if (length < 0)
			{
				row[i] = null;
				continue;
			}
			
			if (length == 0 && column.q() != 13)
			{
				row[i] = null;
				continue;
			}
			
			byte[] array = input.yH(length);
			row[i] = DecodeValue(version, array, column.q(), column.X());
		}
		
	}
	
	/// <summary>
	/// Converts one value by its column type code. Collection, field and tuple codes read their
	/// parts through a Cia over data and call this method again for each part with the element
	/// types taken from type.
	/// </summary>
	private static object DecodeValue(byte version, byte[] data, int typeCode, CyF type)
	{
		switch (typeCode)
		{
			case 0:
			{
				// Code 0 is decoded only for the duration class name, via Css, into its text form;
				// any other class name throws.
				if (HG.FG(type.X(), "org.apache.cassandra.db.marshal.DurationType"))
				{
					return Css.ND(data).j();
				}
				string message = "decodeValue";
				string text = "Unsupported type code: {0}.";
				object[] array = new object[1];
				array[0] = typeCode;
				throw CXs.X(message, text, array);
			}
			case 1:
			{
				return Cie.O(data, 0, data.Length, COq.B);
			}
			// Codes 2 and 5, like 11 below, are read as an 8-byte big-endian long.
			case 2:
			case 5:
			{
				return ReadLong(data);
			}
			case 3:
			{
				byte[] array = new byte[data.Length];
				Cas.V(data, 0, array, 0, data.Length);
				return array;
			}
			case 4:
			{
				// Only a first byte equal to 1 gives true; 0 and every other byte give false.
				return data[0] == 1;
			}
			case 6:
			{
				// The first four bytes give the scale via Cie.nf, and the remaining bytes form the
				// unscaled part passed with it to Cie.nn.
				int scale = Cie.nf(data, 0);
				byte[] unscaled = new byte[data.Length - 4];
				Cas.V(data, 4, unscaled, 0, data.Length - 4);
				return Cie.nn(unscaled, scale);
			}
			case 7:
			{
				return Cie.d(data);
			}
			case 8:
			{
				return Cie.V(data);
			}
			case 9:
			{
				return Cie.nf(data, 0);
			}
			case 11:
			{
				long milliseconds = ReadLong(data);
				return milliseconds;
			}
			case 12:
			case 15:
			{
				return ReadUuid(data);
			}
			case 13:
			{
				return Cie.O(data, 0, data.Length, COq.C);
			}
			case 14:
			{
				return new CiH(data).ToString();
			}
			case 16:
			{
				// Four bytes are formatted as dotted IPv4, and 16 bytes as an IPv6 address.
				if (data.Length == 16)
				{
					return new System.Net.IPAddress(data).ToString();
				}
				// Any length other than 16 is read as four bytes.
				return (255 & data[0]) + "." + (255 & data[1]) + "." + (255 & data[2]) + "." + (255 & data[3]);
			}
			case 17:
			{
				int b0 = 255 & data[0];
				int b1 = 255 & data[1];
				int b2 = 255 & data[2];
				int b3 = 255 & data[3];
				// Big-endian 32-bit value: bytes 00 00 01 00 give 256.
				int days = b0 << 24 | b1 << 16 | b2 << 8 | b3;
				return days;
			}
			case 18:
			{
				long nanoseconds = ReadLong(data);
				// Integer division truncates toward zero, so 1,999,999 ns gives 1 ms.
				int milliseconds = (int) (nanoseconds / 1000000L);
				return milliseconds;
			}
			case 19:
			{
				// Bytes FF FE give 0xFFFE, which the short cast turns into -2.
				return (short) (data[0] << 8 | data[1]);
			}
			case 20:
			{
				// Byte 0xFF reads as -1.
				return (sbyte) data[0];
			}
			case 34:
			{
				Cia reader = new Cia(data);
				// The element count may not exceed data.Length, which rejects negative or
				// oversized counts before anything is allocated. For example, a 10-byte value
				// claiming 1000 elements throws. The same check applies to lists and maps below.
				int count = Csq.CheckCount(Csq.ReadCount((Cie) reader, version), data.Length);
				Csu set = new Csu(count);
				for (int i = 0; i < count; i++)
				{
					byte[] itemData = Csq.ReadBytes((Cie) reader, version);
					// Each element decodes with type code X(0) and type W(0) of the collection's
					// type.
					set.V[i] = Csq.DecodeValue(version, itemData, type.X(0), type.W(0));
				}
				
				return set;
			}
			case 32:
			{
				Cia reader = new Cia(data);
				int count = Csq.CheckCount(Csq.ReadCount((Cie) reader, version), data.Length);
				object[] array = new object[count];
				for (int i = 0; i < count; i++)
				{
					byte[] itemData = Csq.ReadBytes((Cie) reader, version);
					array[i] = Csq.DecodeValue(version, itemData, type.X(0), type.W(0));
				}
				
				return array;
			}
			case 33:
			{
				Cia reader = new Cia(data);
				int count = Csq.CheckCount(Csq.ReadCount((Cie) reader, version), data.Length);
				Cba map = new Cba();
				for (int i = 0; i < count; i++)
				{
					byte[] keyData = Csq.ReadBytes((Cie) reader, version);
					byte[] valueData = Csq.ReadBytes((Cie) reader, version);
					object key = Csq.DecodeValue(version, keyData, type.X(0), type.W(0));
					// Keys decode with the first type parameter and values with the second.
					object value = Csq.DecodeValue(version, valueData, type.X(1), type.W(1));
					map.d(key, value);
				}
				
				return map;
			}
			case 48:
			{
				Cia reader = new Cia(data);
				Cba fields = new Cba();
				if (type != null)
				{
					int i = 0;
					while (i < type.W())
					{
						// Fields are read only while reader.Np() is true. Names for which HG.WU is
						// true are left out, and a null field value is stored as the Csz.f marker.
						if (reader.Np())
						{
							string fieldName = type.O(i);
							if (!HG.WU(fieldName))
							{
								int fieldTypeCode = type.X(i);
								CyF fieldType = type.W(i);
								byte[] fieldData = Csq.ReadBytes((Cie) reader, version);
								object fieldValue = Csz.f;
								if (fieldData != null)
								{
									fieldValue = Csq.DecodeValue(version, fieldData, fieldTypeCode, fieldType);
								}
								
								fields.d(fieldName, fieldValue);
							}
						}
						
						i++;
					}
				}
				
				return fields;
			}
			case 49:
			{
				Cia reader = new Cia(data);
				object[] array = new object[type.W()];
				if (type != null)
				{
					for (int i = 0; i < type.W(); i++)
					{
						int itemTypeCode = type.X(i);
						CyF itemType = type.W(i);
						// Once reader.Np() is false, that slot and every later one get the Cyl.X()
						// instance instead of a value. Items are read with COq.O whatever the
						// version.
						if (!reader.Np())
						{
							for (int j = i; j < type.W(); j++)
							{
								array[j] = Cyl.X();
							}
							
							break;
						}
						
						byte[] itemData = COq.O((Cie) reader);
						array[i] = Csq.DecodeValue(version, itemData, itemTypeCode, itemType);
					}
				}
				
				return array;
			}
			default:
			{
				string message = "decodeValue";
				string text = "Unsupported type code: {0}.";
				object[] array = new object[1];
				array[0] = typeCode;
				throw CXs.X(message, text, array);
			}
		}
	}
	
	/// <summary>
	/// System.Guid's byte-array constructor reads its first three groups (4, 2 and 2 bytes)
	/// little-endian. Those groups are therefore reversed so the Guid's text shows the bytes in
	/// data's order; the last eight bytes pass through unchanged.
	/// </summary>
	private static object ReadUuid(byte[] data)
	{
		object result;
		byte[] array = new byte[16];
		array[0] = data[3];
		array[1] = data[2];
		array[2] = data[1];
		array[3] = data[0];
		array[4] = data[5];
		array[5] = data[4];
		array[6] = data[7];
		array[7] = data[6];
		array[8] = data[8];
		array[9] = data[9];
		array[10] = data[10];
		array[11] = data[11];
		array[12] = data[12];
		array[13] = data[13];
		array[14] = data[14];
		array[15] = data[15];
		result = new System.Guid(array);
		return result;
	}
	
	/// <summary>
	/// Big-endian: data[0] is the most significant byte, so 00 00 00 00 00 00 01 2C gives 300. data
	/// must hold at least eight bytes.
	/// </summary>
	private static long ReadLong(byte[] data)
	{
		long num = 255 & data[0];
		long num2 = 255 & data[1];
		long num3 = 255 & data[2];
		long num4 = 255 & data[3];
		long num5 = 255 & data[4];
		long num6 = 255 & data[5];
		long num7 = 255 & data[6];
		long num8 = 255 & data[7];
		long num9 = num << 56 | num2 << 48 | num3 << 40 | num4 << 32 | num5 << 24 | num6 << 16 | num7 << 8 | num8;
		return num9;
	}
	
	/// <summary>
	/// Returns count when it lies in 0..limit and throws otherwise.
	/// </summary>
	private static int CheckCount(int count, int limit)
	{
		if (count < 0 || count > limit)
		{
			string message = "read";
			string text = "Invalid element count: {0}.";
			object[] array = new object[1];
			array[0] = count;
			throw CXs.X(message, text, array);
		}
		
		return count;
	}
	
	/// <summary>
	/// Versions below 3 read the count with Nm and later versions with NQ. ReadBytes splits on the
	/// same version.
	/// </summary>
	private static int ReadCount(Cie input, byte version)
	{
		int result;
		if (version < 3)
		{
			result = input.Nm();
		}
		else
		{
			result = input.NQ();
		}
		
		return result;
	}
	
	private static byte[] ReadBytes(Cie input, byte version)
	{
		byte[] result;
		if (version < 3)
		{
			result = COq.W(input);
		}
		else
		{
			result = COq.O(input);
		}

		return result;
	}

}
}
