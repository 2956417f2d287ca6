/*
 * Turns a parsed statement into an nVY map from column names to literal text values. U resets the
 * per-call state and sorts the statement kind into a crud type, then parseCommand reads the
 * assigned fields of the target node and its criteria. Both feed gatherUpdate, which resolves
 * column name and metadata, evaluates the expression, formats the value through the connection's
 * bj objects and stores it via addToOperands. The column counter and the result map are reset on
 * each U call. Column metadata from getColInfo is cached on the instance once loaded.
 */
using System;
using System.Collections.Generic;

namespace ruo220N
{
	internal class RRl
	{
		private kU vconn = null;
		private ROH statement;
		private int columnCounter;
		private nHt<string, iD> mLUtablefields;
		private nVY _command = new nVY();
		private bool isQuery = false;

		public RRl(kU conn)
		{
			this.vconn = conn;
		}

		public void f(bool query)
		{
			this.isQuery = query;
		}

		public nVY U(Rbe stmt, Rbt eval)
		{
			this.statement = stmt.K();
			this.columnCounter = 1;
			_command = new nVY();

			int crudtype = 0;
			// Statements where stmt.P() is 4, or where statement.Y() is true, return the fresh
			// empty map without parsing.
			if (!(stmt.P() == 4 || this.statement.Y()))
			{
				if (this.statement.h() == Rkw.bcN)
				{
					// A bcN statement throws unless gl.Vq accepts it and the bkC option is off.
					if (!(gl.Vq(this.vconn, stmt) && !UlO.r.s(Raw.bkC, true)))
					{
						throw az.q("ConnectionException", "Invalid statement for the command type specified.");
					}
				}
				// Kind bda gives 2, bcW or bcX give 1, bcV gives 3 and bcS gives 4. Any other kind
				// stays 0, so parseCommand skips the assigned fields but still reads the criteria.
				if (this.statement.h() == Rkw.bda)
				{
					crudtype = 2;
				}
				else if (this.statement.h() == Rkw.bcW || this.statement.h() == Rkw.bcX)
				{
					crudtype = 1;
				}
				else if (this.statement.h() == Rkw.bcV)
				{
					crudtype = 3;
				}
				else if (this.statement.h() == Rkw.bcS)
				{
					crudtype = 4;
				}

				if (this.statement.t() != null)
				{
					parseCommand(_command, statement.t(), eval, crudtype);
				}
			}

			return _command;
		}

		private void parseCommand(nVY postcommands, RFb node, Rbt eval, int type)
		{
			// Only these three node kinds, each with its sub-part set, yield values; any other
			// node leaves the map empty.
			bool isnew = (node is RwH && ((RwH)node).j() != null);
			bool isupdate = (node is Rkn && ((Rkn)node).G() != null);
			bool isupdatenew = (node is Rwj && ((Rwj)node).K() != null);

			if (isnew || isupdate || isupdatenew)
			{
				if (node.Sc() != null && type != 0)
				{
					iD fields = null;

					foreach (RYM field in node.Sc().C())
					{
						// Only crud type 2 checks columns, and only while the bjq option is off;
						// the table's column list is fetched once, on the first field.
						if (type == 2)
						{
							if (!UlO.r.s(Raw.bjq, false))
							{
								if (fields == null)
								{
									ROb rbt = node.SV();
									fields = this.vconn.E(rbt.j(), rbt.R(), rbt.U(), false, true);
								}
								checkUpdatableColumn(vconn, field, fields);
							}
						}
						// The expression passed is null, so gatherUpdate falls back to the field's
						// own expression; isNew true lets repeated columns build a value list.
						if (field is RwQ)
						{
							gatherUpdate(postcommands, (RwQ)field, null, eval, true);
						}
					}
				}

				if (node.SX() != null)
				{
					// Loose evaluation records every comparison anywhere in the tree; the strict
					// path accepts only AND chains of equalities.
					if (vconn.pQ("EnableLooseCriteriaEvaluation", false))
					{
						gatherCriteria(postcommands, node.SX(), eval);
					}
					else
					{
						sosCriteria(postcommands, node.SX(), eval);
					}
				}
			}
		}

		/// <summary>
		/// Operators are not checked here: both sides of any RYk are walked, and a comparison such
		/// as "a &gt; 5" still records a as 5.
		/// </summary>
		private void gatherCriteria(nVY operands, RYH bexp, Rbt eval)
		{
			if (bexp is RYi)
			{
				gatherCriteria(operands, ((RYi)bexp).d(), eval);
			}
			else if (bexp is RYc)
			{
				if (((RYc)bexp).K() is RwQ)
				{
					gatherUpdate(operands, (RwQ)((RYc)bexp).K(), ((RYc)bexp).a(), eval, false);
				}
			}
			else if (bexp is RYk)
			{
				gatherCriteria(operands, ((RYk)bexp).U(), eval);

				gatherCriteria(operands, ((RYk)bexp).C(), eval);
			}
		}

		/// <summary>
		/// Returns false when a non-AND logic node is met. It first clears the whole map, so values
		/// already gathered from assigned fields are dropped too, e.g. for "a=1 OR b=2".
		/// </summary>
		private bool sosCriteria(nVY operands, RYH bexp, Rbt eval)
		{
			if (bexp is RYc)
			{
				RYc bc = (RYc)bexp;

				if (bc.G() == ReD.Equal && (bc.K() is RwQ))
				{
					gatherUpdate(operands, (RwQ)((RYc)bexp).K(), ((RYc)bexp).a(), eval, false);
				}
			}
			else if (bexp is RYk)
			{
				RYk lb = (RYk)bexp;

				if (lb.P() != Rwc.And)
				{
					operands.Clear();
					return false;
				}
				if (!sosCriteria(operands, lb.U(), eval))
				{
					return false;
				}
				if (!sosCriteria(operands, lb.C(), eval))
				{
					return false;
				}
			}
			return true;
		}

		private void gatherUpdate(nVY operands, RwQ field, RYH expression, Rbt eval, bool isNew)
		{
			string tableName = this.statement.t().L().ToLower();

			string fieldName = field.G();

			if (expression == null)
			{
				expression = field.bu();
			}

			string rFieldName = fieldName;

			// With the bcF option set, the name is looked up in the table's columns after '#'
			// mapping and replaced by its internalcolumnname, falling back to the original name
			// when that is null or empty.
			if (UlO.r.U(Raw.bcF))
			{
				iD columns = this.vconn.E(null, null, tableName, false, true);

				string colName = mappedFirstCharacter(fieldName);

				if (columns.j(colName))
				{
					rFieldName = columns.pM(colName, "internalcolumnname");
				}
				if (rFieldName == null || rFieldName.Length == 0)
				{
					rFieldName = fieldName;
				}
			}

			bj trans = this.vconn.gH();
			bj pcmp = this.vconn.gI();

			iD nrtmFields = null;

			if (field.bg() != null)
			{
				nrtmFields = getColInfo().E(field.bg().RR());
			}
			else
			{
				nrtmFields = getColInfo().E(tableName);
			}

			// Default metadata used when no column info is found for the field.
			RaS columnMetaData = new RaS(field.G(), 16, 2000);

			if (nrtmFields != null && nrtmFields.j(field.G()))
			{
				columnMetaData = nrtmFields.R(field.G());
			}

			// In query mode, columns whose metadata lacks an info:value entry contribute nothing.
			if (isQuery && Sc.Cu(columnMetaData.ny("info:value")))
			{
				return;
			}

			int jdbctype = columnMetaData.f();

			// Evaluated expressions take their value from eval; a null result, or a column already
			// in the map, is skipped, so the first value wins.
			if (RcS.w(expression))
			{
				RbX rbt = getKeyAndValue(eval, ((RkM)expression).B());

				if (rbt == null || rbt.q() == null || operands.ContainsKey(field.G()))
				{
					return;
				}

				var x = rbt.q();
				string strobj = null;
				if (x is String)
				{
					// For type codes 7, 8, 15, 6 and 5, string values are parsed by pcmp into a
					// typed object and then formatted by trans; other strings go in unchanged.
					if ((jdbctype == 7) || (jdbctype == 8) || (jdbctype == 15) || (jdbctype == 6) || (jdbctype == 5))
					{
						var objval = pcmp.R((String)x, columnMetaData.f(), columnMetaData.Y());
						strobj = trans.lf(objval);
					}
					else
					{
						strobj = (String)x;
					}
				}
				else
				{
					strobj = trans.lf(rbt.q());
				}

				if (strobj != null)
				{
					addToOperands(operands, rFieldName, strobj, isNew);
				}
			}
			else if (expression is RwU)
			{
				// The list elements are joined with commas inside parentheses, and bjB and bjC
				// elements are quoted, e.g. two bjB elements abc and d give "('abc','d')".
				nDj _sbarg = new nDj();
				RYH[] values = ((RwU)expression).v();
				for (int i = 0; i < values.Length; ++i)
				{
					RYH rbvals = values[i];
					if (_sbarg.K() > 0)
					{
						_sbarg.yl(",");
					}

					Rke jdbcD = Rke.bhK;

					string strobj = "";
					if (RcS.w(rbvals))
					{
						RbX rbt = getKeyAndValue(eval, ((RkM)rbvals).B());

						if (!(rbt == null || rbt.q() == null || operands.ContainsKey(field.G())))
						{
							jdbcD = gl.AA(columnMetaData.f());
							var x = rbt.q();
							if (x is String)
							{
								if ((jdbctype == 7) || (jdbctype == 8) || (jdbctype == 15) || (jdbctype == 6) || (jdbctype == 5))
								{
									var objval = pcmp.R((String)x, columnMetaData.f(), columnMetaData.Y());
									strobj = trans.lf(objval);
								}
								else
								{
									strobj = (String)x;
								}
							}
							else
							{
								strobj = trans.lf(x);
							}
						}
					}
					else
					{
						RkH rrs = rbvals.bJ();
						jdbcD = rrs.h();
						String val = rrs.f("");
						// boE literals are parsed with bj.biu rather than the connection's pcmp
						// before formatting.
						if (Rke.boE == jdbcD)
						{
							var objval = bj.biu.R(val, columnMetaData.f(), columnMetaData.Y());
							strobj = trans.lf(objval);
						}
						else
						{
							strobj = val;
						}
					}
					if (jdbcD == Rke.bjB || jdbcD == Rke.bjC)
					{
						_sbarg.yl("'").yl(strobj).yl("'");
					}
					else
					{
						_sbarg.yl(strobj);
					}
				}
				addToOperands(operands, rFieldName, "(" + _sbarg.ToString() + ")", isNew);
			}
			else if (expression is RkM)
			{
				RkH rrs = expression == null ? null : expression.bJ();
				// Literal values of kind biG are skipped and add nothing to the map.
				if ((null != rrs) && (rrs.h() != Rke.biG))
				{
					string strobj;

					// Codes 7, 8 and 15 are parsed without a fallback, so a parse error from pcmp
					// or bj.biu propagates to the caller.
					if (jdbctype == 7 || jdbctype == 8 || jdbctype == 15)
					{
						if (rrs.h() == Rke.boE)
						{
							var objval = bj.biu.R(rrs.f(null), columnMetaData.f(), columnMetaData.Y());
							strobj = trans.lf(objval);
						}
						else
						{
							var objval = pcmp.R(rrs.f(null), columnMetaData.f(), columnMetaData.Y());
							strobj = trans.lf(objval);
						}
					}
					else if (jdbctype == 6 || jdbctype == 5)
					{
						String val = rrs.f(null);
						object objval;
						try
						{
							objval = pcmp.R(val, columnMetaData.f(), columnMetaData.Y());
						}
						catch (tg tiex)
						{
							if (this.vconn.pu(Raw.boz, false))
							{
								objval = val; // use the string value in case of a bad format from the driver
							}
							else
							{
								throw tiex;
							}
						}
						strobj = trans.lf(objval);
					}
					else
					{
						strobj = rrs.f(null);
					}

					if (strobj != null)
					{
						addToOperands(operands, rFieldName, strobj, isNew);
					}
				}
			}
		}

		/// <summary>
		/// Loads once per instance, from the first statement that needs it. If vconn.Jz throws, an
		/// empty map is kept, and every column then uses the default metadata.
		/// </summary>
		private nHt<string, iD> getColInfo()
		{
			if (this.mLUtablefields == null)
			{
				this.mLUtablefields = new nHt<string, iD>();

				if (this.statement.t() != null)
				{
					try
					{
						this.mLUtablefields = this.vconn.Jz(this.statement.t());
					}
					catch (System.Exception)
					{
					}
				}
			}

			return this.mLUtablefields;
		}

		/// <summary>
		/// Throws when the column is missing, or when it is read-only and the
		/// allowreadonlycolumnsinupdate setting is false.
		/// </summary>
		private static void checkUpdatableColumn(kU vconn, RYM field, iD columnList)
		{
			if (!columnList.j(field.G()))
			{
				throw az.q("ColumnDoesNotExistException", "The column [{0}] does not exist", field.G());
			}
			if (!vconn.pQ("allowreadonlycolumnsinupdate", false))
			{
				if (columnList.sR(field.G()))
				{
					throw az.q("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", field.G());
				}
			}
		}

		private static RbX getKeyAndValue(Rbt eval, string text)
		{
			RbX rbt = gl.j(eval, text);
			return rbt;
		}

		/// <summary>
		/// The text before the first '#' is taken, e.g. "code" from "code#2"; when that part is
		/// empty, e.g. for "#id", the result of Sc.Co with '#' and '_' is used instead.
		/// </summary>
		private static string mappedFirstCharacter(string colName)
		{
			string rcname;
			if (colName.Contains("#"))
			{
				rcname = nVb.j(colName, 0, colName.IndexOf('#'));
				if (Sc.Cu(rcname))
				{
					rcname = Sc.Co(colName, "#", "_");
				}
			}
			else
			{
				rcname = colName;
			}

			return rcname;
		}

		private void addToOperands(nVY operands, string fieldName, string strval, bool isNew)
		{
			string ofieldName = UlO.r.U(Raw.bjq) ? fieldName : mappedFirstCharacter(fieldName);

			// With the bnM option set, each column is stored under a numbered placeholder, and a
			// "map:" entry records the real name: the first call adds map:mappedname1 mapped to
			// the name and uses mappedname1 as the key.
			if (UlO.r.U(Raw.bnM))
			{
				operands.d("map:mappedname" + columnCounter, ofieldName);
				ofieldName = "mappedname" + (columnCounter++);
			}

			// For assigned fields, a repeated key becomes an RMS list: "a" then "b" for column X
			// gives [a, b]. Criteria values simply overwrite the entry.
			if (operands.ContainsKey(ofieldName) && isNew)
			{
				var obj = operands.R(ofieldName);
				if (obj is RMS<string>)
				{
					((RMS<string>)obj).Add(strval);
				}
				else
				{
					String osval = (String)obj;
					operands.Remove(ofieldName);
					RMS<string> word = new RMS<string>();
					word.Add(osval);
					word.Add(strval);
					operands.d(ofieldName, word);
				}
			}
			else
			{
				operands.d(ofieldName, strval);
			}
		}
	}
}
