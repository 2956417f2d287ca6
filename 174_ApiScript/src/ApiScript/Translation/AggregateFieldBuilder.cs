/*
 * Builds result column definitions for an aggregate query whose columns cannot be sampled from a
 * collection. ReadResultColumns walks the request's selected fields in order and builds one column
 * per field. It looks up each referenced source column in a Cursor built once from the session and
 * the table name. Aggregate expressions go to BuildAggregateColumn and other fields go to
 * BuildPlainColumn. ReadSampleColumns is not supported and always throws.
 */
#region AggregateFieldBuilder
namespace ApiScript.Translation
{
  internal sealed class AggregateFieldBuilder : CollectionSchemaBase {
    /// <summary>
    /// Resolves the source columns of tableName through Sl; when it is a DataSession, it also
    /// supplies the Session used for type details.
    /// </summary>
    private DatabaseSession session;
    private string tableName;
    // コンストラクタ
    public AggregateFieldBuilder(MongoConnection mongoConnection, DatabaseSession session, string tableName)
         : base(mongoConnection, null) {
      this.session = session;
      this.tableName = tableName;
    }
    protected internal override ColumnDefinition[] ReadSampleColumns(string collection, string table) {
      throw new UnsupportedCommandException("No support.");
    }
    /// <summary>
    /// statement must be an ElementContainer; any other object makes the cast throw
    /// InvalidCastException before any column is built.
    /// </summary>
    protected internal override ColumnDefinition[] ReadResultColumns(string collection, object statement) {
      ElementContainer request = (ElementContainer)statement;
      ColumnDefinition[] columns = new ColumnDefinition[request.RW().j()];
      Session dataSession = null;
      // A DataSession supplies the Session through Oq(); any other session falls back to a
      // NullSession, so BuildAggregateColumn receives a Session object either way.
      if (this.session is DataSession sessionWithData) {
        dataSession = sessionWithData.Oq();
      } else {
        dataSession = new NullSession(null);
      }
      // fieldMap is built once per call and shared by both builders, so every field of the request
      // is looked up in the same Cursor.
      Cursor fieldMap = new Cursor(this.session.Sl(null, this.tableName, request.RF().E()));
      DocumentList<Document> fields = request.RW();
      for (int index = 0; index < columns.Length; index++) {
        Document field = fields.c(index);
        ColumnDefinition column = null;
        // Output order follows the field order, and each column records its own position, e.g. the
        // third field becomes column index 2.
        if (field is GroupExpression aggregate) {
          column = BuildAggregateColumn(aggregate, index, dataSession, fieldMap);
        } else {
          column = BuildPlainColumn(field, index, fieldMap);
        }
        columns[index] = column;
      }
      return columns;
    }
    private ColumnDefinition BuildAggregateColumn(GroupExpression aggregate, int index, Session dataSession, Cursor fieldMap) {
      // -99 stays as the type when the function name matches none of the branches below, and it is
      // still passed on to s() for type details.
      int dataType = -99;
      string functionName = ((Document)aggregate).K();
      // COUNT and COUNT_DISTINCT share type code 11, and COUNT_BIG gets type code 12.
      if (StringHelper.SY("COUNT", functionName) || StringHelper.SY("COUNT_DISTINCT", functionName)) {
        dataType = 11;
      } else if (StringHelper.SY("COUNT_BIG", functionName)) {
        dataType = 12;
      } else if (StringHelper.SY("SUM", functionName)) {
        // SUM needs a ColumnReference as its first argument, or the cast throws. It takes that
        // source column's type, except that a source of type 11 is widened to 12, e.g. SUM over a
        // type-11 column reports 12 and over a type-8 column reports 8.
        ColumnReference argument = (ColumnReference)aggregate.K().c(0);
        ColumnDefinition source = fieldMap.n(argument.K());
        dataType = source.Q();
        if (11 == source.Q()) {
          dataType = 12;
        }
      } else if (StringHelper.SY("MAX", functionName) || StringHelper.SY("MIN", functionName)) {
        // MAX and MIN report the type of their first argument's source column unchanged.
        ColumnReference argument = (ColumnReference)aggregate.K().c(0);
        ColumnDefinition source = fieldMap.n(argument.K());
        dataType = source.Q();
      } else if (StringHelper.SY("AVG", functionName)) {
        dataType = 8;
      }
      BatchState typeInfo = dataSession.s(dataType, -1, -1, -1);
      ColumnDefinition result = new ColumnDefinition2(index, null, this.tableName, null, null, ((Document)aggregate).K(), ((Document)aggregate).n(), dataType, 0, typeInfo.n, typeInfo.E, typeInfo.I, false, false, false, false, true, false, false, null, null, null);
      return result;
    }
    private ColumnDefinition BuildPlainColumn(Document field, int index, Cursor fieldMap) {
      // When b() is non-null, its X() result is returned directly, so neither index nor fieldMap
      // is used for that field.
      if (field.b() != null) {
        return field.b().X();
      }
      // Otherwise the source column found by K() supplies the type and the other attributes; a
      // non-null RN() replaces source.t() in the fifth argument.
      ColumnDefinition source = fieldMap.n(field.K());
      ColumnDefinition result = new ColumnDefinition2(index, null, this.tableName, null, field.RN() != null ? field.RN().G() : source.t(), field.K(), field.n(), source.Q(), source.d(), source.v(), source.A(), source.s(), false, false, false, source.gK(), source.gy(), source.gt(), source.gU(), source.gQ(), source.gd(), null);
      return result;
    }
  }   // AggregateFieldBuilder
} // namespace ApiScript.Translation
#endregion AggregateFieldBuilder
