/*
 * An empty subclass of BaseConnection that SMTPConnection derives from; it adds no members.
 */
namespace reo150R {
  internal class SMTPSchemaDefinition : BaseConnection {
    public SMTPSchemaDefinition() {
    }
  }
}
