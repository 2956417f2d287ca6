/*
 * Reads result streams and builds connection settings for a database client. piN and piU expose
 * rows through the same row interface: piN pulls rows from a live pYr reader, and piU serves rows
 * already held in memory. pNc walks the token stream behind a reader and records where it stopped
 * in a ResultState, so jp can skip the rest of one result and stop at the next set of rows. pNX
 * writes statement text into a builder and turns it into a packet for a pYo or pYh reader. pNd.A
 * turns a property bag into the settings object these classes read, and piV flattens a value and
 * an item list into poF entries. The abstract pNp holds shared connection state plus helpers that
 * quote multi-part names and map type names to integer codes.
 */
using qr = ruo230f.qq;

namespace ruo230f
{
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Security;

/// <summary>
/// Row source over a live pYr reader. columns stays null until TD or Tc first runs LoadColumns, so
/// Tm, Ga and Tu, which index columns directly, need one of those to have been called first.
/// </summary>
internal sealed class piN : pii, jj,XKK
{
	private readonly pYr  reader;

	private dXB[]  columns;

	private Ur  context;

	/// <summary>
	/// The base gets a dmd built around converter, plus the settings; source and ctx are kept for
	/// column loading and value reads.
	/// </summary>
	public piN(pYr source, Xcj converter, Ur ctx, pNd settings) : base(new dmd(converter), settings)
	{
		reader = source;
		context = ctx;
	}

	/// <summary>
	/// Passes token codes 165 and then 164, with reader.x() and the tokens list, to paL.U. The
	/// branch below runs only when the list then holds exactly two entries, read as prX at index 0
	/// and prF at index 1; otherwise the fields keep what they already had.
	/// </summary>
	private void  LoadColumns()
	{
		XYX<prc>  tokens = new XYX<prc>();
		paL.U<prc>(165, reader.x(), tokens);
		paL.U<prc>(164, reader.x(), tokens);
		prd[]  fields = reader.M();
		prX  info;
		prF  tables;
		int  i;
		prd  field;
		if (tokens.Ec() == 2)
		{
			info = (prX)tokens.SL(0);
			tables = (prF)tokens.SL(1);
			for (i = 0; i < info.F(); ++i)
			{
				// Field and table positions in info are one-based, hence the -1: info.R(i) of 3
				// addresses fields[2], and info.C(i) of 1 picks table 0.
				field = fields[info.R(i) - 1];
				field.o = tables.w(info.C(i) - 1);
				field.u = info.n(i);
			}
		}
		// Assigning columns here, even when the branch above was skipped, is what stops later TD
		// and Tc calls from loading again.
		columns = pNL.y(context, fields, P);
	}

	public bool  TS()
	{
		bool  result = false;
		return result;
	}

	/// <summary>
	/// Columns are loaded before the first advance, so descriptors exist for the row the reader
	/// moves to; the return value is whatever reader.mG() reports.
	/// </summary>
	public bool  TD()
	{
		bool  result;
		if (columns == null)
				LoadColumns();
		result = reader.mG();
		return result;
	}

	public bool  Ti(int ordinal)
	{
		bool  result = false;
		return result;
	}

	public void  TE()
	{
		reader.l();
	}

	public dcN[]  Tc()
	{
		dcN[]  result;
		if (columns == null)
				LoadColumns();
		result = columns;
		return result;
	}

	/// <summary>
	/// Reads the value in the column's own type code by passing columns[ordinal].x() to Ga.
	/// </summary>
	public object  Tm(int ordinal)
	{
		int  type = columns[ordinal].x();
		object  value = this.Ga(ordinal, type);
		return value;
	}

	/// <summary>
	/// The raw value comes from reader.l(ordinal) and is converted by the inherited t, together
	/// with its column descriptor and the requested type code.
	/// </summary>
	public object  Ga(int ordinal, int type)
	{
		dcN  column = columns[ordinal];
		object  raw = reader.l(ordinal);
		object  value = t(raw, column, type);
		return value;
	}

	public int  Tu()
	{
		int  count = columns.Length;
		return count;
	}

	public int  TL()
	{
		int  result = -1;
		return result;
	}

	public void  Tj(XcY arg)
	{
	}

	/// <summary>
	/// Settings come from the wrapped reader's p, not from the settings given to the constructor.
	/// </summary>
	protected internal override pNd  jo()
	{
		pNd  result = reader.p;
		return result;
	}

	/// <summary>
	/// True only when kind is 16 and the field's eiy is one of seven codes; the last four are the
	/// same codes X treats specially when choosing an encoding. Any other kind returns false
	/// without reading reader.M().
	/// </summary>
	public bool  Tq(int ordinal, int kind)
	{
		prd  field;
		bool  result;
		if (16 == kind)
		{
			field = (reader.M())[ordinal];
			if (field.J.eiy == 175 || field.J.eiy == 167 || field.J.eiy == 35)
				result = true;
			else if (field.J.eiy == 239 || field.J.eiy == 231 || field.J.eiy == 99 || field.J.eiy == 241)
				result = true;
			else
				result = false;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Returns a column as a byte array plus a window: offset is field.y and length is field.W -
	/// field.y, so y=4 and W=10 give offset 4 and length 6. A null value comes back as null data
	/// with length -1, and true is returned on every path.
	/// </summary>
	public bool  X(int ordinal, out byte[]  data, out int  offset, out int  length, out System.Text.Encoding	encoding)
	{
		object  value = reader.d(ordinal, true);
		prd  field;
		bool  result;
		if (value == null)
		{
			data = null;
			offset = 0;
			length = -1;
			encoding = null;
			result = true;
		}
		else
		{
			field = reader.M()[ordinal];
			length = field.W - field.y;
			// When W is below y, the length is negative and data is set to null instead of the
			// value.
			data = length >= 0 ? (byte[])value : null;
			offset = field.y;
			// The same four eiy codes as in Tq take the fixed encoding prY.x; every other field
			// uses the encoding derived from its J.ejf.
			if (field.J.eiy == 239 || field.J.eiy == 231 || field.J.eiy == 99 || field.J.eiy == 241)
				encoding = prY.x;
			else
				encoding = field.J.ejf.x();
			result = true;
		}
		return result;
	}
}

/// <summary>
/// In-memory row source: rows holds one object array per row, and position starts at -1, so the
/// first TD moves to row 0.
/// </summary>
internal sealed class piU : jj
{
	private readonly dXB[]  columns;

	private readonly int  recordsAffected;

	private readonly Xcj  converter;

	private readonly XYX<object[]>  rows;

	private int  position;

	public piU(dXB[] cols, XYX<object[]> data, int affected, Xcj conv)
	{
		columns = cols;
		rows = data;
		recordsAffected = affected;
		converter = conv;
		position = -1;
	}

	/// <summary>
	/// Result with no rows that carries only a records-affected count; TD returns false at once,
	/// and Tc returns an empty column array.
	/// </summary>
	public piU(int affected) : this(new dXB[0], new XYX<object[]>(), affected, Xcj.r)
	{
	}

	public bool  TS()
	{
		bool  result = false;
		return result;
	}

	public bool  TD()
	{
		// Pre-increments, so with 3 rows TD returns true at positions 0, 1 and 2 and false at 3;
		// later calls keep raising position.
		bool  result = ++position < rows.Ec();
		return result;
	}

	public bool  Ti(int ordinal)
	{
		bool  result = false;
		return result;
	}

	public void  TE()
	{
	}

	public dcN[]  Tc()
	{
		dcN[]  result = columns;
		return result;
	}

	public object  Tm(int ordinal)
	{
		int  type = columns[ordinal].x();
		object  value = this.Ga(ordinal, type);
		return value;
	}

	/// <summary>
	/// Returns the stored object unchanged when the requested type equals the column's own code.
	/// Otherwise it goes through text: converter.xu turns the raw value into a string, and
	/// converter.x parses that into the requested type using column.g().
	/// </summary>
	public object  Ga(int ordinal, int type)
	{
		object  raw = (rows.SL(position))[ordinal];
		dcN  column = columns[ordinal];
		string  text;
		object  value;
		if (type == column.x())
				value = raw;
		else
		{
			text = converter.xu(raw);
			value = converter.x(text, type, column.g());
		}
		return value;
	}

	public int  Tu()
	{
		int  count = columns.Length;
		return count;
	}

	public int  TL()
	{
		// Returns the count given at construction, which is the one figure the single-argument
		// constructor supplies.
		int  result = recordsAffected;
		return result;
	}

	public void  Tj(XcY arg)
	{
	}
}

/// <summary>
/// Builds the poF list for a call: a head entry holding value with the type from poz.k(4), followed
/// by one entry per item in list order.
/// </summary>
internal sealed class piV
{
	private object  value;

	private dXY  items;

	private pNd  settings;

	public piV(object first, dXY list, pNd config)
	{
		value = first;
		items = list;
		settings = config;
	}

	public XYX<poF>  A()
	{
		XYX<poF>  list = new XYX<poF>();
		poF  head = new poF();
		head.c = poz.k(4);
		head.m = value;
		list.Add(head);
		
		// With items.V() of 2 the result holds 3 entries. Each entry's type comes from piz.g on
		// the item's d(), and then its ejf is overwritten from settings.e through pri.l, so every
		// item gets the same value there.
		for (int i = 0; i < items.V(); i++)
		{
			poF  entry = new poF();
			dXF  item = items.e(i);
			
			entry.c = piz.g(item.d());
			entry.c.ejf = pri.l(settings.e);
			entry.m = item.A();
			list.Add(entry);
		}
		
		XYX<poF>  result = list;
		return result;
	}
}

/// <summary>
/// Reader that tracks, in state, whether its last stop was at rows, at a return status, at a done
/// token, or at nothing.
/// </summary>
internal sealed class pNc : pYr
{
	private pNc.ResultState  state;
	
	private enum ResultState
	{
		ReturnStatus = 3, Rows = 1, NoResult = 0, Done = 2
	}

	/// <summary>
	/// Runs after the base constructor has set dzy: any field means Rows, and none means NoResult.
	/// </summary>
	public pNc(ptt packet, piL settings) : base(packet, settings)
	{
		if (dzy.l.Length > 0)
			state = pNc.ResultState.Rows;
		else
			state = pNc.ResultState.NoResult;
	}

	/// <summary>
	/// Advances to the next row or to the next boundary in the stream. It throws when Q is set, and
	/// returns false at once if dzv.iv() is false before any token is read.
	/// </summary>
	public override bool  mG()
	{
		prc  token;
		pho  doneInProc;
		phh  done;
		pha  metadata;
		int  i;
		prd  field;
		bool  result;
		if (Q)
			throw prh.M(null, "The query was canceled.");
		if (!(dzv.iv()))
			result = false;
		else
		{
			do
			{
				// h reads the next token using p.d. The loop ends on a row, on code 255 or 129, or
				// once dzv.iv() turns false.
				token = h(dzv, this.p.d);
				// Codes 210 and 209 mean a row is ready; true is returned without changing state.
				if (210 == token.h)
				{
					return true;
				}
				if (209 == token.h)
				{
					return true;
				}
				else
				{
					// Code 255 stores its h in eab, marks Done and stops reading.
					if (255 == token.h)
					{
						doneInProc = (pho)token;
						eab = doneInProc.h;
						state = pNc.ResultState.Done;
						break;
					}
					else
					{
						if (254 == token.h)
						{
						}
						else
						{
							// Code 253 stores egx in eab but does not end the loop, so reading
							// carries on past it, as it also does for 254 and any unlisted code.
							if (253 == token.h)
							{
								done = (phh)token;
								eab = done.egx;
							}
							else
							{
								// Tokens 121 and 172 are both kept in V; only 121 changes state,
								// and ReturnStatus makes jp answer false.
								if (121 == token.h)
								{
									state = pNc.ResultState.ReturnStatus;
									V.Add(token);
								}
								else
								{
									if (172 == token.h)
										V.Add(token);
									else
									{
										// A new column set replaces dzy, resizes R to dzy.L and
										// rebuilds eaf so each field's efu maps to its position,
										// the first field to 0. State becomes Rows, but false is
										// still returned because no row has been read yet.
										if (129 == token.h)
										{
											metadata = (pha)token;
											dzy = new pht(metadata.p);
											R = new object[dzy.L];
											eaf = new dYw<string, int>();
											for (i = 0; i < dzy.l.Length; i++)
											{
												field = dzy.l[i];
												eaf.M(field.efu, i);
											}
											state = pNc.ResultState.Rows;
											break;
										}
									}
								}
							}
						}
					}
				}
			}
			while (dzv.iv());
			// Reached after a break on 255 or 129, or when the stream runs out; each of these
			// calls dzx.qX(true) and returns false.
			dzx.qX(true);
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Moves to the next result set and reports whether rows are ready. ReturnStatus, NoResult and
	/// an exhausted stream all give false.
	/// </summary>
	public bool  jp()
	{
		bool  result;
		if (!(dzv.iv()))
			result = false;
		else
		{
			if (state == pNc.ResultState.ReturnStatus)
				result = false;
			else
			{
				if (state == pNc.ResultState.Rows)
				{
					// The first loop drains any rows left in the current set until a Done state.
					// The second keeps calling mG while the state stays Done, and it ends once a
					// 129 token sets Rows, a 121 sets ReturnStatus, or the stream ends.
					do
						this.mG();
					while (state != pNc.ResultState.Done && dzv.iv());
					do
						this.mG();
					while (state == pNc.ResultState.Done && dzv.iv());
					result = state == pNc.ResultState.Rows && dzv.iv();
				}
				else
				{
					if (state == pNc.ResultState.Done)
					{
						do
							this.mG();
						while (state == pNc.ResultState.Done && dzv.iv());
						result = state == pNc.ResultState.Rows;
					}
					else
					{
						if (state == pNc.ResultState.NoResult)
							result = false;
						else
							result = false;
					}
				}
			}
		}
		return result;
	}
}

/// <summary>
/// Statement that accumulates SQL text in a pic builder. The constructor applies j to the builder
/// through pia.R before writing the text, so that setup comes first in the builder.
/// </summary>
internal sealed class pNX : pia
{
	private readonly pic  builder;

	private readonly string  text;

	public pNX(pad connection, piL settings, string sql) : base(connection, settings)
	{
		builder = pic.d();
		text = sql;
		pia.R(j, builder);
		M(sql, false);
	}

	/// <summary>
	/// Makes a packet from the builder's bytes and its I() length, resets the builder with mW, and
	/// wraps the packet in a pYo. If the paL.R call with code 170 throws, the reader is closed with
	/// l() before rethrowing, so the caller never receives it.
	/// </summary>
	public override pYr  jT()
	{
		ptt  packet = D.Gq(builder.mT(), 0, builder.I(), 1);
		builder.mW();
		pYr  reader = null;
		reader = new pYo(packet, b);
		try
		{
			paL.R(170, reader.x());
		}
		catch (System.Exception)
		{
			reader.l();
			throw;
		}
		pYr  result = reader;
		return result;
	}

	/// <summary>
	/// Same packet path, but the builder bytes first pass through pia.C with b.mE(), and the packet
	/// is wrapped in a pYh reader.
	/// </summary>
	public pYh  A()
	{
		ptt  packet = D.Gq(pia.C(builder.mT(), b.mE()), 0, builder.I(), 1);
		builder.mW();
		pYh  reader = new pYh(packet, b);
		return reader;
	}

	/// <summary>
	/// With append set, the new text is prefixed with a semicolon before it goes to phG.B, so
	/// statements stay separated.
	/// </summary>
	public void  M(string sql, bool append)
	{
		if (append)
				phG.B((pYp)builder, ";" + sql);
		else
				phG.B((pYp)builder, sql);
	}
}

/// <summary>
/// Settings whose field initialisers are the defaults that A keeps when a property gives no other
/// value.
/// </summary>
internal class pNd : piL
{
	public string  M;

	public string  v;

	/// <summary>
	/// Port used when the server value carries none and the port property gives no number.
	/// </summary>
	public int  j = 1433;

	public string  i;

	public bool  s = false;

	public bool  k = false;

	public int  N = 1;

	public string  x = "";

	public string  l;

	public int  ebg = 30;

	public bool  Y = false;

	public string  r = "us_english";

	public string  ebh;

	public string  H;

	public string  S;

	public string  B = "Application";

	public string  c;

	public int  D;

	public string  q;

	public long  d = phX.B;

	public long  e = 38735446068L;

	public string  t = "";

	public string  U;

	public int  b;

	public string  P;

	public string  o;

	public int  L;

	public string  ebi;

	public string  y;

	public string  ebj;

	public string  ebk;

	public bool  ebl;

	public string  a;

	public string  G;

	public int  ebm;

	public string  f;

	public string  W;

	public string  E;

	public int  ebn;

	public string  Z;

	public string  vM;

	public string  vv;

	public int  ebo;

	public int  K;

	public string  vi;

	public bool  ebp = true;

	public string  vN = null;

	public string  vH = null;

	public bool  T;

	public string  vl;

	public int  g;

	public string  vx;

	public bool  n = false;

	public bool  Q;

	public bool  ebq;

	public bool  ebr;

	public bool  ebs = false;

	public string  vS;

	public string  vr;

	public int  ebt = -1;

	public bool  ebu = true;

	public string  vB = "IMPLICIT";

	public string  vc = "DEFAULT";

	public bool  ebv = false;

	public bool  u = false;

	public XYX<string>  ebw = null;

	/// <summary>
	/// Builds settings from a property bag, reading each property by name through props.TY.
	/// </summary>
	internal static pNd  A(YN props)
	{
		pNd  settings = new pNd();
		string[]  parts;
		string  encrypt;
		string  authScheme;
		string  appName;
		string  appKey;
		string  edition;
		string  ignoreTypes;
		string[]  types;
		int  index;
		pNd  result;
		settings.i = props.TY("server");
		// A server value containing a comma is split, and with at least two parts the first
		// becomes the host and the second is parsed as the port: "db1,1500" gives i "db1" and j
		// 1500. In that case the port property is never read, and int.Parse throws on a part that
		// is not a number.
		if (!((settings.i == null || settings.i.IndexOf(",") == -1)))
		{
			parts = qr.IV(settings.i, ",");
			if (!((parts.Length <= 1)))
			{
				settings.i = parts[0];
				settings.j = int.Parse(parts[1]);
			}
		}
		else
		{
			settings.j = qr.cl(props.TY("port"), 1433);
		}
		settings.ebg = qr.cl(props.TY("Timeout"), 30);
		encrypt = props.TY("Encrypt");
		// k comes from matching Encrypt against "Strict". s is set by UseSSL, by Encrypt matching
		// "True", or by k, so a strict setting always turns s on.
		settings.k = qr.cj(encrypt, "Strict");
		settings.s = qr.cV(props.TY("UseSSL"), false)||(qr.cj(encrypt, "True")||settings.k);
		settings.Y = qr.cV(props.TY("IntegratedSecurity"), false);
		authScheme = qr.cW(props.TY(""), "Password");
		// An authScheme matching "AUTO" is stored as "Password"; any other value is kept as given.
		if (!((!qr.cj("AUTO", authScheme))))
		{
			settings.vx = "Password";
		}
		else
		{
			settings.vx = authScheme;
		}
		settings.N = qr.cl(props.TY("NTLMVersion"), 1);
		settings.x = props.TY("Domain");
		settings.L = qr.eO(props.TY("SSLClientCertType"));
		// Certificate properties are read only when s ended up true; otherwise those four fields
		// stay null.
		if (!((!settings.s)))
		{
			settings.ebi = props.TY("SSLClientCert");
			settings.y = props.TY("SSLClientCertPassword");
			settings.ebj = props.TY("SSLClientCertSubject");
			settings.ebk = props.TY("SSLServerCert");
		}
		settings.U = props.TY("FirewallServer");
		settings.b = qr.cl(props.TY("FirewallPort"), -1);
		settings.P = props.TY("FirewallUser");
		settings.o = props.TY("FirewallPassword");
		settings.t = props.TY("FirewallType");
		settings.M = props.TY("user");
		settings.v = props.TY("password");
		settings.H = props.TY("database");
		appName = props.TY("ApplicationName");
		appKey = props.TY("EvdeFenApp");
		// When qr.Oz(appKey) is false, the name becomes a fixed prefix plus appKey, whatever
		// ApplicationName held. Otherwise, when qr.Oz(appName) is false, it becomes the prefix
		// plus the Edition value from U.x. The ApplicationName value is kept only when both tests
		// are true.
		if (!(qr.Oz(appKey)))
		{
			appName = "EvdeFen_" + appKey;
		}
		else
		{
			if (!(qr.Oz(appName)))
			{
				edition = ruo230f.U.x("Edition");
				appName = "EvdeFen_" + edition;
			}
		}
		settings.S = appName;
		settings.c = props.TY("Logfile");
		settings.D = qr.cl(props.TY("Verbosity"), 0);
		settings.q = props.TY("maxlogfilesize");
		settings.ebo = qr.cl(props.TY("MaxPacketsToBuffer"), 500);
		settings.K = qr.cl(props.TY("BatchSize"), 0);
		settings.vi = props.TY("applicationIntent");
		settings.T = qr.cV(props.TY("ignoreGroupNumber"), true);
		settings.vl = props.TY("charset");
		settings.g = qr.cl(props.TY("MaxTDSPacketSize"), 4096);
		settings.ebp = qr.cV(props.TY(""), true);
		settings.Q = qr.cV(props.TY("IncludeSystemObjects"), false);
		settings.ebq = qr.cV(props.TY("IncludeTableTypes"), true);
		settings.ebr = qr.cV(props.TY("IncludeSystemSchemas"), true);
		// ebw is filled only when the property bag is also a Yt.
		if (!(!((props is Yt))))
		{
			settings.ebw = rd.OU((((Yt)props)));
		}
		settings.ebl = qr.cV(props.TY("UseSSH"), false);
		settings.a = props.TY("SSHAuthMode");
		settings.f = props.TY("SSHUser");
		settings.W = props.TY("SSHPassword");
		settings.G = props.TY("SSHServer");
		settings.ebm = qr.cl(props.TY("SSHPort"), 22);
		settings.E = props.TY("SSHServerFingerPrint");
		settings.Z = props.TY("SSHClientCert");
		settings.ebn = qr.eO(props.TY("SSHClientCertType"));
		settings.vv = props.TY("SSHClientCertSubject");
		settings.vM = props.TY("SSHClientCertPassword");
		settings.vN = props.TY("TableExtendedProperty");
		settings.vH = props.TY("ColumnExtendedProperty");
		settings.n = qr.cV(props.TY("EncryptPassword"), false);
		settings.ebs = qr.cV(props.TY("EnableAlwaysEncrypted"), false);
		settings.vS = props.TY("DateTimeStringFormat");
		settings.vr = props.TY("TimeStringFormat");
		settings.vB = qr.cW(props.TY("ParameterizedTypeScheme"), "IMPLICIT");
		settings.vc = qr.cW(props.TY("DateTimeOffsetTypeScheme"), "DEFAULT");
		// ebu starts true and is cleared when qr.OO, applied to the server name and a fixed host
		// suffix with true, returns false.
		if (!(qr.OO(settings.i, "dynamics.com", true)))
		{
			settings.ebu = false;
		}
		ignoreTypes = props.TY("ignoretypes");
		// ignoretypes is split on commas, and u is set when any entry matches "sql_variant"
		// through qr.cj; once set, nothing here clears it.
		if (!(qr.Oz(ignoreTypes)))
		{
			types = qr.IK(ignoreTypes, ',');
			index = 0;
		for (; index < types.Length; ++index)
				if (!((!qr.cj("sql_variant", types[index]))))
					settings.u = true;
		}
		result = settings;
		return result;
	}

	/// <summary>
	/// These piL overrides make the settings object serve as its own settings: mD returns this, mE
	/// reports 0, mc reports true, mu returns null, and qK and qX discard their arguments.
	/// </summary>
	public override pNd  mD()
	{
		pNd  result = this;
		return result;
	}

	public override long mE()
	{
		long  result = 0L;
		return result;
	}

	public override void  qK(long value)
	{
	}

	public override bool  mc()
	{
		bool  result = true;
		return result;
	}

	public override void  qX(bool value)
	{
	}

	internal override pNh  mu()
	{
		pNh  result = null;
		return result;
	}
}

/// <summary>
/// Base for metadata readers. The constructor keeps owner, connection and settings and takes X from
/// owner.WT(), and subclasses supply each abstract lookup.
/// </summary>
internal abstract class pNp
{
	protected internal readonly pad  ebx;

	protected internal readonly th  eby;

	protected internal readonly piL  ebz;

	protected internal readonly Ur  X;

	internal abstract dXp[]  pc(string catalog, string schema, string name);

	internal abstract dXs[]  pu(string catalog, string schema, string name);

	internal abstract dcz[]  GX(string catalog, string schema, string name, int kind);

	internal abstract dcN[]  pL(string catalog, string schema, string name);

	internal abstract dXt[]  Dp(string catalog, string schema);

	internal abstract dXa[]  pK(string catalog, string schema, string name);

	internal abstract dXo[]  Ga(string catalog, string schema, string name, string[] types);

	internal abstract dXN[]  qj(string catalog);

	internal abstract dci[]  jp();

	internal abstract dXt[]  pX(string catalog, string schema, string name);

	internal abstract dXa[]  pa(string catalog, string schema, string name);

	public pNp(th owner, pad connection, piL settings)
	{
		eby = owner;
		ebx = connection;
		ebz = settings;
		X = owner.WT();
	}

	/// <summary>
	/// Null stays null; any other value becomes its ToString() text.
	/// </summary>
	internal static string  t(object value)
	{
		string  result;
		if (value == null)
				result = null;
		else
				result = value.ToString();
		return result;
	}

	protected internal readonly int  ecb = -1;

	internal static class Fe
	{
		/// <summary>
		/// Joins the non-null parts in server, catalog, schema, name order with dots, wraps each in
		/// double quotes and doubles any quote inside. A null part is left out along with its dot:
		/// catalog "db" and name a"b with the others null give "db"."a""b".
		/// </summary>
		public static string  s(string server, string catalog, string schema, string name)
		{
			peh builder = new peh();
			if (server != null)
			{
				builder.aa("\"").aa(server.Replace("\"", "\"\"")).aa("\"");
			}
			if (catalog != null)
			{
				if (builder.h() > 0)
				{
					builder.aa(".");
				}
				builder.aa("\"").aa(catalog.Replace("\"", "\"\"")).aa("\"");
			}
			if (schema != null)
			{
				if (builder.h() > 0)
				{
					builder.aa(".");
				}
				builder.aa("\"").aa(schema.Replace("\"", "\"\"")).aa("\"");
			}
			if (name != null)
			{
				if (builder.h() > 0)
				{
					builder.aa(".");
				}
				builder.aa("\"").aa(name.Replace("\"", "\"\"")).aa("\"");
			}
			string  result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Maps a type name to an integer code by testing names in a fixed order through qr.cj.
		/// Several names share a code: "int" and "int identity" both give 11, and every numeric,
		/// decimal and money name gives 7.
		/// </summary>
		public static int  g(string typeName)
		{
			int  c;
			if (qr.cj("bigint", typeName) || qr.cj("bigint identity", typeName))
				c = 12;
			else
			{
				if (qr.cj("numeric", typeName) || qr.cj("numeric identity", typeName))
					c = 7;
				else
				{
					if (qr.cj("bit", typeName))
						c = 3;
					else
					{
						if (qr.cj("smallint", typeName) || qr.cj("smallint identity", typeName))
							c = 10;
						else
						{
							if (qr.cj("decimal", typeName) || qr.cj("decimal identity", typeName))
								c = 7;
							else
							{
								if (qr.cj("smallmoney", typeName))
									c = 7;
								else
								{
									if (qr.cj("money", typeName))
										c = 7;
									else
									{
										if (qr.cj("int", typeName) || qr.cj("int identity", typeName))
											c = 11;
										else
										{
											if (qr.cj("tinyint", typeName) || qr.cj("tinyint identity", typeName))
												c = 2;
											else
											{
												if (qr.cj("UniqueIdentifier", typeName))
													c = 9;
												else
												{
													if (qr.cj("float", typeName))
														c = 15;
													else
													{
														if (qr.cj("real", typeName))
															c = 15;
														else
														{
															if (qr.cj("date", typeName))
																c = 5;
															else
															{
																if (qr.cj("datetimeoffset", typeName))
																	c = 6;
																else
																{
																	if (qr.cj("datetime2", typeName))
																		c = 6;
																	else
																	{
																		if (qr.cj("smalldatetime", typeName))
																			c = 6;
																		else
																		{
																			if (qr.cj("datetime", typeName))
																				c = 6;
																			else
																			{
																				if (qr.cj("time", typeName))
																					c = 17;
																				else
																				{
																					if (qr.cj("char", typeName))
																						c = 16;
																					else
																					{
																						if (qr.cj("varchar", typeName))
																							c = 16;
																						else
																						{
																							if (qr.cj("text", typeName))
																								c = 16;
																							else
																							{
																								if (qr.cj("nchar", typeName))
																									c = 16;
																								else
																								{
																									if (qr.cj("nvarchar", typeName))
																										c = 16;
																									else
																									{
																										if (qr.cj("ntext", typeName))
																											c = 16;
																										else
																										{
																											if (qr.cj("binary", typeName))
																												c = 1;
																											else
																											{
																												if (qr.cj("varbinary", typeName))
																													c = 1;
																												else
																												{
																													if (qr.cj("image", typeName))
																														c = 1;
																													else
																													{
																														if (qr.cj("timestamp", typeName) || qr.cj("rowversion", typeName))
																															c = 1;
																														else
																														{
																															if (qr.cj("xml", typeName))
																																c = 16;
																															else
																															{
																																if (qr.cj("table", typeName))
																																	c = 16;
																																else
																																{
																																	if (qr.cj("hierarchyid", typeName))
																																		c = 1;
																																	else
																																	{
																																		if (qr.cj("geography", typeName) || qr.cj("geometry", typeName))
																																			c = 1;
																																		else
																																		{
																																			if (qr.cj("sql_variant", typeName))
																																				c = 1;
																																			else
																																			{
																																				if (qr.cj("table type", typeName))
																																					c = 13;
																																				else
																																				{
																																					if (qr.cj("sysname", typeName))
																																						c = 16;
																																					else
																																					{
																																						// "cursor" is the one name that throws; any unlisted
																																						// name falls through to -99, which callers must be
																																						// ready to receive.
																																						if (qr.cj("cursor", typeName))
																																							throw prh.M(null, "The data type '{0}' is not supported.", typeName);
																																						else
																																							c = -99;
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
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return c;
		}
	}
}

}
