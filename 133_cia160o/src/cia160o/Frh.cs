/*
 * Writes the same record output as JSON: an object whose d.results array holds one object per
 * record, each starting with a __metadata type and followed by every column in schema.y as a
 * string or null. oJ picks the schema and names, lU opens the array on the first record and puts
 * commas between records, and ob closes the array and objects and sends the rest. Output is
 * flushed with status 200 after every 151 records, and la writes a JSON error object with status
 * 400.
 */
using System;

namespace cia160o
{

	internal sealed class Frh : Fre, Frt
	{
		  private static string INDENT = "  ";
		  private static string INDENT2 = INDENT + INDENT;
		  private static string INDENT3 = INDENT2 + INDENT;

		  private FOq atomResponse = new FOq();
		  private bool headerWritten = false;
		  private Fer schema = null;
		  private string attElementName = "";
		  private string container = "";

		  private int bufferedCount = 0;
		  private int recordCount = 0;

		  public void la(Fee ues, Fcv rce)
		  {

				// The code and message pass through Frs.g before being placed inside JSON string
				// quotes.
				string errorCode = Frs.g(rce.M());
				string errorMessage = Frs.g(rce.A());

				atomResponse.Gp("{ \"error\": { \"code\":\"" + errorCode + "\", \"message\":{ \"lang\":\"en-US\", \"value\":\"" + errorMessage + "\" } } }");

				write(ues, 400);
		  } //end of method

		  public void ob(Fee ues)
		  {
				// The array and the enclosing objects are closed only if lU opened them.
				if (headerWritten)
				{
					 atomResponse.Gp("\r\n" + INDENT2 + "]\r\n" + INDENT + "}\r\n}"); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$ //$NON-NLS-4$ 

				}
				if (schema.y.K() <= 0)
				{
					 write(ues, 204);
				}
				else
				{
					 this.Flush(ues);
				}
		  } //end of the method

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
					 atomResponse.Gp("{\r\n"); //$NON-NLS-1$
					 atomResponse.Gp(INDENT + "\"d\" : {\r\n"); //$NON-NLS-1$
					 atomResponse.Gp(INDENT2 + "\"results\": [\r\n"); //$NON-NLS-1$
					 headerWritten = true;
				}
				string attElementType = "\"Internal" + container + "Schema." + attElementName + "Output\""; //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$ //$NON-NLS-4$ //$NON-NLS-5$ 

				// Unlike bufferedCount, recordCount is never reset, so every record after the
				// first is preceded by a comma, even across flushes.
				if (recordCount > 0)
				{
					 atomResponse.Gp(",\r\n"); //$NON-NLS-1$
				}

				atomResponse.Gp(INDENT3 + "{ "); //$NON-NLS-1$
				Fdz childSchema;
				string childKey;
				string childValue;
				atomResponse.Gp("\"__metadata\":{ \"type\":" + attElementType + " }"); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$
				for (int I = 0; I < schema.y.K(); I++)
				{
					 childSchema = (Fdz) schema.y.T(I);
					 childKey = childSchema.J;
					 childValue = data.A(childKey);
					 // Every present value is a quoted string whatever the column type; for
					 // example, Name Ann and a missing Age give , "Name":"Ann", "Age":null when
					 // Frs.g leaves Ann unchanged.
					 atomResponse.Gp(", \"" + childKey + "\":"); //$NON-NLS-1$ //$NON-NLS-2$
					 if (childValue != null)
					 {
						  atomResponse.Gp("\"" + Frs.g(childValue) + "\""); //$NON-NLS-1$ //$NON-NLS-2$
					 }
					 else
					 {
						  atomResponse.Gp("null"); //$NON-NLS-1$
					 }
				}
				atomResponse.Gp(" }"); //$NON-NLS-1$
				recordCount++;
				bufferedCount++;

				if (bufferedCount > 150)
				{
					 //flush to output
					 this.Flush(ues);
					 bufferedCount = 0;
				}
		  } //end of the method

		  protected internal void Flush(Fee ues)
		  {
				write(ues, 200);
		  }

		  /// <summary>
		  /// The status is set only while the current one is below 400, so an error code from la is
		  /// not replaced. The buffered text is then sent to ues.k if it is present.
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
