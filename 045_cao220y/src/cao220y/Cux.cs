using System;
using System.Text;
using cx4x0d7;
using cuu2d0;

namespace cao220y
{
	internal class Cux : CuD, tGa
	{
		internal sxa<string, DQi> X = new sxa<string, DQi>();
		
		protected internal string N = "";
		protected internal string b = "";
		protected internal string F = "";
		
		#region Inherited Methods

		public string bz()
		{
			string result = "";

			return result;
		}

		public void bG(sns context)
		{
			k(context);
			W(context);
		}
		#endregion

		public void W(sns context)
		{
			DiB query = (DiB)context.Us("query");

			if (query.x() != null && query.x().i() == null)
			{
				try
				{
					if (!tEv.Un(d.sn("UpdateHTTPMethod")))
					{
						q.eG("httpmethod",d.sn("UpdateHTTPMethod"));
					}
					else if (!tEv.Un(F))
					{
						q.eG("",F);
					}

					//a ODataEntity holds the OData entity metadata for an update operation
					Cxz entity = new Cxz();

					j(context, X, entity, b, "", N, "update", query.x().yG());

				}
				catch (tmi t)
				{
					if (tEv.tM(t).Contains("Resource not found for the segment") ||
					    tEv.tM(t).Contains("The specified entity does not exist.") ||
					    tEv.tM(t).Contains("Resource could not be discovered.") ||
					    tEv.tM(t).Contains("Id is malformed.")
					)
					{
						//throw a DCO exception if the entity doesn't exist
						throw new DCO(tEv.tM(t));
					} 
					throw; //otherwise, rethrow the EvdeFenException
				}
			}
			else
			{
				UpdateBatch(context);
			}
		}


		#region Private Methods

		private void UpdateBatch(sns context)
		{
			q.eG("useidurl",fem+"");
			DiB query = (DiB)context.Us("query");

			bool testMode = !tEv.Un(d.sn("HTTPTestFile"));
			string batchId = (testMode ? "guid" : tEv.D());

			Clx body = new Clx();
			if (c) body.mp("--batch_").mp(batchId).mp("\r\n");

			string changesetId = (testMode ? "guid" : tEv.D());
			if (c) body.mp("Content-Type: multipart/mixed; boundary=changeset_").mp(changesetId).mp("\r\n\r\n");


			//a ODataEntity holds the OData entity metadata for an update operation
			DWQ entity = y(d,context,q, query.R().Kl().M(), query.R().N(), true);

			//we use the singleton type to find the URL needed for this singleton
			string singletonQuery = query.x().i().Kl().J();

			//get the type of object and the server name (for the HTTP Host: header)
			string tableType = entity.Y();
			string tableHref = entity.cl("other:TableHref");
			string host = Clm.F(tableHref, tableHref.IndexOf("://") + 3);
			if (host.Contains("/"))
			{
				host = Clm.R(host, 0, host.IndexOf("/"));
			}

			double serverVersion = D(); //server version
			string contentType = g(entity); //get accept format for the HTTP request
			
			//a map of columns (from the odataentitymetadata in the insert markup)
			sxa<string, CjW> columns = new sxa<string, CjW>();
			
			//a map of the column metadata for the complex type columns defined in the odataentitymetadata
			sxa<string, string> complexColumns = new sxa<string, string>();
			
			//a count of number of complex type attributes for the column position in the results
			Cxm complexCount = new Cxm();

			//parse the OData metadata for this table to get the Columns and ComplexTypePropertyDescriptions
			C(tableType, context, columns, complexColumns, complexCount);

			tym connection = d.ez();
			tyC results = null;
			tys parameters = null;
			try
			{
				//execute a query to see which records exist for the updatekeycolumn value(s)
				results = connection.A(new DBp(singletonQuery));
				
				//add the known input columns to the parameter columns
				parameters = new tys(results, query.x().i().Kz(), query.x().Kz(), query.x().Kl(),(tOu)d);
			}
			catch (Exception ex)
			{
				throw new tEt(Cth.M(ex));
			}

			szk keys = new szk();

			if (tEv.Un(F))
			{
				F = (D() >= 3 ? "PATCH" : "PUT");
			}

			if (!tEv.Un(d.sn("UpdateHTTPMethod")))
			{
				F = tEv.nV(d.sn("UpdateHTTPMethod"));
			}
			
			int etagColumn = -1; //etag column
			if (results.bs() > 0)
			{
				for (int row = 0; results.bd(); row++)
				{
					if (row == 0 && results.Qr("etag") > -1)
					{
						etagColumn = results.Qr("etag"); //etag column
					}
					
					//get the etag from the etag column
					string etag = "";
					if (etagColumn > -1)
						etag = results.Qc(etagColumn);
					etag = nW(etag);
					
					sQO rowItem = CuD.D(fej, results, parameters);

					string entityUrl = u(columns, entity, D(), false, rowItem, "");

					if (!c)
					{
						changesetId = (testMode ? "guid_" + (row + 1) : tEv.D());
						body.mp("--batch_").mp(batchId).mp("\r\n");
						body.mp("Content-Type: multipart/mixed; boundary=changeset_").mp(changesetId).mp("\r\n\r\n");
					}

					body.mp("--changeset_").mp(changesetId).mp("\r\n");
					body.mp("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
					body.mp(F).mp(" ").mp(entityUrl).mp(x()).mp(" HTTP/1.1\r\nHost: ").mp(host).mp("\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: ").mp(contentType).mp("\r\nContent-ID: ").mp((row + 1)).mp("\r\n");
					if (fev)
					{
						body.mp("Cookie: ").mp(d.sn("_sapcookie")).mp("\r\n");
						body.mp("X-CSRF-Token: ").mp(d.sn("")).mp("\r\n");
					}

					if (contentType.Equals("application/atom+xml"))
					{
						body.mp("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
					}
					else
					{
						body.mp("accept: application/json\r\n");
					}

					if (n)
					{
						body.mp(!tEv.Un(etag) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n");
					}

					if (fem)
					{
						szW key = new szW();
						if (entityUrl != null)
						{
							key.S("Id", entityUrl);
						}
						keys.Add(key);
					}
					else
					{
						szW key = new szW();
						szy names = complexColumns.Y();
						for (; names.aU(); )
						{
							string name = (string)names.at();
							string columnName = complexColumns.v(name);

							if (results.Qr(columnName.ToLower()) > -1)
							{
								string columnValue = results.Qc(results.Qr(columnName.ToLower()));
								if (columnValue != null)	
									key.S(columnName, columnValue);
							}
						}
						keys.Add(key);
					}

					string payload = f(results, contentType, serverVersion, complexCount, columns, complexColumns, parameters, "", "update");
					if (!tEv.Un(payload) && contentType.Contains("xml"))
					{
						payload = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + payload;
					}

					body.mp("Content-Length: ").mp(tEv.tw(payload).Length).mp("\r\n").mp("\r\n").mp(payload).mp("\r\n\r\n");

					if (!c) body.mp("--changeset_").mp(changesetId).mp("--\r\n\r\n");
				}
			
				for (int column = 0; column < parameters.L.Length; column++)
				{
					string value = results.Qc(parameters.B[column]);
					if (value != null &&
					    value.ToLower().IndexOf("#temp") > 0
					)
					{
						try
						{
							Dph.i(d.ez(), value);
						}
						catch (Exception fe)
						{
							throw new tEt(fe);
						}
					}
				}
			}

			if (c) body.mp("--changeset_").mp(changesetId).mp("--\r\n\r\n");
			body.mp("--batch_").mp(batchId).mp("--\r\n");

			q.eG("", batchId);
			q.eG("postdata", body.ToString());
			q.eG("continueonerror", (c ?  d.sn("ContinueOnError") : "true"));
			o(q);
			q.eG("parentType", "Singleton");
			var responses = context.sX(new Cxv(), q);

			F(context, connection,complexColumns, responses,fem, keys);
		}
		#endregion
	}
}
