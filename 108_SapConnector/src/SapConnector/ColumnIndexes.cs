/*
 * Assigns the inherited static column positions 0, 1 and 2.
 */
namespace SapConnector
{
    sealed class ColumnIndexes : ColumnMapBase
    {
        static ColumnIndexes()
        {
            FirstIndex = 0;
            SecondIndex = 1;
            ThirdIndex = 2;
        }
    }
}
