/*
 * Runs the CreateSchema procedure: it requires TableName, guards the optional output file, then
 * hands TableName, FileName and SimplifyNames set to "false" to a SchemaWriterProcedure through
 * session.bz. The file checks run only when ji returns false for FileName.
 */
namespace App.Counters {
internal class CreateSchemaCommand : CouchbaseContext, IProcedure {
  public string GetSqlText() {
    string sql = "";
    return sql;
  }

  public void Execute(ProcedureSession session) {
    this.Initialize(session);

    this.SetConnectionProperty("CreateSchema", LogLevel.bos);
    this.RequireSetting("CreateSchema", "TableName");

    string tableName = session.YG("TableName");
    string fileName = session.YG("FileName");
    bool overwrite = StringHelper.tG(session.YG("Overwrite"), false);

    bool flag = StringHelper.ji(fileName);
    if (!flag) {
      this.SetConnectionProperty("CreateSchema", LogLevel.B);

      // With Overwrite true, StringHelper.id is called on the file first; with it false, a true
      // result from StringHelper.q aborts with an exception before anything is written.
      flag = !overwrite;
      if (!flag) {
        StringHelper.id(fileName);
      }
      else {
        flag = !StringHelper.q(fileName);
        if (!flag) {
          throw new CouchbaseException("Couchbase", "FileName passed to CreateSchema already exists, and Overwrite is not enabled");
        }
      }
    };

    ArgumentMap arguments = session.Ts();
    arguments.MU("TableName", tableName);
    arguments.MU("FileName", fileName);
    arguments.MU("SimplifyNames", "false");

    session.bz(new SchemaWriterProcedure(), arguments);
  }
}
}
