/*
 * Writes a plain XML response in which each record becomes an element typed as Internal plus
 * container plus Schema. plus title plus Output, inside a root element named by odata:title. oJ
 * picks the schema and names, lU writes the root's opening tag on the first record and one child
 * per column in schema.y, and ob closes the root and sends the rest. Output is flushed with status
 * 200 after every 151 records.
 */
using System;

namespace cia160o
{

	internal sealed class FrU : Fre, Frt
	{

		  private static string INDENT = "  ";
		  private static string INDENT2 = INDENT + INDENT;

		  private FOq atomResponse = new FOq();
		  private bool headerWritten = false;
		  private Fer schema = null;
		  private string attElementName = "";
		  private string container = "";

		  private int bufferedCount = 0;

		  /// <summary>
		  /// The error body is sent with status 400, which write applies only when the current
		  /// status is below 400. Any failure here is ignored.
		  /// </summary>
		  public void la(Fee ues, Fcv rce)
		  {
				try
				{
					 ues.L("").bS("Content-Type", "application/xml;charset=utf-8");
					 atomResponse.Gp("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
					 atomResponse.Gp("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n");
					 atomResponse.Gp(INDENT + "<code>" + FFr.C(rce.M()) + "</code>\r\n"); //$NON-NLS-1$ //$NON-NLS-2$
					 atomResponse.Gp(INDENT + "<message xml:lang=\"en-US\">" + FFr.C(rce.A()) + "</message>\r\n"); //$NON-NLS-1$ //$NON-NLS-2$
					 atomResponse.Gp("</error>"); //$NON-NLS-1$
					 write(ues, 400);

				}
				catch (Exception)
				{
				}
		  } //end of method

		  /// <summary>
		  /// The root is closed only if a record opened it. When schema.y has no columns, status
		  /// 204 is requested; otherwise Flush requests 200.
		  /// </summary>
		  public void ob(Fee ues)
		  {
				if (headerWritten)
				{
					 atomResponse.Gp("</" + attElementName + ">"); //$NON-NLS-1$ //$NON-NLS-2$

				}
				if (schema.y.K() <= 0)
				{
					 write(ues, 204);
				}
				else
				{
					 Flush(ues);
				}
		  } //end of the method

		  /// <summary>
		  /// The names and schema are set only when the request data has odata:title; otherwise
		  /// they keep their defaults.
		  /// </summary>
		  public void oJ(Fee ues)
		  {
				FcG data = ues.s();
				if (data != null && data.A("odata:title") != null)
				{
					 attElementName = data.A("odata:title"); //$NON-NLS-1$
					 container = data.A("odata:container"); //$NON-NLS-1$

					 if (ues.bje.k.i() > 0)
					 {
						  Fcr sre = (Fcr) ues.bje.k.L();
						  if (sre != null)
						  {
								schema = sre.V();
						  }
					 }
					 else
					 {
						  string operationName = data.bI("_opname", false); //$NON-NLS-1$
						  if (operationName != null)
						  {
								schema = (Fer) ues.bje.p.f(operationName);

						  }

					 }

				}
		  } //end of the method

		  public void lU(Fee ues, FcG data)
		  {
				if (!headerWritten)
				{
					 atomResponse.Gp("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n"); //$NON-NLS-1$
					 atomResponse.Gp("<" + attElementName + " xmlns=\"http://www.w3.org/2005/Atom\" "); //$NON-NLS-2$
					 atomResponse.Gp("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" >\r\n"); //$NON-NLS-1$
					 headerWritten = true;
				}
				string attElementType = "\"Internal" + container + "Schema." + attElementName + "Output\""; //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$ //$NON-NLS-4$ //$NON-NLS-5$
				atomResponse.Gp(INDENT + "<element m:type=" + attElementType + ">\r\n"); //$NON-NLS-1$ //$NON-NLS-2$

				for (int I = 0; I < schema.y.K(); I++)
				{
					 Fdz childSchema = (Fdz) schema.y.T(I);
					 string childKey = childSchema.J;
					 string childValue = data.A(childKey);
					 // A missing value becomes an empty element with m:null="true"; a present
					 // value passes through FFr.C.
					 if (childValue != null)
					 {
						  atomResponse.Gp(INDENT2 + "<" + childKey + ">"); //$NON-NLS-1$ //$NON-NLS-2$
						  atomResponse.Gp(FFr.C(childValue));
						  atomResponse.Gp("</" + childKey + ">\r\n"); //$NON-NLS-1$ //$NON-NLS-2$
					 }
					 else
					 {
						  atomResponse.Gp(INDENT2 + "<" + childKey + " m:null=\"true\"/>\r\n"); //$NON-NLS-1$ //$NON-NLS-2$
					 }
				}
				atomResponse.Gp(INDENT + "</element>\r\n"); //$NON-NLS-1$
				bufferedCount++;

				if (bufferedCount > 150)
				{
					 //flush to output
					 Flush(ues);
					 bufferedCount = 0;
				}
		  } //end of the method

		  protected internal void Flush(Fee ues)
		  {
				write(ues, 200);
		  }

		  /// <summary>
		  /// The status is set only while the current one is below 400, so an earlier error code
		  /// wins. The text of atomResponse is then sent to ues.k if it is present, and any failure
		  /// is wrapped in an Fcv.
		  /// </summary>
		  protected internal void write(Fee ues, int urStatus)
		  {
				try
				{
					 FtM context = FLe.D();
					 if (context != null)
					 {
						  if (context.G().L() < 400)
						  {
								context.G().H(urStatus);
						  }
					 }
					 byte[] writeData = null;
					 Fri writer = ues.k;
					 writeData = FXr.r(atomResponse.ToString());
					 if (writer != null)
					 {
						  writer.oH(writeData);
						  writer.cX();
					 }

					 atomResponse.s(0);
				}
				catch (Exception e)
				{
					 throw new Fcv("rsb:ds_response", "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + FXt.L(e)); //$NON-NLS-1$ //$NON-NLS-2$
				}
		  }

	}
}
