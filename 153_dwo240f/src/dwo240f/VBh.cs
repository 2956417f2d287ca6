/*
 * Extends the WZ parser with name escaping, key columns and table naming for the JSON it reads.
 * The setters (F, j, b, a, K, H, i, v, G) fix the options. DD must run after i, because DD resets
 * parentTablesMode unless dataModel is 1. gE escapes names and detects repeat paths when none were
 * given; after base.gE it adds key columns and, in parent-tables mode, table prefixes to O. gO
 * removes prefixes through w and adds key columns on empty tokens. U keeps names unique, and Q, S,
 * a, c and R expose what was collected.
 */
namespace dwo240f
{
	using System;

	using MelmeTro;

	internal class VBh : WZ
	{

		/// <summary>
		/// When false, AddCurrentKeyColumn and AddKeyColumn return without adding anything.
		/// </summary>
		bool keyColumnEnabled = true;

		string keyColumnName = "_id";
		/// <summary>
		/// A value of 1 means PARENTTABLES mode: values are passed to T.a under the prefix held in
		/// O, and tables get prefixes.
		/// </summary>
		int parentTablesMode = 0;

		bool flattenObjects = false;

		bool flattenObjectsWithValues = false;

		bool flattenArrays = false;

		/// <summary>
		/// Set by DD when no repeat elements were given; turns on repeat path detection in gE.
		/// </summary>
		bool noRepeatElements = false;

		public VBh(RSBContext context) : base(context)
		{
		}
		public override void DD(gEA<string> elements)
		{
			base.DD(elements);
			if (elements.Lq() == 0)
			{
				aiv.Clear();
				noRepeatElements = true;
			}

			// Cleared on each DD, so key names from earlier runs do not count as clashes.
			this.keyColumnPaths.Clear();
			if (this.dataModel != 1)
			{
				this.parentTablesMode = 0;
			}

		}

		/// <summary>
		/// Filled from the keys of keyColumnPaths only while empty; after the first non-empty
		/// result, key columns added later are not picked up.
		/// </summary>
		public gEA<string> Q()
		{
			if (this.keyColumnNames == null)
			{
				this.keyColumnNames = new gEA<string>();
			}

			if (this.keyColumnNames.Lq() == 0)
			{
				var keys = this.keyColumnPaths.w();
				while (keys.Tq())
				{
					this.keyColumnNames.Add((string) keys.TA());
				}

			}

			gEA<string> result = this.keyColumnNames;
			return result;
		}

		DPL<string, string> keyColumnPaths = new DPL<string, string>();

		DPL<string, string> renamedKeyColumns = new DPL<string, string>();

		gEA<string> keyColumnNames = new gEA<string>();

		public DPL<string, string> S()
		{	DPL<string, string> result = renamedKeyColumns;			return result;
		}


		gEA<string> foreignKeyColumns = new gEA<string>();

		/// <summary>
		/// Current table prefix; LF appends to it and w cuts it back.
		/// </summary>
		protected internal JqO O = new JqO(1024);

		/// <summary>
		/// Holds O.i() values recorded by LF, which w passes back to O.Q.
		/// </summary>
		qN prefixLengths = new qN(64);

		public gEA<string> a()
		{	gEA<string> result = foreignKeyColumns;			return result;
		}


		DPL<string, string> tablePaths = new DPL<string, string>();

		DPL<string, string> renamedTables = new DPL<string, string>();

		public DPL<string, string> c()
		{	DPL<string, string> result = renamedTables;			return result;
		}


		bool hasEscapedNames = false;

		public bool R()
		{	bool result = hasEscapedNames;			return result;
		}


		public void F(bool enabled)
		{
			keyColumnEnabled = enabled;
		}

		public void j(string name)
		{
			if (LA.Gh(name))
			{
				return;
			}

			keyColumnName = name;
		}

		public void b(string mode)
		{
			// PARENTTABLES in any case gives 1; any other value gives 0.
			mode = mode.ToUpper();
			if (mode.Equals("PARENTTABLES"))
			{
				parentTablesMode = 1;
			}
			else
			{
				parentTablesMode = 0;
			}

		}


		string tableDelimiter = ":";

		public void a(string delimiter)
		{
			tableDelimiter = delimiter;
		}

		string parentTableName = null;

		public void K(string name)
		{
			parentTableName = name;
		}

		public void H(string path)
		{
			// Does nothing when the path is empty or a parent table name is already set, so a name
			// given through K wins.
			if (LA.Gh(path) || LA.Gh(parentTableName) == false)
			{
				return;
			}

			var normalized = WT.a(path);
			parentTableName = JqD.H(normalized, normalized.LastIndexOf('/') + 1);
		}

		int dataModel = 0;

		public void i(string model)
		{
			// RELATIONAL gives 2, FLATTENEDDOCUMENTS gives 1 and anything else gives 0; with 0,
			// AddKeyColumn adds nothing.
			model = model.ToUpper();
			if (model.Equals("RELATIONAL"))
			{
				dataModel = 2;
			}
			else if (model.Equals("FLATTENEDDOCUMENTS"))
			{
				dataModel = 1;
			}
			else
			{
				dataModel = 0;
			}

		}

		public void v(string options)
		{
			// All flags reset first, and null leaves them all false. OBJECTS and OBJECTSWITHVALUES
			// exclude each other, so the last one wins: "objects,objectswithvalues" leaves only
			// flattenObjectsWithValues set. Unknown parts are ignored.
			flattenObjects = false;
			flattenObjectsWithValues = false;
			flattenArrays = false;
			if (options == null)
			{
				return;
			}

			var parts = LA.NS(options.ToUpper(), ",");
			foreach (string part in parts)
			{
				if (part.Equals("OBJECTS"))
				{
					flattenObjects = true;
					flattenObjectsWithValues = false;
				}
				else if (part.Equals("OBJECTSWITHVALUES"))
				{
					flattenObjectsWithValues = true;
					flattenObjects = false;
				}
				else if (part.Equals("ARRAYS"))
				{
					flattenArrays = true;
				}

			}

		}

		string rootTableName = "json";

		public void G(string name)
		{
			// An empty name falls back to "json"; gE uses this name for the top-level table in
			// parent-tables mode.
			if (LA.Gh(name))
			{
				rootTableName = "json";
			}
			else
			{
				rootTableName = name;
			}

		}

		public override void gW(string value)
		{
			if (((WT) this).Q != null)
			{
				return;
			}

			try
			{
				// When s.I() is 5, y is set to null instead of the text.
				if (((Wf) this).s.I() == 5)
				{
					((Wf) this).y = null;
				}
				else
				{
					((Wf) this).y = value;
				}

				if (base.s.y() == false)
				{
					akj.Pu(value);
				}

			}
			catch (System.Exception ex)
			{
				((WT) this).Q = ex;
			}

		}

		public override void gE(string token)
		{
			if (((WT) this).Q != null)
			{
				return;
			}

			try
			{
				// One-character tokens such as "{" are never escaped. Longer tokens have "\" and
				// "/" rewritten, e.g. "a/b" becomes "a~fs~b", and R then reports true.
				if (token.Length > 1)
				{
					if (token.IndexOf('\\') >= 0)
					{
						token = LA.ot(token, "\\", "~bs~");
						hasEscapedNames = true;
					}

					if (token.IndexOf('/') >= 0)
					{
						token = LA.ot(token, "/", "~fs~");
						hasEscapedNames = true;
					}

				}

				// An object opened where s.d at s.Z() minus 2 is "[" becomes the row path, unless
				// dataModel is 0 and a path already exists. With either object-flattening flag,
				// other objects are handled the same way.
				if (noRepeatElements == true && base.Q == WT.Y && token.Equals("json"))
				{
					T.v("/json");
				}
				else if (noRepeatElements == true && token.Equals("{"))
				{
					int index = ((Wf) this).s.Z() - 2;
					if (((Wf) this).s.d(index).Equals("["))
					{
						if (!(dataModel == 0 && T.v() == true))
						{
							if (T.v() == false)
							{
								gW();
							}

							var path = base.J.ToString();
							T.v(path);
							if (base.s.y() == false)
							{
								base.X.Q(path);
								base.s.o();
							}

						}
					}
					else
					{
						if (this.flattenObjects == true || this.flattenObjectsWithValues == true)
						{
							if (!(dataModel == 0 && T.v() == true))
							{
								if (T.v() == false)
								{
									gW();
								}

								T.v(base.J.ToString());
							}

						}

					}
				}

				base.gE(token);
				// The steps below need T.v() to be true.
				if (T.v() == false)
				{
					return;
				}

				if (parentTablesMode == 1)
				{
					// A prefix is added when J.i() equals the length of T.l(). The name is
					// rootTableName when s.Z() is 2 and the Or.Q result otherwise; U makes it
					// unique, LF appends it, and tablePaths maps the new prefix to T.l().
					if (ajl == true && base.s.y() == true && base.J.i() == T.l().Length)
					{
						string tableName;
						if (((Wf) this).s.Z() == 2)
						{
							tableName = rootTableName;
						}
						else
						{
							tableName = Or.Q(base.J.ToString(), tableDelimiter, ajd);
						}

						var prefix = U(tablePaths, renamedTables, tableName + tableDelimiter, tableDelimiter);
						LF(prefix);
						tablePaths.e(O.ToString(), T.l());
					}

				}

				// Key columns use the same depth test as table prefixes.
				if (keyColumnEnabled == true && ajl == true && base.J.i() == T.l().Length)
				{
					AddCurrentKeyColumn();
				}

			}
			catch (System.Exception ex)
			{
				((WT) this).Q = ex;
			}

		}

		public override void gO(string token)
		{
			if (((WT) this).Q != null)
			{
				return;
			}

			if (parentTablesMode == 1)
			{
				// A "}" that closes T.l() removes the last prefix, balancing the LF call in gE.
				if ((T.v() == true) && base.s.y() == true && token.Equals("}") && base.J.ToString().Equals(T.l()))
				{
					w();
				}

			}

			// For an empty token, the key column is added before base.gO if T.v() is already true.
			// Otherwise it is deferred, and added after base.gO only if that call made T.v() true.
			bool deferred = false;
			if (keyColumnEnabled == true && LA.Gh(token))
			{
				try
				{
					if (T.v() == true)
					{
						if (base.J.i() == T.l().Length)
						{
							AddCurrentKeyColumn();
						}

					}
					else
					{
						deferred = true;
					}

				}
				catch (System.Exception ex)
				{
					((WT) this).Q = ex;
				}

			}

			base.gO(token);
			if (keyColumnEnabled == true && deferred == true && T.v() == true && LA.Gh(token))
			{
				if (base.J.i() == T.l().Length)
				{
					try
					{
						AddCurrentKeyColumn();
					}
					catch (System.Exception ex)
					{
						((WT) this).Q = ex;
					}

				}

			}

		}

		protected internal override void DW(string value)
		{
			// In parent-tables mode, values go to T.a under prefix O, and a value is dropped
			// unless T.v() and s.y() are both true.
			if (parentTablesMode == 1)
			{
				if (T.v() == true && base.s.y() == true)
				{
					T.a(base.J.ToString(), O.ToString(), null, ((Wf) this).y);
				}

			}
			else
			{
				base.DW(value);
			}

		}

		protected internal override void gP(string name, string value)
		{
			// In parent-tables mode, named values also go to T.a under prefix O instead of
			// base.gP.
			if (parentTablesMode == 1)
			{
				T.a(name, O.ToString(), null, value);
			}
			else
			{
				base.gP(name, value);
			}

		}

		void AddCurrentKeyColumn()
		{
			if (keyColumnEnabled == false)
			{
				return;
			}

			AddKeyColumn(base.J.ToString());
		}

		void AddKeyColumn(string path)
		{
			if (keyColumnEnabled == false)
			{
				return;
			}

			// Relational example: with parentTableName "orders" and keyColumnName "_id", the
			// foreign key is "orders_id", mapped at path + "/orders_id", and the key column is
			// mapped at path + "/_id". keyColumnPaths keeps the first path seen for "_id".
			if (dataModel == 2)
			{
				if (LA.Gh(parentTableName) == false)
				{
					var foreignKey = parentTableName + keyColumnName;
					if (foreignKeyColumns.Contains(foreignKey) == false)
					{
						foreignKeyColumns.Add(foreignKey);
					}

					T.b(path + '/' + foreignKey, foreignKey, null);
				}

				T.b(path + '/' + keyColumnName, keyColumnName, null);
				if (keyColumnPaths.ContainsKey(keyColumnName) == false)
				{
					keyColumnPaths.e(keyColumnName, path);
				}

			}
			else if (dataModel == 1)
			{
				// Flattened model: the key is O plus the name in parent-tables mode, otherwise the
				// Or.Q prefix plus the delimiter plus the name. On a clash, a path ending in WT.l
				// with ajd on is rekeyed through Or.b; any other clash is renamed through U.
				string key;
				if (parentTablesMode == 1)
				{
					key = O.ToString() + keyColumnName;
				}
				else
				{
					key = Or.Q(path, tableDelimiter, ajd) + tableDelimiter + keyColumnName;
				}

				if (keyColumnPaths.ContainsKey(key) == false)
				{
					keyColumnPaths.e(key, path);
				}
				else if (ajd == true && path.EndsWith(WT.l))
				{
					if (parentTablesMode == 1)
					{
						key = O.ToString() + keyColumnName;
					}
					else
					{
						key = Or.b(path, tableDelimiter, ajd, true) + tableDelimiter + keyColumnName;
					}

					keyColumnPaths.e(key, path);
				}
				else
				{
					key = U(keyColumnPaths, renamedKeyColumns, key, "_");
					keyColumnPaths.e(key, path);
				}

				T.b(path + '/' + keyColumnName, key, null);
			}

		}

		protected internal string U(DPL<string, string> names, DPL<string, string> renamed, string name, string separator)
		{
			// Loops while the candidate is held by a path other than T.l(). The existing owner is
			// re-registered under a name qualified with depth levels of its own path, the rename
			// is recorded, and the candidate is qualified from J the same way, repeating until the
			// name is free.
			string candidate = name;
			while (names.ContainsKey(candidate) && names.S(candidate).Equals(T.l()) == false)
			{
				int depth = 0;
				// depth counts separators until one is found at index 0 or none remain. For
				// example, "items:_id" with ":" gives 1.
				int position = candidate.IndexOf(separator);
				while (position > 0)
				{
					depth++;
					position = candidate.IndexOf(separator, position + 1);
				}

				string existingPath = names.S(candidate);
				string qualified = Or.Q(Or.U(existingPath, depth), separator, ajd) + separator + candidate;
				names.Q(candidate);
				names.e(qualified, existingPath);
				renamed.e(candidate, qualified);
				candidate = Or.Q(Or.U(base.J.ToString(), depth), separator, ajd) + separator + candidate;
			}

			string result = candidate;
			return result;
		}

		protected internal void LF(string prefix)
		{
			prefixLengths.Dh(O.i());
			O.Pu(prefix);
		}

		protected internal void w()
		{
			// When prefixLengths.gY() is 0, there is nothing recorded to restore, so O is left as
			// it is.
			if (prefixLengths.gY() == 0)
			{
				return;
			}

			O.Q(prefixLengths.gI());
		}
	}
}
