/*
 * Reuses the FrO setup, key building, schema mapping and select filtering to write the result as
 * JSON instead of Atom. WriteHeader opens an optional callback call and the results array, and
 * WriteMainModule writes one object per record with a __metadata part and typed values.
 * FinalizeResult closes the array, adds __next and __count, closes the callback call and does the
 * final write. Flushing after 151 buffered records uses write(ues) from FrO.
 */
using System;
using System.Text.RegularExpressions;

namespace cia160o
{

	internal sealed class Frv : FrO
	{
		  private string responseVersion;
		  private int resultCounter;
		  private string metadataType = null;
		  private string metadataUri = null;

		  public static string METADATA = "__metadata"; //$NON-NLS-1$
		  public static string METADATA_URI = "uri"; //$NON-NLS-1$
		  public static string METADATA_TYPE = "type"; //$NON-NLS-1$

		  /// <summary>
		  /// responseVersion is fixed at 2.0, so WriteHeader and FinalizeResult take the branch
		  /// with the results wrapper and the __next and __count fields.
		  /// </summary>
		  public Frv()
			: base()
		  {
				resultCounter = 0;
				responseVersion = "2.0"; //$NON-NLS-1$
		  }

		  /// <summary>
		  /// ues.bje.J is cleared before the FrO setup runs. metadataType joins Internal,
		  /// odata:container, Schema. and odata:title, so Sales and Orders give
		  /// InternalSalesSchema.Orders, and metadataUri joins the adjusted baseLinkUrl with the
		  /// title.
		  /// </summary>
		  public override void oJ(Fee ues)
		  {
				ues.bje.J = null;
				base.oJ(ues);

				string containerName = rssData.A("odata:container"); //$NON-NLS-1$
				string baseName = rssData.A("odata:title"); //$NON-NLS-1$

				metadataType = "Internal" + containerName + "Schema." + baseName; //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$
				metadataUri = baseLinkUrl + attElementName; //$NON-NLS-1$
		  }

		  /// <summary>
		  /// Writes an error object whose message holds lang en-US and value; the three closing
		  /// braces close message, error and the outer object.
		  /// </summary>
		  protected internal override void FormatError(Fee ues, Fcv rce)
		  {
				string codeString = Frs.g(rce.M());
				string messageString = Frs.g(rce.A());

				atomResponse.Gp("{\r\n"); //$NON-NLS-1$
				atomResponse.Gp("\"error\": {\r\n"); //$NON-NLS-1$

				WriteValueElement("code", STRING_TYPE, codeString); //$NON-NLS-1$
				writeComma();
				atomResponse.Gp("\"message\": {\r\n"); //$NON-NLS-1$
				WriteValueElement("lang", STRING_TYPE, "en-US"); //$NON-NLS-1$ //$NON-NLS-2$
				writeComma();
				WriteValueElement("value", STRING_TYPE, messageString); //$NON-NLS-1$
				atomResponse.Gp("\r\n}"); //$NON-NLS-1$
				atomResponse.Gp("\r\n}"); //$NON-NLS-1$
				atomResponse.Gp("\r\n}"); //$NON-NLS-1$
		  }

		  /// <summary>
		  /// The callback name is written before the JSON only when CallbackName accepts it, and
		  /// FinalizeResult checks the same name before adding ");", so the wrapper stays balanced.
		  /// </summary>
		  protected internal override void WriteHeader(Fee ues, FcG data)
		  {
				string attCallbackName = CallbackName();
				//Add a callback function if requested by the user
				if (!FFr.D(attCallbackName))
				{
					 atomResponse.Gp(attCallbackName).Gp("("); //$NON-NLS-1$
				}

				if (responseVersion.Equals("1.0")) //$NON-NLS-1$
				{
					 //Wrap the feed in an outer "d" element
					 atomResponse.Gp("{\r\n"); //$NON-NLS-1$
					 atomResponse.Gp(""); //$NON-NLS-1$
				}
				else
				{
					 //Wrap the feed in an outer "d" element w/ a "results" element
					 atomResponse.Gp("{\r\n"); //$NON-NLS-1$
					 atomResponse.Gp(""); //$NON-NLS-1$
					 atomResponse.Gp("\"results\": "); //$NON-NLS-1$
				}

				atomResponse.Gp("["); //$NON-NLS-1$

		  }

		  /// <summary>
		  /// WriteIdUrlPart runs before the metadata so that keyBuf holds this record's key part
		  /// for the uri. write(ues, key) sets Location and 201 for POST requests.
		  /// </summary>
		  protected internal override void WriteMainModule(Fee ues, FcG data)
		  {
				idx++;
				WriteIdUrlPart(data);
				write(ues, keyBuf.ToString());

				// resultCounter is never reset, so records stay comma-separated across flushes.
				if (resultCounter > 0)
				{
					 //Comma-separate multiple result objects
					 atomResponse.Gp(", "); //$NON-NLS-1$
				}
				atomResponse.Gp("\r\n{"); //$NON-NLS-1$
				WriteMetadataElement(metadataUri, metadataType);

				Fhq schemaItems = schemaMap.A();
				while (schemaItems.ot())
				{
					 string key = (string) schemaItems.oI();
					 if (selectList.h() > 0)
					 {
//						  If select clause specified AndAlso this attribute is specified by the select clause
						  if (!selectList.ContainsKey(key))
						  {
//								not specified, just continue
								continue;
						  }
					 }
					 string attType = C(key);
					 // Columns whose schema type C does not recognize are left out. Each written
					 // value is preceded by a comma because the metadata part always comes first.
					 if (attType.Length > 0)
					 {
						  string attVal = data.A(key);
						  writeComma();
						  key = x(key);
						  WriteValueElement(key, attType, attVal);
					 }
				}
				atomResponse.Gp("\r\n}"); //$NON-NLS-1$

				bufferedCount++;

				if (bufferedCount > 150)
				{
					 //flush to output
					 write(ues);
					 bufferedCount = 0;
				}
				resultCounter++;
		  }

		  /// <summary>
		  /// For version 2.0 this closes results, adds __next and __count when present, and closes
		  /// both wrapper objects; a count of 42 is written as the quoted string "42".
		  /// </summary>
		  protected internal override void FinalizeResult(Fee ues)
		  {
				atomResponse.Gp("\r\n]"); //$NON-NLS-1$
				if (responseVersion.Equals("1.0")) //$NON-NLS-1$
				{
					 atomResponse.Gp("}"); //$NON-NLS-1$
				}
				else
				{
					 string nextUrl = ues.s().A("odata:nexturl");
					 if (nextUrl != null)
					 {
						  atomResponse.Gp(", \"__next\": \"" + nextUrl + "\"\r\n");
					 }
					 string attCountVal = rssData.bI("odata:count", true); //$NON-NLS-1$
					 if (!FFr.D(attCountVal))
					 {
						  atomResponse.Gp(", \"__count\": \"" + attCountVal + "\"\r\n"); //$NON-NLS-1$ //$NON-NLS-2$		  
					 }
					 else
					 {
						  atomResponse.Gp("\r\n"); //$NON-NLS-1$
					 }
					 atomResponse.Gp("}\r\n"); //$NON-NLS-1$
					 atomResponse.Gp("}"); //$NON-NLS-1$
				}
				string attCallbackName2 = CallbackName();
				if (!FFr.D(attCallbackName2))
				{
					 atomResponse.Gp(");"); //$NON-NLS-1$
				}
				write(ues);
		  }

		  /// <summary>
		  /// The uri gets keyBuf appended, so metadataUri svc/Orders and key part (7) give
		  /// svc/Orders(7). A comma separates uri and type only when both are present.
		  /// </summary>
		  private void WriteMetadataElement(string uri, string typeName)
		  {
				atomResponse.Gp("\r\n\"") //$NON-NLS-1$
				.Gp(Frv.METADATA)
				.Gp("\": {\r\n"); //$NON-NLS-1$
				if (uri != null)
				{
					 atomResponse.Gp("\"").Gp(Frv.METADATA_URI).Gp("\": \"").Gp(uri).Gp(keyBuf.ToString()).Gp("\""); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$
				}
				if (typeName != null)
				{
					 if (uri != null)
					 {
						  writeComma();
					 }

					 atomResponse.Gp("\"").Gp(Frv.METADATA_TYPE).Gp("\": \"").Gp(typeName).Gp("\"\r\n"); //$NON-NLS-1$ //$NON-NLS-2$
				}

				atomResponse.Gp("}"); //$NON-NLS-1$
		  }

		  /// <summary>
		  /// Returns odata:callback only if it is a dot-separated chain of names made of letters,
		  /// digits, underscores or dollar signs, none starting with a digit, such as app.handle.
		  /// Any other value gives null, so no wrapper is written.
		  /// </summary>
		  private string CallbackName()
		  {
				string name = rssData.bI("odata:callback", true); //$NON-NLS-1$
				if (FFr.D(name) || !Regex.IsMatch(name, @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*\z"))
				{
					 return null;
				}
				return name;
		  }

		  private void writeComma()
		  {
				atomResponse.Gp(", "); //$NON-NLS-1$
		  }

		  /// <summary>
		  /// Writes the key and a value chosen by Edm type: null for a missing value, quoted Frs.g
		  /// text for String and Double, quoted Frs.K output for DateTime, the raw text for Int32,
		  /// Frs.M output for Boolean, and unquoted Frs.g output for Decimal.
		  /// </summary>
		  private void WriteValueElement(string key, string valueType, string urValue)
		  {
				if (key != null && valueType != null)
				{
					 atomResponse.Gp("\"").Gp(key).Gp("\": "); //$NON-NLS-1$ //$NON-NLS-2$
					 if (urValue == null)
					 {

						  atomResponse.Gp("null"); //$NON-NLS-1$

					 }
					 else if (valueType.Equals(STRING_TYPE) || valueType.Equals(DOUBLE_TYPE))
					 {

						  atomResponse.Gp("\"").Gp(Frs.g(urValue)).Gp("\" "); //$NON-NLS-1$ //$NON-NLS-2$

					 }
					 else if (valueType.Equals(DATETIME_TYPE))
					 {

						  atomResponse.Gp("\"").Gp(Frs.K(urValue)).Gp("\""); //$NON-NLS-1$ //$NON-NLS-2$

					 }
					 else if (valueType.Equals(INTEGER_TYPE))
					 {

						  atomResponse.Gp(urValue);

					 }
					 else if (valueType.Equals(BOOLEAN_TYPE))
					 {

						  atomResponse.Gp(Frs.M(urValue));

					 }
					 else if (valueType.Equals(DECIMAL_TYPE))
					 {

						  atomResponse.Gp(Frs.g(urValue));

					 }
				}
		  }
	}
}
