/*
 * A designer subclass that holds the byte array AssemblyLoader reads its states from.
 */
using Microsoft.ReportingServices.QueryDesigners;

namespace EvdeFen.SSRS
{
	public class MongoDBQueryDesigner : VDTQueryDesigner
	{
		internal static byte[] Payload;
	}
}
