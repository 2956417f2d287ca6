/*
 * Result-kind command holding only its source name, with an empty column list and all flags false.
 */
namespace DataProvider
{
    internal class ResultCommand : CommandBase2
    {
        private readonly QualifiedName source;
        public ResultCommand(QualifiedName source) : base(DataTypeCode.Result) { this.source = source; }
        public QualifiedName GetSource() { QualifiedName result = source; return (result); }
    }
}
