/*
 * Builds the query text for one page of a REST object: "limit=L&offset=O&query=", followed by
 * SELECT, FROM, WHERE, GROUP BY, HAVING and ORDER BY text passed through tx.hh. Columns are
 * written as their "attrname" metadata value. Predicates on prompt columns are taken out of WHERE
 * and stored in the MoU handler. buildFromClause then has that handler append the stored values
 * after the object name, so the WHERE text must be built before FROM.
 */
using System;
using EvdeFen.ODBCm.Base;

namespace jwo220B
{
	internal class MoK
	{
		/// <summary>
		/// Upper bound on offset plus limit; buildQuery clips the limit to stay within it.
		/// </summary>
		private const int LIMIT_MAX = 1000000;

		////////////////////////////////////////////////////////////////////
		// Constructors
		////////////////////////////////////////////////////////////////////
		public MoK(string restObjectName, IJ metadata, int maxBatchSize, string continueFilter, IZ diag) {
			_restObjectName = restObjectName;
			_colCollection = metadata;
			_promptHandler = new MoU(metadata);
			_batchSize = maxBatchSize;
			_continueFilter = continueFilter;
			_diagnostics = diag;
		}

		/// <summary>
		/// Returns the name/value list the prompt handler fills while WHERE is built, so it is
		/// complete only after buildQuery.
		/// </summary>
		public qCC<String> buildPromptPathParams() {
			qCC<String> ret = _promptHandler.buildPromptPathParams();
			return ret;
		}

		////////////////////////////////////////////////////////////////////
		// Static Methods
		////////////////////////////////////////////////////////////////////

		public static qfI foldConstant(qfI aggExpr) {
			// Rewrites a one-element list comparison as a plain one: operator 11 ("in" in
			// strOperator) becomes 1 ("="), and 12 ("not in") becomes 6 ("!="). So "x IN (5)" is
			// handled as "x = 5" and can set a single-value prompt. Any other expression is
			// returned unchanged.
			qfI newExpr;

			//don't do anything if the right operand is not a constant expression
			if ( !(aggExpr.O() is qPD)) {
				newExpr  = aggExpr;
				return newExpr ;
			}

			qPD rightOperand = (qPD)aggExpr.O();
			qfo[] operands = rightOperand.R();
			//don't do anything if there isn't a single operand in the expression
			if (operands.Length != 1) {
				newExpr  = aggExpr;
				return newExpr ;
			}

			qoq op = aggExpr.u();
			//don't do anything if the operator is not in or not in
			if (op != (qoq) 11 && op != (qoq) 12) {
				newExpr  = aggExpr;
				return newExpr ;
			}

			qoq newOp = (qoq) (op == (qoq) 11 ? 1 : 6);

			newExpr  = new qfI(aggExpr.L(), newOp, operands[0]);
			return newExpr ;
		}

		//////////////////////////////////////////////////////////////////////
		// Methods
		////////////////////////////////////////////////////////////////////
		public String buildQuery(qaV select, qaZ tableName) {
			// Any exception raised while building is rethrown through MfS.y.
			JEM queryBuilder = new JEM();
			JEM pathBuilder = new JEM();
			qfY<qff> selectedColumns;
			try {
				selectedColumns = select.Ch();

				// The limit starts at the batch size and drops to the SELECT's own limit when that
				// is positive: batch 1000 with LIMIT 250 gives 250.
				int batchLimit = _batchSize;
				if (select.X() > 0) {
					batchLimit = Math.Min(select.X(), batchLimit);
				}

				int batchOffset = select.p();

				// A continue filter "2000|500" replaces both values: offset 2000, limit min(500,
				// batch size).
				if (!tx.hB(_continueFilter)) {
					String[] params1 = tx.qG(_continueFilter, "|");
					batchOffset = tx.Bj(params1[0]);
					batchLimit = Math.Min(tx.Bj(params1[1]), _batchSize);
				}
				// With a diagnostics sink, an offset at or past the cap yields a warning and an
				// empty query. Without one, the next step leaves a zero or negative limit, which
				// buildLimit omits.
				if (batchOffset >= LIMIT_MAX && _diagnostics != null) {
					_diagnostics.JC(2, "", "WQL queries return a maximum of 1,000,000 rows.");
					return "";
				}
				// Offset 999,800 with limit 1000 is clipped to limit 200.
				if (batchLimit + batchOffset > LIMIT_MAX) {
					batchLimit = LIMIT_MAX - batchOffset;
				}
				queryBuilder.NY(buildLimit(batchLimit));
				// Empty parts add no text, and these checks leave exactly one '&' before "query=".
				// Limit 1000 with offset 0 gives "limit=1000&query="; limit 0 with offset 50 gives
				// "offset=50&query=".
				if (queryBuilder.j() > 0) {
					queryBuilder.NY("&");
				}
				queryBuilder.NY(buildOffset(batchOffset));
				if (queryBuilder.j() > 0 && queryBuilder.O(queryBuilder.j() - 1) != '&') {
					queryBuilder.NY("&");
				}
				queryBuilder.NY("query=");

				pathBuilder.NY(buildSelect(tableName, selectedColumns));
				// WHERE is built before FROM because it records the prompt values that
				// buildFromClause appends.
				string txtWhere = buildWhereClause(select.CE());
				pathBuilder.NY(buildFromClause());
				pathBuilder.NY(txtWhere);
				pathBuilder.NY(buildGroupByClause(select.rN()));
				pathBuilder.NY(buildHavingClause(select.d()));
				pathBuilder.NY(buildOrderByClause(select.rf()));
				
				queryBuilder.NY(tx.hh(pathBuilder.ToString()));
			} catch (System.Exception xe) {
				throw MfS.y("", tx.LY(xe), xe);
			}
			return queryBuilder.ToString();		
		}

		private String buildWhereClause(qfo whereClause) {
			// Returns " WHERE <expr> ", or an empty string when there is no clause or the whole
			// clause was consumed as prompts.
			JEM sbWhere = new JEM();
			JEM sbWhereAttr = new JEM();
			String ret;
			if (whereClause != null) {
				if (!buildWhere(whereClause, sbWhereAttr)) {
					sbWhere.NY(" WHERE ");
					sbWhere.NY(sbWhereAttr).NY(" ");
				}
			}
			ret = sbWhere.ToString();
			return ret;
		}

		private bool buildWhere(qfo whereClause, JEM sbAttrWhere) {
			// Returns true when the whole tree was consumed as prompt values; nothing is written
			// then. Binary nodes recurse on both sides, and a consumed side is dropped. The
			// remaining side is written without parentheses, and "(left op right)" appears only
			// when neither side is consumed.
			if (whereClause is qfb) {
				JEM sbAttrWhereLeft = new JEM();
				JEM sbAttrWhereRight = new JEM();
				qfb bc = (qfb) whereClause;
				qPI bo = bc.Q();
				bool leftReturnedTrue = buildWhere(((qfb)whereClause).T(),sbAttrWhereLeft);
				bool rightReturnedTrue = buildWhere(((qfb)whereClause).F(), sbAttrWhereRight);
				// Under logical operator (qPI)2, a prompt on either side is rejected.
				if (bo == (qPI) 2 && (leftReturnedTrue || rightReturnedTrue)) {
					throw MfS.s("AttributeBuilder", "Prompt values can only be used with = and must not be inside an OR.");
				}

				if (leftReturnedTrue && rightReturnedTrue) {
					return true;
				}

				if (!leftReturnedTrue && !rightReturnedTrue) {
					sbAttrWhere.NY("(");
				}
				if (!leftReturnedTrue) {
					sbAttrWhere.NY(sbAttrWhereLeft);
				}
				if (!leftReturnedTrue && !rightReturnedTrue) {
					sbAttrWhere.NY(" ").NY(bo.ToString()).NY(" ");
				}
				if (!rightReturnedTrue) {
					sbAttrWhere.NY(sbAttrWhereRight);
				}
				if (!leftReturnedTrue && !rightReturnedTrue) {
					sbAttrWhere.NY(")");
				}
			} else {
				qfI foldedConstant = foldConstant((qfI) whereClause);
				//one of the sides is an aggregate function
				if (foldedConstant.L() is qPt || foldedConstant.O() is qPt) {
					sbAttrWhere.NY(attributeTxt(foldedConstant.L(), true));
					if (!tx.hB(strOperator(foldedConstant.u()))) {
						sbAttrWhere.NY(" ").NY(strOperator(foldedConstant.u()));
					} else {
						throw MfS.s("AttributeBuilder", "The following function is not supported: {0}.", new object[0]);
					}
					sbAttrWhere.NY(" ").NY(attributeTxt(foldedConstant.O(), true));
				}
				else {
					xr prompt=new xr();
					xr promptType=new xr();
					qoq oper = foldedConstant.u();

					// As their uses below show, WP.T fills prompt.i with the column name and
					// promptType.i with the comparison value text.
					WP.T(foldedConstant, prompt, promptType, _colCollection, oper, null);
					// A prompt column is consumed here. A multi-ID prompt accepts an IN list
					// through setPromptValues, any prompt accepts "=" through setPromptValue, and
					// any other operator throws.
					if (_promptHandler.isPrompt(prompt.i)) {
						if (_promptHandler.isMultipleIdPrompt(prompt.i) && oper == (qoq)11) {
							if (foldedConstant.O() is qPD) {
								_promptHandler.setPromptValues(prompt.i, (qPD)foldedConstant.O());
							} else {
								throw MfS.s("AttributeBuilder", "Prompt values can only be used with = and must not be inside an OR.");
							}							
						} else {
							if (oper == (qoq)1) {
								_promptHandler.setPromptValue(prompt.i, promptType.i);
							} else {
								if (oper != (qoq)1) {
									throw MfS.s("AttributeBuilder", "Prompt values can only be used with = and must not be inside an OR.");
								}
							}
						}
						return true;
					}
					// When the column sits on the right ("5 < x"), that side is written and the
					// comparison is mirrored: codes 4/2 and 5/3 swap, so "<=" becomes ">=" and "<"
					// becomes ">".
					if (foldedConstant.L() is qPS || foldedConstant.L() is qPt) {
						sbAttrWhere.NY(attributeTxt(foldedConstant.L(), true));
					} else {
						sbAttrWhere.NY(attributeTxt(foldedConstant.O(), true));
						if (oper == (qoq)4) {
							oper = (qoq)2;
						} else if (oper == (qoq)5) {
							oper = (qoq)3;
						} else if (oper == (qoq)2) {
							oper = (qoq)4;
						} else if (oper == (qoq)3) {
							oper = (qoq)5;
						}
					}

					// IN lists are rendered with the column's metadata type, for example "in
					// (1,2,3)".
					if (oper == (qoq)11 || oper == (qoq)12) {
						sbAttrWhere.NY(" ").NY(strOperator(oper)).NY(" ").NY(opsIn(_colCollection.L(prompt.i).T(), (qPD)foldedConstant.O()));
					} else {
						if (!tx.hB(strOperator(oper))) {
							sbAttrWhere.NY(" ").NY(strOperator(oper)).NY(" ");

							// Codes 8 and 7 ("is empty", "is not empty") take no literal.
							if (oper == (qoq) 8 || oper == (qoq) 7) {
								return false;
							}

							int columnType = _colCollection.L(prompt.i).T();
							sbAttrWhere.NY(constructColumnLiteral(promptType.i, columnType));
						} else {
							throw new UV("", oper.ToString() + " NOT YET IMPLEMENTED");
						}
					}
				}
			}
			return false;
		}

		private String buildFromClause() {
			// Produces text such as " FROM obj(dataSourceFilter=a,p=v)" when prompt values exist.
			JEM sbFrom = new JEM();
			sbFrom.NY(" FROM ").NY(_restObjectName);
			_promptHandler.appendPromptFilter(sbFrom);
			String ret = sbFrom.ToString();
			return ret;
		}

		private String buildSelect(qaZ tableName, qfY<qff> selectedColumns) {
			// Rebuilds the attribute and alias lists, which run in parallel by index. "*" adds
			// every metadata column, a named column adds its attrname once, and an aggregate adds
			// its rendered call with the SELECT alias, without de-duplication. An unknown column
			// name throws.
			JEM sbSelect = new JEM();
			_workdayPostRefCols = new qCC<String>();
			columnAlias = new qCC<String>();
			for (int i = 0; i < selectedColumns.O(); i++) {
				if (selectedColumns.B(i) is qNa) {
					for (int j = 0; j < _colCollection.T(); j++) {
						qIC c = _colCollection.X(j);
						if (!_workdayPostRefCols.Contains(c.SE("attrname"))) {
							_workdayPostRefCols.Add(c.SE("attrname"));
							columnAlias.Add("");
						}
					}
				} else {
					if (selectedColumns.B(i) is qPS) {
						String colName = selectedColumns.B(i).d();

						if (!((bG<qIC>)_colCollection).L(colName)) {
							throw MfS.s("Select", "No column found with column name matching: {0}.", new object[] { colName });
						}

						qIC c = _colCollection.L(colName);
						if (!_workdayPostRefCols.Contains(c.SE("attrname"))) {
							_workdayPostRefCols.Add(c.SE("attrname"));
							columnAlias.Add("");
						}
					} else {
						if (selectedColumns.B(i) is qPt) {
							_workdayPostRefCols.Add(buildAggregate((qPt)selectedColumns.B(i)));
							columnAlias.Add(selectedColumns.B(i).v());
						}
					}
				}
			}

			//build the target column list
			sbSelect.NY("SELECT ");
			int addComma = 0;
			for (int i = 0; i < _workdayPostRefCols.CW(); i++) {
				if (!tx.hB(_workdayPostRefCols.YI(i))) {
					// Prompt columns are left out, and only written entries advance the comma
					// counter, so skipped ones leave no stray comma.
					if (_promptHandler.isPrompt(_workdayPostRefCols.YI(i))) {
						continue;
					}
					if (addComma > 0) {
						sbSelect.NY(",");
					}
					addComma++;
					sbSelect.NY(_workdayPostRefCols.YI(i));
					if (!tx.hB(columnAlias.YI(i))) {
						sbSelect.NY(" as ").NY(columnAlias.YI(i));
					}
				}
			}

			String ret = sbSelect.ToString();
			return ret;
		}

		private String buildAggregate(qPt agg) {
			// Renders the function over its first qff operand. A nested aggregate recurses, and
			// "*" is allowed only for count, giving "count()". A plain column gives
			// "func(attrname)", except count, which also gives "count()". If no qff operand
			// exists, the function is unsupported.
			qfY<qfo> operands = agg.F();
			qfC<qfo> operandsEnum = operands.v();
			try {
				while (operandsEnum.MoveNext()) {
					qfo operand = operandsEnum.Current;
					
					if (operand is qff) {
						qff curOperand = (qff) operand;
						if (curOperand is qPt) {
							String aggExpr = buildAggregate((qPt) curOperand);
							return agg.d() + "(" + aggExpr + ")";
						}
						if (curOperand is qNa) {
							if (tx.YN(agg.d(),"count")) {
								return agg.d() + "()";
							}
							throw MfS.s("Aggregate", "The following function is not supported: {0}.", new object[] { agg.d() });
						}
						if (_promptHandler.isPrompt(curOperand.d())) {
							throw MfS.s("Select", "Prompt values can only be used with = and must not be inside an OR.");
						}

						String colName = curOperand.d().ToLower();
						qIC c = _colCollection.L(colName);
						String newName = c.SE("attrname");
						if (tx.YN(agg.d(), "count")) {
							newName = "";
						}
						return agg.d() + "(" + newName + ")";

					}
				}
			} finally {
				if (operandsEnum != null) {
					((IDisposable)operandsEnum).Dispose();
				}
			}
			throw MfS.s("Aggregate", "The following function is not supported: {0}.", new object[] { agg.d() });
		}

		private String attributeTxt(qfo thing, bool ascii_only) {
			// ascii_only false is the GROUP BY mode, which rejects multi-instance or currency
			// attributes and any aggregate. Literals render through WP.H, and other node kinds
			// give "".
			String txt = "";
			if (thing is qPS) {
				if (_promptHandler.isPrompt(((qPS)thing).d())) {
					throw MfS.s("Select", "Prompt values can only be used with = and must not be inside an OR.");
				}
				qIC c = _colCollection.L(((qPS)thing).d());
				String type = c.SE("type");
				if (!ascii_only && (tx.YN(type, "Multi-instance") || tx.YN(type,"currency"))){
					throw MfS.s("Select", "The following attribute is multi-instance and Group By is not supported: {0}.", new object[] { c.y() });
				}
				txt += c.SE("attrname");
			}
			if (thing is qPt) {
				if (!ascii_only) {
					throw MfS.s("Select", "The following function is not supported: {0}.", new object[] { ((qPt)thing).d() });
				}
				txt = buildAggregate((qPt)thing);
			}
			if (thing is qNf) {
				xr literal=new xr();
				WP.H((qNf)thing, literal);
				txt = literal.i;
			}
			return txt;
		}

		////////////////////////////////////////////////////////////////////
		// Static Methods
		////////////////////////////////////////////////////////////////////
		public static string constructColumnLiteral(string value, int type) {
			// Unlisted type codes pass the value through unquoted.
			string newOp;
			int outType = type;
			switch (outType) {
				case 5:
					// date
					newOp = "'" + Ux.X(value).qG(df) + "'";
					break;
				// Any "Z" in the formatted text is replaced by "-0000".
				case 6:
					// datetime
					newOp = "'" + Ux.X(value).qG(dfdt).Replace("Z", "-0000") + "'";
					break;
				case 16:
					// string
					newOp = "'" + EscapeSingleQuote(value) + "'";
					break;
				case 3:
					// boolean
					if (tx.YG(value, false)) {
						newOp = "TRUE";
					} else {
						newOp = "FALSE";
					}
					break;
				default:
					newOp = value;
					break;
			}
			return newOp;
		}

		////////////////////////////////////////////////////////////////////
		// Static Methods
		////////////////////////////////////////////////////////////////////
		public static String EscapeSingleQuote(String s) {
			// Backslashes are doubled before quotes are escaped, so the backslash added for a
			// quote is not doubled again: a'b becomes a\'b.
			string t = s.Replace("\\", "\\\\").Replace("'", "\\'");
			return t;
		}

		private string strOperator(qoq op) {
			// Unmapped codes return null, which callers treat as unsupported.
			switch (op) {
				case (qoq) 1:
					return "=";
				case (qoq) 6:
					return "!=";
				case (qoq) 2:
					return ">=";
				case (qoq) 4:
					return "<=";
				case (qoq) 5:
					return "<";
				case (qoq) 3:
					return ">";
				case (qoq) 8:
					return "is empty";
				case (qoq) 7:
					return "is not empty";
				case (qoq) 11:
					return "in";
				case (qoq) 12:
					return "not in";
				case (qoq) 13:
					return "contains";
				default:
					return null;
			}
		}
		
		private String opsIn(int type, qPD opRight) {
			// A comma goes in once sb holds more than "(", so 1, 2, 3 give "(1,2,3)". Each operand
			// is cast to qNf.
			qfo[] operands = opRight.R();
			JEM sb = new JEM();
			sb.NY("(");
			foreach (qfo op in operands) {
				if (sb.j() > 1) sb.NY(",");
				qNf lit = (qNf) op;
				sb.NY(constructColumnLiteral(lit.g(), type));
			}
			sb.NY(")");
			return sb.ToString();
		}

		private String buildOffset(int offset) {
			// Zero or negative offsets send no parameter.
			String strReturn = "";

			if (offset > 0)
				strReturn = "offset="+offset;

			return strReturn;
		}

		private String buildLimit(int limit) {
			// Zero or negative limits send no parameter.
			String strReturn = "";

			if (limit > 0)
				strReturn = "limit="+limit;

			return strReturn;
		}

		private String buildHavingClause(qfG havingClause) {
			// HAVING may not contain prompts; a consumed predicate throws rather than vanishing.
			JEM sbHaving = new JEM();
			if (havingClause != null) {
				sbHaving.NY(" HAVING ");
				
				bool pb = buildWhere(havingClause, sbHaving);
				if (pb) {
					throw MfS.s("AttributeBuilder", "Prompt values can only be used with = and must not be inside an OR.");
				}
			}
			String ret = sbHaving.ToString();
			return ret;
		}

		private String buildGroupByClause(qfY<qfo> groupingColumnsCol) {
			// Grouping columns use attributeTxt in GROUP BY mode.
			JEM sbGroupBy = new JEM();
			if (groupingColumnsCol.O() > 0) {
				sbGroupBy.NY(" GROUP BY ");

				for (int i = 0; i < groupingColumnsCol.O();++i) {
					if (i > 0)
						sbGroupBy.NY(" , ");
					sbGroupBy.NY(attributeTxt(groupingColumnsCol.B(i), false));
				}
				sbGroupBy.NY(" ");
			}

			String ret = sbGroupBy.ToString();
			return ret;
		}


		private String buildOrderByClause(qfY<qaS> columnDescendsCol) {
			// Each key is written as its attribute or aggregate text followed by the direction's
			// ToString text.
			JEM sbOrderBy = new JEM();
			if (columnDescendsCol.O() > 0) {
				sbOrderBy.NY(" ORDER BY ");

				for (int i = 0; i < columnDescendsCol.O(); ++i) {
					if (i > 0)
						sbOrderBy.NY(" , ");
					sbOrderBy.NY(attributeTxt(columnDescendsCol.B(i).m(), true));
					sbOrderBy.NY(" ").NY(columnDescendsCol.B(i).p().ToString());
				}
				sbOrderBy.NY(" ");
			}

			String ret = sbOrderBy.ToString();
			return ret;
		}

		////////////////////////////////////////////////////////////////////
		// Fields
		////////////////////////////////////////////////////////////////////
		private String _restObjectName;
		private IJ _colCollection;
		private string _continueFilter;
		private int _batchSize;
		private IZ _diagnostics;
		/// <summary>
		/// SELECT attribute texts, parallel to columnAlias; rebuilt by buildSelect.
		/// </summary>
		private qCC<String> _workdayPostRefCols;
		private qCC<String> columnAlias;
		private MoU _promptHandler;

		public static string df = "yyyy-MM-dd";
		public static string dfdt = "yyyy-MM-dd HH:mm:ssZ";
	}
}
