/*
 * Adapts the shared request pipeline to JSON responses: it builds the stream converter, turns HTTP
 * errors into connector exceptions and chooses the bearer token. CreateRequest maps
 * @odata.nextLink to nextLink in both of its branches. Schema calls build a different converter,
 * which calls d or m depending on whether flb holds exactly one entry. HandleError turns a 429
 * into an AuthException that carries the retry delay and turns certain not-found responses into a
 * ServerException. Every other error goes to the base class.
 */
namespace ExcelOnline.Settings
{
	/// <summary>
	/// Manages the opening and preparation of requests.
	/// </summary>
	internal class ODataRequestHandler : hWV
	{
		/// <summary>
		/// Configures the stream converter for our requests.
		/// </summary>
		public override hWY CreateRequest()
		{
			if (ValueHelper.Iv(X.lY("isSchemaCall"), "true"))
			{
			    hWB sampleconv = new hWB(X, false);
				sampleconv.k.o("/json/[@odata.nextLink]", "nextLink");
				gho convertStack = sampleconv.h;
				if (sampleconv.flb.hJ() == 1)
				{
					convertStack.d(sampleconv.k, sampleconv.flb.BU(0), false);
				}
				else
				{
					convertStack.m(sampleconv.k, sampleconv.flb, false);
				}
				convertStack.HH(true);

				RowData data = X.Ue();
				bool usepush = ValueHelper.IP(data.lB("pushRepeatElementName"), false);
				convertStack.m(data.lB("pushprefix"));
				convertStack.z(usepush);

				convertStack.HL(false);
				return sampleconv;
			}

			hWB conv = new hWB(X);
			conv.k.o("/json/[@odata.nextLink]", "nextLink");
			gho stack = conv.h;
			conv.ZY();

			stack.HH(true);

			RowData properties = X.Ue();
			bool usePush = ValueHelper.IP(properties.lB("pushRepeatElementName"), false);
			stack.m(properties.lB("pushprefix"));
			stack.z(usePush);

			stack.HL(false);
			return conv;
		}

		/// <summary>
		/// Customizes the thrown exceptions.
		/// </summary>
		public override void HandleError(System.Exception e)
		{
		    if (N.m() == 429)
		    {
		        AuthException gee = new AuthException("429", ValueHelper.Wg(e));
                ColumnNameGenerator resheads = N.C();
                // retry-after is rounded up and converted to milliseconds, so 1.2 becomes 2 and
                // then 2000. A result of 0 leaves the exception without a delay.
                int szTime = (int) System.Math.Ceiling(ValueHelper.C(ValueHelper.kt(resheads.t("retry-after")), 0d)) * 1000;
		        if (szTime > 0)
		        {
		            gee.V(szTime);
		        }
		        throw gee;
		    }

			string al = R.m();
			string tn = X.lY("tableName");
			if ((!(al == null || (al.Length <= 0))))
			{
				// A 404 with itemNotFound, a 400 with a malformed identifier, or a
				// worksheets-table error that WorkbookReader.IsRetryableError accepts all surface
				// as the same ServerException.
				if (N.m() == 404 && ValueHelper.C(al, "itemNotFound", true) || N.m() == 400 && ValueHelper.C(al, "Provided identifier is malformed", true) || ValueHelper.Iv(tn, "worksheets") && WorkbookReader.IsRetryableError(al, N.m(), X.Ue()))
				{
					throw new ServerException("Invalid Id or Not Found");
				}
			}
			base.HandleError(e);
		}

		/// <summary>
		/// Configure request level headers here.
		/// </summary>
		public override void ApplyAuthHeader()
		{
			// An externalToken that fails the kV check is sent as a Bearer token in place of the
			// base header logic.
			string externalToken = X.lY("externalToken");
			if (!(ValueHelper.kV(externalToken)))
			{
				o.u("Bearer " + externalToken);
			}
			else
			{
				base.ApplyAuthHeader();
			}
		}
	}
}
