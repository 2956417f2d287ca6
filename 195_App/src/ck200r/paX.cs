/*
 * Lists the tables a connection exposes, reading keyspaces from the N1QL system catalog or
 * datasets from the Analytics Metadata catalog, and reports each one as a row passed through J.GX
 * and closed with J.DT. IB reads the settings, stores the separators and flags in fields, and then
 * picks ListCollections or ListDatasets. For each base table, those methods may call
 * AddChildTables, AddDocTypeTables or AddInferredTables to add flavor and child tables under the
 * same name prefix. Every query is issued by setting "mode" and "query" on the shared K and then
 * passing K to J.GK. Each call therefore overwrites what the previous call set.
 */
using System;
using System.Collections.Generic;

namespace ck200r {
		/// <summary>
		/// The string and bool fields stay at their defaults when TableSupport is "None", because
		/// IB returns before it assigns them.
		/// </summary>
		internal class paX : ppK, nf { // PhysicalTableDiscovery
				private string dataverseSeparator, flavorSeparator, childSeparator, dataverse;
				private bool isN1ql, fullSupport;
				private string baseCatalog, baseSchema;
		
				/// <summary>
				/// Always returns the empty string.
				/// </summary>
				public string IY() {
						string t = "";
		
						return t;
				}
				// AttachSchemaName
				// =========================
				private void AttachBaseNames() {	
						// Called before every J.DT, so each emitted row carries the catalog and
						// schema that IB read from the connection.
						J.GX("BaseCatalogName", baseCatalog);
						J.GX("BaseSchemaName", baseSchema);
				}
				
				// View,Table rows
				// =========================		
				private string FlavorDescription(string parent, string flavor) {	
						return String.Concat("A flavor table of ", parent, " with the flavor ", pfC.h(flavor));
				}
		
				private string ChildDescription(string parent, string path, string flavor) {	
						// The string passed as flavor comes from the same condition text that
						// decides the table name, so the name and the description agree on whether
						// a flavor is present.
						return String.IsNullOrEmpty(flavor) ?
									 String.Concat("A child table of ", parent, " at the path ", path) :
									 String.Concat("A child table of ", parent, " with the flavor ", pfC.h(flavor), " at the path ", path);
				}
				
				//  Child Tables
				// =========================			
				private void AddChildTables(string bucket, string scope, string collection, string condition, string flavorName) {
						// In the Analytics branch, the bucket-based prefix is used only when
						// Vb.hA(dataverse) holds; otherwise the prefix is the collection name
						// alone.
						bool useFullName = !isN1ql && Vb.hA(dataverse);
						string prefix = useFullName || isN1ql ?
											bucket + (Vb.hA(scope) ? "" : dataverseSeparator + scope) + (Vb.hA(collection) ? "" : dataverseSeparator + collection) :
											collection;
		
						RJI query = new RJI();
						// The selected alias is the collection when one is given and the bucket
						// otherwise. With bucket "b", scope "s" and collection "c", the query
						// reads SELECT `c`.* FROM `b`.`s`.`c`, assuming ppK.W adds backquotes.
						query.DA("SELECT ").DA(Vb.hA(collection) ? ppK.W(bucket) : ppK.W(collection)).DA(".* FROM ").DA(ppK.W(bucket));
						if (!Vb.hA(scope)) query.DA(".").DA(ppK.W(scope));
						if (!Vb.hA(collection)) query.DA(".").DA(ppK.W(collection));
						if (!Vb.hA(condition)) query.DA(" WHERE ").DA(condition);
						// RowScanDepth from K caps how many documents are scanned for child paths.
						query.DA(" LIMIT ").DA(K.ET("RowScanDepth"));
		
						K.SE("mode", "child_tables");
						K.SE("query", query.ToString());
				
						pfu reader = new pfu();
						RIJ[] rows = J.GK(reader, K);
		
						// ChildPathComparer orders the rows by their path value, so child tables
						// come out in path order.
						Vb.oS(rows, new ChildPathComparer());
		
						foreach (RIJ row in rows) {
								string path = row.ET(ppK.dfx),
											 childDetail = row.ET(ppK.dfw),
											 childFlag = row.ET(ppK.T),
											 tableName = "";
		
								// With prefix "b.s.c", childSeparator "_" and path "items", the
								// name is "b.s.c_items". When a flavor applies, with
								// flavorSeparator "." and flavorName "t1", it becomes
								// "b.s.c.t1_items".
								if (Vb.hA(condition))	    tableName = prefix + childSeparator + path;
								else				        tableName = prefix + flavorSeparator + flavorName + childSeparator + path;
		
								J.GX("TableName", tableName);
								J.GX("TableType", isN1ql ? "TABLE" : "VIEW");
								J.GX("Description", ChildDescription(prefix, path, condition));
								J.GX(ppK.dfv, bucket);
								J.GX(ppK.dga, Vb.Ue(scope, ""));
								J.GX(ppK.dgb, Vb.Ue(collection, ""));
								// The condition is stored through pfC.n, while the description
								// above uses the raw condition.
								J.GX(ppK.l, pfC.n(condition));
								J.GX(ppK.D, flavorName);
								J.GX(ppK.dfx, path);
								J.GX(ppK.dfw, childDetail);
								J.GX(ppK.T, childFlag);
								J.GX(ppK.j, "false");
								AttachBaseNames();
								J.DT();
						}
				}	
		
				//  Schema Detection
				// =========================
				private RRC<string, FlavorSchema> GroupBySchema(RIJ[] rows) {
						// Groups rows by their ppK.D flavor name. The condition kept for a name
						// comes from the first row seen under that name, whether or not that row
						// is a schema row.
						RRC<string, FlavorSchema> schemas = new RRC<string, FlavorSchema>();
		
						for (int k = 0; k < rows.Length; ++k) {
								RIJ row = rows[k];
								string name = row.ET(ppK.D);
		
								// A schema row only registers its flavor; a later schema row with
								// the same name is ignored. Non-schema rows are collected as that
								// flavor's child rows.
								if (Vb.UM(row.ET("@isschema"), false)) {
										if (!schemas.ContainsKey(name))
												schemas.L(name, new FlavorSchema(row.ET(ppK.l), name));
								} else {
										FlavorSchema schema = schemas.ContainsKey(name) ? schemas.e(name) : new FlavorSchema(row.ET(ppK.l), name);
										schema.Rows.Add(row);
										if (!schemas.ContainsKey(name))
												schemas.L(name, schema);
								}
						}
			
						return schemas;
				}
		
				private void AddInferredTables(string bucket, string scope, string collection) {
						K.SE("bucket", bucket);
						K.SE("scope", scope);
						K.SE("collection", collection);
						// A single read with both modes returns schema rows and child rows
						// together, and GroupBySchema then separates them.
						K.SE("mode", "schema,child_tables");
		
						pfJ reader = new pfJ();
						RIJ[] rows = J.GK(reader, K);
		
						RRC<string, FlavorSchema> schemas = GroupBySchema(rows);
		
						string prefix = bucket + (Vb.hA(scope) ? "" : dataverseSeparator + scope) + (Vb.hA(collection) ? "" : dataverseSeparator + collection);
		
						foreach (string name in Vb.hh(schemas)) {
								// Rows with an empty flavor name are grouped but never emitted as
								// tables.
								if (name.Equals(""))  continue;
		
								FlavorSchema schema = schemas.e(name);
		
								J.GX("TableName", prefix + flavorSeparator + schema.Name);
								J.GX("TableType", isN1ql ? "TABLE" : "VIEW");
								J.GX("Description", FlavorDescription(prefix, schema.Condition));
								J.GX(ppK.dfv, bucket);
								J.GX(ppK.dga, Vb.Ue(scope, ""));
								J.GX(ppK.dgb, Vb.Ue(collection, ""));
								J.GX(ppK.l, schema.Condition);
								J.GX(ppK.D, schema.Name);
								J.GX(ppK.dfx, "");
								J.GX(ppK.dfw, "");
								J.GX(ppK.T, "false");
								J.GX(ppK.j, "false");
								AttachBaseNames();
								J.DT();
		
								// Only with TableSupport "Full" does each flavor's collected child
								// rows become child tables named prefix, flavor, childSeparator,
								// path.
								if (fullSupport) {
										RJh<RIJ> children = schema.Rows.b();
										try {
												while (children.MoveNext()) {
														RIJ row = children.Current;
														string path = row.ET(ppK.dfx),
																	 childDetail = row.ET(ppK.dfw),
																	 childFlag = row.ET(ppK.T);
		
														J.GX("TableName", prefix + flavorSeparator + schema.Name + childSeparator + path);
														J.GX("TableType", isN1ql ? "TABLE" : "VIEW");
														J.GX("Description", ChildDescription(prefix, path, schema.Condition));
														J.GX(ppK.dfv, bucket);
														J.GX(ppK.dga, Vb.Ue(scope, ""));
														J.GX(ppK.dgb, Vb.Ue(collection, ""));
														J.GX(ppK.l, schema.Condition);
														J.GX(ppK.D, schema.Name);
														J.GX(ppK.dfx, path);
														J.GX(ppK.dfw, childDetail);
														J.GX(ppK.T, childFlag);
														J.GX(ppK.j, "false");
														AttachBaseNames();
														J.DT();
												}
										} finally {
												// The enumerator is disposed in finally, so it is
												// released even when emitting a row throws.
												if (children != null) ((IDisposable) children).Dispose();
										}
								}
						}
				}		
		
				//  DocType Detection
				// =========================
				private void AddDocTypeTables(string bucket, string scope, string collection) {
						ppy reader = new ppy();
		
						K.SE("bucket", bucket);
						K.SE("scope", scope);
						K.SE("collection", collection);
		
						RIJ[] rows = J.GK(reader, K);		
		
						// The prefix always starts with the bucket and adds scope and collection
						// only when they are present. For bucket "b" with no scope or collection,
						// the prefix is just "b".
						string prefix = bucket + (Vb.hA(scope) ? "" : dataverseSeparator + scope) + (Vb.hA(collection) ? "" : dataverseSeparator + collection);
		
						foreach (RIJ row in rows) {
								string name = row.ET(ppK.D),
											 flavor = row.ET(ppK.l);
		
								J.GX("TableName", prefix + flavorSeparator + name);
								J.GX("TableType", isN1ql ? "TABLE" : "VIEW");
								J.GX("Description", FlavorDescription(prefix, flavor));
								J.GX(ppK.dfv, bucket);
								J.GX(ppK.dga, Vb.Ue(scope, ""));
								J.GX(ppK.dgb, Vb.Ue(collection, ""));
								J.GX(ppK.l, row.ET(ppK.l));
								J.GX(ppK.D, name);
								J.GX(ppK.dfx, "");
								J.GX(ppK.dfw, "");
								J.GX(ppK.T, "false");
								J.GX(ppK.j, "false");
								AttachBaseNames();
								J.DT();
		
								// The flavor condition goes through pfC.h and becomes the WHERE
								// clause of the child query, so child paths are searched only
								// within documents of this type.
								if (fullSupport)	 AddChildTables(bucket, scope, collection, pfC.h(flavor), name);
						}
				}
		
				//  Table listing with scopes and collections
				private void ListCollections() {
						string bucketColumn = null, query, scopeColumn = null, collectionColumn = null, detection, typeColumn = null;
				
						if (isN1ql)	 {
								query = "SELECT `bucket`, `scope`, name FROM system:keyspaces";
				
								bucketColumn = "bucket";
								scopeColumn = "scope";
								collectionColumn = "name";
				
								detection = K.ET("TypeDetectionScheme");
								// Any value other than "infer" or "doctype" becomes "none".
								if (detection.Equals("infer"))			detection = "infer";
								else  if (detection.Equals("doctype"))	detection = "doctype";
								else 							detection = "none";
						} else {
								query = "SELECT DatasetName, DataverseName, DatasetType FROM Metadata.`Dataset`";
				
								string[] parts = ppK.Dx(dataverse);
								// When ppK.Dx returns parts, only that dataverse is listed;
								// otherwise every dataverse except Metadata is listed.
								if (parts != null) query += " WHERE DataverseName = " + Vb.pd(ppK.DP(parts));
								else 			query += " WHERE DataverseName != \"Metadata\"";
				
								bucketColumn = "dataversename";
								collectionColumn = "datasetname";
								typeColumn = "datasettype";
				
								detection = "none";
						}
						K.SE("mode", "data");
						K.SE("query", query);
		
						pfu reader = new pfu();
						RIJ[] rows = J.GK(reader, K);
						
						// An empty catalog result stops the listing with an error rather than
						// returning no tables.
						if (rows.Length == 0) throw new fD("Couchbase", "Could not find any tables, please check your authentication");
						
						for (int k = 0; k < rows.Length; ++k) {
								string bucket = rows[k].ET(bucketColumn), collection = rows[k].ET(collectionColumn), scope = null;
								if (scopeColumn != null)  scope = rows[k].ET(scopeColumn);
				
								// When Vb.hA(bucket) holds, the keyspace row is taken as a
								// bucket-level keyspace: its name becomes the bucket, and scope
								// and collection are cleared.
								if (isN1ql && Vb.hA(bucket)) {
										bucket = collection; scope = null; collection = null;
								}
				
								string tableName = "";
				
								if (isN1ql) {
										if (Vb.hA(collection))	tableName = bucket;
										else 			tableName = bucket + dataverseSeparator + scope + dataverseSeparator + collection;
								} else {
										// The first element of ppK.De's result becomes the bucket,
										// and a second element, if present, becomes the scope.
										string[] parts = ppK.De(bucket);
										bucket = parts[0];
										scope = parts.Length > 1 ? parts[1] : null;
				
										// A collection "c" in dataverse parts ["b","s"] with
										// separator "." is named "b.s.c". When Vb.hA(dataverse)
										// does not hold, the name is just "c".
										if (!Vb.hA(dataverse))	tableName = collection;
										else if (parts.Length == 1) 	tableName = bucket + dataverseSeparator + collection;
										else 						tableName = bucket + dataverseSeparator + scope + dataverseSeparator + collection;
								}
								J.GX("TableName", tableName);
				
								bool external = false;
								// Only Analytics rows have a type column, so N1QL tables are never
								// marked external.
								if (typeColumn != null) external = Vb.UN("EXTERNAL", rows[k].ET(typeColumn));
				
								J.GX("TableType", isN1ql ? "TABLE" : "VIEW");
								J.GX("Description", external ? RemoteDescription : LocalDescription);
								J.GX(ppK.dfv, bucket);
								J.GX(ppK.dga, Vb.Ue(scope, ""));
								J.GX(ppK.dgb, Vb.Ue(collection, ""));
								J.GX(ppK.l, "");
								J.GX(ppK.D, "");
								J.GX(ppK.dfx, "");
								J.GX(ppK.dfw, "");
								J.GX(ppK.T, "false");
								J.GX(ppK.j, external ? "true" : "false");
								AttachBaseNames();
								J.DT();
				
								//  Detect child tables for the collection
								if (!external && fullSupport) {
										// Failures in child detection are swallowed per
										// collection, so one collection that can't be scanned does
										// not stop the listing.
										try {   AddChildTables(bucket, scope, collection, "", "");    } catch (Exception) {}
								}
				
								//  Detect other tables per document type
								if (detection.Equals("doctype")) {
										// Doctype failures are swallowed, but AddInferredTables
										// below is not wrapped, so an error there ends the whole
										// listing.
										try {   AddDocTypeTables(bucket, scope, collection);   } catch (Exception) {}
								//  Detect other tables per row
								} else  if (detection.Equals("infer"))
										AddInferredTables(bucket, scope, collection);
						}
				}
				// Table listing per keyspace or dataset
				private void ListDatasets() {
						string nameColumn = null, query, dataverseColumn = null, typeColumn = null, detection;
		
						if (isN1ql) {
								query = "SELECT name FROM system:keyspaces";
		
								nameColumn = "name";			
				
								detection = K.ET("TypeDetectionScheme");
								if (detection.Equals("infer"))			detection = "infer";
								else  if (detection.Equals("doctype"))	detection = "doctype";
								else 							detection = "none";
		
						} else {
								query = "SELECT DatasetName, DataverseName, DatasetType FROM Metadata.`Dataset`";
						
								// Unlike ListCollections, the dataverse setting is used here
								// directly as the filter value, without ppK.Dx.
								if (!Vb.hA(dataverse)) query += " WHERE DataverseName = " + Vb.pd(dataverse);
								else 		   query += " WHERE DataverseName != \"Metadata\"";
						
								nameColumn = "datasetname";
								dataverseColumn = "dataversename";
								typeColumn = "datasettype";
		
								detection = "none";
						}
						K.SE("mode", "data");
						K.SE("query", query);
		
						pfu reader = new pfu();
						RIJ[] rows = J.GK(reader, K);
						
						if (rows.Length == 0) throw new fD("Couchbase", "Could not find any tables, please check your authentication");
						
						for (int k = 0; k < rows.Length; ++k) {
								string name = rows[k].ET(nameColumn), dataverseName = null;
								if (dataverseColumn != null) dataverseName = rows[k].ET(dataverseColumn);

								// Analytics names carry the dataverse prefix only when
								// Vb.hA(dataverse) holds. N1QL names are always the bare keyspace
								// name.
								if (dataverseColumn != null && Vb.hA(dataverse)) J.GX("TableName", dataverseName + dataverseSeparator + name);
								else 		  J.GX("TableName", name);

								bool external = false;
								if (typeColumn != null) external = Vb.UN("EXTERNAL", rows[k].ET(typeColumn));

								J.GX("TableType", isN1ql ? "TABLE" : "VIEW");
								J.GX("Description", external ? RemoteDescription : LocalDescription);

								// For N1QL, the keyspace name fills the bucket slot and collection
								// is empty. For Analytics, the dataverse fills the bucket slot and
								// the dataset is the collection.
								J.GX(ppK.dfv, isN1ql ? name : dataverseName);
								J.GX(ppK.dga, "");
								J.GX(ppK.dgb, isN1ql ? "" : name);

								J.GX(ppK.l, "");
								J.GX(ppK.D, "");	
								J.GX(ppK.dfx, "");
								J.GX(ppK.dfw, "");
								J.GX(ppK.T, "false");
								J.GX(ppK.j, external ? "true" : "false");
								AttachBaseNames();
								J.DT();
								
								//  Detect child tables for the collection
								if (!external && fullSupport) {
										try {
												// The argument order matches AddChildTables' bucket,
												// scope, collection: the Analytics dataverse goes in
												// as the bucket.
												if (isN1ql) AddChildTables(name, "", "", "", "");
												else        AddChildTables(dataverseName, "", name, "", "");
										} catch (Exception) {}
								}
						
								//  Detect other tables per document type
								if (detection.Equals("doctype")) {
										// Only the keyspace name is passed, so the prefix and the
										// query target the bare name without scope or collection.
										try {   AddDocTypeTables(name, null, null);   } catch (Exception) {}
								//  Detect other tables per row
								} else  if (detection.Equals("infer"))
										AddInferredTables(name, null, null);
						}
				}
		
				public void IB(ROO context) {
				  // e(context) runs before the connection and K are read here.
				  e(context);
		
					baseCatalog = ((II) context.EQ("connection")).JS();
					baseSchema = ((II) context.EQ("connection")).JA();
		
					string tableSupport = K.ET("TableSupport");
					// "None" returns before any other setting is read, so nothing is listed.
					if (Vb.UN(tableSupport, "None")) return;
		
					dataverse = K.ET("Dataverse");
				  dataverseSeparator = K.ET("DataverseSeparator");
					flavorSeparator = K.ET("FlavorSeparator");
					childSeparator = K.ET("ChildSeparator");
					fullSupport = Vb.UN(tableSupport, "Full");
		
					string service = K.ET("CouchbaseService");
					isN1ql = Vb.UN(service, "n1ql");
					// Listing goes ahead only if the uQ check for the chosen service passes.
					if (isN1ql && !uQ.cp(context)) return;
					if (!isN1ql && !uQ.cX(context)) return;

					// dft selects listing with scopes and collections, or the flat keyspace or
					// dataset listing.
					if (dft) ListCollections();
	      else ListDatasets();
			}
			
		  private static string LocalDescription = "This table is stored on the Couchbase server";
		  private static string RemoteDescription = "This table is stored on S3 or another remote source";
		}
		
		/// <summary>
		/// Holds one flavor's condition and name, plus the non-schema rows grouped under that name.
		/// </summary>
		internal sealed class FlavorSchema {
		  public readonly hab<RIJ> Rows;
		  public readonly string Condition;
		  public readonly string Name;
		  
		  public FlavorSchema(string condition, string name) {
		    Condition = condition;
		    Name = name;
		    Rows = new hab<RIJ>();
		  }
		}
		
		internal sealed class ChildPathComparer : System.Collections.IComparer {
		  /// <summary>
		  /// Compares the ppK.dfx path of two rows through Vb.oo. If reading either value throws
		  /// fD, the pair counts as equal, so the sort still finishes.
		  /// </summary>
		  public int Compare(object x, object y) {
		    try {
		      RIJ left = (RIJ) x, right = (RIJ) y;
		
		      string leftPath = left.ET(ppK.dfx), rightPath = right.ET(ppK.dfx);
		
		      return Vb.oo(leftPath, rightPath);
		    } catch (fD) {
		      return 0;
		    }
		  }
		}
}
