using System.Data.SqlTypes;
using System.Data.OleDb;

namespace DataProviderCore 
 
{ 	internal class NullHandler
	{
		
	}
}
