/*
 * Sends a RemoveAssociation request for a navigation property. Wf runs D and then q. q needs both
 * pY.Q and pY.d to be allowed. It finds the source table's key type and the navigation column
 * matching tonavigationproperty, then the referenced table's key type. It writes the version,
 * source and destination settings into N and passes the request on through IH with a QpF.
 */
using System;

namespace belmelia
{
	internal class QpI : QFF, Yl, zY
	{
		public string WI()
		{
			string result = "";
			return result;
		}

		public void Wf(QQU request)
		{
			D(request);
			q(request);
		}

		public void q(QQU request)
		{
			bool canRemove = dsu.qU(pY.Q);
			bool canModify = dsu.qU(pY.d);
			if (!canRemove || !canModify)
			{
				throw GT.k("RemoveAssociation", "The provider does not allow the \"{0}\" operation.", new object[]
				{
					"RemoveAssociation"
				});
			}
			string fromTable = dsn.OO("fromtable");
			vvU[] columns = ez.n(dsu, fromTable);
			string fromKeyType = "";
			string toKeyType = "";
			string refTable = "";
			string navProperty = request.OO("tonavigationproperty");
			bool isCollection = false;
			// A key column sets fromKeyType, and a navigation column whose internal name matches
			// sets refTable and isCollection. In both cases the last match wins.
			for (int i = 0; i < columns.Length; i++)
			{
				if (columns[i].G())
				{
					fromKeyType = columns[i].dE("other:internaldatatype");
				}
				else if (rH.DF(columns[i].dE("other:isnavigation"), false) && rH.Dm(columns[i].dE("other:internalcolumnname"), navProperty))
				{
					refTable = columns[i].dE("other:navgationreftable");
					isCollection = rH.DF(columns[i].dE("other:naviscollection"), false);
				}
			}
			// Throws error 500 when no navigation column matched the requested property.
			if (rH.Le(refTable))
			{
				throw new OW("500", "Unable to remove an association on [" + navProperty + "]. Could not identify a matching EntitySet to reference the existing entity from.");
			}
			if (rH.Le(dso))
			{
				dso = N.BI("url");
			}
			string refTableUrl = QFF.G(dso, refTable, request, M);
			string fromTableUrl = QFF.G(dso, fromTable, request, M);
			if (!rH.Le(refTable))
			{
				columns = ez.n(dsu, refTable);
				// Only the first key column of the referenced table supplies toKeyType.
				for (int i = 0; i < columns.Length; i++)
				{
					if (columns[i].G())
					{
						toKeyType = columns[i].dE("other:internaldatatype");
						break;
					}
				}
			}
			// convertdatetimetogmt wins when true; otherwise ConvertToGMT decides.
			bool convertToGmt = dsu.TC("convertdatetimetogmt", false) ? dsu.TC("convertdatetimetogmt", false) : dsu.TC("ConvertToGMT", false);
			double odataVersion = e();
			// Commas become dots, so a culture that formats 4 point 0 as "4,0" still sends "4.0".
			N.gx("odataversion", (e() + "").Replace(',', '.'));
			r(N, ez.G(request, fromTable, false));
			// UrlId, when given, replaces the source URL built from the table URL and the
			// formatted fromid.
			if (!rH.Le(request.OO("UrlId")))
			{
				N.gx("sourceid", request.OO("UrlId"));
			}
			else
			{
				N.gx("sourceid", fromTableUrl + "(" + B(fromKeyType, request.OO("fromid"), odataVersion, "", convertToGmt, F(), X(), L(), "", true) + ")/");
			}
			N.gx("destinationentityset", navProperty);
			// ToUrlId wins. Otherwise a collection uses navProperty(key) before version 4 and
			// refTableUrl(key)/ from version 4 on, and a single entity uses navProperty up to
			// version 3. A single entity above version 3 gets no destinationid.
			if (!rH.Le(request.OO("ToUrlId")))
			{
				N.gx("destinationid", request.OO("ToUrlId"));
			}
			else if (isCollection && odataVersion < 4.0)
			{
				N.gx("destinationid", navProperty + "(" + B(toKeyType, request.OO("toid"), odataVersion, "", convertToGmt, F(), X(), L(), "", true) + ")");
			}
			else if (isCollection && odataVersion >= 4.0)
			{
				N.gx("destinationid", refTableUrl + "(" + B(toKeyType, request.OO("toid"), odataVersion, "", convertToGmt, F(), X(), L(), "", true) + ")/");
			}
			else if (!isCollection && odataVersion <= 3.0)
			{
				N.gx("destinationid", navProperty);
			}
			Hzr queryInfo = (Hzr)request.Ox("query");
			bool isQuery = queryInfo != null && queryInfo.c();
			// A query request passes no callback and is marked successful right away; otherwise
			// this object's Nf is the callback.
			request.IH(new QpF(), N, isQuery ? null : this);
			if (isQuery)
			{
				request.gC("Success", "true");
				request.mW();
			}
		}

		public string B(string dataType, string value, double odataVersion, string format, bool convertToGmt, string dateFormat, string dateTimeFormat, string timeFormat, string prefix, bool quoteStrings)
		{
			string result = Qzl.F(dataType, value, odataVersion, format, convertToGmt, dateFormat, dateTimeFormat, timeFormat, prefix, quoteStrings);
			return result;
		}

		public void Nf(QdM response)
		{
			dsn.mW();
		}

		/// <summary>
		/// Passed to QFF.G when both table URLs are built.
		/// </summary>
		protected internal bool M = false;
	}
}
