/*
 * Holds the server-side plumbing for one client connection, and most of it streams query results
 * through a ppq sink. TlsChannel wraps a pqJ engine: inbound bytes go in through i, and outbound
 * bytes go out through k to the owning pXZ. SessionInfo, SessionOptions and VariableTable hold
 * per-session state. MessageAssembler merges packets in order of their E.f number, and
 * ConnectionPropertiesCache builds one DX per data-source name. ResultWriter writes column
 * metadata, then rows, then a closing record to the sink; when the sink's tW reports a suspend, it
 * parks the rest in a PendingRows that a later Resume continues.
 */
using System;
using System.Collections;
using System.IO;

namespace rno150J {

/// <summary>
/// Adapts a pqJ engine to the owning pXZ connection. Call l first to configure the engine. After
/// that, i feeds inbound bytes to the engine, tk keeps the latest bytes handed back, and k forwards
/// outbound bytes to the connection.
/// </summary>
internal sealed class TlsChannel : ppW, XMD {
	private pXZ connection;
	private pqJ tlsEngine;
	private byte[] receivedData;
	public TlsChannel(pXZ owner) {
		connection = owner;
		// The engine is created once per channel with fixed arguments; l must still configure it
		// before i is used.
		tlsEngine = new pqJ(false, false, 40, "Microsoft Unified Security Protocol Provider", 0, false, 0);
	}
	/// <summary>
	/// Sets up the engine for a new context and hands this object to it through both MF and MC.
	/// Stale data from any earlier use is cleared, so c returns null until tk runs again.
	/// </summary>
	public void l(pev context) {
		tlsEngine.Mk(context);
		tlsEngine.MW(192);
		tlsEngine.MV("*");
		tlsEngine.MM(false);
		tlsEngine.MF(this);
		tlsEngine.MC((ppW)this);
		receivedData = null;
	}
	/// <summary>
	/// Returns the array from the latest tk call. This is null before any call, after l, or when
	/// the last call had no bytes.
	/// </summary>
	public byte[] c() {
		byte[] data = receivedData;
		return data;
	}
	public void m() {
	}
	/// <summary>
	/// A null or zero-length array is ignored, so the engine never sees an empty write.
	/// </summary>
	public void i(byte[] data) {
		bool empty = data == null || !(data.Length > 0);
		if (!empty) {
			tlsEngine.tU(data, 0, data.Length);
		}
	}
	/// <summary>
	/// Keeps a private copy of count bytes starting at offset, e.g. offset 5 and count 3 yield a
	/// 3-byte array filled by XAY.T. A null buffer or a count of zero or less clears the stored
	/// data instead. It reports 0 in every case.
	/// </summary>
	public int tk(byte[] buffer, int offset, int count) {
		int result;
		bool empty = buffer == null || !(count > 0);
		if (!empty) {
			receivedData = new byte[count];
			XAY.T(buffer, offset, receivedData, 0, count);
		} else {
			receivedData = null;
		}
		result = 0;
		return result;
	}
	/// <summary>
	/// Only the byte range is used; first and second are ignored. The bytes are wrapped by XTK.E
	/// and sent to the connection with type 0 and flag pWi.e.
	/// </summary>
	public void k(byte[] buffer, int offset, int count, int first, int second) {
		connection.w((short)0, pWi.e, XTK.E(buffer, offset, count));
	}

	/// <summary>
	/// These interface members have empty bodies, so anything delivered through them is dropped.
	/// </summary>
	public void Rx (byte[] data) {}
	public void RW (XTv error) {}
	public void Rk () {}
	public void Rq (bool value) {}
	public void Rx () {}
	public void Rn (string message) {}
	public void M (byte[] data, string first, string second, string third, bool[] flags) {}
}

/// <summary>
/// Plain holder with public fields; a new instance has no source, no message and a count of 0.
/// </summary>
internal sealed class RequestState {
	public RequestState() {}
	public pWF Source = null;
	public pWM Message = null;
	public int Count = 0;
}

/// <summary>
/// Mutable per-session state with no logic. Reference fields such as Options and Variables stay
/// null until something assigns them.
/// </summary>
internal class SessionInfo {
	public SessionInfo() {}
	public pXY[] DataSources;
	public short Status;
	public int PacketSize;
	public string UserName;
	public long TdsVersion;
	public pXi Collation;
	public pWS Login;
	public string Database;
	public string Language;
	public long SessionId;
	public string HostName;
	public SessionOptions Options;
	public VariableTable Variables;
	public System.DateTime LoginTime;
	public VariableTable SessionVariables;
}

/// <summary>
/// Implements ppq by delegating to the owning connection. It reads the version and collation from
/// connection.o() on every call, so a change in session state is seen at once. It also keeps the
/// single PendingRows slot that ResultWriter uses to pause and resume.
/// </summary>
internal sealed class ConnectionResultSink : ppq {
	private pXZ connection;
	private PendingRows pendingRows;
	public ConnectionResultSink(pXZ owner) {
		connection = owner;
	}
	public long RW() {
		long version = connection.o().TdsVersion;
		return version;
	}
	public pXi Rq() {
		pXi collation = connection.o().Collation;
		return collation;
	}
	/// <summary>
	/// Send without a suspend check: the fourth argument to H is false and H's result is discarded.
	/// </summary>
	public void tx(short type, byte[] data, int status) {
		connection.H(type, data, status, false);
	}
	public DX Rs(string name) {
		DX properties = connection.H(name);
		return properties;
	}
	public string eZ(pXA query, bool flag) {
		string result = connection.H(query, flag);
		return result;
	}
	/// <summary>
	/// Same send as tx, but with the fourth argument true. ResultWriter.TrySend treats a true
	/// return as "stop sending rows now".
	/// </summary>
	public bool tW(short type, byte[] data, int status) {
		bool suspended = connection.H(type, data, status, true);
		return suspended;
	}
	/// <summary>
	/// Overwrites the slot; passing null marks that no paged result is in progress.
	/// </summary>
	public void RF(PendingRows pending) {
		pendingRows = pending;
	}
	public PendingRows Rs() {
		PendingRows pending = pendingRows;
		return pending;
	}
	/// <summary>
	/// This overload is the test ResultWriter uses to decide whether to write the closing record or
	/// leave it to PendingRows.Finish.
	/// </summary>
	public bool RF() {
		bool hasPending = !(pendingRows == null);
		return hasPending;
	}
}

/// <summary>
/// Fixed table of three settable options, found by name through XFY.i. New values start as null
/// because NamedValue sets nothing.
/// </summary>
internal class SessionOptions {
	private NamedValue[] options;

	public SessionOptions() {
		options = new NamedValue[3];
		options[0] = new NamedValue("NO_BROWSETABLE", pXH.F);
		options[1] = new NamedValue("XACT_ABORT", pXH.F);
		options[2] = new NamedValue("COLLATIONNAME", pXH.Q((short)128, pWl.m(38735446068L)));
	}
	/// <summary>
	/// Finds the first option whose name matches under XFY.i and handles it by its type's cny. For
	/// 104 the value is stored as a bool, and the result is Code185 for on or Code186 for off. For
	/// 231 nothing is stored and Code249 is returned. Any other type throws pWR(16, pWK.OF), and a
	/// name that matches nothing throws pWR(16, pWK.OP).
	/// </summary>
	public short SetOption(string name, string value) {
		foreach (NamedValue option in options) {
			if (!XFY.i(name, option.GetName())) {
				continue;
			}
			switch (option.GetDataType().cny) {
			case 104:
				// A null value, or any value not matching "ON", stores false. For example, "OFF"
				// stores false and returns Code186.
				bool enabled = IsOn(value, "ON");
				option.SetValue((object)enabled);
				return enabled ? ResultWriter.Code185 : ResultWriter.Code186;
			case 231:
				return ResultWriter.Code249;
			default:
				throw new pWR(16, pWK.OF);
			}
		}
		throw new pWR(16, pWK.OP);
	}
	/// <summary>
	/// Matches names the same way as SetOption and returns null rather than throwing when nothing
	/// matches.
	/// </summary>
	public NamedValue Find(string name) {
		foreach (NamedValue option in options) {
			if (XFY.i(name, option.GetName())) {
				return option;
			}
		}
		return null;
	}
	private static bool IsOn(string value, string expected) {
		return value != null && XFY.i(value, expected);
	}
}

/// <summary>
/// A name, a pXH type and a value that starts as null. The type is fixed at construction, but
/// SetValue accepts any object without checking it against the type.
/// </summary>
internal class NamedValue {
	private string name;
	private pXH dataType;
	private object value;
	public NamedValue(string name, pXH dataType) {
		this.name = name;
		this.dataType = dataType;
	}
	public string GetName() {
		string result = this.name;
		return result;
	}
	public pXH GetDataType() {
		pXH result = dataType;
		return result;
	}
	public object GetValue() {
		object result = value;
		return result;
	}
	public void SetValue(object newValue) {
		value = newValue;
	}
	public bool HasName(string other) {
		bool equal = this.name.Equals(other);
		return equal;
	}
}

/// <summary>
/// Session variables kept in declaration order and looked up by exact name through
/// NamedValue.HasName.
/// </summary>
internal class VariableTable {
	private XFW<NamedValue> variables;
	public VariableTable() {
		this.variables = new XFW<NamedValue>();
	}
	/// <summary>
	/// Duplicates are rejected: declaring a name that already exists throws pWR(15, pWK.o(name))
	/// and leaves the table unchanged.
	/// </summary>
	public void Declare(string name, pXH dataType) {
		NamedValue variable = Find(name);
		if (variable != null) {
			throw new pWR(15, pWK.o(name));
		}
		variable = new NamedValue(name, dataType);
		this.variables.Add((object)variable);
	}
	/// <summary>
	/// Only declared names can be set; an unknown name throws pWR(15, pWK.v(name)), so Declare must
	/// come first.
	/// </summary>
	public void Set(string name, object value) {
		NamedValue variable = Find(name);
		if (variable == null) {
			throw new pWR(15, pWK.v(name));
		}
		variable.SetValue(value);
	}
	/// <summary>
	/// Linear scan that returns the first exact match, or null when the name is absent.
	/// </summary>
	public NamedValue Find(string name) {
		foreach (NamedValue variable in this.variables) {
			if (variable.HasName(name)) {
				return variable;
			}
		}
		return null;
	}
}

internal sealed class LoginMessages {
	/// <summary>
	/// A null userName leaves the quotes empty, because C# string concatenation treats null as an
	/// empty string.
	/// </summary>
	public static string LoginSucceeded(string userName) {
		string message = "The user '" + userName + "' has successfully logged in.";
		return message;
	}
}

/// <summary>
/// Collects packets with Add and merges them into one with Assemble, which also empties the list.
/// </summary>
internal sealed class MessageAssembler {
	private XFW<pWM> packets = new XFW<pWM>();
	public void Add(pWM packet) {
		packets.Add((object)packet);
	}
	/// <summary>
	/// Looks at the packet added last, not the last by E.f. It is true when that packet lacks the
	/// pWi.cmt bit in E.w, and false for an empty list.
	/// </summary>
	public bool HasPendingPackets() {
		pWM last = this.GetLast();
		return last != null && (last.E.w & pWi.cmt) == 0;
	}
	/// <summary>
	/// Packets are combined in E.f order. The header comes from the first packet, with its f forced
	/// to 1, and E.r is summed. Payloads are appended to one pXK buffer, and E.w is copied from the
	/// last packet in sorted order. For example, packets with f 2, 1, 3 and r 100, 100, 40 give one
	/// packet with f 1, r 240 and the w of the f=3 packet. An empty list returns null.
	/// </summary>
	public pWM Assemble() {
		pWM merged = null;
		pXK buffer = new pXK();
		pWM lastPacket = null;
		XFW<pWM> sorted = SortByPacketId(packets);
		foreach (pWM packet in sorted) {
			if (merged == null) {
				merged = new pWM();
				merged.E.G = packet.E.G;
				merged.E.V = packet.E.V;
				merged.E.f = 1;
				merged.E.e = packet.E.e;
			}
			merged.E.r += packet.E.r;
			try {
				buffer.N(packet.V);
			} catch (IOException ex) {
				throw new pWR(16, XTv.c(ex));
			}
			// Reassigned after each append, so the final value holds every payload appended so
			// far.
			merged.V = buffer.r();
			lastPacket = packet;
		}
		if (lastPacket != null) {
			merged.E.w = lastPacket.E.w;
		}
		packets.Clear();
		return merged;
	}
	/// <summary>
	/// Copies the list through S and sorts the copy, leaving the original order untouched. For each
	/// position first, any later packet with a smaller E.f is exchanged with the one at first
	/// through y, and current follows the smaller one. After the outer loop, the smallest f comes
	/// first.
	/// </summary>
	private static XFW<pWM> SortByPacketId(XFW<pWM> source) {
		XFW<pWM> sorted = new XFW<pWM>();
		sorted.S((ICollection)source);
		for (int first = 0; first < sorted.b(); first++) {
			pWM current = sorted.G(first);
			for (int second = first + 1; second < sorted.b(); second++) {
				pWM candidate = sorted.G(second);
				if (candidate.E.f < current.E.f) {
					sorted.y(candidate, first);
					sorted.y(current, second);
					current = candidate;
				}
			}
		}
		return sorted;
	}
	/// <summary>
	/// Returns null for an empty list, which HasPendingPackets treats as nothing pending.
	/// </summary>
	private pWM GetLast() {
		pWM last;
		if (packets.b() > 0) {
			last = packets.G(packets.b() - 1);
		} else {
			last = null;
		}
		return last;
	}
}

/// <summary>
/// Builds and caches one DX property set per data-source name. The connection string comes from
/// SessionInfo.DataSources.
/// </summary>
internal sealed class ConnectionPropertiesCache {
	private SessionInfo session;
	private XFF<string, DX> cache = new XFF<string, DX>();
	public ConnectionPropertiesCache(SessionInfo info) {
		session = info;
	}
	/// <summary>
	/// Names are cached under their uppercased form, so "sales" and "SALES" share one entry. The
	/// lock on the dictionary means only one thread checks or builds an entry at a time, so each
	/// key is built at most once. The lookup of the connection string uses the name as given, not
	/// the uppercased key.
	/// </summary>
	public DX GetProperties(string name) {
		if (name == null) {
			name = "DB_BUILD_IN_FUNCTION";
		}

		lock (cache) {
			string key = name.ToUpper();
			if (cache.ContainsKey((object)key)) {
				return cache.c(key);
			}
			DX properties = new DX("TDS Remoting ODBC");
			string connectionString = this.FindConnectionString(name);
			// An empty or missing connection string skips parsing, but an entry is still finished
			// and cached, so later calls get the same DX.
			if (!(connectionString == null || !(connectionString.Length > 0))) {
				DD parser = new DD(connectionString);
				// Reads entries from DD until b returns null. Entries with a null key U are
				// skipped, and the rest are added with E(U, a).
				while (true) {
					DH entry = parser.b();
					if (entry == null) {
						break;
					}
					if (entry.U != null) {
						properties.E(entry.U, entry.a);
					}
				}
			}
			// dZ runs once per new entry, before it is cached and shared.
			properties.dZ();
			cache.c(key, properties);
			return properties;
		}
	}
	/// <summary>
	/// Returns the U of the first non-null source whose e matches the name under XFY.i. It returns
	/// "" when no source matches or the session or its source array is null.
	/// </summary>
	private string FindConnectionString(string name) {
		if (!(name == null || session == null || session.DataSources == null)) {
			foreach (pXY source in session.DataSources) {
				if (source != null && XFY.i(name, source.e)) {
					return source.U;
				}
			}
		}
		return "";
	}
}

/// <summary>
/// Unordered list of ppi items looked up by the number T returns.
/// </summary>
internal sealed class HandleList {
	private XFW<ppi> items;
	public HandleList() {
		this.items = new XFW<ppi>();
	}
	public void Add(ppi item) {
		this.items.Add((object)item);
	}
	/// <summary>
	/// Duplicates are allowed; the first item added with a matching id wins, and null means no
	/// match.
	/// </summary>
	public ppi Find(int id) {
		foreach (ppi item in this.items) {
			if (item.T() == id) {
				return item;
			}
		}
		return null;
	}
}

/// <summary>
/// State of a paged result that stopped early. It keeps the writer and reader to continue from, the
/// rows sent so far and its own buffer. WriteRows keeps it in the sink's slot until the reader runs
/// out.
/// </summary>
internal class PendingRows {
	internal ResultWriter writer;
	internal ppN reader;
	internal int rowCount;
	internal pXK buffer;
	public PendingRows(ResultWriter writer, ppN reader, int rowCount) {
		this.rowCount = rowCount;
		this.reader = reader;
		this.writer = writer;
		buffer = new pXK();
	}
	/// <summary>
	/// Writes the closing record with status Code193 and the row total gathered over every call.
	/// </summary>
	public void Finish(ppq sink) {
		writer.WriteDone(sink, buffer, ResultWriter.Code193, this.rowCount);
	}
	public void AddRows(int count) {
		this.rowCount += count;
	}
	/// <summary>
	/// Continues with paged set to true. WriteRows finds this object through sink.Rs and either
	/// adds to rowCount and suspends again, or finishes and clears the slot. For example, 10 rows,
	/// then 5, then 3 more when the reader ends give a closing count of 18.
	/// </summary>
	public void Resume(ppq sink) {
		writer.WriteRows(sink, reader, buffer, true);
	}
}

/// <summary>
/// Base class that writes one result set to a ppq sink. WriteColumnMetadata fills the five column
/// arrays, and WriteRows reads them, so metadata must be written on the same instance before rows.
/// Subclasses supply Execute.
/// </summary>
internal abstract class ResultWriter {
	/// <summary>
	/// Parallel arrays indexed by column ordinal, each as long as the reader's column count; they
	/// are replaced each time metadata is written.
	/// </summary>
	protected internal byte[] columnTypes;
	protected internal short[] columnSizes;
	protected internal byte[] columnPrecisions;
	protected internal byte[] columnScales;
	protected internal bool[] columnOptions;
	/// <summary>
	/// Each field's value equals the number in its name. They serve as return codes and statuses,
	/// e.g. Code185 and Code186 from SetOption and Code193 in PendingRows.Finish.
	/// </summary>
	public static short Code3 = 3;
	public static short Code5 = 5;
	public static short Code8 = 8;
	public static short Code9 = 9;
	public static short Code10 = 10;
	public static short Code11 = 11;
	public static short Code13 = 13;
	public static short Code26 = 26;
	public static short Code27 = 27;
	public static short Code28 = 28;
	public static short Code29 = 29;
	public static short Code30 = 30;
	public static short Code31 = 31;
	public static short Code32 = 32;
	public static short Code33 = 33;
	public static short Code35 = 35;
	public static short Code36 = 36;
	public static short Code38 = 38;
	public static short Code40 = 40;
	public static short Code41 = 41;
	public static short Code42 = 42;
	public static short Code43 = 43;
	public static short Code44 = 44;
	public static short Code45 = 45;
	public static short Code46 = 46;
	public static short Code48 = 48;
	public static short Code49 = 49;
	public static short Code50 = 50;
	public static short Code51 = 51;
	public static short Code52 = 52;
	public static short Code57 = 57;
	public static short Code59 = 59;
	public static short Code62 = 62;
	public static short Code63 = 63;
	public static short Code65 = 65;
	public static short Code66 = 66;
	public static short Code67 = 67;
	public static short Code68 = 68;
	public static short Code69 = 69;
	public static short Code70 = 70;
	public static short Code71 = 71;
	public static short Code72 = 72;
	public static short Code73 = 73;
	public static short Code74 = 74;
	public static short Code75 = 75;
	public static short Code76 = 76;
	public static short Code77 = 77;
	public static short Code78 = 78;
	public static short Code79 = 79;
	public static short Code80 = 80;
	public static short Code81 = 81;
	public static short Code82 = 82;
	public static short Code83 = 83;
	public static short Code84 = 84;
	public static short Code85 = 85;
	public static short Code86 = 86;
	public static short Code87 = 87;
	public static short Code88 = 88;
	public static short Code89 = 89;
	public static short Code90 = 90;
	public static short Code91 = 91;
	public static short Code92 = 92;
	public static short Code93 = 93;
	public static short Code94 = 94;
	public static short Code95 = 95;
	public static short Code96 = 96;
	public static short Code97 = 97;
	public static short Code98 = 98;
	public static short Code99 = 99;
	public static short Code100 = 100;
	public static short Code101 = 101;
	public static short Code102 = 102;
	public static short Code103 = 103;
	public static short Code104 = 104;
	public static short Code105 = 105;
	public static short Code106 = 106;
	public static short Code107 = 107;
	public static short Code110 = 110;
	public static short Code111 = 111;
	public static short Code112 = 112;
	public static short Code113 = 113;
	public static short Code114 = 114;
	public static short Code115 = 115;
	public static short Code116 = 116;
	public static short Code117 = 117;
	public static short Code118 = 118;
	public static short Code119 = 119;
	public static short Code120 = 120;
	public static short Code121 = 121;
	public static short Code122 = 122;
	public static short Code123 = 123;
	public static short Code124 = 124;
	public static short Code125 = 125;
	public static short Code126 = 126;
	public static short Code127 = 127;
	public static short Code128 = 128;
	public static short Code129 = 129;
	public static short Code130 = 130;
	public static short Code131 = 131;
	public static short Code132 = 132;
	public static short Code133 = 133;
	public static short Code134 = 134;
	public static short Code135 = 135;
	public static short Code136 = 136;
	public static short Code137 = 137;
	public static short Code138 = 138;
	public static short Code139 = 139;
	public static short Code140 = 140;
	public static short Code141 = 141;
	public static short Code142 = 142;
	public static short Code143 = 143;
	public static short Code144 = 144;
	public static short Code145 = 145;
	public static short Code146 = 146;
	public static short Code147 = 147;
	public static short Code148 = 148;
	public static short Code149 = 149;
	public static short Code150 = 150;
	public static short Code152 = 152;
	public static short Code153 = 153;
	public static short Code154 = 154;
	public static short Code156 = 156;
	public static short Code157 = 157;
	public static short Code158 = 158;
	public static short Code159 = 159;
	public static short Code160 = 160;
	public static short Code161 = 161;
	public static short Code162 = 162;
	public static short Code164 = 164;
	public static short Code165 = 165;
	public static short Code166 = 166;
	public static short Code167 = 167;
	public static short Code168 = 168;
	public static short Code169 = 169;
	public static short Code170 = 170;
	public static short Code171 = 171;
	public static short Code172 = 172;
	public static short Code173 = 173;
	public static short Code174 = 174;
	public static short Code175 = 175;
	public static short Code176 = 176;
	public static short Code177 = 177;
	public static short Code178 = 178;
	public static short Code179 = 179;
	public static short Code180 = 180;
	public static short Code181 = 181;
	public static short Code182 = 182;
	public static short Code183 = 183;
	public static short Code184 = 184;
	public static short Code185 = 185;
	public static short Code186 = 186;
	public static short Code187 = 187;
	public static short Code188 = 188;
	public static short Code189 = 189;
	public static short Code190 = 190;
	public static short Code191 = 191;
	public static short Code192 = 192;
	public static short Code193 = 193;
	public static short Code194 = 194;
	public static short Code195 = 195;
	public static short Code196 = 196;
	public static short Code197 = 197;
	public static short Code198 = 198;
	public static short Code199 = 199;
	public static short Code200 = 200;
	public static short Code201 = 201;
	public static short Code202 = 202;
	public static short Code203 = 203;
	public static short Code204 = 204;
	public static short Code205 = 205;
	public static short Code206 = 206;
	public static short Code207 = 207;
	public static short Code208 = 208;
	public static short Code209 = 209;
	public static short Code210 = 210;
	public static short Code211 = 211;
	public static short Code212 = 212;
	public static short Code213 = 213;
	public static short Code214 = 214;
	public static short Code215 = 215;
	public static short Code216 = 216;
	public static short Code217 = 217;
	public static short Code218 = 218;
	public static short Code219 = 219;
	public static short Code220 = 220;
	public static short Code221 = 221;
	public static short Code222 = 222;
	public static short Code223 = 223;
	public static short Code224 = 224;
	public static short Code225 = 225;
	public static short Code226 = 226;
	public static short Code227 = 227;
	public static short Code228 = 228;
	public static short Code229 = 229;
	public static short Code230 = 230;
	public static short Code231 = 231;
	public static short Code232 = 232;
	public static short Code233 = 233;
	public static short Code234 = 234;
	public static short Code235 = 235;
	public static short Code236 = 236;
	public static short Code237 = 237;
	public static short Code238 = 238;
	public static short Code239 = 239;
	public static short Code240 = 240;
	public static short Code241 = 241;
	public static short Code242 = 242;
	public static short Code243 = 243;
	public static short Code244 = 244;
	public static short Code245 = 245;
	public static short Code246 = 246;
	public static short Code247 = 247;
	public static short Code248 = 248;
	public static short Code249 = 249;
	public static short Code250 = 250;
	public static short Code251 = 251;
	public static short Code252 = 252;
	public static short Code253 = 253;
	public static short Code254 = 254;
	public static short Code255 = 255;
	public static short Code256 = 256;
	public static short Code257 = 257;
	public static short Code259 = 259;
	public static short Code260 = 260;
	public static short Code261 = 261;
	public static short Code262 = 262;
	public static short Code263 = 263;
	public static short Code264 = 264;
	public static short Code265 = 265;
	public static short Code266 = 266;
	public static short Code267 = 267;
	public static short Code268 = 268;
	public static short Code269 = 269;
	public static short Code270 = 270;
	public static short Code271 = 271;
	public static short Code272 = 272;
	public static short Code273 = 273;
	public static short Code274 = 274;
	public static short Code275 = 275;
	public static short Code276 = 276;
	public static short Code277 = 277;
	public static short Code278 = 278;
	public static short Code279 = 279;
	public static short Code280 = 280;
	public static short Code281 = 281;
	public static short Code282 = 282;
	public static short Code283 = 283;
	public static short Code284 = 284;
	public static short Code285 = 285;
	public static short Code286 = 286;
	public static short Code287 = 287;
	public static short Code288 = 288;
	public static short Code289 = 289;
	public static short Code290 = 290;
	public static short Code291 = 291;
	public static short Code292 = 292;
	public static short Code293 = 293;
	public static short Code294 = 294;
	public static short Code295 = 295;
	public static short Code296 = 296;
	public static short Code297 = 297;
	public static short Code298 = 298;
	public static short Code299 = 299;
	public static short Code300 = 300;
	public static short Code301 = 301;
	public static short Code302 = 302;
	public static short Code304 = 304;
	public static short Code305 = 305;
	public static short Code306 = 306;
	public static short Code309 = 309;
	public static short Code310 = 310;
	public static short Code311 = 311;
	public static short Code312 = 312;
	public static short Code313 = 313;
	public static short Code314 = 314;
	public static short Code315 = 315;
	public static short Code316 = 316;
	public static short Code317 = 317;
	public static short Code318 = 318;
	public static short Code319 = 319;
	public static short Code320 = 320;
	public static short Code321 = 321;
	public static short Code322 = 322;
	public static short Code323 = 323;
	public static short Code324 = 324;
	public static short Code325 = 325;
	public static short Code326 = 326;
	public static short Code327 = 327;
	public static short Code328 = 328;
	public static short Code329 = 329;
	public static short Code330 = 330;
	public static short Code331 = 331;
	public static short Code332 = 332;
	public static short Code333 = 333;
	public static short Code334 = 334;
	public static short Code335 = 335;
	public static short Code336 = 336;
	public static short Code337 = 337;
	public static short Code338 = 338;
	public static short Code339 = 339;
	public static short Code340 = 340;
	public static short Code341 = 341;
	public static short Code342 = 342;
	public static short Code343 = 343;
	public static short Code344 = 344;
	public static short Code345 = 345;
	public static short Code346 = 346;
	public static short Code347 = 347;
	public static short Code348 = 348;
	public static short Code349 = 349;
	public static short Code350 = 350;
	public static short Code351 = 351;
	public static short Code352 = 352;
	public static short Code353 = 353;
	public static short Code354 = 354;
	public static short Code355 = 355;
	public static short Code356 = 356;
	public static short Code357 = 357;
	public static short Code358 = 358;
	public static short Code359 = 359;
	public static short Code360 = 360;
	public static short Code361 = 361;
	public static short Code362 = 362;
	public static short Code363 = 363;
	public static short Code364 = 364;
	public static short Code365 = 365;
	public static short Code366 = 366;
	public static short Code368 = 368;
	public static short Code369 = 369;
	public static short Code370 = 370;
	public static short Code371 = 371;
	public static short Code372 = 372;
	public static short Code373 = 373;
	public static short Code374 = 374;
	public static short Code375 = 375;
	public static short Code376 = 376;
	public static short Code377 = 377;
	public static short Code378 = 378;
	public static short Code379 = 379;
	public static short Code380 = 380;
	public static short Code381 = 381;
	public static short Code382 = 382;
	public static short Code383 = 383;
	public static short Code386 = 386;
	public static short Code387 = 387;
	public static short Code388 = 388;
	public static short Code389 = 389;
	public static short Code390 = 390;
	public static short Code391 = 391;
	public static short Code392 = 392;
	public static short Code393 = 393;
	public static short Code394 = 394;
	public static short Code395 = 395;
	public static short Code396 = 396;
	public static short Code397 = 397;
	public static short Code398 = 398;
	public static short Code399 = 399;
	public static short Code400 = 400;
	public static short Code401 = 401;
	public static short Code402 = 402;
	public static short Code403 = 403;
	public static short Code404 = 404;
	public static short Code405 = 405;
	public static short Code406 = 406;
	public static short Code407 = 407;
	public static short Code408 = 408;
	public static short Code409 = 409;
	public static short Code410 = 410;
	public static short Code411 = 411;
	public static short Code412 = 412;
	public static short Code413 = 413;
	public static short Code414 = 414;
	public static short Code415 = 415;
	public static short Code416 = 416;
	public static short Code417 = 417;
	public static short Code418 = 418;
	public static short Code419 = 419;
	public static short Code420 = 420;
	public static short Code421 = 421;
	public static short Code422 = 422;
	public static short Code423 = 423;
	public static short Code424 = 424;
	public static short Code425 = 425;
	public static short Code426 = 426;
	public static short Code427 = 427;
	public static short Code428 = 428;
	public static short Code429 = 429;
	public static short Code430 = 430;
	public static short Code431 = 431;
	public static short Code432 = 432;
	public static short Code433 = 433;
	public static short Code434 = 434;
	public static short Code435 = 435;
	public static short Code436 = 436;
	public static short Code437 = 437;
	public static short Code438 = 438;
	public static short Code439 = 439;
	public static short Code440 = 440;
	public static short Code441 = 441;
	public static short Code442 = 442;
	public static short Code443 = 443;
	public static short Code444 = 444;
	public static short Code445 = 445;
	public static short Code446 = 446;
	public static short Code447 = 447;
	public static short Code448 = 448;
	public static short Code449 = 449;
	public static short Code450 = 450;
	public static short Code451 = 451;
	public static short Code452 = 452;
	public static short Code453 = 453;
	public static short Code454 = 454;
	public static short Code455 = 455;
	public static short Code456 = 456;
	public static short Code457 = 457;
	public static short Code458 = 458;
	public static short Code459 = 459;
	public static short Code460 = 460;
	public static short Code461 = 461;
	public static short Code462 = 462;
	public static short Code463 = 463;
	public static short Code464 = 464;
	public static short Code465 = 465;
	public static short Code466 = 466;
	public static short Code467 = 467;
	public static short Code468 = 468;
	public static short Code469 = 469;
	public static short Code470 = 470;
	public static short Code471 = 471;
	public static short Code472 = 472;
	public static short Code473 = 473;
	public static short Code474 = 474;
	public static short Code475 = 475;
	public static short Code476 = 476;
	public static short Code477 = 477;
	public static short Code478 = 478;
	public static short Code479 = 479;
	public abstract void Execute(ppq sink, pXA query, object[] parameters);
	protected internal ResultWriter() {}
	public virtual void Reset() {}
	/// <summary>
	/// Writes metadata and rows, then writes the closing record itself unless the rows were
	/// suspended, in which case PendingRows.Finish writes it later. Every exception, including a
	/// pWR from deeper calls, is rethrown as pWR(16, ...).
	/// </summary>
	protected internal virtual void SendResult(ppq sink, ppN reader, short status, bool paged) {
		pXK buffer = new pXK();
		try {
			int rowCount = this.WriteResultSet(sink, reader, buffer, paged);
			if (!sink.RF()) {
				this.WriteDone(sink, buffer, status, rowCount);
			}
		} catch (Exception ex) {
			throw new pWR(16, XTv.c(ex));
		}
	}
	/// <summary>
	/// Flushes anything still buffered with status 0, then encodes the closing record with status
	/// and rowCount. That record is sent as a separate last flush with status 3.
	/// </summary>
	protected internal virtual void WriteDone(ppq sink, pXK buffer, short status, int rowCount) {
		long version = sink.RW();
		Flush(sink, pWi.cmq, buffer, false);
		pWi.O(buffer, version, pWi.x, status, (long)rowCount);
		Flush(sink, pWi.cmq, buffer, true);
	}
	/// <summary>
	/// Clears any earlier pending state first, so a new result never resumes an old one. The final
	/// Send pushes anything still buffered, such as the header alone when the reader has no
	/// columns.
	/// </summary>
	protected internal virtual int WriteResultSet(ppq sink, ppN reader, pXK buffer, bool paged) {
		int rowCount = 0;
		try {
			sink.RF((PendingRows)null);
			WriteColumnMetadata(sink, reader, buffer);
			rowCount = WriteRows(sink, reader, buffer, paged);
			if (!sink.RF()) {
				Send(sink, pWi.cmq, buffer, 0);
			}
		} catch (Exception ex) {
			throw new pWR(16, XTv.c(ex));
		}
		return rowCount;
	}
	/// <summary>
	/// Writes each row as marker 209 followed by every column value, encoded with the cached column
	/// arrays. Unpaged, every row is sent through Send. Paged, every row goes through TrySend, and
	/// a suspend stops the loop after that row is sent. The row count then goes into a new
	/// PendingRows, or is added to the one being resumed.
	/// </summary>
	protected internal virtual int WriteRows(ppq sink, ppN reader, pXK buffer, bool paged) {
		long version = sink.RW();
		pXi collation = sink.Rq();
		int rowCount = 0;
		int columnCount = reader.RJ();
		bool suspended = false;
		// Non-null only when called through PendingRows.Resume, since WriteResultSet clears the
		// slot first.
		PendingRows pending = sink.Rs();
		try {
			while (reader.RU()) {
				buffer.H(209);
				for (int column = 0; column < columnCount; column++) {
					object value = reader.RJ(column);
					pWi.h(buffer, version, columnTypes[column], collation, columnSizes[column], columnPrecisions[column], this.columnScales[column], value);
				}
				rowCount++;
				if (paged) {
					suspended = TrySend(sink, pWi.cmq, buffer, 0);
					if (suspended) {
						if (pending != null) {
							pending.AddRows(rowCount);
						} else {
							sink.RF(new PendingRows(this, reader, rowCount));
						}
						break;
					}
				} else {
					Send(sink, pWi.cmq, buffer, 0);
				}
			}
		} catch (Exception ex) {
			throw new pWR(16, XTv.c(ex));
		}
		// A resumed call that reaches the end of the reader adds its rows, writes the closing
		// record and empties the slot. A first call that never suspended returns its count so the
		// caller writes the closing record.
		if (!suspended && pending != null) {
			pending.AddRows(rowCount);
			pending.Finish(sink);
			sink.RF((PendingRows)null);
		}
		return rowCount;
	}
	/// <summary>
	/// Writes marker 129 and the column count, then one description per column, and flushes each
	/// column with status 0. It keeps each column's type, size, precision, scale and the V flag for
	/// WriteRows.
	/// </summary>
	protected internal void WriteColumnMetadata(ppq sink, ppN reader, pXK buffer) {
		long version = sink.RW();
		pXi collation = sink.Rq();
		int columnCount = reader.RJ();
		columnTypes = new byte[columnCount];
		columnSizes = new short[columnCount];
		columnPrecisions = new byte[columnCount];
		this.columnScales = new byte[columnCount];
		columnOptions = new bool[columnCount];
		int index = 0;
		try {
			buffer.H(129);
			buffer.w(columnCount);
			// A single ppv is refilled by reader.hI for each ordinal, so its values must be copied
			// into the arrays before the next column.
			ppv column = new ppv();
			short flags;
			pXl tableName = reader.Rg();
			// A null table from Rg gives null name parts for every column.
			string[] nameParts = tableName == null ? null : tableName.y();
			for (int ordinal = 0; ordinal < columnCount; ordinal++) {
				flags = 0;
				reader.hI(ordinal, column);
				// Builds the flags for each column separately: c adds pWi.s, a false J adds pWi.Z,
				// and V adds pWi.KK.
				if (column.c) {
					flags |= pWi.s;
				}
				if (!column.J) {
					flags |= pWi.Z;
				}
				if (column.V) {
					flags |= pWi.KK;
				}
				pWi.l(buffer, version, nameParts, column.R, 0, column.G, (short)column.e, (byte)column.k, (byte)column.U, flags, collation);
				columnTypes[index] = column.G;
				columnSizes[index] = (short)column.e;
				columnPrecisions[index] = (byte)column.k;
				this.columnScales[index] = (byte)column.U;
				columnOptions[index] = column.V;
				index++;
				Flush(sink, pWi.cmq, buffer, false);
			}
		} catch (IOException ex) {
			throw ex;
		} catch (pWR ex) {
			throw ex;
		}
	}
	/// <summary>
	/// The buffer is cleared whether or not the sink suspends, because the row has already been
	/// handed over.
	/// </summary>
	internal static bool TrySend(ppq sink, short type, pXK buffer, int status) {
		bool suspended = sink.tW(type, buffer.r(), status);
		buffer.c();
		return suspended;
	}
	internal static void Send(ppq sink, short type, pXK buffer, int status) {
		sink.tx(type, buffer.r(), status);
		buffer.c();
	}
	/// <summary>
	/// Status is 3 for a last flush and 0 otherwise; the buffer is emptied afterwards either way.
	/// </summary>
	internal static void Flush(ppq sink, short type, pXK buffer, bool last) {
		sink.tx(type, buffer.r(), last ? 3 : 0);
		buffer.c();
	}
	/// <summary>
	/// Turns a query into SQL, parses it and plans it with a DZ built from properties and maxRows.
	/// When results is non-empty, it writes executor.O[0] into results[0]. Any exception becomes
	/// pWR(15, ...), unlike the code 16 used by the writers.
	/// </summary>
	internal ppS Prepare(ppq sink, pXA query, int maxRows, DX properties, int[] results) {
		He plan;
		string sql;
		YY statement;
		bool supportsSchema;
		string alias;
		MS tableInfo;
		pXl tableName;
		string qualifiedName, openQuote, closeQuote;
		MD parsed;
		HH context;
		DZ executor;
		ppS prepared;
		try {
			sql = null;
			statement = query.f();
			if (statement != null) {
				supportsSchema = XRC.v.j("SupportSchemaName");
				// When SupportSchemaName is set, the alias and table info are read and removed
				// under the old names first. They are then stored again under the qualified name.
				// For example, pXA.p returning O "s" and v "t" gives "s.t" as both statement.O and
				// J.F.
				if (supportsSchema) {
					alias = statement.bbu.c(statement.O);
					statement.bbu.i(statement.O);
					tableInfo = statement.x.c(statement.J.F);
					statement.x.i(statement.J.F);
					tableName = pXA.p(statement.J.F);
					qualifiedName = tableName.O + "." + tableName.v;
					statement.O = qualifiedName;
					statement.J.F = qualifiedName;
					statement.bbu.c(qualifiedName, alias);
					statement.x.c(qualifiedName, tableInfo);
				}
				openQuote = XRC.v.S("IdentifierOpenQuote");
				closeQuote = XRC.v.S("IdentifierCloseQuote");
				// Quoting is used only when XUG.DB is false for both quote settings. For example,
				// "[" and "]" give the pattern "[{0}]", passed to hs with "@". Otherwise b
				// produces the SQL without it.
				if (!(XUG.DB(openQuote) || XUG.DB(closeQuote))) {
					sql = statement.hs(new YD(openQuote + "{0}" + closeQuote, "@", true, false, true, false, false));
				} else {
					sql = statement.b();
				}
			} else {
				// Without a parsed statement, the query's own text from l is used as is.
				sql = query.l();
			}
			parsed = MD.b(sql);
			context = new HH();
			context.b(properties);
			context.l(1);
			context.G(parsed);
			executor = new DZ(properties);
			executor.ayt = context;
			executor.ayw = maxRows;
			// The context's u value is given to the executor before p builds the plan.
			executor.t = context.u();
			plan = executor.p(parsed);
			if (!(results == null || !(results.Length > 0))) {
				results[0] = executor.O[0];
			}
			// query.f() is read again here, so it reflects any renaming done above; the sink's
			// version is stored with the plan.
			prepared = new ppS(query.f(), plan, sink.RW());
		} catch (Exception ex) {
			throw new pWR(15, XTv.c(ex));
		}
		return prepared;
	}
}
}
