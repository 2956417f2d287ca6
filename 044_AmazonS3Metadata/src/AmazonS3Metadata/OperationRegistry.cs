/*
 * A static constructor fills ServiceTypes, keyed by upper-case names, with the class for each
 * operation. EXECUTEOPERATION, SELECT, INSERT, DELETE and TESTCONNECTION map to ExecuteOperation,
 * SelectObjects, ObjectOperation, BucketListOperation and TestConnection. DateFormats holds a
 * date-time pattern with milliseconds and offset. CreateOperation wraps the gkj.f result in a yyR
 * together with a new gZw.
 */
namespace AmazonS3Metadata
{
	internal class OperationRegistry
	{
		public static MessageDictionary<string, System.Type> ServiceTypes;
		public static MessageDictionary<string, System.Type> TypeCache;
		public static evL DateFormats;

		static OperationRegistry()
		{
			ServiceTypes = new MessageDictionary<string, System.Type>();

			TypeCache = null;

			DateFormats = new evL();

			evL formatSettings = DateFormats;

			string[] formats = new string[1];

			formats[0] = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";

			formatSettings.B(evd.DateTimeFormats, formats);

			DateFormats.B(evd.ValueFormat, ydm.frm);
			ServiceTypes.dC("MELMETRO.AMAZONS3ADOOPS.EXECUTEOPERATION", typeof(ExecuteOperation));
			ServiceTypes.dC("MELMETRO.AMAZONS3ADOOPS.SELECT", typeof(SelectObjects));
			ServiceTypes.dC("MELMETRO.AMAZONS3ADOOPS.INSERT", typeof(ObjectOperation));
			ServiceTypes.dC("MELMETRO.AMAZONS3ADOOPS.DELETE", typeof(BucketListOperation));
			ServiceTypes.dC("MELMETRO.AMAZONS3ADOOPS.TESTCONNECTION", typeof(TestConnection));
		}

		internal static vAv CreateOperation(ConnectionOptions parameters, evA transform)
		{
			vAv result1 = gkj.f(parameters, transform, null);

			vAv result = new yyR(parameters, result1, new gZw());

			return result;
		}
	}
}
