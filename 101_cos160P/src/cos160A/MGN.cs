/*
 * Updates records through the data source in one of two modes, chosen by GU.n on the current
 * query. In single-row mode, a CT run fills cfh with column metadata. Each column with a value in
 * cfi then becomes a property or link entry on H, and cmd.KC runs with MXz. In batch mode, each
 * temporary-table row becomes one PATCH part of a multipart batch body, which is sent through MXC.
 * The per-row outcomes are then written into LastResultInfo. SN is the shared callback that fills
 * cfh for every KC run.
 */
using System;
using System.Data.Common;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.RegularExpressions;

namespace cos160A {
	internal class MGN : MGO /* UpdateAction */, Ca, Qz
	{
		  public void SW(MKX cmd) {
				Q(cmd);
				Update(cmd);
		  }

		  /// <summary>
		  /// Update method.
		  /// </summary>
		  /// <remarks>
		  /// Updates a single row, or all rows of a temporary table in one batch request.
		  /// </remarks>
		  /// <param name="cmd">The object representing the Update method.</param>
		  public void Update(MKX cmd) {
				MWs oClientBase = (MWs) cmd.hK("language.service");
				MTl oConnection = oClientBase.Wt("_connection");
				MTl oQuery = oClientBase.Wt("_query");

				// ETags are on unless the connection's useetags setting says otherwise, because
				// true is passed as the fallback.
				bool useETags = MEO.G(oConnection.GetAttr("useetags"), true);

				GU.KM sParseType = GU.n(oQuery);

				// Any parse type other than Batch takes the single-row path.
				if (sParseType != GU.KM.Batch) {
					 this.H.SetAttr("query:table", oQuery.GetAttr("table"));
					 this.H.SetAttr("connectionobject", oConnection.GetAttr("connectionobject"));

					 cfh.Clear();
					 // Through SN, this run leaves one metadata row per column in cfh. The loop
					 // below reads those rows as Maa.
					 cmd.KC(new CT(), this.H, this);

					 for (var i = 0; i < cfh.WA(); i++) {
						  var filter = (Maa) cfh.G(i);
						  // Entity name and schema namespace come only from the first column row.
						  // Both attributes must pass the MEO.Ms check, or neither is set.
						  if (i == 0 && !MEO.Ms(filter.R("entityname")) && !MEO.Ms(filter.R("schemanamespace"))) {
								this.H.SetAttr("entityname", filter.R("entityname"));
								this.H.SetAttr("schemanamespace", filter.R("schemanamespace"));
						  }

						  var propertyDataType = filter.R("other:datasourcedatatype");

						  // Without a data-source type, the type is derived from systemdatatype
						  // through MGO.U.
						  if (MEO.Ms(propertyDataType)) {
								propertyDataType = MGO.U(filter.R("systemdatatype"));
						  }

						  var propertyName = filter.R("other:int_columnname");

						  var isCollection = false;

						  if (!MEO.Ms(filter.R("other:iscollection"))) {
								isCollection = MEO.G(filter.R("other:iscollection"), false);
						  }

						  // Collection columns wrap their type. For example, Edm.String becomes
						  // #Collection(Edm.String).
						  if (isCollection) {
								propertyDataType = "#Collection(" + propertyDataType + ")";
						  }

						  var columnname = filter.R("columnname");

						  // Columns whose internal name starts with "MelmeTro." are never sent. Id
						  // and etag are dropped only when they have no internal name, so they
						  // fall back to the visible column name.
						  if (!MEO.Ms(propertyName) && propertyName.StartsWith("MelmeTro.")) {
								//skip MelmeTro. columns (for example: MelmeTro.Id)
								continue;
						  }
						  else if (MEO.Ms(propertyName)) {
								propertyName = columnname;

								// The names are lowercased before comparing, so Id, ID and id are
								// all treated the same.
								if (propertyName.ToLower().Equals("id") && cfj) {
									 continue;
								}
								else if (propertyName.ToLower().Equals("etag") && useETags) {
									 continue;
								}
						  }

						  // Columns for which cfi.Wr returns null are left out of the request
						  // entirely.
						  if (cfi.Wr(columnname) == null) {
								continue;
						  }

						  var isNavigationColumn = MEO.G(filter.R("other:isnavigation"), false);

						  if (isNavigationColumn) {
								//handle columns that are links to another entity

								var queryVer = new GU(cfi);
								var linkColumn = cfi.Wr(columnname);
								MTl[] parentRows = new MTl[1];

								//handle temp tables
								if (linkColumn.ToLower().IndexOf("#temp") > 0 || linkColumn.IndexOf('<') == 0 || linkColumn.IndexOf('[') == 0 || linkColumn.IndexOf('{') == 0) {
									 // A value containing #temp after its first character, or
									 // starting with <, [ or {, takes this branch. Examples are
									 // Orders#TEMP and [1,2]. The value is handed to queryVer.f,
									 // which returns the parent rows, and then to queryVer.R.
									 parentRows = queryVer.f(linkColumn, columnname, propertyName, true, true);
									 queryVer.R(linkColumn); //part of temp tables
								}
								else if (cfj) {
									 //value is the Id of the object to link to
									 var parentRow = cfi.Wh();
									 // Here exactly one parent row is used, and its id is set to
									 // the single link value.
									 parentRows[0] = parentRow;

									 if (linkColumn.ToLower().IndexOf("http://") != 0 && linkColumn.ToLower().IndexOf("https://") != 0) {
										  c(navigationColumns, columnname, filter.R("other:navigationentityset"), oConnection);
										  var navigationColumn = navigationColumns.s(columnname);

										  linkColumn = w(navigationColumn.GetAttr("other:datasourcedatatype"), linkColumn, Qr(oConnection), filter.R("other:navigationentityset"));
									 }

									 parentRow.SetAttr("id", linkColumn);
								}
								else {
									 // Without cfj, a plain value cannot link to an existing
									 // record, so the update stops with MFl.
									 throw new MFl("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
								}

								var isCollectionColumn = MEO.G(filter.R("naviscollection"), false);

								string contentType = b(oConnection, Qr(oConnection));

								// g gets the target entity set, the parent rows, the property name
								// and the content type. A non-empty result is stored on H under
								// link#.
								var link = g(filter.R("other:navigationentityset"),
									 cmd, parentRows, propertyName, isCollectionColumn, contentType, "  ");

								if (!MEO.Ms(link)) {
									 this.H.SetAttr("link#", link);
								}
						  }
						  else {
								// Plain columns add a name, value and type entry to H under the #
								// keys. The value is read from cfi by the visible column name.
								this.H.SetAttr("propertyname#", propertyName);
								this.H.SetAttr("propertyvalue#", cfi.Wr(filter.R("columnname")));
								this.H.SetAttr("propertytype#", propertyDataType);
						  }
					 }

					 this.H.SetAttr("entityset", oQuery.GetAttr("table"));
					 // entityset is assigned just before this line, so H already carries it when s
					 // computes the id.
					 this.H.SetAttr("id", s(false, this.H));
					 w(this.H);

					 cfh.Clear();
					 cmd.KC(new MXz(), this.H, this);

					 // When cfj is set and the MXz run returned a status row with a non-empty id,
					 // cfi's id value is written out through ot.
					 if (cfj && cfh.WA() > 0) { // Verify the Id column and update it.
						  var statusRow = (Maa) cfh.G(0);

						  if (!MEO.Ms(statusRow.R("id"))) {
								cfi.ot("id", cfi.Wr("id"));
						  }
					 }

					 k();
				}
				else {
					// Each request gets fresh GUIDs, so the outer batch boundary and the inner
					// changeset boundary are distinct strings.
					string guid = Guid.NewGuid().ToString();

					MUM sb = new MUM();

					sb.hC("--batch_" + guid + "\r\n");

					string guid2 = Guid.NewGuid().ToString();

					sb.hC("Content-Type: multipart/mixed; boundary=changeset_" + guid2 + "\r\n\r\n");

					string sqliteTempName = oQuery.GetAttr("TempSelectTable");
					string sTableName = oQuery.GetAttr("Table");

					if (sqliteTempName.Equals(""))
						throw MXG.T("Update", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);

					// Determine the request url.
					this.H.SetAttr("tablename", sTableName);
					this.H.SetAttr("connectionobject", MGM.Q(cmd));

					cfh.Clear();
					// The first row this run leaves in cfh supplies the tablename and tablehref
					// that the request addresses are built from. An empty result stops the update.
					cmd.KC(new Cy(), this.H, this);

					if (cfh.WA() == 0)
						throw MXG.T("Update", "Unable to find a table that matches {0}.", new object[] { cmd.Wr("tablename") });

					sTableName = ((Maa) cfh.G(0)).R("tablename");

					var href = ((Maa) cfh.G(0)).R("tablehref");

					// hrefTest is derived from href around :// and the next slash, and becomes the
					// Host header of every PATCH part.
					var hrefTest = MNl.J(href, href.IndexOf("://") + 3);
					if (hrefTest.IndexOf("/") > -1) {
						hrefTest = MNl.n(hrefTest, 0, hrefTest.IndexOf("/"));
					}

					MNK pkDataTypeMap = new MNK();
					MNK nameTypeMap = new MNK();

					double version = Qr(oConnection);

					var contentType = b(oConnection, version);

					MGW requestOptions = new MGW();

					// Initialize the maps
					f(sTableName, cmd, pkDataTypeMap, nameTypeMap, requestOptions);

					var utilityFunctions = new GU(cfi);

					MTl[] tempRows = utilityFunctions.U(sqliteTempName);

					Myp tempValues = new Myp();

					// With no temporary rows, the body holds only the opening headers and the
					// closing boundaries.
					if (tempRows.Length > 0) {
						// The column list is read once from the first row and reused for every
						// row's body.
						string[] tempColumns = tempRows[0].ListAttrs("*");

						for (var i = 0; i < tempRows.Length; i++) {
							MTl tempRow = tempRows[i];

							string etag = tempRow.GetAttr("etag");
							// F's result is the PATCH target of this row. When cfj is set, it is
							// also the Id kept for the result table.
							var escapedAddress = F(pkDataTypeMap, tempRow, href, version);

							sb.hC("--changeset_" + guid2 + "\r\n");

							// Add the appropriate headers to the request and piece it together with body
							sb.hC("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");

							// Content-ID counts parts from 1, so the third row gets Content-ID: 3.
							sb.hC("PATCH " + escapedAddress + " HTTP/1.1\r\nHost: " + hrefTest + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + contentType + "\r\nContent-ID: " + (i + 1) + "\r\n");

							if (contentType.Equals("application/atom+xml")) {
								sb.hC("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
							}
							else {
								sb.hC("accept: application/json\r\n");
							}

							// With ETags on, a row's etag makes the PATCH conditional. An empty
							// etag sends If-Match: *, which matches any current version.
							if (useETags) {
								if (!MEO.Ms(etag)) {
									sb.hC("If-Match: " + etag + "\r\n");
								}
								else {
									sb.hC("If-Match: *\r\n");
								}
							}

							sb.hC("\r\n");

							MNK tempSelectValues;

							// Keep the row values for the result table.
							if (cfj) {
								tempSelectValues = new MNK();

								tempSelectValues.Q("Id", escapedAddress);
								tempValues.Add(tempSelectValues);
							}
							else {
								// Without cfj, the kept values are this row's values for each
								// column named in nameTypeMap.
								tempSelectValues = new MNK();
								var tempEnumerator = nameTypeMap.c();

								while (tempEnumerator.WC()) {
									var entityKey = (string) tempEnumerator.WA();
									var columnName = (string) nameTypeMap.Q(entityKey);
									tempSelectValues.Q(columnName, tempRow.GetAttr(columnName));
								}

								tempValues.Add(tempSelectValues);
							}

							var jsonRequest = b(tempRows[i], contentType, version, requestOptions, pkDataTypeMap, nameTypeMap, tempColumns, "");

							// XML bodies get an XML declaration prepended, while other bodies are
							// added as built.
							if (!MEO.Ms(jsonRequest) && contentType.Contains("xml")) {
								jsonRequest = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + jsonRequest;
							}

							sb.hC(jsonRequest + "\r\n\r\n");
						}
					}

					// The changeset is closed before the batch, following the nesting of the
					// multipart body.
					sb.hC("--changeset_" + guid2 + "--\r\n\r\n");

					sb.hC("--batch_" + guid + "--\r\n");

					this.H.SetAttr("batchid", guid);
					this.H.SetAttr("postdata", sb.ToString());
					this.H.SetAttr("continueonerror", oConnection.GetAttr("continueonerror"));

					w(this.H);

					cfh.Clear();
					cmd.KC(new MXC(), this.H, this);

					// Create LastResultInfo for the batch request.
					utilityFunctions.Q("LastResultInfo");

					XE[] lastResultColumns = null;

					// With cfj, LastResultInfo has a single Id column of width 2000. Otherwise it
					// has one VARCHAR column of width 255 per nameTypeMap entry.
					if (cfj) {
						lastResultColumns = new XE[] { new XE("Id", "VARCHAR", 2000) };
					}
					else {
						lastResultColumns = new XE[nameTypeMap.x()];

						var tempEnumerator = nameTypeMap.c();

						var cn = 0;

						while (tempEnumerator.WC()) {
							var columnKey = (string) tempEnumerator.WA();

							lastResultColumns[cn++] = new XE((string) nameTypeMap.Q(columnKey), "VARCHAR", 255);
						}
					}

					var info = utilityFunctions.c(lastResultColumns);

					var data = new string[info.Length];

					int errorMessageIndex = -1;
					int errorDescriptionIndex = -1;

					// Determine the indexes needed to process the results properly
					for (int x = 0; x < info.Length; x++) {
						// data maps each result column to the key read from the kept values.
						// Status columns get an empty key, so the copy loop skips them. Despite
						// their names, errorMessageIndex marks the Success column and
						// errorDescriptionIndex marks ErrorMessage.
						if (info[x].n().Equals("Success")) {
							data[x] = "";
							errorMessageIndex = x; // keep track of the location of the success column
						}
						else if (info[x].n().Equals("ErrorStatusCode")) {
							data[x] = "";
						}
						else if (info[x].n().Equals("ErrorMessage")) {
							data[x] = "";
							errorDescriptionIndex = x; // keep track of the location of the error message column
						}
						else if (info[x].n().Equals("ErrorDescription")) {
							data[x] = "";
						}
						else if (cfj && info[x].n().Equals("Id")) {
							data[x] = "Id";
						}
						else if (nameTypeMap.ContainsValue(info[x].n())) {
							var keyEnum = nameTypeMap.c();

							while (keyEnum.WC()) {
								var columnKey = (string) keyEnum.WA();
								var value = (string) nameTypeMap.Q(columnKey);
								if (value.Equals(info[x].n())) {
									data[x] = value;
									break;
								}
							}
						}
					}

					// Only as many result rows are written as both the responses and the kept
					// values can fill. For example, 5 responses for 4 rows give 4 result rows.
					int i2 = cfh.WA() > tempValues.WA() ? tempValues.WA() : cfh.WA();

					// Need to populate the results correctly.
					for (int x = 0; x < i2; x++) {
						var resultValues = (MNK) tempValues.G(x);
						var relStatus = (Maa) cfh.H(x);
						var update = new string[info.Length];

						// Fill the basic columns from the temporary values.
						for (var i = 0; i < data.Length; i++) {
							if (MEO.Ms(data[i]))
								continue;

							update[i] = (string) resultValues.Q(data[i]);
						}

						// Fill the error description and message columns as appropriate.
						var errorMessage = relStatus.R("error_message");
						if (errorMessageIndex > -1)
							update[errorMessageIndex] = MEO.Ms(errorMessage) ? "True" : "False";
						if (errorDescriptionIndex > -1)
							update[errorDescriptionIndex] = errorMessage;

						utilityFunctions.U("LastResultInfo", info, update);
					}

					utilityFunctions.Q(sqliteTempName);
				}
		  }

		  public string VX() {
				MUM sb = new MUM();
				sb.hC("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
				sb.hC("<input name='*'               desc='Inputs may vary for various operations.' />");
				sb.hC("<output name='id'             desc='Id of the returned entity.' />");
				sb.hC("<output name='*'              desc='Entities may be returned with many values.' />");
				sb.hC("</rsb:info>");

				var results = sb.ToString();
			 	return results;
		  }

		  /// <summary>
		  /// Callback for the Update method.
		  /// </summary>
		  /// <remarks>
		  /// Collects the rows returned by the data source.
		  /// </remarks>
		  /// <param name="cmdRow">The returned row.</param>
		  public void SN(MTl cmdRow) {
				// Each callback row is converted through MTz.w and appended to cfh. Every KC run
				// in Update clears cfh first, so cfh holds only that run's rows.
				var responseLocation = ((MTz) (object) cmdRow).w();

				cfh.Add(responseLocation);
		  }

		  /// <summary>
		  /// Navigation column metadata is kept here on the instance. It is passed to c and then
		  /// looked up by column name, and it stays filled across the columns of one update.
		  /// </summary>
		  internal MNa<string, MTl> navigationColumns = new MNa<string, MTl>();
	}
}
