/*
 * Supports an SFTP client: it builds and parses protocol packets and keeps per-transfer state. AVl
 * holds one transfer's state, with two lists whose changes take a lock on the instance: outgoing
 * packets kept ordered by AVX.f, and the ids of requests still awaiting a reply. AVV reads a
 * file-attribute block from a packet and writes one back, choosing its fields by a flags bitmask
 * and the negotiated protocol version. AVX builds the init, open, read and write packets, formats
 * times, turns status codes into messages and joins remote paths. It also hashes a byte range of a
 * local file and rewrites byte sequences for text-mode writes.
 */
using System;
namespace rxo220u {
/// <summary>
/// Pairs the byte array passed to the constructor with a long h that starts at 0.
/// </summary>
internal sealed class AVd {
	public byte[] u = null;
	public long h = 0;
	internal AVd(byte[] data) {
		u = data;
	}
}
/// <summary>
/// Holds the state of one transfer. Methods that change the outgoing-packet list or the pending-id
/// list lock this instance. The readers K(), i(), m(), T() and j() take no lock.
/// </summary>
internal sealed class AVl {
	public int gpf = 0;
	public int M = 0;
	public string gpg = "";
	public string D = "";
	public byte[] I = null;
	public int X = 0;
	public long gph = 0;
	public long gpi = 0;
	public long gpj = 0;
	public long L = 0;
	public int P = 0;
	public int k = 0;
	public byte[] d = null;
	public bool gpk = true;
	public bool J = false;
	public bool c = false;
	public bool S = true;
	public bool W = false;
	public bool A = false;
	public bool B = false;
	public bool p = false;
	public bool gpl = false;
	public int u = 3;
	public int h = 0;
	public int gpm = 8;
	public int gpn = 0;
	public int gpo = 0;
	public int O = 0;
	public long gpp = 0;
	public long a = 0;
	public string gpq = "";
	public string gpr = "";
	public string gps = "";
	public string gpt = "";
	public string gpu = "";
	public string y = "";
	public Wkt gpv = null;
	public Wkt gpw = null;
	public byte[] gpx = null;
	public byte[] l = null;
	public byte[] n = null;
	public Wkn w = null;
	public AVV gpy = null;
	public Wkh e = new Wkh();
	public Adl o = null;
	/// <summary>
	/// Reports whether a request id is still in the pending list.
	/// </summary>
	public bool j(int id) {
		return pendingRequests.Contains(id);
	}
	/// <summary>
	/// Ids of sent requests that await replies. K(int) appends them. m() and Y() both pass position
	/// 0, so ids are read and dropped from the front, oldest first.
	/// </summary>
	private Wkh pendingRequests = new Wkh();
	/// <summary>
	/// Places the packet at the position AVX.f picks from its priority value. The lock keeps two
	/// concurrent inserts from working on the list at the same time.
	/// </summary>
	public void f(WZM packet) {
		lock (this) {
			AVX.f(packet, outgoingPackets);
		}
	}
	/// <summary>
	/// Reads the outgoing packet at position 0. G() passes that same position under the lock.
	/// </summary>
	public WZM K() {
		return (WZM)outgoingPackets.E(0);
	}
	public void G() {
		lock (this) {
			outgoingPackets.q(0);
		}
	}
	public int i() {
		return outgoingPackets.p();
	}
	public void K(int id) {
		lock (this) {
			pendingRequests.h(id);
		}
	}
	public int m() {
		return (int)pendingRequests.E(0);
	}
	public void Y() {
		lock (this) {
			pendingRequests.q(0);
		}
	}
	public int T() {
		return pendingRequests.p();
	}
	/// <summary>
	/// Closes the two streams. gpv gets XI before XD, and XD runs on either stream only while gpk
	/// is true. IOExceptions are ignored, and both fields are set to null in every case, so later
	/// calls do nothing.
	/// </summary>
	public void E() {
		if (gpv != null) {
			try {
				gpv.XI();
			} catch (System.IO.IOException) {
			}
			if (gpk) {
				try {
					gpv.XD();
				} catch (System.IO.IOException) {
				}
			}
			gpv = null;
		}
		if (gpw != null) {
			if (gpk) {
				try {
					gpw.XD();
				} catch (System.IO.IOException) {
				}
			}
			gpw = null;
		}
	}
	private Wkh outgoingPackets = new Wkh();
}
/// <summary>
/// Holds one attribute block: u is the flags mask and gqb the type, which defaults to 1. The scaled
/// time fields gqd, B and Q are stored multiplied by s.
/// </summary>
internal sealed class AVV {
	internal int u = 0;
	internal int gqb = 1;
	internal bool O = false;
	internal bool x = false;
	internal long gqc = 0;
	internal long I = 0;
	internal string f = "";
	internal string A = "";
	internal int J = 0;
	internal long gqd = 0;
	internal int F = 0;
	internal long B = 0;
	internal int L = 0;
	internal long Q = 0;
	internal int c = 0;
	internal string X = "";
	internal int t = 0;
	internal int W = 0;
	internal int gqe = 0;
	internal string gqf = "";
	internal int D = 0;
	internal string gqg = "";
	internal AVV() {
	}
	/// <summary>
	/// Reads fields in wire order, and each field is present only when its bit in u is set and the
	/// version allows it. Order matters: one skipped or extra read shifts every later field.
	/// </summary>
	internal AVV(WZM packet, int version) {
		u = packet.j();
		if (version >= 4) {
			// Type 2 sets O and type 3 sets x. Versions below 4 derive these from J instead.
			gqb = packet.G();
			O = gqb == 2;
			x = gqb == 3;
		}
		if ((u & 0x1) == 0x1) {
			gqc = packet.pR();
		}
		if (version >= 6 && (u & 0x400) == 0x400) {
			I = packet.pR();
		}
		// Before version 4, bit 0x2 carries two integers, which are kept as decimal strings. From
		// version 4, bit 0x80 carries two strings.
		if (version < 4) {
			if ((u & 0x2) == 0x2) {
				f = "" + packet.j();
				A = "" + packet.j();
			}
		} else if ((u & 0x80) == 0x80) {
			f = (string) packet.pp();
			A = (string) packet.pp();
		}
		if ((u & 0x4) == 0x4) {
			J = packet.j();
			// For versions below 4, O and x are set from the 0xF000 bits of J, matching 0x4000 and
			// 0xA000.
			if (version < 4) {
				O = (J & 0xF000) == 0x4000;
				x = (J & 0xF000) == 0xA000;
			}
		}
		// Wire times are scaled by s: a value of 1700 is stored as 1700000. Before version 4, bit
		// 0x8 brings both gqd and Q as 32-bit values.
		if (version < 4) {
			if ((u & 0x8) == 0x8) {
				gqd = packet.j() * s;
				Q = packet.j() * s;
			}
		} else {
			// From version 4, each time has its own bit. Bit 0x100 adds an int after each one: it
			// goes to F or L, or is read and dropped for the 0x20 and 0x8000 times.
			if ((u & 0x8) == 0x8) {
				gqd = packet.pR() * s;
				if ((u & 0x100) == 0x100) {
					F = packet.j();
				}
			}
			if ((u & 0x10) == 0x10) {
				B = packet.pR() * s;
				if ((u & 0x100) == 0x100) {
					L = packet.j();
				}
			}
			if ((u & 0x20) == 0x20) {
				Q = packet.pR() * s;
				if ((u & 0x100) == 0x100) {
					packet.j();
				}
			}
			if ((u & 0x8000) == 0x8000) {
				packet.pR();
				if ((u & 0x100) == 0x100) {
					packet.j();
				}
			}
		}
		if (version >= 4 && (u & 0x40) == 0x40) {
			X = packet.pp();
		}
		if (version >= 5 && (u & 0x200) == 0x200) {
			t = packet.j();
			if (version >= 6) {
				W = packet.j();
			}
		}
		if (version >= 6) {
			if ((u & 0x800) == 0x800) {
				gqe = packet.G();
			}
			if ((u & 0x1000) == 0x1000) {
				gqf = packet.pp();
			}
			if ((u & 0x2000) == 0x2000) {
				D = packet.j();
			}
			if ((u & 0x4000) == 0x4000) {
				gqg = packet.pp();
			}
		}
		// When bit P is set, a count follows and then that many string pairs. These are read only
		// to move past them.
		if ((u & P) == P) {
			int count = packet.j();
			for (int i = 0; i < count; i++) {
				packet.pp();
				packet.pp();
			}
		}
	}
	public void h(WZM packet, int version) {
		int flags = 0;
		// For example, with u = 0x8D, version 3 writes flags 0xD, dropping 0x80, while version 4
		// writes 0x8D. Every mask clears bit 0x2, so the branch that writes the two integers
		// cannot run.
		if (version >= 6) {
			flags = this.u & 0x7BFD;
		} else if (version >= 5) {
			flags = this.u & 0x3FD;
		} else if (version >= 4) {
			flags = this.u & 0x1FD;
		} else {
			flags = this.u & 15;
		}
		packet.sA(flags);
		if (version >= 4) {
			packet.Y(gqb);
		}
		if ((flags & 0x1) == 0x1) {
			packet.sj(gqc);
		}
		if (version < 4) {
			if ((flags & 0x2) == 0x2) {
				// Empty strings become "0" and stay changed on the instance. Text that does not
				// parse as an integer is written as 0.
				if (f.Length == 0) {
					f = "0";
				}
				if (A.Length == 0) {
					A = "0";
				}
				try {
					packet.sA(Int32.Parse(f));
				} catch (Exception) { packet.sA(0); }
				try {
					packet.sA(Int32.Parse(A));
				} catch (Exception) { packet.sA(0); }
			}
		} else if ((flags & 0x80) == 0x80) {
			packet.si((string) f);
			packet.si((string) A);
		}
		if ((flags & 0x4) == 0x4) {
			packet.sA(J);
		}
		// Times are divided by s to undo the scaling from parsing. Before version 4, a single 0x8
		// bit writes both gqd and Q.
		if (version < 4) {
			if ((flags & 0x8) == 0x8) {
				packet.sA((int) (gqd / s));
				packet.sA((int) (Q / s));
			}
		} else {
			if ((flags & 0x8) == 0x8) {
				packet.sj(gqd / s);
				if ((flags & 0x100) == 0x100) {
					packet.sA(F);
				}
			}
			if ((flags & 0x10) == 0x10) {
				packet.sj(B / s);
				if ((flags & 0x100) == 0x100) {
					packet.sA(L);
				}
			}
			if ((flags & 0x20) == 0x20) {
				packet.sj(Q / s);
				// Under 0x100, the 0x20 time is followed by c, a value the constructor reads and
				// drops without storing.
				if ((flags & 0x100) == 0x100) {
					packet.sA(c);
				}
			}
		}
		if (version >= 4 && (flags & 0x40) == 0x40) {
			packet.si((string) X);
		}
		if (version >= 5 && (flags & 0x200) == 0x200) {
			packet.sA(t);
			if (version >= 6) {
				packet.sA(W);
			}
		}
		if (version >= 6) {
			if ((flags & 0x800) == 0x800) {
				packet.Y(gqe);
			}
			if ((flags & 0x1000) == 0x1000) {
				packet.si((string) gqf);
			}
			if ((flags & 0x2000) == 0x2000) {
				packet.sA(D);
			}
			if ((flags & 0x4000) == 0x4000) {
				packet.si((string) gqg);
			}
		}
	}
	/// <summary>
	/// Plain setters. Times given to G, i and Y go through h divided by s, so they must already be
	/// scaled the same way.
	/// </summary>
	public void K(int flags) {
		u = flags;
	}
	public void G(long time) {
		gqd = time;
	}
	public void i(long time) {
		B = time;
	}
	public void m(int type) {
		gqb = type;
	}
	public void Y(long time) {
		Q = time;
	}
	/// <summary>
	/// Flag bit for the trailing string pairs. It falls outside every mask in h, so it is parsed
	/// only and never written.
	/// </summary>
	public static uint P = (uint)(2147483648u);
	/// <summary>
	/// Scale between wire times and stored times: the constructor multiplies by it and h divides by
	/// it.
	/// </summary>
	public static long s = 1000L;
}
/// <summary>
/// Packet builders and helpers shared by the transfer code. The constants are the SFTP message type
/// bytes it writes.
/// </summary>
internal sealed class AVX {
	private const byte FxpInit = 1;
	private const byte FxpOpen = 3;
	private const byte FxpRead = 5;
	private const byte FxpWrite = 6;
	internal static string x(long time, string format, string defaultFormat) {
		return R(time, format, defaultFormat, false);
	}
	/// <summary>
	/// An explicit format wins over defaultFormat. With neither, dates whose j() is below now's use
	/// a month-day-year pattern and others a month-day-time pattern. alternateFormat picks T
	/// instead of R for the rendering.
	/// </summary>
	internal static string R(long time, string format, string defaultFormat, bool alternateFormat) {
		Wkn now = new Wkn();
		Wkn date = new Wkn(time);
		string result;
		if (format.Length > 0) {
			if (alternateFormat) {
				result = date.T(format);
			} else {
				result = date.R(format);
			}
		} else if (defaultFormat != null && defaultFormat.Length > 0) {
			if (alternateFormat) {
				result = date.T(defaultFormat);
			} else {
				result = date.R(defaultFormat);
			}
		} else if (date.j() < now.j()) {
			if (alternateFormat) {
				result = date.T("MMM dd  yyyy");
			} else {
				result = date.R("MMM dd  yyyy");
			}
		} else {
			if (alternateFormat) {
				result = date.T("MMM dd HH:mm");
			} else {
				result = date.R("MMM dd HH:mm");
			}
		}
		return result;
	}
	/// <summary>
	/// Hashes length bytes of a local file starting at offset, reading at most 4096 bytes per call.
	/// For example, length 10000 asks for 4096, 4096 and then 1808 bytes.
	/// </summary>
	internal static byte[] w(string path, long offset, long length, string algorithm) {
		AWJ hash = new AWJ(algorithm);
		Atu stream = new Atu(path);
		byte[] buffer = new byte[4096];
		int read = 0;
		stream.QZ(offset);
		while ((read = stream.HF(buffer, 0, (int) Math.Min(length, 4096))) > 0) {
			hash.U(buffer, 0, read);
			length -= read;
		}
		stream.XD();
		// Any bytes still owed mean the file ended before the range did, so error 305 is thrown
		// after the stream has been closed.
		if (length > 0) {
			throw new Adl(305, "Failed to calculator hash.");
		}
		byte[] digest = hash.K();
		return digest;
	}
	/// <summary>
	/// Turns a status code into text. Codes 25 and 26 share one message, and 4 or any unlisted code
	/// gets the generic server error.
	/// </summary>
	public static string V(int code) {
		string message;
		switch (code) {
		case 0: {
			message = "OK";
			break;
		}
		case 1: {
			message = "End of file reached.";
			break;
		}
		case 2: {
			message = "File does not exist.";
			break;
		}
		case 3: {
			message = "Permission denied.";
			break;
		}
		case 5: {
			message = "Bad message received.";
			break;
		}
		case 6: {
			message = "No connection.";
			break;
		}
		case 7: {
			message = "Connection lost";
			break;
		}
		case 8: {
			message = "Operation not supported.";
			break;
		}
		case 9: {
			message = "The handle value was invalid.";
			break;
		}
		case 10: {
			message = "The file path does not exist or is invalid.";
			break;
		}
		case 11: {
			message = "File already exists.";
			break;
		}
		case 12: {
			message = "The file is on read-only media, or the media is write protected.";
			break;
		}
		case 13: {
			message = "The requested operation cannot be completed because there is no" + "media available in the drive.";
			break;
		}
		case 14: {
			message = "Out of space.";
			break;
		}
		case 15: {
			message = "Quota exceeded.";
			break;
		}
		case 16: {
			message = "The principal specified is unknown.";
			break;
		}
		case 17: {
			message = "The file could not be opened because it is locked by another"
				+ " process.";
			break;
		}
		case 18: {
			message = "The directory is not empty.";
			break;
		}
		case 19: {
			message = "The specified file is not a directory.";
			break;
		}
		case 20: {
			message = "The filename is not valid.";
			break;
		}
		case 21: {
			message = "Too many symbolic links.";
			break;
		}
		case 22: {
			message = "The file cannot be deleted.";
			break;
		}
		case 23: {
			message = "One of the parameters was invalid.";
			break;
		}
		case 24: {
			message = "The specified file is a directory.";
			break;
		}
		case 25:
		case 26: {
			message = "The byte range could not be locked.";
			break;
		}
		case 27: {
			message = "An operation was attempted on a file for which a delete operation"
				+ " is pending.";
			break;
		}
		case 28: {
			message = "File is corrupt.";
			break;
		}
		case 29: {
			message = "The specified owner is not valid.";
			break;
		}
		case 30: {
			message = "The specified group is not valid.";
			break;
		}
		case 31: {
			message = "The byte range lock could not be obtained.";
			break;
		}
		default: {
			message = "Server error.";
			break;
		}
		}
		return message;
	}
	/// <summary>
	/// With unixStyle, a lone backslash root becomes "/". Every other path comes back unchanged.
	/// </summary>
	public static string l(bool unixStyle, string path) {
		string result;
		if (unixStyle && path.Equals("\\")) {
			result = "/";
		} else {
			result = path;
		}
		return result;
	}
	/// <summary>
	/// In Unix style, null parts count as empty, and a name that starts with "/" is returned as it
	/// is. Otherwise one slash is added between the parts when needed: "/home" and "x" give
	/// "/home/x", and "" and "x" give "x".
	/// </summary>
	public static string R(bool unixStyle, string directory, string name) {
		string combined, result;
		if (unixStyle) {
			if (directory == null) {
				directory = "";
			}
			if (name == null) {
				name = "";
			}
			if (name.StartsWith("/", StringComparison.Ordinal)) {
				result = name;
			} else {
				if (directory.Length > 0 && !directory.EndsWith("/", StringComparison.Ordinal)) {
					directory += "/";
				}
				result = directory + name;
			}
		} else {
			// Non-Unix paths are joined by AMG.S, and every backslash is then replaced with
			// AVI.gqk.
			combined = AMG.S(directory, name);
			result = combined.Replace("\\", AVI.gqk);
		}
		return result;
	}
	/// <summary>
	/// Rewriting is enabled only when both arrays are non-empty and AMf.S returns false for the
	/// pair.
	/// </summary>
	public static bool q(byte[] search, byte[] replacement) {
		bool result = search != null && search.Length > 0 && replacement != null && replacement.Length > 0 && !AMf.S(search, replacement);
		return result;
	}
	/// <summary>
	/// Scans left to right and writes the replacement wherever search matches, skipping past the
	/// match, so matches never overlap. search must be non-empty: an empty one matches at every
	/// position without moving pos.
	/// </summary>
	public static void U(Wkt output, byte[] data, byte[] search, byte[] replacement) {
		for (int pos = 0; pos < data.Length; ) {
			bool match = true;
			if (pos + search.Length > data.Length) {
				match = false;
			} else {
				for (int k = 0; k < search.Length; k++) {
					match = data[pos + k] == search[k];
					if (!match) {
						break;
					}
				}
			}
			if (match) {
				output.gs(replacement);
				pos += search.Length;
			} else {
				output.Hc(data, pos, 1);
				pos++;
			}
		}
	}
	/// <summary>
	/// Works like U on the first length bytes, but collects the output in memory. growth adds up
	/// the size change of each match, so the result is length plus growth bytes.
	/// </summary>
	public static byte[] S(byte[] data, byte[] search, byte[] replacement, int length) {
		AMZ buffer = new AMZ();
		int pos = 0;
		int growth = 0;
		while (pos < length) {
			bool match = true;
			if (pos + search.Length > length) {
				match = false;
			} else {
				for (int k = 0; k < search.Length; k++) {
					match = data[pos + k] == search[k];
					if (!match) {
						break;
					}
				}
			}
			if (match) {
				for (int k = 0; k < replacement.Length; k++) {
					buffer.A(replacement[k]);
				}
				// For example, with search {10}, replacement {13,10} and data {97,10,98}, one
				// match adds 1 and the result has 4 bytes.
				growth += replacement.Length - search.Length;
				pos += search.Length;
			} else {
				buffer.A(data[pos]);
				pos++;
			}
		}
		byte[] result = new byte[length + growth];
		AtB.A(buffer.j(), 0, result, 0, result.Length);
		return result;
	}
	/// <summary>
	/// Finds where a packet goes in the queue by its priority value, packet.n(1). An empty queue or
	/// priority 2 goes straight to Add.
	/// </summary>
	public static void f(WZM packet, Wkh queue) {
		int priority;
		if (queue.p() == 0) {
			queue.Add(packet);
			return;
		}
		priority = packet.n(1);
		if (priority == 2) {
			queue.Add(packet);
			return;
		}
		// A priority above the last entry's also goes to Add. Otherwise the loop walks back from
		// the second-to-last entry and inserts after the first one with a lower value, or at 0 if
		// none has one.
		WZM last = (WZM) queue.C();
		if (last.n(1) < priority) {
			queue.Add(packet);
			return;
		}
		// For example, with values [1,4,5] and a new 3: 5 and 4 are not lower but 1 is, so T
		// receives index 1.
		for (int index = queue.p() - 2; index >= 0; index--) {
			WZM item = (WZM) queue.A(index);
			if (item.n(1) < priority) {
				queue.T(packet, index + 1);
				return;
			}
		}
		queue.T(packet, 0);
	}
	/// <summary>
	/// Starts a packet with an int 0, the type byte, and then one more int 0 unless the type is
	/// init, which carries no request-id slot in SFTP.
	/// </summary>
	public static WZM l(byte type) {
		WZM packet = new WZM();
		packet.sA(0);
		packet.sm(type);
		if (type != FxpInit) {
			packet.sA(0);
		}
		return packet;
	}
	/// <summary>
	/// Converts the overwrite flag to 1 or 0 and builds the open request through H.
	/// </summary>
	public static WZM f(string directory, string path, int mode, long offset, int version, int textMode, bool overwrite, 
	bool unixStyle, string root, string encoding) {
		WZM packet = H(directory, path, mode, offset, version, textMode, overwrite ? 1 : 0, unixStyle, root, encoding);
		return packet;
	}
	/// <summary>
	/// Builds an open request. overwrite values other than 0 and 1 give their own flag choices.
	/// </summary>
	public static WZM H(string directory, string path, int mode, long offset, int version, int textMode, int overwrite, 
	bool unixStyle, string root, string encoding) {
		// A path that does not start with the root, as mapped by l, is joined under directory. For
		// example, root "/", directory "/home/u" and "a.txt" give "/home/u/a.txt".
		string remotePath = path;
		if (!remotePath.StartsWith(l(unixStyle, root), StringComparison.Ordinal)) {
			remotePath = R(unixStyle, directory, path);
		}
		WZM packet = l(FxpOpen);
		packet.T(remotePath, encoding);
		int flags = 0;
		// From version 5 some modes write an access mask before the flags. Modes 15, 13, 16 and
		// any unlisted mode write none.
		switch (mode) {
		case 3:
		case 17: {
			if (version >= 5) {
				packet.sA(129);
			}
			if (version <= 4) {
				flags = 1;
			} else {
				flags = 2;
			}
			break;
		}
		case 12: {
			if (version >= 5) {
				int access = 0x0102;
				packet.sA(access);
				flags = 2;
			} else {
				flags = 2;
			}
			break;
		}
		// For example, with version 3, offset 0 and overwrite 1, the flags are 2|0x08|0x10 = 0x1A.
		// With version 6 and offset 100, the access is 0x0106 and overwrite 1 gives flags 1.
		case 4:
		case 14:
		case 18: {
			if (version >= 5) {
				int access = 0x0102;
				if (offset > 0) {
					access |= 0x04;
				}
				packet.sA(access);
			}
			if (version <= 4) {
				flags = 2;
				if (offset == 0) {
					flags |= 0x08;
					if (overwrite == 1) {
						flags |= 0x10;
					} else if (overwrite == 0) {
						flags |= 0x20;
					}
				}
			} else if (overwrite == 1) {
				flags = 1;
			} else if (overwrite == 0) {
				flags = 0;
			} else {
				flags = 3;
			}
			break;
		}
		case 5: {
			if (version >= 5) {
				packet.sA(0x0106);
			}
			if (version <= 4) {
				flags = 14;
			} else {
				flags = 11;
			}
			break;
		}
		case 15: {
			flags = 1;
			break;
		}
		case 13:
		case 16: {
			break;
		}
		}
		// Text mode adds 0x40 for version 4 and 0x20 for later versions. Below version 4 it adds
		// nothing.
		if (textMode == 1 && version >= 4) {
			if (version == 4) {
				flags |= 0x40;
			} else {
				flags |= 0x20;
			}
		}
		packet.sA(flags);
		// Ends with an empty attribute block: flags 0 and, from version 4, type 1.
		AVV attributes = new AVV();
		attributes.m(1);
		attributes.K(0);
		attributes.h(packet, version);
		return packet;
	}
	/// <summary>
	/// Builds a read request: the handle, a 64-bit offset and the byte count to read.
	/// </summary>
	public static WZM q(byte[] handle, long offset, int length) {
		WZM packet = l(FxpRead);
		packet.sC(handle);
		packet.sj(offset);
		packet.sA(length);
		return packet;
	}
	/// <summary>
	/// Builds a write request for count bytes of data starting at start, placed at offset.
	/// </summary>
	public static WZM l(byte[] handle, long offset, byte[] data, int start, int count, int textMode, byte[] 
	search, byte[] replacement) {
		WZM packet = l(FxpWrite);
		packet.sC(handle);
		packet.sj(offset);
		byte[] payload = null;
		// In text mode, with a usable search and replacement, the slice is rewritten by S before
		// it is added. The written length can then differ from count: 3 bytes with one 1-to-2
		// match go out as 4.
		if (textMode == 1 && q(search, replacement)) {
			byte[] part = new byte[count];
			AtB.A(data, start, part, 0, count);
			payload = S(part, search, replacement, count);
			count = payload.Length;
			packet.C(payload, 0, count);
		} else {
			packet.C(data, start, count);
			payload = new byte[count];
			AtB.A(data, start, payload, 0, count);
		}
		return packet;
	}
}
}
