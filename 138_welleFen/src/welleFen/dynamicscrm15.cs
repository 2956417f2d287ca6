/*
 * Builds and runs keywords of a tag-based script language whose element names start with "rsb:".
 * CpK.r turns each element into a keyword object, stores it on the node and passes it to a parent
 * that implements CRq; Cpz, CHR and CHy are such keywords, each checking its attributes in the
 * constructor and doing its work in pl. CHw runs a script with a prepared input item, and CHC and
 * CHU run a resource, relaying every row to the caller's handler and collecting rows for a cache.
 * Cps passes rows, column names and column types as text pieces to X.Jk, and CHF turns errors into
 * log entries for a sink.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.CompilerServices;
namespace welleFen
{
	/// <summary>
	/// The text pieces only balance when pG runs first, then ww once per row, then pQ; wY produces
	/// a separate error form.
	/// </summary>
	internal sealed class Cps : Cpo, CFl, CFB
	{
		/// <summary>
		/// Passes one row as a bracketed list of quoted values in column order, with a comma before
		/// every row except the first, which firstRow tracks. With selectAll, any name the row
		/// reports that is not yet listed is appended first, so columns can grow as rows arrive and
		/// pQ lists the final set.
		/// </summary>
		public override void ww(Cpl context, CyC row)
		{
			if (!this.firstRow)
			{
				this.X.Jk(",");
			}
			this.X.Jk("[");
			if (this.selectAll)
			{
				Cid names = row.wA(null, false);
				for (int i = 0; i < names.b(); i++)
				{
					if (!this.columns.Contains(names.n(i)))
					{
						this.columns.Add(names.n(i));
					}
				}
			}
			for (int i = 0; i < this.columns.b(); i++)
			{
				if (i > 0)
				{
					this.X.Jk(",");
				}
				this.X.Jk("\"");
				this.X.Jk(Cps.g(row.M((string)this.columns.n(i))));
				this.X.Jk("\"");
			}
			this.X.Jk("]");
			this.firstRow = false;
			this.q(context);
		}

		/// <summary>
		/// P is only taken from context.T() when it was not set beforehand. LoadColumns needs both
		/// operation and P, so they must be resolved before it runs.
		/// </summary>
		public override void pG(Cpl context)
		{
			if (this.P == null)
			{
				this.P = context.T();
			}
			// The operation comes from the script on top of context.N.bfx when that has entries;
			// otherwise it is looked up in context.N.R by the _opname value of P.
			if (context.N.bfx.e() > 0)
			{
				CRN script = (CRN)context.N.bfx.K();
				if (script != null)
				{
					this.operation = script.P();
				}
			}
			else
			{
				string wd = this.P.wd("_opname", false);
				if (wd != null)
				{
					this.operation = (CpN)context.N.R.j(wd);
				}
			}
			this.LoadColumns();
			this.X.Jk(context.N.T);
			this.X.Jk("({\"data\":[");
		}

		/// <summary>
		/// Closes the data list and adds the columnnames and columntypes lists, which always have
		/// the same length with one entry per column. A column with no recorded type is reported as
		/// "string".
		/// </summary>
		public override void pQ(Cpl context)
		{
			this.X.Jk("],");
			this.X.Jk("\"columnnames\":[");
			for (int i = 0; i < this.columns.b(); i++)
			{
				if (i > 0)
				{
					this.X.Jk(",");
				}
				this.X.Jk("\"");
				this.X.Jk(Cps.g(this.columns.n(i).ToString()));
				this.X.Jk("\"");
			}
			this.X.Jk("],\"columntypes\":[");
			for (int i = 0; i < this.columns.b(); i++)
			{
				if (i > 0)
				{
					this.X.Jk(",");
				}
				string text = "string";
				string key = (string)this.columns.n(i);
				if (this.columnTypes.ContainsKey(key))
				{
					text = (string)this.columnTypes.j(key);
				}
				this.X.Jk("\"");
				this.X.Jk(Cps.g(text));
				this.X.Jk("\"");
			}
			this.X.Jk("]})");
			this.q(context);
		}

		/// <summary>
		/// On error, the output of base.wY is placed inside context.N.T and parentheses instead of
		/// the data object.
		/// </summary>
		public override void wY(Cpl context, CRt error)
		{
			this.X.Jk(context.N.T);
			this.X.Jk("(");
			base.wY(context, error);
			this.X.Jk(")");
			this.q(context);
		}

		/// <summary>
		/// Column definitions come from operation.blg when it has entries, otherwise from
		/// operation.m. Names are lowercased, and a "*" entry only sets selectAll without adding a
		/// column. A type is recorded only when the column's v is non-empty.
		/// </summary>
		private void LoadColumns()
		{
			if (this.operation == null)
			{
				return;
			}
			Cid items = new Cid();
			if (this.operation.blg != null && this.operation.blg.b() > 0)
			{
				items = this.operation.blg;
			}
			else if (this.operation.m != null)
			{
				items = this.operation.m;
			}
			for (int i = 0; i < items.b(); i++)
			{
				CUq column = (CUq)items.n(i);
				string text = column.Y.ToLower();
				if (text.Equals("*"))
				{
					this.selectAll = true;
				}
				else
				{
					this.columns.Add(text);
					if (column.v != null && column.v.Length > 0)
					{
						this.columnTypes.b(text, column.v);
					}
				}
			}
			// When the first item of P.pN() reports any prov:*@type names, those replace the whole
			// column list.
			if (this.P.pN().b() > 0)
			{
				CyC provider = (CyC)this.P.pN().D(0);
				Cid typeNames = provider.P("prov:*@type");
				if (typeNames.b() > 0)
				{
					this.columns.Clear();
					for (int i = 0; i < typeNames.b(); i++)
					{
						string text = (string)typeNames.D(i);
						string text2 = Cma.C(text, 5, text.Length - 5);
						this.columns.Add(text2);
						// Types already recorded from the operation take precedence over the value
						// read from the provider.
						if (!this.columnTypes.ContainsKey(text2))
						{
							this.columnTypes.b(text2, provider.M(text));
						}
					}
				}
			}
		}

		public CyC P = null;

		private CpN operation = null;

		private bool selectAll = false;

		private Cid columns = new Cid();

		private Cmw columnTypes = new Cmw();

		private bool firstRow = true;
	}

	internal sealed class CpK
	{
		/// <summary>
		/// Builds the keyword for an element only once: a node that already has Q returns null, so
		/// callers that need the object read node.Q afterward, as Cpz does for its parent. Names
		/// not starting with "rsb:" are rejected, and the rest are matched with Cma.W against
		/// node.e(). Several names share one class, for example select and switch, or exist, exists
		/// and notnull.
		/// </summary>
		public static CRC r(CjV node)
		{
			CRC keyword = null;
			string text = node.e();
			if (node.Q != null)
			{
				return null;
			}
			if (!node.u().StartsWith("rsb:"))
			{
				throw new CRG("rsb:parse", "Could not recognize the keyword '" + node.u() + "'. Please verify the keyword name.", node);
			}
			if (Cma.W(text, "info"))
			{
				keyword = new CpB(node);
			}
			else if (Cma.W(text, "set"))
			{
				keyword = new CHz(node);
			}
			else if (Cma.W(text, "setc"))
			{
				keyword = new Ciw(node);
			}
			else if (Cma.W(text, "setm"))
			{
				keyword = new CiC(node);
			}
			else if (Cma.W(text, "call"))
			{
				keyword = new CRj(node);
			}
			else if (Cma.W(text, "check"))
			{
				keyword = new Cpy(node);
			}
			else if (Cma.W(text, "enum"))
			{
				keyword = new CyX(node);
			}
			else if (Cma.W(text, "first"))
			{
				keyword = new CyK(node);
			}
			else if (Cma.W(text, "last"))
			{
				keyword = new Cpz(node);
			}
			else if (Cma.W(text, "unset"))
			{
				keyword = new CiR(node);
			}
			else if (Cma.W(text, "restrict"))
			{
				keyword = new CHt(node);
			}
			else if (Cma.W(text, "include"))
			{
				keyword = new CpE(node);
			}
			else if (Cma.W(text, "includec"))
			{
				keyword = new Cpj(node);
			}
			else if (Cma.W(text, "map"))
			{
				keyword = new CHR(node);
			}
			else if (Cma.W(text, "cache"))
			{
				keyword = new CRi(node);
			}
			else if (Cma.W(text, "select") || Cma.W(text, "switch"))
			{
				keyword = new CHK(node);
			}
			else if (Cma.W(text, "case"))
			{
				keyword = new CHo(node);
			}
			else if (Cma.W(text, "render"))
			{
				keyword = new CHV(node);
			}
			else if (Cma.W(text, "else"))
			{
				keyword = new CyN(node);
			}
			else if (Cma.W(text, "equal") || Cma.W(text, "equals"))
			{
				keyword = new Cpp(node);
			}
			else if (Cma.W(text, "exist") || Cma.W(text, "exists") || Cma.W(text, "notnull"))
			{
				keyword = new CpH(node);
			}
			else if (Cma.W(text, "notexist") || Cma.W(text, "notexists") || Cma.W(text, "null"))
			{
				keyword = new Cpm(node);
			}
			else if (Cma.W(text, "notequal") || Cma.W(text, "notequals"))
			{
				keyword = new Cpi(node);
			}
			else if (Cma.W(text, "if"))
			{
				keyword = new CpR(node);
			}
			else if (Cma.W(text, "throw"))
			{
				keyword = new CiU(node);
			}
			else if (Cma.W(text, "finally"))
			{
				keyword = new Cys(node);
			}
			else if (Cma.W(text, "pipe"))
			{
				keyword = new CHN(node);
			}
			else if (Cma.W(text, "try"))
			{
				keyword = new CiF(node);
			}
			else if (Cma.W(text, "print"))
			{
				keyword = new CHB(node);
			}
			else if (Cma.W(text, "catch"))
			{
				keyword = new CRE(node);
			}
			else if (Cma.W(text, "break"))
			{
				keyword = new CRU(node);
			}
			else if (Cma.W(text, "push"))
			{
				// push becomes a CRj with x(true) when any attribute name starts with "op" in any
				// letter case, such as "operation" or "OP"; otherwise it becomes a CHX.
				bool flag = false;
				Cis attributes = node.cgg.s();
				while (attributes.Vk())
				{
					CjX attribute = (CjX)attributes.pz();
					string text2 = attribute.s();
					if (text2.ToLower().StartsWith("op"))
					{
						flag = true;
						break;
					}
				}
				if (flag)
				{
					CRj call = new CRj(node);
					call.x(true);
					keyword = call;
				}
				else
				{
					keyword = new CHX(node);
				}
			}
			else if (Cma.W(text, "match"))
			{
				keyword = new CHy(node);
			}
			else if (Cma.W(text, "continue"))
			{
				keyword = new CRV(node);
			}
			else if (Cma.W(text, "default"))
			{
				keyword = new CHs(node);
			}
			else if (Cma.W(text, "script"))
			{
				keyword = new CRN(node);
			}
			else if (Cma.W(text, "connector"))
			{
				keyword = new CRa(node);
			}
			else if (Cma.W(text, "import"))
			{
				keyword = new Cpq(node);
			}
			else
			{
				// validate and assert share one class, and any other name reaching this point
				// throws CRG.
				if (!Cma.W(text, "validate") && !Cma.W(text, "assert"))
				{
					throw new CRG("rsb:parse", "Could not recognize the keyword '" + text + "'. Please verify the keyword name.", node);
				}
				keyword = new Ciy(node);
			}
			// The keyword is stored on the node before the parent is notified, so a CRq parent
			// such as CHy can read element.Q and adopt an else keyword.
			node.Q = keyword;
			if (node.b() != null && node.b().Q is CRq)
			{
				((CRq)node.b().Q).Vw(node);
			}
			return keyword;
		}
	}

	internal sealed class Cpz : CRC
	{
		/// <summary>
		/// Forces the parent's keyword to be created, then requires that keyword to be a CRj or CyX
		/// and forbids any attribute on this element.
		/// </summary>
		public Cpz(CjV element)
		{
			this.node = element;
			CpK.r(this.node.b());
			bool flag = !(this.node.b().Q is CRj) && !(this.node.b().Q is CyX);
			if (flag)
			{
				throw new CRG("rsb:last", "rsb:last can only be within rsb:call or rsb:enum.", this.node);
			}
			flag = (element.cgg != null && element.cgg.b() != 0);
			if (flag)
			{
				throw new CRG("rsb:last", "rsb:last should not have any attributes.", this.node);
			}
		}

		/// <summary>
		/// Calls context.e() and Qo with the node's cgl, then runs each child's keyword in order;
		/// children without a keyword are skipped.
		/// </summary>
		public void pl(Cpl context)
		{
			context.e();
			context.Qo(this.node.cgl);
			Cid children = this.node.s();
			Cis enumerator = children.s();
			while (enumerator.Vk())
			{
				CjV child = (CjV)enumerator.pz();
				CRC keyword = (CRC)child.Q;
				if (keyword != null)
				{
					keyword.pl(context);
				}
			}
		}

		private CjV node;
	}

	internal sealed class CHw : CRF
	{
		/// <summary>
		/// CUN.F fills input and the one-slot array from path. array[0] becomes the script name and
		/// also the info name, and the script object itself is resolved from the context later.
		/// </summary>
		public CHw(string path)
		{
			this.path = path;
			string[] array = new string[1];
			CUN.F(path, this.input, array);
			this.scriptName = array[0];
			this.infoName = this.scriptName;
		}

		/// <summary>
		/// Uses the fixed info name RSBOperation and leaves path empty, so wh never parses a path
		/// for this form.
		/// </summary>
		public CHw(Vp script)
		{
			this.script = script;
			this.scriptName = CUN.x(script);
			this.infoName = "RSBOperation";
		}

		/// <summary>
		/// Resolves the script by name and builds info lazily, applying the script's Yh text when
		/// present; later calls return the same info object.
		/// </summary>
		public CpN pz(Cpl context)
		{
			if (this.script == null)
			{
				this.script = context.x(this.scriptName);
			}
			if (this.info == null)
			{
				this.info = new CpN(this.infoName);
				string text = this.script.Yh();
				if (text != null)
				{
					this.info.K(text);
				}
			}
			return this.info;
		}

		public void pO(string query)
		{
			this.query = query;
		}

		/// <summary>
		/// Starts from a fresh input item on every call, so values from an earlier run or from the
		/// constructor are dropped. When a path was given, path plus the query set by pO is parsed
		/// into it.
		/// </summary>
		public void wh(Cpl context, bool shareState)
		{
			this.input = new CyC();
			if (this.script == null)
			{
				this.script = context.x(this.scriptName);
			}
			if (this.path.Length > 0)
			{
				CUN.F(this.path + this.query, this.input, null);
			}
			this.W(this.script, context);
		}

		/// <summary>
		/// When CpX.r finds an index for the script, rows from CpX.W are copied into the request
		/// one at a time through pS, VQ and pi, and the script is not run. An index of -1 runs the
		/// script with cB.
		/// </summary>
		private void Execute(Vp script, CRX request)
		{
			int index = CpX.r(script);
			if (index != -1)
			{
				CpG parameters = new CpG(((CpG)request.pX()).b().wi("*", true));
				CpX.K(parameters, index);
				Cpt[] rows = CpX.W(index);
				for (int i = 0; i < rows.Length; i++)
				{
					Cpt item = request.pS();
					item.VQ(rows[i]);
					request.pi();
				}
			}
			else
			{
				script.cB(request);
			}
		}

		/// <summary>
		/// A request whose N.a equals "info" only calls info.s(context) and returns without running
		/// the script. Otherwise the context input is merged into this.input and parameters are
		/// derived through info.e. The raw input is also copied in unless info.blo is set.
		/// </summary>
		public void W(Vp script, Cpl context)
		{
			if (this.info == null)
			{
				this.info = new CpN(this.infoName);
				string text = script.Yh();
				if (text != null)
				{
					this.info.K(text);
				}
			}
			if (context.N.a != null && context.N.a.Equals("info"))
			{
				this.info.s(context);
				return;
			}
			this.input.VR(context.b());
			CyC item = this.info.e(this.input, context);
			if (!this.info.blo)
			{
				item.VR(this.input);
			}
			CpG parameters = new CpG(item);
			CpG output = new CpG(context.H());
			CpG meta = new CpG(context.K());
			CyC metaItem = context.K();
			string mode = this.info.s();
			if (!CUN.g(mode))
			{
				output.g(mode);
			}
			try
			{
				try
				{
					// _path is set on the meta item only while the script runs; the finally block
					// clears it even when the script fails.
					metaItem.wz("_path", (string)context.bmc.K());
					CRX request = new CRX(context, parameters, output, meta, context.n());
					this.Execute(script, request);
				}
				catch (Exception ex)
				{
					// CRG and CRK are rethrown unchanged. A CRt is rethrown as is when C() is
					// non-empty; otherwise it is rebuilt using the script name from CUN.q. Any
					// other exception becomes a CRt with that name, its message and its stack
					// trace.
					bool flag = ex is CRG;
					if (flag)
					{
						throw (CRG)ex;
					}
					flag = ex is CRK;
					if (flag)
					{
						throw (CRK)ex;
					}
					flag = ex is CRt;
					if (flag)
					{
						flag = (((CRt)ex).C() != null && ((CRt)ex).C().Length != 0);
						if (flag)
						{
							throw (CRt)ex;
						}
						throw new CRt(CUN.q(this.scriptName), ((CRt)ex).T(), ((CRt)ex).K());
					}
					else
					{
						throw new CRt(CUN.q(this.scriptName), ex.Message, ex.StackTrace);
					}
				}
			}
			finally
			{
				metaItem.wz("_path", (Cid)null);
			}
		}

		private string infoName;

		private string scriptName;

		private Vp script = null;

		private string path = "";

		private string query = "";

		private CyC input = new CyC();

		private CpN info = null;
	}

	internal class CHC : CRF, CFB
	{
		public CHC(string path)
		{
			bool isResource = false;
			bool flag = path.StartsWith("resource://");
			if (flag)
			{
				this.resourcePath = Cma.o(path, "resource://".Length);
				isResource = true;
			}
			else
			{
				flag = path.StartsWith("jar://");
				if (flag)
				{
					this.resourcePath = Cma.o(path, "jar://".Length);
					isResource = true;
				}
				else
				{
					this.resourcePath = path;
				}
			}
			CUN.F(this.resourcePath, this.F, this.pathParts);
			if (!isResource)
			{
				this.I = new Cyo(this.pathParts[0]);
				this.I.j();
			}
			else
			{
				this.I = new Cyo((string)null);
				this.I.F(null, this.pathParts[0], CUN.n(this.pathParts[0]), null, null);
			}
		}

		/// <summary>
		/// Replaces F with values parsed from resourcePath plus the query, dropping the values the
		/// constructor set.
		/// </summary>
		public void pO(string query)
		{
			this.F = new CyC();
			CUN.F(this.resourcePath + query, this.F, null);
		}

		/// <summary>
		/// Runs the resource in a child context that uses this object as its handler. I.r is pushed
		/// onto N.bfx for the duration and popped in finally, so code reading the top of bfx, such
		/// as Cps.pG, sees it.
		/// </summary>
		public virtual void wh(Cpl context, bool shareState)
		{
			CRy state = null;
			CRy stack = null;
			this.currentItem = context.H();
			this.inputItem = context.b();
			this.parentHandler = context.n();
			this.metaItem = context.K();
			this.parentContext = context;
			this.parentContext.N.bfx.g(this.I.r);
			// With shareState, the child starts with the parent's X and Sl() and both are copied
			// back in finally, so the child's changes are kept even when it throws.
			if (shareState)
			{
				state = context.X;
				stack = context.Sl();
			}
			Cpl child = this.parentContext.P(this, state, stack);
			child.N = this.parentContext.N;
			child.blv.b("_meta", this.metaItem);
			// After _meta is set, each name listed in N.bfy that has a non-null value in the
			// parent's blv is copied into the child.
			for (int i = 0; i < child.N.bfy.b(); i++)
			{
				string text = (string)this.parentContext.N.bfy.n(i);
				if (this.parentContext.blv.j(text) != null)
				{
					child.blv.b(text, this.parentContext.blv.j(text));
				}
			}
			child.Sg();
			child.Qv(this.metaItem);
			if (this.pathParts[1] != null)
			{
				child.N.Y = this.pathParts[1];
			}
			// The child's _input receives F first and the caller's input after it.
			CyC input = child.C("_input");
			input.VR(this.F);
			input.VR(this.inputItem);
			child.SV();
			child.E = context.E;
			// u collects rows for the cache during this run; any rows gathered are handed to
			// I.r.C().g once the resource finishes without error.
			this.u = new Cid();
			try
			{
				this.I.L(child);
				if (this.u != null && this.u.b() > 0)
				{
					this.I.r.C().g(context, this.u);
				}
			}
			finally
			{
				// Sg is called on the parent only when ww relayed at least one row.
				if (this.rowsPushed)
				{
					this.parentContext.Sg();
				}
				this.parentContext.N.bfx.I();
				if (shareState)
				{
					context.X = child.X;
					context.QI(child.Sl());
				}
			}
		}

		/// <summary>
		/// Relays one child row: currentItem is cleared, filled from the row and given to the
		/// parent handler in the parent context, then cleared again. Before that, the child's T
		/// item receives the meta values unless it is the meta item itself.
		/// </summary>
		public virtual void ww(Cpl context, CyC row)
		{
			this.currentItem.VX(null);
			this.currentItem.wN(row, false);
			CyC item = context.T();
			CyC meta = context.K();
			if (item != meta)
			{
				item.VR(meta);
			}
			this.parentContext.Qv(item);
			this.rowsPushed = true;
			this.parentHandler.ww(this.parentContext, this.currentItem);
			this.currentItem.VX(null);
			// When the script's cache has g() false and bhs true, a copy of the meta item becomes
			// the first entry of u and each row is added after it, so three rows give four
			// entries.
			if (this.I.r != null && this.I.r.C() != null)
			{
				CRi cache = this.I.r.C();
				if (!cache.g() && cache.bhs)
				{
					if (this.u.b() == 0)
					{
						this.u.Add(CyC.e(this.metaItem, false));
					}
					this.u.Add(CyC.e(row, false));
				}
			}
		}

		public CpN pz(Cpl context)
		{
			return this.I.r.P();
		}

		protected internal Cyo I;

		private string[] pathParts = new string[2];

		private CFB parentHandler = null;

		private Cpl parentContext = null;

		private CyC inputItem = null;

		private CyC metaItem = null;

		private CyC currentItem = null;

		private bool rowsPushed = false;

		private string resourcePath = "";

		protected internal Cid u = new Cid();

		protected internal CyC F = new CyC();
	}

	internal sealed class CHU : CHC
	{
		public CHU(string path) : base(path)
		{
		}

		/// <summary>
		/// Runs the resource in the caller's own context instead of a child. It merges F into
		/// _input and installs itself through QQ after saving the previous handler, then calls Sr
		/// and pops bfx in finally.
		/// </summary>
		public override void wh(Cpl context, bool shareState)
		{
			context.N.bfx.g(this.I.r);
			CyC input = context.C("_input");
			input.VR(this.F);
			this.u = new Cid();
			try
			{
				this.previousHandler = context.n();
				context.QQ(this);
				this.I.L(context);
				if (this.u != null && this.u.b() > 0)
				{
					this.I.r.C().g(context, this.u);
				}
			}
			finally
			{
				context.Sr();
				context.N.bfx.I();
			}
		}

		/// <summary>
		/// Forwards each row to the previously active handler, then records it for the cache like
		/// CHC.ww, with context.K() as the first entry.
		/// </summary>
		public override void ww(Cpl context, CyC row)
		{
			if (this.previousHandler != null)
			{
				this.previousHandler.ww(context, row);
			}
			if (this.I.r != null && this.I.r.C() != null)
			{
				CRi cache = this.I.r.C();
				if (!cache.g() && cache.bhs)
				{
					if (this.u.b() == 0)
					{
						this.u.Add(CyC.e(context.K(), false));
					}
					this.u.Add(CyC.e(row, false));
				}
			}
		}

		private CFB previousHandler = null;
	}

	internal sealed class CHF
	{
		internal CHF(Cii sink)
		{
			this.sink = sink;
		}

		public void P(string message, Exception error)
		{
			this.n("", message, error);
		}

		/// <summary>
		/// Builds the text from the message plus a newline, then adds details by error type: CRG
		/// adds C(), T() and K(), CRt adds C() and T(), and anything else goes through Cjq.e. A CRz
		/// error produces no entry at all, even when a message is given.
		/// </summary>
		public void n(string script, string message, Exception error)
		{
			string text = "";
			bool flag = message != null;
			if (flag)
			{
				text = text + message + " \n";
			}
			flag = (error is CRz);
			if (flag)
			{
				return;
			}
			flag = (error is CRG);
			if (flag)
			{
				CRG parseError = (CRG)error;
				text = string.Concat(new string[]
				{
					text,
					parseError.C(),
					": ",
					parseError.T(),
					" \n",
					parseError.K()
				});
			}
			else
			{
				flag = (error is CRt);
				if (flag)
				{
					CRt scriptError = (CRt)error;
					text = text + scriptError.C() + ": " + scriptError.T();
				}
				else
				{
					text += Cjq.e(error);
				}
			}
			this.r(script, "error", text);
		}

		/// <summary>
		/// Null or empty messages are dropped. When CiV(script).W() holds, the result of CUN.Ai has
		/// backslashes turned into slashes and gets a "~" or "~/" prefix, so "\a\b" becomes "~/a/b"
		/// and "a/b" also becomes "~/a/b". The entry goes to sink.r under "log" only when a sink
		/// exists.
		/// </summary>
		public void r(string script, string type, string message)
		{
			bool flag = message == null || message.Length <= 0;
			if (!flag)
			{
				bool flag2 = new CiV(script).W();
				if (flag2)
				{
					script = CUN.Ai(script);
					script = script.Replace("\\", "/");
					flag2 = script.StartsWith("/");
					if (flag2)
					{
						script = "~" + script;
					}
					flag2 = !script.StartsWith("~");
					if (flag2)
					{
						script = "~/" + script;
					}
				}
				CyC entry = new CyC();
				entry.wz("script", script);
				entry.wz("type", type);
				entry.wz("message", message);
				entry.wz("timestamp", CHF.P());
				flag2 = (this.sink != null);
				if (flag2)
				{
					this.sink.r("log", entry, null);
				}
			}
		}

		/// <summary>
		/// The pattern passed to CEa.Z gives the date, the time to milliseconds and the zone
		/// offset.
		/// </summary>
		public static string P()
		{
			CEa clock = new CEa();
			return clock.Z("yyyy-MM-dd'T'HH:mm:ss.fff zzzz");
		}

		private Cii sink = null;

		public static string g = CdV.w;
	}

	internal sealed class CHR : CRC
	{
		/// <summary>
		/// The source is taken from "from" or any name starting with "in", and the target from "to"
		/// or any name starting with "out". Any attribute other than these and "map" throws, and
		/// all three must be present.
		/// </summary>
		public CHR(CjV element)
		{
			this.node = element;
			Cis attributes = this.node.cgg.s();
			while (attributes.Vk())
			{
				CjX attribute = (CjX)attributes.pz();
				string text = attribute.s();
				string text2 = attribute.v();
				if (text.Equals("from") || text.StartsWith("in"))
				{
					this.fromItem = new CyB(text2, this.node);
				}
				else if (text.Equals("to") || text.StartsWith("out"))
				{
					this.toItem = new CyB(text2, this.node);
				}
				else
				{
					if (!text.Equals("map"))
					{
						throw new CRG("rsb:map", "Unknown attribute \"" + text + "\".", this.node);
					}
					this.mapExpression = new CyB(text2, this.node);
				}
			}
			if (this.fromItem == null || this.toItem == null || this.mapExpression == null)
			{
				throw new CRG("rsb:map", "The \"from\", \"to\" and \"map\" attributes must be specified.", this.node);
			}
		}

		/// <summary>
		/// Copies each value of source into the target name with a 1-based "#n" suffix, so three
		/// values give target#1, target#2 and target#3. Null values write nothing.
		/// </summary>
		private void CopyValues(string source, string target, CyC from, CyC to)
		{
			Cid values = from.wG(source, true);
			if (values == null)
			{
				return;
			}
			for (int i = 0; i < values.b(); i++)
			{
				this.g.wO(target + "#" + Conversions.ToString(i + 1), (string)values.D(i));
			}
		}

		public void pl(Cpl context)
		{
			context.e();
			context.Qo(this.node.cgl);
			this.N = context.g(this.fromItem.j(context));
			if (this.N == null)
			{
				throw new CRG("rsb:map", "The input item " + this.fromItem.j(context) + " could not be found.", this.node);
			}
			this.g = context.D(this.toItem.j(context));
			// The map string is parsed on first use, and again whenever mapExpression.q() is true.
			if (this.A == null || this.mapExpression.q())
			{
				this.A = this.mapExpression.j(context);
				this.bmu = new Cmw();
				string first = null;
				string token = "";
				bool expectSecond = false;
				// Tokens are built from letters, digits and the characters : @ # _ *, and every
				// other character separates them. Tokens pair up in order, and the first token of
				// each pair is the target key. For example, "a:x -> b:y" maps source b:y into
				// target a:x. An odd number of tokens throws.
				for (int i = 0; i < this.A.Length; i++)
				{
					char ch = this.A[i];
					bool separator = !((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') || ch == ':' || ch == '@' || ch == '#' || ch == '_' || ch == '*');
					if (!separator)
					{
						token += ch;
					}
					else if (!token.Equals(""))
					{
						if (!expectSecond)
						{
							expectSecond = true;
							first = token;
							token = "";
						}
						else
						{
							expectSecond = false;
							this.bmu.b(first, token);
							token = "";
						}
					}
				}
				if (!token.Equals(""))
				{
					if (!expectSecond)
					{
						throw new CRG("rsb:map", "Invalid map string.", this.node);
					}
					this.bmu.b(first, token);
				}
				else if (expectSecond)
				{
					throw new CRG("rsb:map", "Invalid map string.", this.node);
				}
			}
			// A source containing "*" makes an aggregate pair, and its target must contain "*"
			// too. Any pair that follows an aggregate one throws, although pairs handled before it
			// have already been copied.
			bool aggregate = false;
			Cis keys = this.bmu.q();
			while (keys.Vk())
			{
				if (aggregate)
				{
					throw new CRG("rsb:map", "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", this.node);
				}
				string target = (string)keys.pz();
				string source = (string)this.bmu.j(target);
				int targetStar = target.IndexOf('*');
				int sourceStar = source.IndexOf('*');
				if (sourceStar != -1)
				{
					aggregate = true;
					if (targetStar == -1)
					{
						throw new CRG("rsb:map", "If the source maps to more than one attribute, the destination cannot be a single attribute.", this.node);
					}
					// Each name matching the source pattern is copied to a name built from the
					// target up to its "*" and the source name from the source's "*" position.
					Cid names = this.N.P(source);
					for (int i = 0; i < names.b(); i++)
					{
						string targetName = "";
						targetName += Cma.C(target, 0, targetStar);
						string name = (string)names.D(i);
						targetName += Cma.o(name, sourceStar);
						this.CopyValues(name, targetName, this.N, this.g);
					}
				}
				else
				{
					this.CopyValues(source, target, this.N, this.g);
				}
			}
		}

		private CyB fromItem;

		private CyB mapExpression;

		private CjV node;

		private CyB toItem;

		internal CyC N = null;

		internal Cmw bmu = null;

		internal string A = null;

		internal CyC g = null;
	}

	internal sealed class CHy : CRC, CRq
	{
		/// <summary>
		/// value and pattern are required. type defaults to exact and must exactly equal exact,
		/// glob or regex, which set mode to 0, 1 or 2.
		/// </summary>
		public CHy(CjV element)
		{
			this.node = element;
			this.elseKeyword = null;
			Cis attributes = this.node.cgg.s();
			while (attributes.Vk())
			{
				CjX attribute = (CjX)attributes.pz();
				string text = attribute.s();
				string text2 = attribute.v();
				if (Cma.W(text, "pattern"))
				{
					this.pattern = new CyB(text2, this.node);
				}
				else if (Cma.W(text, "type"))
				{
					this.matchType = text2;
				}
				else
				{
					if (!Cma.W(text, "value"))
					{
						throw new CRG("rsb:match", "Unknown attribute " + text + ".", this.node);
					}
					this.valueExpression = new CyB(text2, this.node);
				}
			}
			if (this.valueExpression == null || this.pattern == null)
			{
				throw new CRG("rsb:match", "The attribute 'value' & 'pattern' must be specified for a rsb:match.", this.node);
			}
			if (this.matchType.Equals("exact"))
			{
				this.mode = 0;
				return;
			}
			if (this.matchType.Equals("glob"))
			{
				this.mode = 1;
				return;
			}
			if (!this.matchType.Equals("regex"))
			{
				throw new CRG("rsb:match", "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", this.node);
			}
			this.mode = 2;
		}

		/// <summary>
		/// Both expressions are evaluated on every run. On a match, the children's keywords run in
		/// order; otherwise the adopted else keyword runs, if there is one.
		/// </summary>
		public void pl(Cpl context)
		{
			context.e();
			context.Qo(this.node.cgl);
			bool flag = false;
			string text = this.valueExpression.j(context);
			string text2 = this.pattern.j(context);
			switch (this.mode)
			{
			case 0:
				// Exact mode uses an ordinal, case-sensitive string comparison.
				if (text2.Equals(text))
				{
					flag = true;
				}
				break;
			case 1:
				if (CEV.T(text, text2))
				{
					flag = true;
				}
				break;
			case 2:
				// The Regex is built on first use and rebuilt only when pattern.q() is true. Match
				// succeeds anywhere in the text, so "ab" matches "xaby" unless the pattern is
				// anchored.
				if (this.regex == null || this.pattern.q())
				{
					this.regex = new Regex(text2);
				}
				if (this.regex.Match(text).Success)
				{
					flag = true;
				}
				break;
			}
			if (flag)
			{
				Cis children = this.node.s().s();
				while (children.Vk())
				{
					CjV child = (CjV)children.pz();
					CRC keyword = (CRC)child.Q;
					if (keyword != null)
					{
						keyword.pl(context);
					}
				}
				return;
			}
			if (this.elseKeyword != null)
			{
				this.elseKeyword.pl(context);
			}
		}

		/// <summary>
		/// CpK.r calls this for each new child element. Only a CyN child is taken: node.C(element)
		/// is applied and it becomes the else branch, with a later one replacing an earlier one.
		/// </summary>
		public void Vw(CjV element)
		{
			if (element.Q is CyN)
			{
				this.node.C(element);
				this.elseKeyword = (CyN)element.Q;
			}
		}

		private CRC elseKeyword;

		private CjV node;

		private CyB pattern;

		private Regex regex;

		private CyB valueExpression;

		private int mode = 0;

		private string matchType = "exact";
	}
}
