/*
 * Apply takes a SqlParser, and Commit takes no arguments.
 */
namespace Ado.Email {
    internal interface ITransaction {
        void Apply(SqlParser parser);
        void Commit();
    }
}
