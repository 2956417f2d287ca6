/*
 * Handles transaction control selected by the Verb parameter: it reports or sets auto-commit, and
 * begins, commits or rolls back a transaction. Without a transaction manager, GetAutoCommit
 * reports true and the other known verbs do nothing. SetIsolationLevel is accepted and ignored,
 * and an unknown verb throws ComparisonException.
 */
namespace App.Counters {
  internal class TransactionCommand:CouchbaseContext, IProcedure {
    public string GetCommandText() {
      string text = "";
      return text;
    }
    public void Execute(ProcedureSession session) {
      Initialize(session);
      TransactionManager transaction = this.GetTransaction();
      string verb = session.GetParameter("Verb");
      if (KeywordValidator.EqualsIgnoreCase(verb, "GetAutoCommit")) {
        bool autoCommit = transaction == null || transaction.IsAutoCommit();
        session.SetOutput("AutoCommit", autoCommit ? "true" : "false");
        session.CommitRow();
      }
      else if (KeywordValidator.EqualsIgnoreCase(verb, "SetAutoCommit")) {
        if (transaction != null) {
          bool enabled = KeywordValidator.ToBool(session.GetParameter("AutoCommit"), false);
          transaction.SetAutoCommit(session, base.Settings, enabled);
        }
      }
      else if (KeywordValidator.EqualsIgnoreCase(verb, "SetIsolationLevel")) {
      }
      else if (KeywordValidator.EqualsIgnoreCase(verb, "Begin")) {
        if (transaction != null)
          transaction.BeginTransaction(session, base.Settings);
      }
      else if (KeywordValidator.EqualsIgnoreCase(verb, "Commit")) {
        if (transaction != null)
          transaction.CommitTransaction(session, base.Settings);
      }
      else if (KeywordValidator.EqualsIgnoreCase(verb, "Rollback")) {
        if (transaction != null)
          transaction.RollbackTransaction(session, base.Settings);
      }
      else
        throw new ComparisonException("Couchbase", "Unsupported transaction verb: " + verb);
    }
  }
}
