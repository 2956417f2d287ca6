/*
 * Holds one command's source name, command text, parameter reader and connection.
 */
namespace CalendarEvents
{
  internal class CommandSpec
  {
    public string SourceName;
    public string CommandText;
    public ConnectionStringReader Parameters;
    public DbConnectionInfo Connection;
  }
}
