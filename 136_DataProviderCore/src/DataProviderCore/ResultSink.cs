/*
 * Passes each submitted string to writer, but first throws MetadataException with the stored error
 * text when xf(error) is false.
 */
using System.Data;
using System.Data.SqlTypes;

namespace DataProviderCore 
 
{ 	internal class ResultSink
	{
		private ResponseWriter writer;
		private string error;
		public void Submit(string b)
		{
			bool d = StringUtil.xf(error);
			if (!(d)) 
			{
				throw new MetadataException("", error);
			}
			this.writer.r(b);
			this.writer.e();
		}
	}
}
