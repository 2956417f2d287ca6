/*
 * A pool task from COf that sends readMetadata for the CustomObject definitions of its group of
 * names and records their descriptions in maps passed in by COf. TE builds the SOAP envelope with
 * a SessionHeader and one fullName per name. It then hands the envelope to di with column and row
 * paths, with this task registered to receive rows in nV. nV stores lower-cased object names with
 * their descriptions and, per object, field descriptions keyed by field name.
 */
using System;

namespace zenrovik
{
	internal sealed class COw : hhY, CR
	{
		private readonly int index;

		private readonly XRV context;

		private readonly XVs settings;

		private readonly string serverUrl;

		private readonly string sessionId;

		private readonly hkk<string> objectNames;

		private readonly XTw<string, string> objectDescriptions;

		private readonly XTw<string, XTw<string, string>> columnDescriptions;

		public COw(int index, XRV context, XVs settings, string serverUrl, string sessionId, hkk<string> objectNames, XTw<string, string> objectDescriptions, XTw<string, XTw<string, string>> columnDescriptions)
		{
			this.index = index;
			this.context = context;
			this.settings = settings;
			this.serverUrl = serverUrl;
			this.sessionId = sessionId;
			this.objectNames = objectNames;
			this.objectDescriptions = objectDescriptions;
			this.columnDescriptions = columnDescriptions;
		}

		public void TE(hXX pool)
		{
			COu envelope = new COu(this.context);
			envelope.R(true);
			envelope.Z(this.serverUrl);
			envelope.Y("<SessionHeader xmlns=\"http://soap.sforce.com/2006/04/metadata\"><sessionId>" + this.sessionId + "</sessionId></SessionHeader>");
			envelope.l("xsi", "http://www.w3.org/2001/XMLSchema-instance");
			envelope.t("readMetadata");
			envelope.A("http://soap.sforce.com/2006/04/metadata");
			envelope.p("type", "CustomObject");
			// One fullName entry per name, so a single call covers all of this task's objects.
			hkk<string>.XO names = this.objectNames.D();
			try
			{
				while (names.MoveNext())
				{
					string name = names.Current;
					envelope.p("fullName", name);
				}
			}
			finally
			{
				if (names != null)
				{
					names.Dispose();
				}
			}
			envelope.K(true, this.settings);
			string requestBody = envelope.g();
			di parser = new di(this.context);
			parser.e(this);
			Xbe columns = new Xbe();
			columns.F("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fullName", "ObjectName");
			columns.F("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/description", "ObjectDescription");
			columns.F("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields/fullName", "FieldName");
			columns.F("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields/description", "FieldDescription");
			parser.nf(columns);
			hkk<string> rowPaths = new hkk<string>();
			rowPaths.Add("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records");
			rowPaths.Add("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields");
			parser.nk(rowPaths);
			parser.F(requestBody);
		}

		public void nV(XRV row)
		{
			XVs values = row.jV();
			string objectName = values.LS("ObjectName");
			string objectDescription = values.LS("ObjectDescription");
			// Nothing is stored for a row without ObjectName. A field description is stored under
			// that object only when FieldName and FieldDescription are both set.
			if (objectName != null)
			{
				// Lower-cased to match COf's lookups, which lower-case the table name; field names
				// keep their case.
				objectName = objectName.ToLower();
				if (objectDescription != null)
				{
					this.objectDescriptions.qS(objectName, objectDescription);
				}
				string fieldName = values.LS("FieldName");
				string fieldDescription = values.LS("FieldDescription");
				if (fieldName != null && fieldDescription != null)
				{
					XTw<string, string> fields = this.columnDescriptions.Pz(objectName);
					// The inner map for an object is created on its first field description.
					if (fields == null)
					{
						fields = new XTw<string, string>();
						this.columnDescriptions.qS(objectName, fields);
					}
					fields.qS(fieldName, fieldDescription);
				}
			}
		}

		public string wc()
		{
			// For example, index 2 gives 'ReadMetaData-2'.
			string result = "ReadMetaData-" + this.index;
			return result;
		}
	}
}
