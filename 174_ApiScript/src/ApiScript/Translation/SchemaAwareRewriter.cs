/*
 * The main rewrite options, which decide how much of a SQL request is pushed to the server by
 * checking filters against column definitions. TranslateRequest captures the source, order and
 * limit, then chooses a path. A ScanRequest completes at once. Sources that TableReference.Find
 * matches go to MatchRewriter when r() is set and to PassthroughRewriter otherwise. All others
 * reach the base translation only when StringHelper.SM accepts lD().IS(""). Describe and TableScan
 * queries are first rebuilt as a wildcard select over the same source. A filter that cannot be
 * pushed goes to pp, and the limit and order clauses are released with it.
 */
using System;
namespace ApiScript.Translation {
   using System;
   internal sealed class SchemaAwareRewriter : DefaultOptions {
         private QueryShape source;
         private Expression orderClause;
         private Expression limitClause;
         protected internal override TranslationResult TranslateRequest(ElementContainer request) {
               // These three fields must be set before any filter or sort check, because
               // IsPushableFilter and IsBsonTypeMatch read source.
               source = request.RF();
               orderClause = request.A();
               limitClause = request.i();
               if (request is ScanRequest) {
                     return pM(RewriteOutcome.Complete);
               }
               if (TableReference.Find(source, byj) != null) {
                     if (source.r() != null) {
                           MatchRewriter matchRewriter = new MatchRewriter();
                           matchRewriter.lO(byj);
                           try {
                                 // The nested rewriter gets byj through lO and a MongoCommand over
                                 // a fresh QueryDescriptor. Any failure is rethrown as a
                                 // SystemException with ErrorFormatter.c's message and the
                                 // original as the inner exception.
                                 return matchRewriter.BindRequest(new MongoCommand(byj, new QueryDescriptor(new CacheEntry((FindRequest)request), 1)));
                           } catch (System.Exception ex) {
                                 throw new System.SystemException(ErrorFormatter.c(ex), ex);
                           }
                     }
                     PassthroughRewriter passthroughRewriter = new PassthroughRewriter();
                     passthroughRewriter.lO(byj);
                     try {
                           return passthroughRewriter.BindRequest(new MongoCommand(byj, new QueryDescriptor(new CacheEntry((FindRequest)request), 1)));
                     } catch (System.Exception ex) {
                           throw new System.SystemException(ErrorFormatter.c(ex), ex);
                     }
               }
               // The try covers both the SM check and base.TranslateRequest, so an exception from
               // either falls through to pM(RewriteOutcome.Default).
               try {
                     if (!StringHelper.SM(lD().IS(""), false)) {
                           return base.TranslateRequest(request);
                     }
               } catch (System.Exception) {
               }
               return pM(RewriteOutcome.Default);
         }
         public override TranslationResult TranslateQuery(QueryDescriptor query) {
               // Describe and TableScan nodes become a QueryState with one WildcardExpression
               // field plus the node's RF() source and RR(). That state then goes through
               // TranslateRequest like any other request.
               if (query.b().G() == NodeKind.Describe || query.b().G() == NodeKind.TableScan) {
                     QueryState state = new QueryState((CommandContext)null);
                     DocumentList<Document> fields = new DocumentList<Document>();
                     fields.Add(new WildcardExpression());
                     state.FY(fields);
                     state.WS(query.b().n().RF());
                     state.FZ(query.b().n().RR());
                     pM(RewriteOutcome.Default);
                     return TranslateRequest(state);
               }
               return base.TranslateQuery(query);
         }
         protected internal override bool IsPathSeparatorField(Document field) {
               // A GroupExpression accepted by FieldMerger.A is not a path-separator field when
               // its first argument is a literal or a nested group, or a column that IsSingleField
               // accepts. Every other case goes to the base check.
               if (field is GroupExpression && FieldMerger.A(field.K())) {
                     GroupExpression group = (GroupExpression)field;
                     Expression first = group.K().c(0);
                     if (first is LiteralExpression || first is GroupExpression) {
                           return false;
                     }
                     if (first is ColumnReference) {
                           ColumnReference column = (ColumnReference)first;
                           string separator = ".";
                           if (byj != null) {
                                 // Only the first character of the PeriodsSeparator setting is
                                 // used, and "." is the value given to SV and used when byj is
                                 // null.
                                 separator = StringHelper.SV(byj.IS("PeriodsSeparator"), ".");
                           }
                           if (FieldPathNode.IsSingleField(column.K(), separator[0])) {
                                 return false;
                           }
                     }
               }
               return base.IsPathSeparatorField(field);
         }
         protected internal override bool IsPushableFilter(Expression filter) {
               if (!(filter is BinaryExpression)) {
                     return base.IsPushableFilter(filter);
               }
               BinaryExpression comparison = (BinaryExpression)filter;
               Expression left = comparison.U();
               Expression right = comparison.j();
               if (left is GroupExpression) {
                     string name = StringHelper.vf(((Document)(GroupExpression)left).K());
                     bool known = false;
                     // A group on the left is pushed when StringHelper.vf of its name matches any
                     // entry of AggregateOperators or IndexTypes. Both loops run to the end
                     // instead of stopping at a match.
                     foreach (string aggregateOperator in SharedHelpers.AggregateOperators) {
                           if (StringHelper.SY(aggregateOperator, name)) {
                                 known = true;
                           }
                     }
                     foreach (string indexType in SharedHelpers.IndexTypes) {
                           if (StringHelper.SY(indexType, name)) {
                                 known = true;
                           }
                     }
                     if (known) {
                           return true;
                     }
                     pp(comparison);
                     ReleaseClauses();
                     return false;
               }
               // A column on the right, or anything other than a column on the left, stops
               // pushing.
               if (right is ColumnReference || !(left is ColumnReference)) {
                     pp(comparison);
                     ReleaseClauses();
                     return false;
               }
               ColumnReference column = (ColumnReference)left;
               ColumnDefinition definition = null;
               // The definition comes from CursorFactory2.m for source.n() or byj's database
               // setting, and for the column's own source or the request source. Lookup errors are
               // swallowed and leave definition null, the same as a null byj.
               if (byj != null) {
                     try {
                           string database = source.n() != null ? source.n() : byj.IS("database");
                           Cursor mapping = CursorFactory2.m(byj, (string)null, database, column.RN() == null ? source.E() : column.RN().E());
                           definition = mapping.n(column.K());
                     } catch (System.Exception) {
                     }
               }
               if (definition == null) {
                     pp(comparison);
                     ReleaseClauses();
                     return false;
               }
               bool pushable = true;
               bool isObjectId = StringHelper.SY(CollectionSchemaBase.BsonTypeName(7), definition.i()) || StringHelper.SY(CollectionSchemaBase.BsonTypeName(7), definition.Wx("other:datasourcedatatype"));
               // byj is non-null here, because a null byj leaves definition null and returns
               // earlier. When JJ is false for the CMKLocation setting, no filter that reaches
               // this point is pushed.
               if (!StringHelper.JJ(byj.IS("CMKLocation"))) {
                     pushable = false;
               } else if (comparison.t() == ExpressionOperator.Like) {
                     // Like is pushed only when definition.Q() is 16, the column is not
                     // isObjectId, and IsBsonTyped rejects its type name.
                     if (!(definition.Q() == 16 && !isObjectId && !CollectionSchemaBase.IsBsonTyped(definition.i()))) {
                           pushable = false;
                     }
               } else if (comparison.t() == ExpressionOperator.GreaterThan || comparison.t() == ExpressionOperator.GreaterThanOrEqual || comparison.t() == ExpressionOperator.LessThanOrEqual || comparison.t() == ExpressionOperator.LessThan) {
                     // Range comparisons are pushed only for the listed Q() codes or for
                     // isObjectId columns. Operators not named in this chain, such as Equal, are
                     // pushed whenever a definition exists.
                     bool comparable = definition.Q() == 8 || definition.Q() == 11 || definition.Q() == 12 || definition.Q() == 15 || definition.Q() == 7 || definition.Q() == 6 || definition.Q() == 16 ? true : isObjectId;
                     if (!comparable) {
                           pushable = false;
                     }
               } else if (comparison.t() == ExpressionOperator.In && right is ArrayTypeNode) {
                     pushable = false;
               }
               if (pushable) {
                     return true;
               }
               pp(comparison);
               ReleaseClauses();
               return false;
         }
         protected internal override bool ValidateSchemaSource(QueryShape shape) {
               // When nI() is false the base check decides. Otherwise the shape is valid only if
               // TableReference.Find matches it and shape.r().U() passes nn(). If not, r() is
               // released with UnsupportedSource.
               if (!shape.nI()) {
                     return base.ValidateSchemaSource(shape);
               }
               TableReference table = TableReference.Find(shape, byj);
               if (table != null && shape.r().U().nn()) {
                     return true;
               }
               o((object)shape.r(), ReleaseReason.UnsupportedSource);
               return false;
         }
         protected internal override bool IsMongoFieldNode(Expression node) {
               // Only column references can be field nodes, and they still have to pass the base
               // check.
               if (!(node is ColumnReference)) {
                     return false;
               }
               return base.IsMongoFieldNode(node);
         }
         protected internal override bool IsBsonTypeMatch(SortKey key) {
               Expression operand = key.m();
               // Sorting on a group expression never counts as a type match.
               if (operand is GroupExpression) {
                     return false;
               }
               if (operand is ColumnReference) {
                     ColumnDefinition match = null;
                     ColumnDefinition[] columns = new ColumnDefinition[0];
                     // If column lookup fails, columns stays empty, no match is found, and the
                     // decision goes to the base check.
                     try {
                           columns = lD().Sl(null, source.n() != null ? source.n() : lD().IS("database"), source.E());
                     } catch (System.Exception) {
                     }
                     foreach (ColumnDefinition column in columns) {
                           // The first column whose U() matches the sort column's K() under SY is
                           // used.
                           if (StringHelper.SY(column.U(), ((ColumnReference)operand).K())) {
                                 match = column;
                                 break;
                           }
                     }
                     if (match != null && !StringHelper.JJ(match.Wx("__SOURCE_BSON_TYPE_NAME"))) {
                           int bsonType = CollectionSchemaBase.SqlNameToBsonType(match.Wx("__SOURCE_BSON_TYPE_NAME"));
                           // A column whose __SOURCE_BSON_TYPE_NAME maps to 4 is never a type
                           // match for sorting.
                           if (bsonType == 4) {
                                 return false;
                           }
                     }
               }
               return base.IsBsonTypeMatch(key);
         }
         private void ReleaseClauses() {
               if (limitClause != null) {
                     o((object)limitClause, ReleaseReason.LimitNotPushed);
               }
               if (orderClause != null) {
                     o((object)orderClause, ReleaseReason.OrderNotPushed);
               }
         }
         public SchemaAwareRewriter() {
         }
   }
}
