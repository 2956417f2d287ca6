/*
 * Copies connection properties from conn into the request parameters spm after TM.L has run on
 * both. AccountEndpoint and AccountKey are required and throw a 500 error when dZ.rK holds for
 * them. SeparatorCharacter falls back to ".", and the other options are copied as read.
 */
namespace ehp200V
{
	internal class SdW
	{
		public static void eval(jY conn, gfd spm)
		{
			TM.L(spm, conn);
			
			if (!dZ.rK(conn.dd("AccountEndpoint")))
				spm.yT("AccountEndpoint", conn.dd("AccountEndpoint"));
			else
				throw SlI.U("500", "The {0} connection property is required.", "AccountEndpoint");
			
			if (!dZ.rK(conn.dd("AccountKey")))
				spm.yT("AccountKey", conn.dd("AccountKey"));
			else
				throw SlI.U("500", "The {0} connection property is required.", "AccountKey");
			
			// Sda.init reads the first character of this value as SEPARATOR.
			if (!dZ.rK(conn.dd("SeparatorCharacter")))
				spm.yT("SeparatorCharacter", conn.dd("SeparatorCharacter"));
			else
				spm.yT("SeparatorCharacter",".");

			spm.yT("TokenType", conn.dd("TokenType"));
			spm.yT("PageSize", conn.dd("PageSize"));
			spm.yT("MultiThreadCount", conn.dd("MultiThreadCount"));
			spm.yT("CalculateAggregates", conn.dd("CalculateAggregates"));
			spm.yT("ConsistencyLevel", conn.dd("ConsistencyLevel"));
			spm.yT("x-ms-version", "2018-12-31");
			
			spm.yT("FlattenArrays", conn.dd("FlattenArrays"));
			spm.yT("FlattenObjects", conn.dd("FlattenObjects"));
			spm.yT("RowScanDepth", conn.dd("RowScanDepth"));
			spm.yT("TypeDetectionScheme", conn.dd("TypeDetectionScheme"));
		}
	}
}
