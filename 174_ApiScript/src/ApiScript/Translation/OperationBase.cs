/*
 * Base for operations that write command documents into a BsonWriter or a BsonNode tree. The
 * constructor fixes the session, the settings and the wire-version bounds. ApplyContext must run
 * before the Append methods, because they read Server. AppendFilter walks an expression tree
 * recursively and hands each comparison to AppendQuery. AppendUpdates routes every assignment
 * through AppendUpdate into one $set node. BuildPathSet reduces field names to segment lists with
 * FieldPath.MergePaths. ThrowCommandError adds to a log the caller owns.
 */
using System;

namespace ApiScript.Translation {
	internal abstract class OperationBase : IBsonWriteSink {
		protected internal QueryShape Server;
		protected internal readonly DatabaseSession Cluster;
		protected internal FindRequest Context;
		protected internal DocumentList<Document> Batch = new DocumentList<Document>();
		protected internal Expression2 ReadPreference;
		protected internal readonly ConnectionSettings Options;
		protected internal readonly SerializerOptions MinWireVersion;
		protected internal readonly SerializerOptions MaxWireVersion;
		protected internal int BatchIndex = -1;
		protected internal int Limit = -1;
		protected internal bool IsComplete = false;
        /// <summary>
        /// Supplied by the caller and appended to, never replaced, so messages stay readable
        /// through the caller's reference.
        /// </summary>
        private readonly PathBuilder errorLog;
		public static byte[] EmptyDocument = new byte[] { 0x05,0x00,0x00,0x00,0x00 };

		protected internal OperationBase(DatabaseSession connection, ConnectionSettings requestbuilderinfo, PathBuilder logger) {
			Cluster = connection;
			Options = requestbuilderinfo;
			// Only a DataSession supplies its own bounds through IW and IF; any other session gets
			// SerializerOptions.W for both.
			if (connection is DataSession) {
				MinWireVersion = ((DataSession)connection).IW();
				MaxWireVersion = ((DataSession)connection).IF();
			}
			else {
				MinWireVersion = SerializerOptions.W;
				MaxWireVersion = SerializerOptions.W;
			}
			errorLog = logger;
		}

		/// <summary>
		/// Copies the request's parts into Server, Batch and ReadPreference; later Append calls
		/// dereference Server, so this must run first.
		/// </summary>
		protected internal virtual void ApplyContext(FindRequest c) {
			this.Context = c;
			SetServer(c.RF());
			SetBatch(c.RW());
			this.SetReadPreference(c.RR());
		}

		/// <summary>
		/// Each Begin call is paired with an EndElement, and the last EndElement closes
		/// $readPreference. The tags element is written only for a non-empty array, and entries
		/// equal to TagSet.NullTag are skipped.
		/// </summary>
		public static void AppendReadPreference(BsonWriter byteos, string mode, TagSet[] tags) {
			byteos.BeginSimpleElement("$readPreference", 3);
			byteos.BeginSimpleElement("mode", 2);
			byteos.SetValue(mode);
			byteos.EndElement();
			if (tags != null && tags.Length > 0) {
				byteos.BeginSimpleElement("tags", 4);
				for (int i = 0; i < tags.Length; i++) {
					// Tag sets are keyed by their index as text, so two tag sets produce the keys
					// "0" and "1".
					byteos.BeginSimpleElement(""+i, 3);
					foreach (Tag tag in tags[i].tags) {
						if (TagSet.NullTag != tag) {
							byteos.BeginSimpleElement(tag.Name, 2);
							byteos.SetValue(tag.Value);
							byteos.EndElement();
						}
					}
					byteos.EndElement();
				}
				byteos.EndElement();
			}
			byteos.EndElement();
		}

		/// <summary>
		/// The default returns the same static EmptyDocument instance to every caller; overrides
		/// supply the real request.
		/// </summary>
		protected internal virtual byte[] GetRequestBytes() {
			
			byte[] r = EmptyDocument;
			return r;
		}

		protected internal virtual byte[] GetResponseBytes() {
			
			byte[] r = EmptyDocument;
			return r;
		}

		protected internal void AppendDatabase(BsonWriter request) {
			// $db is added only from server version 5.1 on. Server's own n() name takes priority
			// over Options.Database.
			if (Options.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0) {
				request.BeginSimpleElement("$db", 2);
				if (Server != null && Server.n() != null) {
					request.SetValue(Server.n());
				}
				else {
					request.SetValue(Options.Database);
				}
				request.EndElement();
			}
		}
		/// <summary>
		/// Precedence for the field type: a FilterClause built for a group expression, then the
		/// field's explicit b() type, then a mapping or lookup. Under WriteScheme IS, an EQ
		/// comparison maps the right value's type directly; every other case asks
		/// FilterTranslator.ResolveFieldType against Cluster.
		/// </summary>
		protected internal virtual void AppendQuery(BsonWriter bson, BinaryExpression logical)  { 
			Expression leftNode = logical.U();
			Expression rightNode = logical.j();
			
			Document left = (Document)leftNode;
			int valueType;
			if (rightNode.RJ()) {
				TypedValue right = rightNode.Rq();
				valueType = right.n();
			}
			else {
				valueType = 16;
			}
			
			// When the factory returns a clause, it writes the whole condition itself, and the
			// type resolution below is skipped.
			if (leftNode is GroupExpression) {
				GroupExpression l = (GroupExpression)leftNode;
				FilterClause dbRef = FilterClauseFactory.Create(((Document)l).K(), l.K());
				if (dbRef != null) {
					dbRef.WriteTo(bson);
					return;
				}
			}
			string dbName;
			// Database and collection come from the field's own RN when it has one, otherwise from
			// Server, which must then be set.
			if (left.RN() != null) {
				dbName = SharedHelpers.ResolveName(left.RN(), Options);
			} else {
				dbName = SharedHelpers.ResolveName(Server, Options);
			}
			string collName = left.RN() != null ? left.RN().E() : Server.P();
			int type = 2;
			if (left.b() != null){
				type = FilterTranslator.GetFieldType(left.b().X());
			}
			else if (logical.t() == ExpressionOperator.EQ) {
				if (Options.WriteScheme == WriteSchemeKind.IS) {
					type = CollectionSchemaBase.BsonToSqlType(valueType);
				}
				else {
					type = FilterTranslator.ResolveFieldType(Cluster, dbName , collName  , left.K() , valueType );
				}
			}
			else {
				type = FilterTranslator.ResolveFieldType(Cluster, dbName , collName  , left.K() , valueType );
			}
			// Type 4 is kept only when the right value is ValueKind.Dr and StringHelper.SY matches
			// it against "[]"; otherwise the type is taken from the value itself.
			if (type == 4) { 
				if (rightNode.Rq().t() != ValueKind.Dr || !StringHelper.SY( "[]", rightNode.Rq().r(""))) {
					type = CollectionSchemaBase.BsonToSqlType(valueType);
				}
			}
			// The name is parsed using the first character of PeriodsSeparator and rebuilt by
			// BuildPath with ".", so the written path always uses dots.
			FieldPathNode nameLst = FieldPathNode.ParseNodes(new string[]{left.K()}, new string[]{left.K()}, ",", Options.PeriodsSeparator[0]);
			
			if (type == 7) {
				TypedValue right = rightNode.Rq();
				type = FilterTranslator.AdjustType(type, right, Options.ObjectIdFormat);
			}
			FilterTranslator.WriteCondition(FieldPathNode.BuildPath(nameLst, "."), logical.t(), rightNode, type, bson, Options);
		}
		/// <summary>
		/// All assignments are gathered under one $set node and written once at the end, so the
		/// command holds a single $set.
		/// </summary>
		protected internal void AppendUpdates(BsonWriter bson, DocumentList<Document> set) {
			BsonNode nbson = new BsonNode();
			nbson.Type = 3;
			nbson.Name = "$set";
			foreach (Document dbNameValue in set.P()) {
				AppendUpdate(nbson, dbNameValue, dbNameValue.RM().Rq());
			}
			FilterTranslator.WriteNode(nbson, bson);
		}
		/// <summary>
		/// Returns an empty list if any name splits into one segment yet still contains
		/// PeriodsSeparator, because the loop clears the result and stops.
		/// </summary>
		protected internal virtual ChunkList<FieldPath> BuildPathSet(DocumentList<Document> fields) {
			char separator = Options.PeriodsSeparator[0];
			ChunkList<FieldPath> r = new ChunkList<FieldPath>();
			for (int i = 0; i < fields.j(); i++) {
				Document l = fields.c(i);
				string name = l.K();
				object[] adx = new object[]{name};
				// If splitting throws, adx keeps the whole name as its only segment, and the check
				// below then applies.
				try {
					adx = StringHelper.qi(name, separator, true);
				} catch (Exception) {
					//case when too many "\"
				}
				if (adx.Length == 1 && name.IndexOf(Options.PeriodsSeparator) != -1) {
					r.Clear();
					break;
				}
				// Ends as the index of the last leading non-int segment. For ["a","b",0] it
				// becomes 1, so the length is 2. If Options.Enabled is false it stays 0, and only
				// the first segment counts.
				int dimIndex = 0;
				for (int j = 0; j < adx.Length; j++) {
					object c = adx[j];
					if (c is int) {
						break;
					}
					dimIndex = j;
					if (!Options.Enabled) {
						break;
					}
				}
				// From 4.4 on, overlapping paths collapse: existing ["a","b"] is replaced when
				// ["a"] arrives, and ["a","b"] is dropped when ["a"] exists. Below 4.4, only exact
				// duplicates are skipped.
				if (Options.MinServerVersion.CompareTo(ServerVersion.Version4_4) >= 0) {
					FieldPath.MergePaths(r, adx, dimIndex + 1, true, false);
				}
				else {
					FieldPath.MergePaths(r, adx, dimIndex + 1, false, false);
				}
			}
			return r;
		}

		protected internal void AppendUpdate(BsonNode tkv, Document dbNameValue, TypedValue tky) {
			string dbName = SharedHelpers.ResolveName(Server, Options);
			int type;
			// A value equal to TypedValue.b() or of kind H forces type 10 before any schema
			// lookup.
			if (tky == TypedValue.b() || tky.t() == ValueKind.H) {
				type = 10;
			}
			else if (dbNameValue.b() != null) {
				type = CollectionSchemaBase.BsonToSqlType(dbNameValue.b().X().Q());
			}
			else {
				if (Options.WriteScheme == WriteSchemeKind.IS) {
					// Under WriteScheme IS the lookup gets no session. An _id typed 2 whose text
					// parses as ObjectIdValue is promoted to 7.
					type = FilterTranslator.ResolveFieldType(null, dbName  , Server.E()  , dbNameValue.K() , tky.n());
					if ( StringHelper.SY( "_id" , dbNameValue.K()) && type == 2){
						ObjectIdValue obid = ObjectIdValue.TryParse(tky.r(""), Options.ObjectIdFormat);
						if (null != obid) {
							type = 7;
						}
					}
				} else {
					type = FilterTranslator.ResolveFieldType(Cluster, dbName  , Server.E()  , dbNameValue.K() , tky.n() );
				}
			}
			if (type == 7 && Options.WriteScheme == WriteSchemeKind.K) {
				type = FilterTranslator.AdjustType(type, tky, Options.ObjectIdFormat);
			}
			FieldPathNode nameLst = FieldPathNode.ParseNodes(new string[]{dbNameValue.K()}, new string[]{dbNameValue.K()}, ",", Options.PeriodsSeparator[0]);
			string content = FilterTranslator.FormatValue(tky, type, false);
			// UpdateScheme A adds one flat child with the dotted name; any other scheme builds
			// nested nodes along the path.
			if (Options.UpdateScheme == UpdateSchemeKind.A) {
				BsonNode pair = new BsonNode();
				pair.Type = type;
				pair.Name = FieldPathNode.BuildPath(nameLst, ".");
				pair.Value = content;
				tkv.AddChild(pair);
			}
			else {
				ElementTreeWriter.SetNodeValueRecursive(nameLst, tkv, type, content, Options.SslCertBytes != null);
			}
		}
		
		private void SetBatch(DocumentList<Document> set) {
			Batch = set;
		}
		
		private void SetServer(QueryShape db) {
			Server = db;
		}
		
		private void SetReadPreference(Expression2 convertinfo) {
			ReadPreference = convertinfo;
		}
		/// <summary>
		/// Expression kinds other than these three write nothing.
		/// </summary>
		protected internal void AppendFilter(BsonWriter bson, Expression last) {
			if (last is BinaryExpression) {
				AppendQuery(bson, (BinaryExpression)last);
			}
			else if (last is ConditionalPredicate) {
				ConditionalPredicate append = (ConditionalPredicate)last;
				string lop = FilterTranslator.LogicalOperatorName(append.f());
				// The two operands become array entries "0" and "1", each its own sub-document,
				// filled by recursion.
				bson.BeginSimpleElement(lop, 4);
				bson.BeginSimpleElement("0", 3);
				
				AppendFilter(bson, append.n());
				bson.EndElement();
				bson.BeginSimpleElement("1", 3);
				AppendFilter(bson, append.w());
				bson.EndElement();
				bson.EndElement();
			}
			else if (last is WrappedNode) {
				WrappedNode itor = (WrappedNode)last;
				// Negation is written as $nor over a one-entry array, which matches only when the
				// wrapped filter does not.
				bson.BeginSimpleElement("$nor", 4);
				bson.BeginSimpleElement("0", 3);
				AppendFilter(bson, itor.s());
				bson.EndElement();
				bson.EndElement();
			}
		}

		protected internal void AppendWriteConcern(BsonWriter builder, int w, bool journaled, int timeout) {
			builder.BeginSimpleElement("writeConcern", 3);
			builder.BeginSimpleElement("w", 16);
			builder.SetValue(w);
			builder.EndElement();
			builder.BeginSimpleElement("j", 8);
			builder.SetValue(journaled);
			builder.EndElement();
			builder.BeginSimpleElement("wtimeout", 16);
			builder.SetValue(timeout);
			builder.EndElement();
			builder.EndElement();
		}


		/// <summary>
		/// Each element that passes RJ becomes an update on name + separator + index, so "tags"
		/// with "." and i = 1 gives "tags.1". Skipped elements still use up their index. An empty
		/// array writes the field with an empty object[] value.
		/// </summary>
		protected internal void AppendKeys(BsonNode bson, Document dbNameValue, Expression[] o) {
			if (o.Length > 0)  {
				for (int i = 0; i < o.Length; i++) {
					Expression oneGroup = o[i];
					if (!oneGroup.RJ()) {
						continue;
					}
					ColumnReference elemop = new ColumnReference(dbNameValue.K() + Options.PeriodsSeparator + i);
					AppendUpdate(bson, elemop, oneGroup.Rq());
				}
			}
			else {
				FieldPathNode nameLst = FieldPathNode.ParseNodes(new string[]{dbNameValue.K()}, new string[]{dbNameValue.K()}, ",", Options.PeriodsSeparator[0]);
				ElementTreeWriter.SetNodeValue(nameLst,  bson, 4, new object[0]);
			}
		}
		
		protected internal void AppendAllowDiskUse(BsonWriter bson) {
			// When the option is off, the element is left out entirely rather than written as
			// false.
			if (Options.AllowDiskUse) {
				bson.BeginSimpleElement("allowDiskUse", 8);
				bson.SetValue(true);
				bson.EndElement();
			}
		}

        /// <summary>
        /// Despite the name, nothing is thrown; code 13 with message "denied" appends "Error code
        /// 13, denied", separated from earlier entries by StringHelper.ayo.
        /// </summary>
        public void ThrowCommandError(int code, string m) {
            if (errorLog.c() > 0) {
                errorLog.MN(StringHelper.ayo);
            }
            errorLog.MN("Error code "+ code + ", " + m);
        }
    }
}
