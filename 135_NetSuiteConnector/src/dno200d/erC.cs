/*
 * Sends a SOAP upsertList request built from the "record" entries of the arguments. oo prepares
 * the envelope header for the upsertList action and the versioned messages namespace. It then
 * requires an account id, wraps each record in an upsertList element, adds the closing part and
 * reads the response. The response reader is pointed at each writeresponse for status, at each
 * statusdetail for warnings, and at each writeresponse status for embedded errors. The pusherrors
 * argument, when given, turns error suppression on or off.
 */
using System.Data.SqlTypes;
using System.Data.Common;
using System.Security.Cryptography;

namespace dno200d
{
	internal class erC : eBe, LF
	{
		/// <summary>
		/// Returns an empty string every time.
		/// </summary>
		public string oJ()
		{
			string ret = "";
			
			return ret;
		}

		public void oo(wvy pstMethod)
		{
		  this.h = pstMethod;
		  
			string path = "webservicesurl";

			S(path);

			Y("record", 0);

			this.F();

			this.E.q(this.V());

			this.E.h("upsertList");

			this.E.Y("urn:messages_" + pstMethod.HN("nsversion") + ".platform.webservices.netsuite.com");

			string data = this.E.j();

			data = data + this.m(pstMethod);

			this.E.a(data);

			// The account check comes after the header is built but before the body is added, so a
			// missing account id fails before anything is sent.
			bool bIsNull = Av.ky(pstMethod.HN("accountid"));

			if (bIsNull)
			{
				throw evU.q("UpsertList", "An account must be specified in order to login to NetSuite.", new object[0]);
			}
			

			wyt sb = new wyt();

			sb.bd("    <upsertList xmlns=\"urn:messages_" + pstMethod.HN("nsversion") + ".platform.webservices.netsuite.com\">\r\n");

			// Record strings are appended as given, so each must already be an XML fragment for
			// the messages namespace.
			for (int i = 0; i < pstMethod.Hi("record"); i++)
			{
				sb.bd(pstMethod.Mf("record", i));
			}

			sb.bd("    </upsertList>\r\n");
		
			this.E.n(sb.ToString());

			this.E.q(this.u());

			string d = this.E.p();

			evt rdr = new evt(pstMethod);

			// Check for embedded error suppression.
			bool bSuppressErrors = false;
			// Suppression is passed to the reader only when pusherrors is supplied; otherwise the
			// reader keeps its own default.
			if (Av.ky(pstMethod.HN("pusherrors")) == false)
			{
				bSuppressErrors = Av.VB(pstMethod.HN("pusherrors"), false);
				rdr.q(bSuppressErrors);
			}

			wPo<string> setStatusSearchElements = new wPo<string>();
			setStatusSearchElements.Add(@"/envelope/body/upsertlistresponse/writeresponselist/writeresponse");

			wPo<string> setWarningSearchElements = new wPo<string>();
			setWarningSearchElements.Add(@"/envelope/body/upsertlistresponse/writeresponselist/writeresponse/status/statusdetail");

			wPo<string> setEmbeddedErrorSearchElements = new wPo<string>();
			setEmbeddedErrorSearchElements.Add(@"/envelope/body/upsertlistresponse/writeresponselist/writeresponse");
			rdr.IN(@"/envelope/body/upsertlistresponse/writeresponselist/writeresponse/status");
			rdr.S(setEmbeddedErrorSearchElements);
			rdr.k(setWarningSearchElements);
			
			// Parses the response text d, collecting status at each writeresponse element.
			rdr.m(d,setStatusSearchElements);
		
		}
	}
}
