/*
 * Turns command text into a statement object for a connection. gC first offers the request to a
 * factory registered under PQh.StatementFactory. Otherwise it may double backslashes and parse the
 * text according to the command type: 1 is parsed query text that can hold several statements, and
 * 4 is a stored-procedure call that may be wrapped in braces. It then hands each parsed query to
 * Hp, which calls q. q picks a concrete Yxl subclass by testing parts of the parsed query in a
 * fixed order, then attaches the connection and the query. Both methods throw when no statement
 * type fits.
 */
namespace cao220w {
using System;
using lWi;
using yu;
using yX;
using yYU;
internal class Ynl : Yng
{
	public Yxl gC(YOK connection, int cmdType, string cmd)
	{
		bool preserveLeft;
		bool disableEsc;
		PAD query;
		PAD[] parsed;
		Yxl res = null;
		// A registered factory gets the first chance, and any non-null result it returns is used
		// as it stands, skipping all the steps below.
		Yng itr = ((Yng)(E.i(PQh.StatementFactory,null)));
		if (itr != null) {
			res = itr.gC(connection,cmdType,cmd);
			if (res != null) {
				return res;
			}
		}
		preserveLeft = connection.aR();
		disableEsc = connection.He("EscapedSQL",true);
		// When He("EscapedSQL", true) is false and the text is non-null, every backslash is
		// doubled, so a\b becomes a\\b.
		if (disableEsc || cmd == null) {
		} else {
			gZZ tempSB = new gZZ();
			int i = 0;
			while(i < cmd.Length) {
				char ch = cmd[i];
				if (ch == '\\') {
					tempSB.kY('\\');
				}
				tempSB.kY(ch);
				i++;
			}
			cmd = tempSB.ToString();
		}
		query = null;
		YeK parseContext = connection.j();
		if (cmdType == 1) {
			parsed = null;
			// With aO() true and ParseQueries off, the whole text is kept as one unparsed query of
			// Unknown kind.
			if (connection.aO() && !connection.Hv(PQh.ParseQueries,true)) {
				parsed = new PAD[]{new PAD(cmd,null,POf.Unknown)};
			} else {
				parsed = PAD.n(cmd,parseContext);
			}
			if (parsed.Length == 1) {
				query = parsed[0];
				res = Hp(connection,parsed[0]);
			} else if (parsed.Length > 1) {
				// Several statements are sent as one query only when multistatements and aO() both
				// hold. Otherwise each gets its own statement, grouped in a PDg, and query records
				// the first one.
				if (connection.lZ("multistatements") && connection.aO()) {
					query = new PAD(cmd,null,POf.Unknown);
					res = Hp(connection,query);
				} else {
					query = parsed[0];
					Yxl[] multi = new Yxl[parsed.Length];
					int i = 0;
					while(i < multi.Length) {
						multi[i] = Hp(connection,parsed[i]);
						i++;
					}
					res = new PDg(connection,multi);
				}
			}
		} else if (cmdType == 4) {
			res = new PfK();
			// Brace form: the trimmed text with its outer braces cut away is parsed by PAD.G. Any
			// other text becomes a plain StoredProcedure query.
			if (cmd != null && cmd.Length > 2 && cmd.Trim().StartsWith("{") && cmd.EndsWith("}")) {
				String str = gZJ.j(cmd.Trim(),1,cmd.Trim().Length - 1).Trim();
				query = PAD.G(str,parseContext);
			} else {
				query = new PAD(cmd,null,POf.StoredProcedure);
			}
		}
		// Other command types, or a parse that yields no statements, leave res null and end here.
		if (res == null) {
			throw YQQ.L("EvdeFenStatement","Invalid statement for the command type specified. " + cmd);
		}
		// A stored parse error from n() is rethrown only when none of these conditions hold and
		// the query is not a stored procedure.
		if (preserveLeft || connection.aO() || query.h() is PAi) {
		} else if (query != null && query.n() != null && query.E() != POf.StoredProcedure) {
			throw query.n();
		}
		res.O(connection);
		res.X = query;
		res.Y = cmdType;
		return res;
	}
	public Yxl Hp(YOK connection, PAD query)
	{
		return q(connection, query, false);
	}
	public Yxl q(YOK connection, PAD query, bool initialLoad)
	{
		bool preserveLeft = connection.aR();
		bool allowUpdateGrams = connection.He("allowupdategrams",false);
		Yxl res = null;
		Yng itr = ((Yng)(E.i(PQh.StatementFactory,null)));
		if (itr != null) {
			res = itr.Hp(connection,query);
			if (res != null) {
				// Results from the factory also get n(1) and the same uD check that q applies at
				// its end.
				res.n(1);
				if (!connection.P() && (res.ub() & 2) != 0) {
				} else {
					res.uD();
				}
				return res;
			}
		}
		// The first matching test wins, so the order sets the priority; for example, a query with
		// both hh() and m() non-null becomes Pse.
		if (allowUpdateGrams && !(query.hU() == null)) {
			res = new YJB();
		} else if (!(query.A() == null) && !connection.Hv(PQh.SkipStatementRewrite,false)) {
			res = new YJZ();
		} else if (!(query.hh() == null)) {
			res = new Pse();
		} else if (!(query.hW() == null)) {
			res = new YCK();
		} else if (!(query.hm() == null)) {
			res = new PUQ();
		} else if (!(query.hk() == null)) {
			res = new YJM();
		} else if (!(query.hD() == null)) {
			res = new YJl();
		} else if (!(query.hE() == null)) {
			res = new YCY();
		} else if (IsSpecialSourceTable(connection,query)) {
			res = new PKg();
		} else if (preserveLeft) {
			res = new YxU();
		} else if (!IsNativeStatement(query)) {
			res = new YJU();
		} else if (!IsInitialLoadStatement(query) && !initialLoad) {
			res = new Psi();
		} else if (!(query.hi() == null)) {
			res = new Yxh();
		} else if (!(query.hp() == null)) {
			res = new YJD();
		} else if (!(query.U() == null)) {
			res = new PTx();
		} else if (!(query.m() == null)) {
			if (query.m().Jp()) {
				res = new PsP();
			} else if (IsScopeIdentityQuery(query,query.m().B())) {
				res = new PsY();
			} else if (connection.He("IncludeDualTable",false) && PUO.j(null,null,query.m().B())) {
				res = new PKP();
			} else {
				res = new PTn();
			}
		} else if (!(query.s() == null)) {
			res = new PTC();
		} else if (!(query.V() == null)) {
			res = new PTJ();
		} else if (!(query.L() == null)) {
			res = new PTQ();
		} else if (!(query.G() == null)) {
			res = new PTB();
		} else if (!(query.t() == null)) {
			res = new PTZ();
		} else if (!(query.hF() == null)) {
			res = new PfY();
		} else if (!(query.hC() == null)) {
			res = new PsK();
		} else if (!(query.r() == null)) {
			res = new Psg();
		} else if (!(query.x() == null)) {
			PeZ create = query.x();
			if (YTT.aR(create.G(),"LOCAL VIEW")) {
				res = new PsU();
			} else {
				res = new Psl();
			}
		} else if (!(query.hY() == null)) {
			res = new PsM();
		} else if (connection.He("autocache",false)) {
			res = new Yxh();
		} else if (query.F()) {
			res = new PfK();
		} else if (!(query.q() == null) || !(query.hr() == null)) {
			res = new PsU();
		} else if (connection.aO() || query.h() is PAi) {
			res = new PsD();
		} else if (!(query.hq() == null)) {
			res = new YCP();
		}
		if (res == null) {
			// A stored error on the query is preferred over the generic invalid-statement error.
			if (!(query.ehf == null)) {
				throw query.ehf;
			}
			throw YQQ.L("EvdeFenStatement","Invalid statement for the command type specified. " + query.W());
		}
		res.O(connection);
		res.RJ(query);
		res.n(1);
		// uD is skipped only when P() is false and bit 2 of ub() is set.
		if (!connection.P() && (res.ub() & 2) != 0) {
		} else {
			res.uD();
		}
		return res;
	}
	private static bool IsSpecialSourceTable(YOK connection, PAD query)
	{
		if (!(query.m() == null)) {
			PAx from = query.m().pM();
			if (from != null) {
				String name;
				from = from.n();
				name = from.K();
				// Follows n() from the FROM source of m() and returns true when PUO.r accepts its
				// r(), G() and name.
				if (!YTT.pj(name) && PUO.r(from.r(),from.G(),name)) {
					return true;
				}
			}
		}
		return false;
	}
	private static bool IsScopeIdentityQuery(PAD query, string name)
	{
		// True only when m() has an empty name and exactly one item, a PVP whose r() equals
		// SCOPE_IDENTITY in any letter case.
		return name != null && name.Equals("") && !(query.m() == null) && query.m().pZ().V() == 1 && query.m().pZ().j(0) is PVP && query.m().pZ().j(0).r().ToUpper().Equals("SCOPE_IDENTITY");
	}
	private static bool IsNativeStatement(PAD query)
	{
		// With no h() part, a query counts as neither native nor initial-load.
		if (query.h() == null) {
			return false;
		}
		String name;
		name = query.h().B();
		return name != null && POg.V(name);
	}
	private static bool IsInitialLoadStatement(PAD query)
	{
		if (query.h() == null) {
			return false;
		}
		String name;
		name = query.h().B();
		return name != null && POg.d(name);
	}
}
}
