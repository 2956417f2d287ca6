using System;
using aF=System.Data.Common;
using System.Data.Common;
using CM=System.ComponentModel;
using System.Security.Cryptography.X509Certificates;

namespace jwo230I
{
	/// This object represents the metadata and runtime state for a REST query.
	internal class Dlf : Dgx
	{
		/// The operation type (SELECT, UPDATE, INSERT, DELETE).
		private string operation;
		/// The table metadata.
		private fIq table;
		/// The catalog.
		private string catalog;
		/// The schema.
		private string schema;
		/// The option passed to the value formatter for criteria and set values.
		private string formatOption;
		/// When true, we're allowed to use IN with the parent and table ID columns.
		private bool allowIdIn;
		/// Whether the URL will refer to the table as a subresource of the parent.
		private bool isSubresource;
		/// The execution-time ID column.
		private string idColumn;
		/// The execution-time owner column.
		private string ownerColumn;
		/// The execution-time parent column.
		private string parentColumn;
		/// Whether or not the table has a parent table.
		private bool hasParent;
		/// Whether or not the table has an owner table.
		private bool hasOwner;
		/// How this table changes URLs based on how the query is written.
		private string changeTableMode;
		/// true if the table can only be queried as a collection.
		private bool collectionOnly;
		/// The criteria in the generated query. The key is the lower cased name of
		/// a column, and the value is the list of values compared against it.
		private fgH<string, Egx<string>> criteria;
		/// The set columns in the generated query. The key is the lower cased name
		/// of a column, and the value is the literal value to set.
		private fgH<string, string> setValues;
		/// True when the URL refers to a collection rather than a single ID, so
		/// criteria and paging are sent as query parameters.
		private bool isCollectionQuery;
		/// The next operation offset.
		private int offset;
		/// The total number of records to retrieve.
		private int totalRows;
		/// When pushing LIMIT and OFFSET, they will be in the form total|offset.
		private string pagingSpec;
		/// The column of the collection token, or null.
		private string tokenColumn;
		/// The collection token value referenced in a WHERE clause, or null.
		private string tokenValue;

		/// Creates a Query that represents a SELECT, INSERT, UPDATE, or DELETE
		/// statement via the REST interface.
		public
		Dlf
		(
			string catalogName,
			string schemaName,
			ERv statement,
			fIq tableInfo,
			KI columns
		) : base
		(
		)
		{
			table = tableInfo;
			catalog = catalogName;
			schema = schemaName;
			criteria = new fgH<string, Egx<string>>();
			setValues = new fgH<string, string>();
			g(statement);
			if (statement is ENI)
			{
				operation = "SELECT";
				wU(ElI.SELECT);
			}
			else if (statement is Ecj)
			{
				operation = "INSERT";
				wU(ElI.INSERT);
			}
			else if (statement is ENx)
			{
				operation = "UPDATE";
				wU(ElI.UPDATE);
			}
			else if (statement is EcS)
			{
				operation = "DELETE";
				wU(ElI.DELETE);
			}

			y(columns);
			this.ww(true);
			wi(100);
			hasParent = ! Hw.Fe(table.Lr("other:parentTable"));
			hasOwner = ! Hw.Fe(table.Lr("other:ownerTable"));
			changeTableMode = table.Lr("other:changeTableMode");
			collectionOnly = Hw.Hr(tableInfo.Lr("other:collectionOnly"), false);
		}

		/// Sets the option passed to the value formatter.
		public
		void
		U
		(
			string value
		)
		{
			formatOption = value;
		}

		/// Sets whether the URL is a subresource of the parent.
		public
		void
		t
		(
			bool value
		)
		{
			isSubresource = value;
		}

		/// Sets whether we're allowed to use IN with the parent and table ID
		/// columns.
		public
		void
		Q
		(
			bool value
		)
		{
			allowIdIn = value;
		}

		/// Sets the encoded LIMIT and OFFSET (total|offset) to use instead of the
		/// statement's own values.
		public
		void
		a
		(
			string value
		)
		{
			pagingSpec = value;
		}

		/// Returns whether this server uses OFFSET natively.
		public
		bool
		H()
		{
			return Hw.Hr(table.Lr("other:supportLimitOffset"), true);
		}

		/// Called back when a comparison is parsed. Returns true when the
		/// comparison is taken into the native query.
		public
		override
		bool
		io
		(
			Eow op,
			zS left,
			zS right,
			bool negated
		)
		{
			if (dqq == ElI.SELECT)
			{
				return HandleSelectComparison(op, left, right, negated);
			}

			if (dqq == ElI.UPDATE || dqq == ElI.DELETE)
			{
				return HandleWriteComparison(op, left, right, negated);
			}

			return false;
		}

		/// Handles the SELECT version of the callback above.
		private
		bool
		HandleSelectComparison
		(
			Eow op,
			zS left,
			zS right,
			bool negated
		)
		{
			if (negated)
			{
				return false;
			}

			if (! Hw.Hs(left.N.Lr("other:filterable"), false))
			{
				return false;
			}

			bool hasInternalName = ! Hw.Fe(left.N.Lr("other:internalname"));
			bool isCollectionToken = Hw.Hs(left.N.Lr("other:collectionToken"), false);
			if (hasInternalName || isCollectionToken)
			{
				string operators = left.N.Lr("other:supportedoperators");
				bool subresourceIn = op == Eow.IN && ! operators.Contains("IN") && isSubresource;
				bool supported = op == Eow.EQUALS || operators.Contains("IN") && op == Eow.IN || subresourceIn || operators.Contains("IS") && op == Eow.ISNULL;
				if (! supported)
				{
					throw DND.H("Prompt [{0}] does not support the {1} operator.", new string[]{left.N.e(), Ecf.b(op)});
				}

				if (op == Eow.EQUALS && Hw.Fe(right.K) && left.N.y() != 16)
				{
					return false;
				}
			}
			else
			{
				if (! (op == Eow.EQUALS || allowIdIn && op == Eow.IN))
				{
					return false;
				}

				string idKind = left.N.Lr("other:idkind");
				if ("id".Equals(idKind))
				{
					if (idColumn == null)
					{
						idColumn = left.N.e();
					}

					if (hasParent || collectionOnly || hasOwner)
					{
						return false;
					}
				}
				else if ("owner".Equals(idKind))
				{
					if (ownerColumn == null)
					{
						ownerColumn = left.N.e();
					}
				}
				else if ("parent".Equals(idKind))
				{
					if (parentColumn == null)
					{
						parentColumn = left.N.e();
					}

					if (collectionOnly)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}

			if (isCollectionToken)
			{
				tokenValue = right.Fq();
				tokenColumn = left.N.e();
			}
			else
			{
				AddCriterion(op, left, right);
			}

			return true;
		}

		/// Handles the UPDATE/DELETE version of the callback.
		private
		bool
		HandleWriteComparison
		(
			Eow op,
			zS left,
			zS right,
			bool negated
		)
		{
			if (negated)
			{
				return false;
			}

			if (! Hw.Fe(left.N.Lr("other:internalname")))
			{
				return false;
			}

			if (op != Eow.EQUALS)
			{
				return false;
			}

			string idKind = left.N.Lr("other:idkind");
			if ("id".Equals(idKind))
			{
				if (idColumn == null)
				{
					idColumn = left.N.e();
				}
			}
			else if ("parent".Equals(idKind))
			{
				if (parentColumn == null)
				{
					parentColumn = left.N.e();
				}
			}
			else if ("owner".Equals(idKind))
			{
				if (ownerColumn == null)
				{
					ownerColumn = left.N.e();
				}
			}
			else
			{
				return false;
			}

			AddCriterion(op, left, right);
			return true;
		}

		/// Makes sure a set column is valid for the table.
		public
		override
		void
		Tm
		(
			DgR setter
		)
		{
			string value = setter.g();
			Ezf column = setter.O();
			string message = dqq == ElI.UPDATE ? "The column [{0}] cannot be changed in an UPDATE to the [{1}] table." : "The column [{0}] cannot be set in an INSERT to the [{1}] table.";
			string idKind = column.Lr("other:idkind");
			if ("id".Equals(idKind) && dqq == ElI.INSERT)
			{
				throw DND.H(message, new string[]{column.e(), column.R()});
			}

			if (! Hw.Fe(idKind))
			{
				AddIdCriterion(column, idKind, value);
			}
			else
			{
				if (! Hw.Fe(column.Lr("other:internalname")))
				{
					throw DND.H(message, new string[]{column.e(), column.R()});
				}

				string operations = column.Lr("other:operations");
				if (Hw.Fe(operations) || ! operations.Contains(operation))
				{
					throw DND.H(message, new string[]{column.e(), column.R()});
				}

				if (Hw.Fe(column.Lr("other:xpath")))
				{
					throw DND.H(message, new string[]{column.e(), column.R()});
				}

				value = H(column.y(), value, formatOption);
				setValues.xK(column.e().ToLower(), value);
			}
		}

		/// Adds a WHERE comparison for ID criteria.
		///
		/// Note that we can't alias the ID column.
		private
		void
		AddIdCriterion
		(
			Ezf column,
			string idKind,
			string value
		)
		{
			if (dqq == ElI.UPDATE)
			{
				throw DND.H("The column [{0}] cannot be changed in an UPDATE to the [{1}] table.", new string[]{column.e(), column.R()});
			}

			if ("id".Equals(idKind) && idColumn == null)
			{
				idColumn = column.e();
			}

			if ("parent".Equals(idKind) && parentColumn == null)
			{
				parentColumn = column.e();
			}

			if ("owner".Equals(idKind) && ownerColumn == null)
			{
				ownerColumn = column.e();
			}

			zS left = new zS();
			left.Pi(column);
			left.Pu(lP.iQ.ID);
			zS right = new zS();
			right.Pm(value);
			AddCriterion(Eow.EQUALS, left, right);
		}

		/// Stores a comparison value for a column, one value per list entry.
		private
		void
		AddCriterion
		(
			Eow op,
			zS left,
			zS right
		)
		{
			string key = left.N.e().ToLower();
			if (! criteria.ContainsKey(key))
			{
				criteria.xK(key, new Egx<string>());
			}

			Egx<string> values = criteria.t(key);
			if (op == Eow.IN)
			{
				Dfl<string> items = right.Fx().I();
				try
				{
					while (items.MoveNext())
					{
						values.Add(items.get_Current());
					}
				}
				finally
				{
					if (items != null)
					{
						((IDisposable)items).Dispose();
					}
				}
			}
			else
			{
				values.Add(right.Fq());
			}
		}

		/// Gets the URL for the statement.
		public
		override
		string
		wG()
		{
			TallyIdColumns();
			if (dqq == ElI.SELECT)
			{
				return BuildSelectUrl();
			}

			if (dqq == ElI.INSERT)
			{
				isCollectionQuery = false;
				return BuildInsertUrl();
			}

			if (dqq == ElI.UPDATE || dqq == ElI.DELETE)
			{
				isCollectionQuery = false;
				return BuildWriteUrl();
			}

			return null;
		}

		/// Handles the SELECT version of the URL.
		private
		string
		BuildSelectUrl()
		{
			bool byToken = false;
			string url;
			if (! Hw.Fe(tokenValue))
			{
				url = DNN.S(tokenValue, table.n());
				byToken = true;
			}
			else
			{
				url = DNN.S(catalog, schema, table);
			}

			isCollectionQuery = true;
			bool idReplaced = false;
			bool subresourceReplaced = false;
			for (int index = 0; index < base.S.cE(); index++)
			{
				DxD item = base.S.vw(index);
				if (item.N is EcD)
				{
					base.S.k(index, new DxD(item.N, Ezl.SELECT));
				}
			}

			if (! byToken && hasParent)
			{
				string parentValue = e(parentColumn);
				if (! Hw.Fe(parentValue))
				{
					string encoded = Hw.FX(parentValue);
					if (hasOwner)
					{
						subresourceReplaced = true;
						url = url.Replace("{subresourceID}", encoded);
					}
					else
					{
						idReplaced = true;
						url = url.Replace("{ID}", encoded);
					}

					isCollectionQuery = false;
				}
			}

			string idValue = e(idColumn);
			if (! byToken && ! Hw.Fe(idValue))
			{
				if ("collection".Equals(changeTableMode))
				{
					url = url.Replace("{subresourceID}", Hw.FX(idValue));
				}
				else
				{
					url = url.Replace("{ID}", Hw.FX(idValue));
				}

				isCollectionQuery = false;
			}
			else if (! collectionOnly)
			{
				if (hasOwner && ! subresourceReplaced)
				{
					url = url.Replace("/{subresourceID}", "");
				}
				else if ("collection".Equals(changeTableMode))
				{
					url = url.Replace("/{subresourceID}", "");
				}
				else if (! (idReplaced || "single".Equals(changeTableMode)))
				{
					url = url.Replace("/{ID}", "");
				}
			}

			if (! byToken && (hasOwner || ! Hw.Fe(changeTableMode)))
			{
				string ownerValue = e(ownerColumn);
				if (! Hw.Fe(ownerValue))
				{
					url = url.Replace("{ID}", Hw.FX(ownerValue));
					if ("single".Equals(changeTableMode))
					{
						isCollectionQuery = false;
						url = url.Replace("{subresourceID}", Hw.FX(ownerValue));
					}
				}
				else if (allowIdIn)
				{
					url = url.Replace("{ID}", "dummy").Replace("{subresourceID}", "dummy");
				}
				else
				{
					throw DND.H("The parent table ID [{0}] must be given to query the [{1}] table.", new string[]{ownerColumn, table.n()});
				}
			}

			if (isCollectionQuery)
			{
				Doq query = new Doq(url);
				query.t("offset");
				query.t("limit");
				query.a(false);
				if (! byToken)
				{
					string[] keys = Hw.U<string, Egx<string>>(criteria, true);
					foreach (string key in keys) // internal name
					{
						if (key.Equals(idColumn) || key.Equals(ownerColumn))
						{
							continue;
						}

						string columnName = dqo.qw(key, "other:internalname");
						if (Hw.Fe(columnName))
						{
							continue;
						}

						if (Hw.Hs(dqo.qw(key, "other:slicingfilter"), false))
						{
							continue;
						}

						int format = dqo.C(key);
						Dfl<string> values = criteria.t(key).I(); // all values given for the column
						try
						{
							while (values.MoveNext())
							{
								query.C(columnName, H(format, values.get_Current(), formatOption));
							}
						}
						finally
						{
							if (values != null)
							{
								((IDisposable)values).Dispose();
							}
						}
					}
				}

				TallyLimitOffset();
				AddLimitOffset(query);
				return query.ToString();
			}

			TallyLimitOffset();
			return url;
		}

		/// Handles the INSERT version of the URL.
		private
		string
		BuildInsertUrl()
		{
			if (hasParent)
			{
				return BuildParentUrl();
			}

			string url = DNN.S(catalog, schema, table);
			if (hasOwner || ! Hw.Fe(changeTableMode))
			{
				string ownerValue = e(ownerColumn);
				if (! Hw.Fe(ownerValue))
				{
					url = url.Replace("{ID}", Hw.FX(ownerValue));
					if ("single".Equals(changeTableMode))
					{
						url = url.Replace("{subresourceID}", Hw.FX(ownerValue));
					}
				}
				else
				{
					throw DND.H("The column [{0}] must have a value to INSERT to the [{1}] table.", new string[]{ownerColumn, table.n()});
				}
			}

			if (hasOwner || ! Hw.Fe(changeTableMode))
			{
				url = url.Replace("{subresourceID}", "");
			}
			else
			{
				url = url.Replace("{ID}", "");
			}

			return url;
		}

		/// Handles the UPDATE/DELETE version of the URL.
		private
		string
		BuildWriteUrl()
		{
			if (hasParent)
			{
				return BuildParentUrl();
			}

			string url = DNN.S(catalog, schema, table);
			string message = dqq == ElI.UPDATE ? "The column [{0}] must have a value to UPDATE the [{1}] table." : "The column [{0}] must have a value to DELETE from the [{1}] table.";
			string idValue = e(idColumn);
			if (! Hw.Fe(idValue))
			{
				string encoded = Hw.FX(idValue);
				if (hasOwner || "collection".Equals(changeTableMode))
				{
					url = url.Replace("{subresourceID}", encoded);
				}
				else
				{
					url = url.Replace("{ID}", encoded);
				}
			}
			else if (! "single".Equals(changeTableMode))
			{
				throw DND.H(message, new string[]{idColumn, table.n()});
			}

			if (hasOwner || ! Hw.Fe(changeTableMode))
			{
				string ownerValue = e(ownerColumn);
				if (! Hw.Fe(ownerValue))
				{
					url = url.Replace("{ID}", Hw.FX(ownerValue));
					if ("single".Equals(changeTableMode))
					{
						url = url.Replace("{subresourceID}", Hw.FX(ownerValue));
					}
				}
				else
				{
					throw DND.H(message, new string[]{ownerColumn, table.n()});
				}
			}

			return url;
		}

		/// Provides a write URL for a table that has a parent table.
		private
		string
		BuildParentUrl()
		{
			string url = DNN.S(catalog, schema, table);
			string message = null; // exception message
			switch (dqq)
			{
				case ElI.INSERT:
					message = "The column [{0}] must have a value to INSERT to the [{1}] table.";
					break;
				case ElI.UPDATE:
					message = "The column [{0}] must have a value to UPDATE the [{1}] table.";
					break;
				case ElI.DELETE:
					message = "The column [{0}] must have a value to DELETE from the [{1}] table.";
					break;
			}

			if (dqq != ElI.INSERT)
			{
				string idValue = e(idColumn);
				if (Hw.Fe(idValue))
				{
					throw DND.H(message, new string[]{idColumn, table.n()});
				}
			}

			string parentValue = e(parentColumn);
			if (! Hw.Fe(parentValue))
			{
				string encoded = Hw.FX(parentValue);
				if (hasOwner)
				{
					url = url.Replace("{subresourceID}", encoded);
				}
				else
				{
					url = url.Replace("{ID}", encoded);
				}
			}
			else
			{
				throw DND.H(message, new string[]{parentColumn, table.n()});
			}

			if (hasOwner)
			{
				string ownerValue = e(ownerColumn);
				if (! Hw.Fe(ownerValue))
				{
					url = url.Replace("{ID}", Hw.FX(ownerValue));
				}
				else
				{
					throw DND.H(message, new string[]{ownerColumn, table.n()});
				}
			}

			return url;
		}

		/// Formats a single value for the given column format.
		public static string H(int format, string value, string option)
		{
			if (format != 16 && Hw.Fe(value))
			{
				value = "";
			}

			switch (format)
			{
				case 6:
					value = jwo230I.ww.S(value, option).@is("");
					break;
				case 5:
					value = jwo230I.ww.S(value, option).@is("yyyy-MM-dd");
					break;
				case 3:
					value = Hw.Hs(value, false) ? "true" : "false";
					break;
			}

			return value;
		}

		/// Finds the ID, owner and parent columns from the column metadata.
		private
		void
		TallyIdColumns()
		{
			for (int index = 0; index < dqo.O(); index++)
			{
				string name = dqo.g(index);
				string idKind = dqo.qw(index, "other:idkind");
				if (idColumn == null && "id".Equals(idKind))
				{
					idColumn = name;
				}

				if (hasOwner && ownerColumn == null && "owner".Equals(idKind))
				{
					ownerColumn = name;
				}

				if (! Hw.Fe(changeTableMode) && ownerColumn == null && "owner".Equals(idKind))
				{
					ownerColumn = name;
				}

				if (hasParent && parentColumn == null && "parent".Equals(idKind))
				{
					parentColumn = name;
				}
			}
		}

		/// Tallies the aggregated limit and offset values.
		private
		void
		TallyLimitOffset()
		{
			ENI select = (ENI)dqp;
			bool nativePaging = H();
			if (nativePaging)
			{
				if (hasParent)
				{
					nativePaging = false;
				}
				else if (isCollectionQuery)
				{
					if (base.S.cE() == 0)
					{
						offset = Math.Max(select.H(), 0);
						totalRows = select.C();
						if (totalRows != -1)
						{
							totalRows += offset;
						}
					}
					else
					{
						nativePaging = false;
					}
				}
			}

			if (! nativePaging)
			{
				if (select.U() != null)
				{
					base.S.Add(new DxD(select.U(), Ezl.LIMIT));
				}

				if (select.k() != null)
				{
					base.S.Add(new DxD(select.k(), Ezl.OFFSET));
				}

				totalRows = -1;
				offset = 0;
			}
		}

		/// Add in the final LIMIT and OFFSET values into the query.
		private
		void
		AddLimitOffset
		(
			Doq query
		)
		{
			if (H())
			{
				if (! Hw.Fe(pagingSpec))
				{
					string[] parts = Hw.Io(pagingSpec, '|');
					totalRows = Hw.Hg(parts[0], -1);
					offset = Hw.Hg(parts[1], 0);
				}

				int limit;
				if (totalRows == -1)
				{
					limit = dqv;
				}
				else
				{
					limit = Math.Min(totalRows - offset, dqv);
				}

				query.C("limit", string.Concat(limit));
				query.C("offset", string.Concat(offset));
			}
		}

		/// Calculates the LIMIT and OFFSET values for each page request and hands
		/// them to the target in the form total|offset.
		public
		void
		O
		(
			EYo target,
			int startOffset,
			int maxRows
		)
		{
			if (H())
			{
				if (totalRows == -1)
				{
					totalRows = maxRows;
				}
				else
				{
					totalRows = Math.Min(totalRows, maxRows);
				}

				for (int start = offset + startOffset; start < totalRows; start += dqv)
				{
					target.io(string.Concat(totalRows, "|", start));
				}
			}
		}

		/// Gets the repeat XPath for the table.
		public
		string
		R()
		{
			string prefix = isCollectionQuery ? "/json/data" : "";
			return prefix + table.Lr("other:repeatPath");
		}

		/// Gets the parent repeat XPath for the table, or null if there is no
		/// parent.
		public
		string
		b()
		{
			string path = table.Lr("other:parentRepeatPath");
			if (Hw.Fe(path))
			{
				return null;
			}

			string prefix = isCollectionQuery ? "/json/data" : "";
			return prefix + path;
		}

		/// Gets a map of XPath expressions to lower cased column names for the
		/// readable columns.
		public
		DfU
		n()
		{
			DfU paths = new DfU();
			string prefix = isCollectionQuery ? "/json/data" : "";
			for (int index = 0; index < dqo.O(); index++)
			{
				string idKind = dqo.qw(index, "other:idkind");
				string operations = dqo.qw(index, "other:operations");
				if (! Hw.Fe(idKind) || ! Hw.Fe(operations) && operations.Contains("SELECT"))
				{
					string xpath = dqo.qw(index, "other:xpath");
					if (! Hw.Fe(xpath))
					{
						paths.g(prefix + xpath, dqo.g(index).ToLower());
					}
				}
			}

			return paths;
		}

		/// Adds the criteria column names and their first values to the lists.
		public
		void
		b
		(
			Egx<string> names,
			Egx<string> values
		)
		{
			Dfx keys = Hw.lP<string, Egx<string>>(criteria);
			while (keys.TA())
			{
				string key = (string)keys.Tq();
				names.Add(key);
				values.Add(criteria.t(key).vw(0));
			}

			if (! Hw.Fe(tokenValue))
			{
				names.Add(tokenColumn);
				values.Add(tokenValue);
			}
		}

		/// Writes the set values and validates that they are consistent with the
		/// metadata.
		public
		void
		n
		(
			DNz writer,
			vv target
		)
		{
			string repeatPath = table.Lr("other:repeatPath");
			Dfx keys = Hw.lt<string, string>(setValues);
			while (keys.TA())
			{
				string key = (string)keys.Tq();
				string value = setValues.t(key);
				int format = dqo.C(key);
				bool aggregate = Hw.Hs(dqo.qw(key, "other:aggregate"), false);
				bool validateSize = Hw.Hs(dqo.qw(key, "other:validateSizeOnWrite"), false);
				if (validateSize)
				{
					int maxLength = dqo.D(key);
					if (value != null && value.Length > maxLength)
					{
						throw DND.H("The column [{0}] has a max length of {1}, but this statement would write {2} characters to it.", new string[]{dqo.f(key), string.Concat(maxLength), string.Concat(value.Length)});
					}
				}

				string xpath = dqo.qw(key, "other:xpath");
				Egx<object> path = DNz.O(DDE.vj(xpath, repeatPath.Length));
				if (aggregate)
				{
					writer.M(target, path, value);
				}
				else
				{
					int kind;
					if (format == 7)
					{
						kind = vD<vv>.alp;
					}
					else if (format == 3)
					{
						kind = vD<vv>.e;
					}
					else
					{
						kind = vD<vv>.x;
					}

					writer.b(target, path, kind, value);
				}
			}
		}

		/// Gets the first value compared against the given column, or null.
		public
		string
		e
		(
			string column
		)
		{
			if (Hw.Fe(column))
			{
				return null;
			}

			string key = column.ToLower();
			if (! criteria.ContainsKey(key))
			{
				return null;
			}

			return criteria.t(key).vw(0);
		}

		/// Gets whether the URL refers to a collection.
		public
		bool
		a()
		{
			return isCollectionQuery;
		}
	}
}
