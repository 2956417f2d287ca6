/*
 * Create builds from a host, an int type and text, and Open builds from a SqlParser.
 */
namespace Ado.Email {
    internal interface StatementFactory {
        CommandBase Create(CommandHost host, int type, string text);
        CommandBase Open(CommandHost host, SqlParser parser);
    }
}
