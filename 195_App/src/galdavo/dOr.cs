/*
 * Runs Couchbase management procedures chosen by the operationname option: creating and deleting
 * buckets, scopes and collections, flushing a bucket, managing and listing indexes, and upserting
 * documents. rs matches the name without regard to case. Each Prepare method checks its options on
 * dck, writes the accepted values into dco and returns the handler that rs runs with dco. Index
 * and document operations instead build an N1QL statement into the query option and return dEW. Es
 * and SplitValues share the parsedValues field while multi-valued options are parsed.
 */
using System;

namespace galdavo
{
	internal class dOr : dOu, SP, mW
	{
		/// <summary>
		/// Replaced by each SplitValues call, and Es appends to whichever list is current. A list
		/// that a caller already holds is therefore left alone by later splits.
		/// </summary>
		private bOy<string> parsedValues;

		public string mq()
		{
			string text = "";
			return text;
		}

		/// <summary>
		/// Appends to parsedValues, so SplitValues must have created the list before any call
		/// arrives.
		/// </summary>
		public void Es(ISW isw)
		{
			parsedValues.Add(isw.sq().WG("json"));
			isw.sq().Wp("*");
		}

		/// <summary>
		/// Returns the matching entry from validValues, not the text read, so callers compare
		/// against the list's own spelling. An option that is absent or matches no entry throws and
		/// lists the choices. For example, operationname CreateBucket with no authType gives
		/// "CreateBucket requires authType to be one of: sasl, none".
		/// </summary>
		private string RequireOneOf(string option, string[] validValues)
		{
			string text = dck.yU(option);
			bool flag = !xF.xu(text);
			if (flag)
			{
				foreach (string validValue in validValues)
				{
					flag = !xF.No(text, validValue);
					if (!flag)
					{
						return validValue;
					}
				}
			}
			ddI message = new ddI();
			message.sF(dck.yU("operationname"));
			message.sF(" requires ");
			message.sF(option);
			message.sF(" to be one of: ");
			int i;
			for (i = 0; i < validValues.Length; i++)
			{
				flag = i > 0;
				if (flag)
				{
					message.sF(", ");
				}
				message.sF(validValues[i]);
			}
			throw new Fm("Couchbase", message.ToString());
		}

		private void CopyOption(string option)
		{
			dco.lr(option, dck.yU(option));
		}

		/// <summary>
		/// Because parsedValues is reset here, the three calls in PrepareManageIndices each get
		/// their own list. With no input, a fresh empty list comes back, so its count can be read
		/// directly.
		/// </summary>
		private bOy<string> SplitValues(string multival)
		{
			parsedValues = new bOy<string>();
			bool flag = xF.xu(multival);
			if (flag)
			{
				return parsedValues;
			}
			uF parser = new uF(dck);
			parser.I(this);
			parser.o(multival, "/");
			return parsedValues;
		}

		/// <summary>
		/// Required settings are checked first. Optional ones are validated and copied only when
		/// present, so an absent option is never written to dco.
		/// </summary>
		private SP PrepareCreateBucket()
		{
			B("CreateBucket", "name");
			string name = dck.yU("name");
			string[] array = new string[2] { "sasl", "none" };
			string authType = RequireOneOf("authType", array);
			array = new string[2] { "couchbase", "memcached" };
			string bucketType = RequireOneOf("bucketType", array);
			string ramQuota = dck.yU("ramQuotaMB");
			try
			{
				// A quota under 100, such as 50, or a failure while reading it leaves ramQuota
				// null and raises the error below.
				int num = xF.NG(ramQuota, -1);
				bool flag = num < 100;
				if (flag)
				{
					ramQuota = null;
				}
			}
			catch (Exception)
			{
				ramQuota = null;
			}
			bool flag2 = ramQuota == null;
			if (flag2)
			{
				throw new Fm("Couchbase", "CreateBucket requires RAMQuotaMB to be an integer of at least 100");
			}
			dco.lr("authType", authType);
			dco.lr("bucketType", bucketType);
			dco.lr("name", name);
			dco.lr("ramQuotaMB", ramQuota);
			// This compares the value RequireOneOf returned, which is the list's own spelling.
			flag2 = authType.Equals("sasl");
			if (flag2)
			{
				flag2 = !xF.xu(dck.yU("saslPassword"));
				if (flag2)
				{
					dco.lr("saslPassword", dck.yU("saslPassword"));
				}
				// sasl and ProxyPort exclude each other, just as none and saslPassword do in the
				// other branch.
				flag2 = !xF.xu(dck.yU("ProxyPort"));
				if (flag2)
				{
					throw new Fm("Couchbase", "CreateBucket can only accept ProxyPort when AuthType is 'none'");
				}
			}
			else
			{
				string proxyPort = dck.yU("ProxyPort");
				flag2 = !xF.xu(proxyPort);
				if (flag2)
				{
					try
					{
						int port = xF.NG(proxyPort, -1);
						// A port outside 0 to 65535, such as 70000, is still written to
						// bucketProxyPort, but as null. An exception while reading it leaves
						// bucketProxyPort unset.
						flag2 = port >= 0 && port <= 65535;
						if (!flag2)
						{
							proxyPort = null;
						}
						dco.lr("bucketProxyPort", proxyPort);
					}
					catch (Exception)
					{
					}
				}
				flag2 = !xF.xu(dck.yU("saslPassword"));
				if (flag2)
				{
					throw new Fm("Couchbase", "CreateBucket can only accept SASLPassword when AuthType is 'sasl'");
				}
			}
			flag2 = !xF.xu(dck.yU("evictionPolicy"));
			if (flag2)
			{
				array = new string[2] { "fullEviction", "valueOnly" };
				string value = RequireOneOf("evictionPolicy", array);
				dco.lr("evictionPolicy", value);
			}
			flag2 = !xF.xu(dck.yU("flushEnabled"));
			if (flag2)
			{
				array = new string[2] { "0", "1" };
				string value = RequireOneOf("flushEnabled", array);
				dco.lr("flushEnabled", value);
			}
			flag2 = !xF.xu(dck.yU("parallelDBAndViewCompaction"));
			if (flag2)
			{
				array = new string[2] { "false", "true" };
				string value = RequireOneOf("parallelDBAndViewCompaction", array);
				dco.lr("parallelDBAndViewCompaction", value);
			}
			flag2 = !xF.xu(dck.yU("replicaIndex"));
			if (flag2)
			{
				array = new string[2] { "0", "1" };
				string value = RequireOneOf("replicaIndex", array);
				dco.lr("replicaIndex", value);
			}
			flag2 = !xF.xu(dck.yU("replicaNumber"));
			if (flag2)
			{
				array = new string[4] { "0", "1", "2", "3" };
				string value = RequireOneOf("replicaNumber", array);
				dco.lr("replicaNumber", value);
			}
			flag2 = !xF.xu(dck.yU("threadsNumber"));
			if (flag2)
			{
				array = new string[7] { "2", "3", "4", "5", "6", "7", "8" };
				string value = RequireOneOf("threadsNumber", array);
				dco.lr("threadsNumber", value);
			}
			flag2 = !xF.xu(dck.yU("compressionMode"));
			if (flag2)
			{
				array = new string[3] { "Off", "Passive", "Active" };
				string compressionMode = RequireOneOf("compressionMode", array);
				dco.lr("compressionMode", compressionMode);
			}
			flag2 = !xF.xu(dck.yU("conflictResolutionType"));
			if (flag2)
			{
				array = new string[2] { "lww", "seqno" };
				string conflictResolutionType = RequireOneOf("conflictResolutionType", array);
				dco.lr("conflictResolutionType", conflictResolutionType);
			}
			return new dEc();
		}

		private SP PrepareCreateScope()
		{
			// The scope and collection procedures all throw this version error when q is false,
			// before any option is checked.
			bool flag = !q;
			if (flag)
			{
				throw new Fm("CreateScope", "This procedure requires Couchbase 7 or later");
			}
			B("CreateScope", "bucket");
			B("CreateScope", "name");
			CopyOption("bucket");
			CopyOption("name");
			return new dET();
		}

		private SP PrepareCreateCollection()
		{
			bool flag = !q;
			if (flag)
			{
				throw new Fm("CreateCollection", "This procedure requires Couchbase 7 or later");
			}
			B("CreateCollection", "bucket");
			B("CreateCollection", "scope");
			B("CreateCollection", "name");
			CopyOption("bucket");
			CopyOption("scope");
			CopyOption("name");
			return new dEE();
		}

		private SP PrepareDeleteBucket()
		{
			B("DeleteBucket", "name");
			CopyOption("name");
			return new dEq();
		}

		private SP PrepareDeleteScope()
		{
			bool flag = !q;
			if (flag)
			{
				throw new Fm("DeleteScope", "This procedure requires Couchbase 7 or later");
			}
			B("DeleteScope", "bucket");
			B("DeleteScope", "name");
			CopyOption("bucket");
			CopyOption("name");
			return new dEl();
		}

		private SP PrepareDeleteCollection()
		{
			bool flag = !q;
			if (flag)
			{
				throw new Fm("DeleteCollection", "This procedure requires Couchbase 7 or later");
			}
			B("DeleteCollection", "bucket");
			B("DeleteCollection", "scope");
			B("DeleteCollection", "name");
			CopyOption("bucket");
			CopyOption("scope");
			CopyOption("name");
			return new dEr();
		}

		private SP PrepareFlushBucket()
		{
			B("FlushBucket", "name");
			CopyOption("name");
			return new dEh();
		}

		/// <summary>
		/// Builds one CREATE or DROP INDEX statement and returns dEW to run it as an N1QL data
		/// query. Every check runs before dco is touched, so a failure leaves the query option as
		/// it was.
		/// </summary>
		private SP PrepareManageIndices()
		{
			ddI sql = new ddI();
			string bucket = xF.Nc(dck.yU("BucketName"), null);
			string scope = xF.Nc(dck.yU("ScopeName"), null);
			string collection = xF.Nc(dck.yU("CollectionName"), null);
			string name = xF.Nc(dck.yU("Name"), null);
			string[] array = new string[2] { "create", "drop" };
			string action = RequireOneOf("Action", array);
			bool isPrimary = xF.NV(dck.yU("IsPrimary"), true);
			int numReplica = xF.NG(dck.yU("NumReplica"), 0);
			bool hasScope = !xF.xu(scope);
			bool hasCollection = !xF.xu(collection);
			bool flag = (hasScope || hasCollection) && !q;
			if (flag)
			{
				throw new Fm("ManageIndices", "ScopeName and CollectionName require Couchbase 7 or later");
			}
			// A keyspace therefore has either one part or three, never two.
			flag = (hasScope && !hasCollection) || (hasCollection && !hasScope);
			if (flag)
			{
				throw new Fm("ManageIndices", "ScopeName and CollectionName must be provided together");
			}
			bOy<string> expressions = SplitValues(dck.yU("Expressions"));
			bOy<string> filters = SplitValues(dck.yU("Filters"));
			bOy<string> nodes = SplitValues(dck.yU("Nodes"));
			string indexType = "GSI";
			flag = !xF.xu(dck.yU("IndexType"));
			if (flag)
			{
				array = new string[2] { "GSI", "VIEW" };
				indexType = RequireOneOf("IndexType", array);
			}
			flag = xF.xu(bucket);
			if (flag)
			{
				throw new Fm("Couchbase", "ManageIndices requires a BucketName");
			}
			flag = !isPrimary && xF.xu(name);
			if (flag)
			{
				throw new Fm("Couchbase", "ManageIndices requires a Name when IsPrimary = false");
			}
			flag = !isPrimary && expressions.ty() == 0 && action.Equals("create");
			if (flag)
			{
				throw new Fm("Couchbase", "ManageIndices requires one or more Expressions when Action = 'CREATE' and IsPrimary = false");
			}
			// For bucket b, scope s and collection c, the keyspace is the dOu.Q forms of b, s and
			// c joined by dots. Without a scope it is the bucket alone.
			string keyspace = dOu.Q(bucket);
			flag = !hasScope;
			if (!flag)
			{
				keyspace = keyspace + "." + dOu.Q(scope);
			}
			flag = !hasCollection;
			if (!flag)
			{
				keyspace = keyspace + "." + dOu.Q(collection);
			}
			// For a non-primary create with Name idx, Expressions a and b, Filters f, NumReplica 2
			// and one node, the text reads CREATE INDEX idx ON keyspace(a, b) WHERE f USING GSI
			// WITH {"num_replica": 2, "nodes": [node]}, with idx in its dOu.Q form. A primary
			// index gets no expressions, filters or WITH clause.
			flag = !action.Equals("drop");
			if (flag)
			{
				flag = action.Equals("create");
				if (flag)
				{
					sql.sF("CREATE");
					flag = isPrimary;
					if (flag)
					{
						sql.sF(" PRIMARY");
					}
					sql.sF(" INDEX");
					flag = name != null;
					if (flag)
					{
						sql.sF(" ").sF(dOu.Q(name));
					}
					sql.sF(" ON ");
					sql.sF(keyspace);
					flag = isPrimary;
					if (!flag)
					{
						sql.sF("(");
						bool first = true;
						using (dIq<string> expressionEnumerator = expressions.w())
						{
							while (expressionEnumerator.MoveNext())
							{
								string expression = expressionEnumerator.Current;
								flag = !first;
								if (flag)
								{
									sql.sF(", ");
								}
								first = false;
								sql.sF(expression);
							}
						}
						sql.sF(")");
						first = true;
						using (dIq<string> filterEnumerator = filters.w())
						{
							while (filterEnumerator.MoveNext())
							{
								string filter = filterEnumerator.Current;
								flag = first;
								if (flag)
								{
									sql.sF(" WHERE ");
								}
								else
								{
									sql.sF(" AND ");
								}
								first = false;
								sql.sF(filter);
							}
						}
					}
					sql.sF(" USING ").sF(indexType);
					// The comma between the two WITH entries is written only when both replicas
					// and nodes are present.
					flag = !isPrimary && (numReplica > 0 || nodes.ty() > 0);
					if (flag)
					{
						sql.sF(" WITH {");
						bool hasReplica = false;
						flag = numReplica > 0;
						if (flag)
						{
							hasReplica = true;
							sql.sF("\"num_replica\": " + numReplica);
						}
						flag = nodes.ty() <= 0;
						if (!flag)
						{
							flag = hasReplica;
							if (flag)
							{
								sql.sF(", ");
							}
							sql.sF("\"nodes\": [");
							bool firstNode = true;
							using (dIq<string> nodeEnumerator = nodes.w())
							{
								while (nodeEnumerator.MoveNext())
								{
									string node = nodeEnumerator.Current;
									flag = !firstNode;
									if (flag)
									{
										sql.sF(", ");
									}
									firstNode = false;
									sql.sF(xF.Nc(xF.sB(node), "\"\""));
								}
							}
							sql.sF("]");
						}
						sql.sF("}");
					}
				}
			}
			else
			{
				sql.sF("DROP");
				// A primary index with no name uses DROP PRIMARY INDEX ON keyspace. Any other
				// index is named as keyspace.name, prefixed with default: when a collection is
				// given.
				flag = isPrimary && xF.xu(name);
				if (flag)
				{
					sql.sF(" PRIMARY INDEX ON ");
					sql.sF(keyspace);
				}
				else
				{
					flag = xF.xu(collection);
					if (flag)
					{
						sql.sF(" INDEX ");
						sql.sF(keyspace);
						sql.sF(".");
						sql.sF(dOu.Q(name));
					}
					else
					{
						sql.sF(" INDEX default:");
						sql.sF(keyspace);
						sql.sF(".");
						sql.sF(dOu.Q(name));
					}
				}
				sql.sF(" USING ").sF(indexType);
			}
			dco.lr("CouchbaseService", "N1QL");
			dco.lr("mode", "data");
			dco.lr("query", sql.ToString());
			dco.lr("pushsuccess", "true");
			dcq.Y(dco);
			return new dEW();
		}

		/// <summary>
		/// IFMISSINGORNULL and IFMISSING give each row the same columns even where the server omits
		/// a field; index_key falls back to an empty array and is_primary to false. rs runs this
		/// operation without a base.P call.
		/// </summary>
		private SP PrepareListIndices()
		{
			dco.lr("CouchbaseService", "N1QL");
			dco.lr("mode", "data");
			dco.lr("query", "SELECT `id`, `datastore_id`, `namespace_id`, IFMISSINGORNULL(`bucket_id`, NULL) AS `bucket_id`, IFMISSINGORNULL(`scope_id`, NULL) AS `scope_id`, `keyspace_id`, IFMISSINGORNULL(`index_key`, []) AS `index_key`, IFMISSING(`condition`, null) AS `condition`, IFMISSINGORNULL(`is_primary`, false) AS `is_primary`, `name`, `state`, `using` FROM system:indexes");
			dco.lr("FlattenObjects", "false");
			dco.lr("FlattenArrays", "0");
			dcq.Y(dco);
			return new dEW();
		}

		/// <summary>
		/// Either ID with Document or a SourceTable must be given, never both. Document text goes
		/// into the UPSERT unquoted, so it must already be JSON. The RETURNING clause yields one
		/// row per upserted document, which rs counts.
		/// </summary>
		private SP PrepareAddDocument()
		{
			B("AddDocument", "BucketName");
			string bucket = xF.Nc(dck.yU("BucketName"), null);
			string sourceTable = dck.yU("SourceTable");
			string id = dck.yU("ID");
			string document = dck.yU("Document");
			bool hasId = !xF.xu(id);
			bool hasSourceTable = !xF.xu(sourceTable);
			bool flag = hasId || hasSourceTable;
			if (!flag)
			{
				throw new Fm("Couchbase", "Either a SourceTable or ID and Document must be provided");
			}
			flag = hasId && hasSourceTable;
			if (flag)
			{
				throw new Fm("Couchbase", "Either a SourceTable or ID and Document must be provided, not both");
			}
			ddI sql = new ddI();
			sql.sF("UPSERT INTO ");
			sql.sF(dOu.Q(bucket));
			sql.sF("(KEY, VALUE) VALUES ");
			flag = hasId;
			if (flag)
			{
				sql.sF("(");
				xF.IW(id, true, sql);
				sql.sF(", ");
				sql.sF(xF.Nc(document, "{}"));
				sql.sF(")");
			}
			else
			{
				flag = !blE.c(sourceTable);
				if (flag)
				{
					throw new Fm("Couchbase", "Source must be a #TEMP table");
				}
				Wz tempTables = ((Eb)(object)s).nt();
				blK tableName = new blK(sourceTable);
				Wg rows;
				try
				{
					rows = tempTables.M(tableName);
				}
				catch (Fm)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new Fm("Couchbase", xF.Pi(ex), ex);
				}
				int idColumn = rows.rv("ID");
				int documentColumn = rows.rv("Document");
				flag = idColumn == -1;
				if (flag)
				{
					throw new Fm("Couchbase", "SourceTable must contain a column called ID");
				}
				flag = documentColumn == -1;
				if (flag)
				{
					throw new Fm("Couchbase", "SourceTable must contain a column called Document");
				}
				bool first = true;
				// Rows are joined with commas. A row whose ID fails the check aborts the whole
				// statement.
				while (rows.rD())
				{
					flag = first;
					if (flag)
					{
						first = false;
					}
					else
					{
						sql.sF(", ");
					}
					string rowId = rows.rr(idColumn);
					string rowDocument = rows.rr(documentColumn);
					flag = xF.xu(rowId);
					if (flag)
					{
						throw new Fm("Couchbase", "SourceTable may not contain NULL ID values");
					}
					sql.sF("(");
					xF.IW(rowId, true, sql);
					sql.sF(", ");
					sql.sF(xF.Nc(rowDocument, "{}"));
					sql.sF(")");
				}
				// Errors from tempTables.z are ignored, so the upsert still runs.
				try
				{
					tempTables.z(tableName);
				}
				catch (Exception)
				{
				}
			}
			sql.sF(" RETURNING META().id;");
			dco.lr("CouchbaseService", "N1QL");
			dco.lr("mode", "data");
			dco.lr("query", sql.ToString());
			dcq.Y(dco);
			return new dEW();
		}

		public void rs(ISW isw)
		{
			base.X(isw);
			// Lowering the name lets CreateBucket and CREATEBUCKET select the same branch; an
			// unknown name is reported in lower case.
			string text = isw.yU("operationname").ToLower();
			bool flag = text.Equals("createbucket");
			SP procedure;
			dJu[] array;
			if (flag)
			{
				base.P("CreateBucket", VE.D);
				procedure = PrepareCreateBucket();
			}
			else
			{
				flag = text.Equals("createscope");
				if (flag)
				{
					base.P("CreateScope", VE.D);
					procedure = PrepareCreateScope();
				}
				else
				{
					flag = text.Equals("createcollection");
					if (flag)
					{
						base.P("CreateCollection", VE.D);
						procedure = PrepareCreateCollection();
					}
					else
					{
						flag = text.Equals("deletebucket");
						if (flag)
						{
							base.P("DeleteBucket", VE.D);
							procedure = PrepareDeleteBucket();
						}
						else
						{
							flag = text.Equals("deletescope");
							if (flag)
							{
								base.P("DeleteScope", VE.D);
								procedure = PrepareDeleteScope();
							}
							else
							{
								flag = text.Equals("deletecollection");
								if (flag)
								{
									base.P("DeleteCollection", VE.D);
									procedure = PrepareDeleteCollection();
								}
								else
								{
									flag = text.Equals("flushbucket");
									if (flag)
									{
										base.P("FlushBucket", VE.X);
										procedure = PrepareFlushBucket();
									}
									else
									{
										flag = text.Equals("manageindices");
										if (flag)
										{
											base.P("ManageIndices", VE.D);
											procedure = PrepareManageIndices();
										}
										else
										{
											flag = text.Equals("listindices");
											if (flag)
											{
												procedure = PrepareListIndices();
											}
											else
											{
												flag = text.Equals("adddocument");
												if (flag)
												{
													base.P("AddDocument", VE.r);
													procedure = PrepareAddDocument();
												}
												else
												{
													throw new Fm("Couchbase", "Operation " + text + " is not supported");
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Only AddDocument collects result rows, so three upserted documents give RowsAffected
			// "3". Every other operation runs through isw.xt and reports no count.
			flag = !text.Equals("adddocument");
			if (flag)
			{
				isw.xt(procedure, dco);
				return;
			}
			array = isw.xp(procedure, dco);
			isw.xl("RowsAffected", array.Length + string.Empty);
			isw.ss();
		}
	}
}
