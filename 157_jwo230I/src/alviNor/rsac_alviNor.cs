/*
 * Decides which parts of a query for a source built with the name "WQL" can be handled there, and
 * passes unsupported filter pieces to P. The decision uses per-column metadata such as
 * other:wqltype, other:isfake and other:internalname. qS refreshes the descriptor and restricted
 * flags that every later support check reads, so checks made before it runs see default or stale
 * values. ARF splits a query string into tokens and rebuilds it, expanding <<name>> parameters
 * through a parameter map. ARt and its subclasses, and ARC, hold data; ARt.G copies one ARt,
 * including its nested M chain, into another.
 */
using System;
using System.Data.Common;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Transactions;


namespace alviNor {
internal class ARA : Wii
{

	/// <summary>
	/// True only while pE runs pr, so that filter pieces get mode 5 instead of 2 and comparisons
	/// may use aggregates.
	/// </summary>
	private bool inHaving;
	/// <summary>
	/// Set by qS. It decides how ".descriptor" and ".id" columns are treated in IsSupportedColumn
	/// and IsSupportedComparison.
	/// </summary>
	private bool descriptorFilterSupported;
	/// <summary>
	/// Set by qS. When true it blocks paging, makes pW false and turns one specific column name
	/// into a pseudo column.
	/// </summary>
	private bool restrictedMode;

	public ARA() : base("WQL")
	{
	}

	protected internal override RxR qS()
	{
		descriptorFilterSupported = WiR.R(bqv);
		restrictedMode = WiR.L(bqv);
		// Paging needs all four conditions; for example a value of 499 from S.ct().h() rules it
		// out, while 500 passes on to the column scan.
		bool applyPaging = T != null && !restrictedMode && !WiR.o(bqv) && !(S.ct().h() < 500);
		if (applyPaging)
		{
			try
			{
				// Paging stays on only if at least one column passes Es; an exception while
				// scanning turns it off.
				iF columns = this.e();
				applyPaging = false;
				int index = 0;
				while (index < columns.P())
				{
					if (columns.Es(index))
					{
						applyPaging = true;
						break;
					}
					index++;
				}
			}
			catch (Exception )
			{
				applyPaging = false;
			}
		}
		if (applyPaging)
		{
			T(T, new xij((xij.Bv)4, 500));
			x((xWe)2);
		}
		if (IsCustomWql())
		{
			x((xWe)2);
		}
		// The result is always null; the work is done through the flags and calls above.
		return null;
	}

	private bool IsCustomWql()
	{
		bool result;
		try
		{
			// Custom mode needs T set and SI, SS and SW all false before the metadata flag is
			// read. It is evaluated again on every call, not cached.
			bool isPlainSelect = T != null && !T.SI() && !T.SS() && !T.SW();
			if (!isPlainSelect)
			{
				result = false;
			}
			else
			{
				result = sR.RY(base.k().KO("other:isCustomWQL"), false);
			}
		}
		catch (Exception )
		{
			result = false;
		}
		return result;
	}

	private xxY GetColumn(Rkt column)
	{
		// The table lookup acts only as a gate; a missing table or any failure in the column
		// lookup yields null.
		Rzk table = S.Kb(column.m());
		if (table == null)
		{
			return null;
		}
		string name = column.T();
		try
		{
			iF columns = this.e();
			if (columns.w(name))
			{
				return columns.Y(name);
			}
		}
		catch (Exception )
		{
		}
		return null;
	}

	private string GetWqlType(xxY column)
	{
		if (column == null)
		{
			return null;
		}
		// A column whose PromptName fails the sR.TV test gives null, which IsSupportedColumn
		// accepts without type checks.
		bool hasPrompt = !sR.TV(column.KO("other:PromptName"));
		if (hasPrompt)
		{
			return null;
		}
		bool isPseudo = !sR.TV(column.KO("other:subrepeat")) || restrictedMode && column.C().Equals("workdayIDIndex");
		if (isPseudo)
		{
			// A sentinel value that IsSupportedColumn always rejects.
			return "PseudoExpanded";
		}
		return column.KO("other:wqltype");
	}

	/// <summary>
	/// Usage codes come from the callers: 1 for aggregate arguments, 2 from pd, 3 from pl and 4
	/// from comparisons and Ml.
	/// </summary>
	private bool IsSupportedColumn(xxY column, int usage)
	{
		if (column == null)
		{
			return false;
		}
		bool check = sR.Rh(column.KO("other:isfake"), false);
		if (check)
		{
			return false;
		}
		check = IsCustomWql();
		// In custom mode only the internalname metadata decides; the type rules below are skipped.
		if (check)
		{
			return !sR.TV(column.KO("other:internalname"));
		}
		string wqlType = GetWqlType(column);
		if (wqlType == null)
		{
			return true;
		}
		if (wqlType.Equals("PseudoExpanded"))
		{
			return false;
		}
		bool isCurrency = sR.Rj(wqlType, "currency");
		bool isSingleInstance = sR.Rj(wqlType, "Single instance") || sR.Rj(wqlType, "Self referencing instance");
		bool isMultiInstance = sR.Rj(wqlType, "Multi-instance");
		// Usage 1 needs a currency or numeric type; usage 2 rejects currency.
		if (usage == 1)
		{
			check = isCurrency || sR.Rj(wqlType, "numeric");
			if (!check)
			{
				return false;
			}
		}
		else
		{
			if (usage == 2)
			{
				check = !isCurrency;
				if (!check)
				{
					return false;
				}
			}
		}
		string name = column.C();
		if (isCurrency && name.EndsWith(".currency"))
		{
			return false;
		}
		// For usage 3 a single-instance column is rejected when descriptor filtering is supported
		// or its name ends in ".id". For example, with descriptor filtering off, "a.descriptor"
		// passes this step, but with it on it fails.
		if (usage == 3)
		{
			check = !isSingleInstance;
			if (!check)
			{
				if (descriptorFilterSupported || name.EndsWith(".id"))
				{
					return false;
				}
			}
		}
		else
		{
			if (!descriptorFilterSupported && isSingleInstance && name.EndsWith(".descriptor"))
			{
				return false;
			}
		}
		// Multi-instance columns are rejected for every usage.
		if (isMultiInstance)
		{
			return false;
		}
		return true;
	}

	private bool IsSupportedAggregate(RLi aggregate)
	{
		string functionName = ((RLL)aggregate).T().ToLower();
		RiF<RLN> arguments = aggregate.Q();
		// count is accepted with no arguments or with one xYO argument; count over a column is
		// rejected.
		if (functionName.Equals("count"))
		{
			if (arguments.h() == 0)
			{
				return true;
			}
			if (arguments.h() == 1 && arguments.Y(0) is xYO)
			{
				return true;
			}
			return false;
		}
		if (sR.Re(AggregateFunctions, functionName) == -1)
		{
			return false;
		}
		// Other aggregates must be listed, take exactly one argument, and that argument must be a
		// column that passes usage 1.
		if (arguments.h() != 1)
		{
			return false;
		}
		if (!(arguments.Y(0) is Rkt))
		{
			return false;
		}
		Rkt column = (Rkt) arguments.Y(0);
		return IsSupportedColumn(GetColumn(column), 1);
	}

	protected internal override bool pK(RLL C)
	{
		// Column references are accepted even in custom mode; aggregates are not.
		if (C is Rkt)
		{
			return true;
		}
		if (IsCustomWql())
		{
			return false;
		}
		if (C is RLi && IsSupportedAggregate((RLi) C))
		{
			return true;
		}
		return false;
	}

	private bool IsSupportedComparison(Rij comparison, bool allowAggregates)
	{
		bool custom = IsCustomWql();
		comparison = AYz.I(comparison);
		Rkt column = null;
		RLN operand = null;
		RLi aggregate = null;
		RNN op = comparison.k();
		// The column side is taken from the left if possible, then from the right. Aggregates are
		// looked for only when allowAggregates is true.
		if (comparison.f() is Rkt)
		{
			column = (Rkt) comparison.f();
			operand = comparison.n();
		}
		else
		{
			if (comparison.n() is Rkt)
			{
				operand = comparison.f();
				column = (Rkt) comparison.n();
			}
			else
			{
				if (allowAggregates)
				{
					if (comparison.f() is RLi)
					{
						aggregate = (RLi) comparison.f();
						operand = comparison.n();
					}
					else
					{
						if (comparison.n() is RLi)
						{
							operand = comparison.f();
							aggregate = (RLi) comparison.n();
						}
					}
				}
			}
		}
		if (column == null && aggregate == null)
		{
			return false;
		}
		xYs[] values;
		// A list operand is allowed only with operators 12 or 13, and only if each item is a
		// literal that passes cr or Y.
		if (operand is RkA)
		{
			if (custom)
			{
				return false;
			}
			if (!(op == (RNN)12 || op == (RNN)13))
			{
				return false;
			}
			RLN[] items = ((RkA) operand).P();
			values = new xYs[items.Length];
			for (int index = 0; index < items.Length; index++)
			{
				RLN item = items[index];
				if (!(item is xYQ))
				{
					return false;
				}
				xYQ literal = (xYQ) item;
				if (!(literal.cr() || literal.Y()))
				{
					return false;
				}
				values[index] = literal.cO();
			}
		}
		else
		{
			if (!(operand is xYQ))
			{
				return false;
			}
			// A single value may not use operators 11, 12 or 13. A null value, or one of kind 1,
			// is further limited to operators 7 or 8.
			if (op == (RNN)12 || op == (RNN)13 || op == (RNN)11)
			{
				return false;
			}
			xYQ literal = (xYQ) operand;
			if (!(literal.cr() || literal.Y()))
			{
				return false;
			}
			xYs value = literal.cO();
			if (value == null || value.C() == (xYu)1)
			{
				if (!(op == (RNN)8 || op == (RNN)7))
				{
					return false;
				}
			}
			values = new xYs[] {value};
		}
		if (column == null)
		{
			if (custom)
			{
				return false;
			}
			return IsSupportedAggregate(aggregate);
		}
		if (!(IsSupportedColumn(GetColumn(column), 4)))
		{
			return false;
		}
		if (custom)
		{
			return op == (RNN)1;
		}
		// For ".id" columns, and for ".descriptor" columns when descriptor filtering is supported,
		// only operators 1, 6, 12 and 13 pass.
		bool[] matches = new bool[] {op == (RNN)1, op == (RNN)6, op == (RNN)12, op == (RNN)13};
		bool isEquality = matches[0] || matches[1] || matches[2] || matches[3];
		string columnName = column.T();
		if (columnName.EndsWith(".id"))
		{
			if (!isEquality)
			{
				return false;
			}
		}
		else
		{
			if (columnName.EndsWith(".descriptor") && descriptorFilterSupported)
			{
				if (!isEquality)
				{
					return false;
				}
				xYs[] descriptorValues = values;
				int position = 0;
				while (position < descriptorValues.Length)
				{
					xYs descriptorValue = descriptorValues[position];
					// Every descriptor value's text must give a non-null result from Wzz.o, or the
					// whole comparison is rejected.
					string text = descriptorValue.R(null);
					if (Wzz.o(text) == null)
					{
						return false;
					}
					position++;
				}
			}
		}
		return true;
	}

	protected internal override bool pr(RLN C)
	{
		xWR mode = (xWR) (inHaving ? 5 : 2);
		if (C is RiP)
		{
			RiP pair = (RiP) C;
			// Both sides are evaluated before they are combined, so P still runs for unsupported
			// pieces on the right even when the left fails.
			bool left = pr(pair.I());
			bool right = pr(pair.x());
			return left ? right : false;
		}
		if (C is Rig)
		{
			this.P(C, mode);
			// The inner result is discarded; the recursion runs only for the P calls it makes.
			pr(((Rig) C).G());
			return false;
		}
		if (C is RiD)
		{
			this.P(C, mode);
			return g;
		}
		if (C is RiB)
		{
			this.P(((RiB) C).n(), mode);
			return false;
		}
		if (C is Rij)
		{
			if (IsSupportedComparison((Rij) C, inHaving))
			{
				return true;
			}
			this.P(C, mode);
			return false;
		}
		// Node types not listed here count as supported.
		return true;
	}

	protected internal override bool pW(RLN C)
	{
		return !IsCustomWql() && !restrictedMode;
	}

	protected internal override bool pX(RLN C)
	{
		return false;
	}

	protected internal override bool pd(RLN C)
	{
		if (IsCustomWql())
		{
			return false;
		}
		if (!(C is Rkt))
		{
			return false;
		}
		return IsSupportedColumn(GetColumn((Rkt) C), 2);
	}

	protected internal override bool pE(Riv C)
	{
		if (IsCustomWql())
		{
			return false;
		}
		inHaving = true;
		// inHaving switches pr and IsSupportedComparison to having rules only for the length of
		// this call.
		bool result = pr(C);
		inHaving = false;
		return result;
	}

	protected internal override bool pl(RzM C)
	{
		if (IsCustomWql())
		{
			return false;
		}
		RLN expression = C.o();
		if (!(expression is Rkt))
		{
			return false;
		}
		return IsSupportedColumn(GetColumn((Rkt) expression), 3);
	}

	protected internal override int Ml(xxY C)
	{
		if (!IsSupportedColumn(C, 4))
		{
			return -1;
		}
		// Returns -1 for columns that fail usage 4, and 100 when PromptType fails sR.TV or matches
		// "multipleid". Otherwise the result is 1 if J is set, else -1.
		string promptType = C.KO("other:PromptType");
		if (sR.TV(promptType))
		{
			return 100;
		}
		if (sR.Rj(promptType, "multipleid"))
		{
			return 100;
		}
		if (J)
		{
			return 1;
		}
		return -1;
	}

	protected internal override bool Md(xxY C)
	{
		bool result = false;
		return result;
	}

	/// <summary>
	/// Lowercase names checked by IsSupportedAggregate. count is handled before the lookup.
	/// </summary>
	private static string[] AggregateFunctions = new string[] {"count", "min", "max", "sum", "count", "avg"};
}

internal class ARF
{

	private readonly string query;
	/// <summary>
	/// It only moves forward, so an instance tokenizes its text once.
	/// </summary>
	private int position = 0;

	public ARF(string text)
	{
		query = text;
	}

	public string k(xjF<string, ARW.cP> parameters, xjF<string, string> values)
	{
		// With no parameters the text is returned unchanged. Otherwise tokens are joined with
		// single spaces, so "a=<<p>>" becomes "a = " followed by whatever parameter p writes.
		if (parameters.V() == 0)
		{
			return this.query;
		}
		Wee builder = new Wee();
		while (true)
		{
			xYY token = this.R();
			if (token == null)
			{
				break;
			}
			if (builder.Y() > 0)
			{
				builder.WF(" ");
			}
			if (token.M == (xYH)2)
			{
				string name = token.cho;
				// Each parameter token writes its own text into the builder, using the value
				// stored under the same name.
				parameters.Y(name).k(builder, values.Y(name));
			}
			else
			{
				builder.WF(token.cho);
			}
		}
		return builder.ToString();
	}

	public xYY R()
	{
		while (position < this.query.Length)
		{
			char current = this.query[position];
			if ("\r\n\t ".IndexOf(current) == -1)
			{
				break;
			}
			position++;
		}
		if (position == this.query.Length)
		{
			return null;
		}
		char first = this.query[position];
		switch (first)
		{
			case '!':
				position++;
				if (position < this.query.Length && this.query[position] == '=')
				{
					position++;
					return new xYY("!=", (xYH) 7);
				}
				return new xYY("!", (xYH) 7);
			case '\'':
			case '\"':
				return ReadQuoted();
			case '(':
				position++;
				return new xYY("(", (xYH) 9);
			case ')':
				position++;
				return new xYY(")", (xYH) 10);
			case ',':
				position++;
				return new xYY(",", (xYH) 7);
			case '{':
				position++;
				return new xYY("{", (xYH) 9);
			case '}':
				position++;
				return new xYY("}", (xYH) 10);
			case '=':
				position++;
				return new xYY("=", (xYH) 7);
			case '<':
				position++;
				if (position < this.query.Length && this.query[position] == '<')
				{
					position++;
					return ReadParameter();
				}
				else
				{
					if (position < this.query.Length && this.query[position] == '=')
					{
						position++;
						return new xYY("<=", (xYH) 7);
					}
					return new xYY("<", (xYH) 7);
				}
			case '>':
				position++;
				if (position < this.query.Length && this.query[position] == '=')
				{
					position++;
					return new xYY(">=", (xYH) 7);
				}
				else
				{
					return new xYY(">", (xYH) 7);
				}
			default:
				{
					int start = position++;
					while (position < this.query.Length)
					{
						char current = this.query[position];
						// A word ends only at whitespace or one of these characters, so "a!=b"
						// splits into "a!", "=" and "b".
						if ("\r\n\t ".IndexOf(current) != -1 || "(){}=,<>".IndexOf(current) != -1)
						{
							break;
						}
						position++;
					}
					string text = this.query;
					string word = WeA.Y(text, start, position);
					return new xYY(word, (xYH) 0);
				}
		}
	}

	private xYY ReadQuoted()
	{
		// The token keeps both quote marks. A backslash skips the next character, so an escaped
		// quote does not close the string; running off the end throws.
		int start = this.position;
		char quote = this.query[start];
		position++;
		while (position < this.query.Length)
		{
			char current = this.query[position];
			if (current == quote)
			{
				position++;
				string text = this.query;
				string quoted = WeA.Y(text, start, position);
				return new xYY(quoted, (xYH) 3);
			}
			if (current == '\\')
			{
				position += 2;
			}
			else
			{
				position++;
			}
		}
		throw WiL.n("Could not parse WQL query at position: {0}", "Expected matching " + quote + " before end of query");
	}

	private xYY ReadParameter()
	{
		// Reads a name after "<<". For example "<<start>>" gives "start". A lone '>' followed by
		// anything but '>' throws, and so does reaching the end first.
		int start = this.position;
		while (this.position < this.query.Length)
		{
			char current = this.query[this.position];
			if (current == '>')
			{
				string text = this.query;
				string name = WeA.Y(text, start, position);
				position++;
				if (position >= this.query.Length)
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Expected matching >> before end of query");
				}
				if (this.query[position] != '>')
				{
					throw WiL.n("Could not parse WQL query at position: {0}", "Parameter name cannot include >");
				}
				position++;
				return new xYY(name, (xYH) 2);
			}
			position++;
		}
		throw WiL.n("Could not parse WQL query at position: {0}", "Expected matching >> before end of query");
	}

}

internal class ARt
{

	public void G(ARt B)
	{
		// When B has no nested M, one is made with the same runtime kind: ARM, ARe or plain ARt.
		// The copy then recurses down the chain. Only fields declared on ARt are copied this way.
		if (B.M == null && M != null)
		{
			if (M is ARM)
			{
				B.M = new ARM();
			}
			else
			{
				if (M is ARe)
				{
					B.M = new ARe();
				}
				else
				{
					B.M = new ARt();
				}
			}
		}
		if (B.M != null && M != null)
		{
			M.G(B.M);
		}
		B.duw = duw;
		B.k = k;
		B.e = this.e;
		B.x = x;
		B.y = y;
		B.L = L;
		B.W = this.W;
		B.I = I;
		B.v = v;
		B.h = h;
		B.a = a;
		B.R = this.R;
		B.dux = dux;
	}

	/// <summary>
	/// Nested instance that G copies recursively.
	/// </summary>
	public ARt M = null;
	public string duw = "";
	public string k = "";
	public string e = "";
	public string y = "";
	public string L = "";
	public string W = "";
	public string I = "";
	public string v = "";
	public string s = "";
	public string h = "";
	public string a = "";
	public string R = "";
	public string x = "";
	public bool dux = false;
}

/// <summary>
/// ARt.G recognizes this kind when it creates a nested copy, but fills only its ARt fields.
/// </summary>
internal class ARM : ARt
{

	public WMv<ARt> M = new WMv<ARt>();
	public WMv<ARt> k = new WMv<ARt>();
}

internal class ARe : ARt
{

	public WMv<string> M = new WMv<string>();
	/// <summary>
	/// Stays null until set by other code.
	/// </summary>
	public xjF<string, string> duy = null;
}

/// <summary>
/// Holds a list of ARC, two string maps and a link to another ARC, so instances can form nested
/// structures.
/// </summary>
internal class ARC
{

	public WMv<ARC> M = new WMv<ARC>();
	public xjF<string, string> duz = new xjF<string, string>();
	public xjF<string, string> k = new xjF<string, string>();
	public string dva = null;
	public string dvb = "";
	public string e = "";
	public ARC i = null;
}

}
