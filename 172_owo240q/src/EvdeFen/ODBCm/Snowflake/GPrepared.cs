/*
 * Builds the SQL text and positional parameter type and value pairs for a prepared Snowflake
 * statement, then hands them to the context. cS first calls the inherited Initialize, which fills
 * the shared props, context, query and connection fields that ExecuteShowParserAPI then reads.
 * Insert, update and call queries each store a "sqltext" plus indexed "parametertype" and
 * "parametervalue" entries; when executingResendQuery is set, the raw query text is used instead.
 * Failures other than Ad are wrapped in an Ad "CoreException".
 */
using System;

namespace EvdeFen.ODBCm.Snowflake
{
		internal class GPrepared : ODBCCommon, mI, CB {
		public string PB() {
			string retVal = null;
			return retVal;
		}

		public void cS(VTd context) {
			Initialize(context);
			try {
				ExecuteShowParserAPI();
			} catch (Ad e) {
				throw e;
			} catch (Exception ex) {
				throw new Ad("CoreException", IF.nW(ex), ex);
			}
		}

		public void PA(VWX props) {
			context.Ef();
		}

		private void ExecuteShowParserAPI()
		{
			XLm newQuery = null;
			XdL type = query.q();
			if (type == XdL.QT_UPDATE) {
				newQuery = query.aX();
			} else if (type == XdL.QT_INSERT) {
				newQuery = query.aw();
			}
			if (executingResendQuery) {
				props.nT("sqltext", IF.Ug(query.o(), false));
			} else {
				try {
					GLE visitor = new GLE();
					if (type == XdL.QT_INSERT) {
						GpN sst = new GpN(visitor);
						visitor.D(sst);
						visitor.jv(GLU.cyf);
						props.nT("sqltext", IF.Ug(visitor.jI(query.a()), false));
						GetPrepareResultSetMetaInfo(newQuery);
					} else if (type == XdL.QT_UPDATE) {
						visitor.jv(GLU.cyf);
						props.nT("sqltext", IF.Ug(visitor.jI(query.a()), false));
					    XpG<XdY> fields = newQuery.I();
						XpG<XdY> cols = fields;
						GetPrepareResultSetMetaInfo(props, cols);
					} else if (type == XdL.QT_CALL) {
						string call = GetSFCall(query.o());
						XjI p = XjI.g(call);
						props.nT("sqltext", IF.Ug(visitor.jI(p.a()), false));
					}
				} catch (Exception e) {
					throw new Ad("CoreException", IF.nW(e), e);
				}
			}
			context.fY(new GjL(), props, this);
		}

		private String GetSFCall(string call) {
			Xjm tableName = XTA.r(new XjR(call));
			XBR fieldList = FY.j(this.connection, tableName.p(), tableName.I(), tableName.b());
			VCR sinkType = new VCR();
			VCR query = new VCR();
			query.AT("CALL ").AT(call).AT("(");
			// pCount advances only for kept parameters, so indexes stay dense: with parameter
			// kinds 1, 4, 2 the entries land at 0 and 1, and the text ends in "(?, ?)".
			int pCount = 0;
            for(int i = 0; i < fieldList.k(); i++) {
				XsY f = ((QL<XsY>)fieldList).x(i);
                int val = f.C();
				// Parameter is NOT an IN parameter
				if (val != 1 && val != 2) {
					continue;
				}
				if (sinkType.F() > 0) {
					sinkType.AT(", ");
				}
				sinkType.AT("?");
				string type = GetSfType(f.r());
				string value = context.HY(f.N());
				props.fT("parametertype", type, pCount);
				props.fT("parametervalue", value, pCount);
				pCount++;
			}
			query.AT(sinkType).AT(")");			
			String data = query.ToString();
			return data;
		}

		/// <summary>
		/// Gives every select item an entry, unlike the inherited overload that skips non-XdI
		/// values, and stores GetString's result without passing it through IF.Ug.
		/// </summary>
		private void GetPrepareResultSetMetaInfo(XLm query) {
			XpG<XpY> cols = query.dO();
			int ordinal = 0;
			for (int i = 0; i < cols.o(); i++) {
				XpY item = cols.b(i);
				XdI xdi = item.dJ().dT();
				string type = GetSfType(xdi.t());
				string val = GetString(xdi, type);
				props.fT("parametertype", type, ordinal);
				props.fT("parametervalue", val, ordinal);
				ordinal++;
			}
		}
	}
}
