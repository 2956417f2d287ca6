/*
 * Fetches CustomObject metadata for one batch of object names and writes their descriptions into
 * maps shared with other batches. Nr builds and sends one SOAP readMetadata call, then hands the
 * response to an HM parser that calls NQ for each row it maps. c names the task from its batch
 * index.
 */
using System;
using rfo230H;

namespace rfo230H {
internal sealed class xVc : yy, BA {
   private readonly int index;
   private readonly AVM context;
   private readonly xRV input;
   private readonly string metadataUrl;
   private readonly string sessionId;
   private readonly IcB<string> objectNames;
   private readonly AcR<string, string> objectDescriptions;
   private readonly AcR<string, AcR<string, string>> columnDescriptions;
   public xVc(int index, AVM context, xRV input, string metadataUrl, string sessionId, IcB<string> objectNames, AcR<string, string> objectDescriptions, AcR<string, AcR<string, string>> columnDescriptions) {
      this.index = index;
      this.context = context;
      this.input = input;
      this.metadataUrl = metadataUrl;
      this.sessionId = sessionId;
      this.objectNames = objectNames;
      this.objectDescriptions = objectDescriptions;
      this.columnDescriptions = columnDescriptions;
   }
   public void Nr(IBQ task) {
      xVW call = new xVW(this.context);
      call.t(true);
      call.z(metadataUrl);
      call.MY(sessionId);
      call.k("<SessionHeader xmlns=\"http://soap.sforce.com/2006/04/metadata\"><sessionId>{0}</sessionId></SessionHeader>");
      call.F("xsi", "http://www.w3.org/2001/XMLSchema-instance");
      call.L("readMetadata");
      call.j("http://soap.sforce.com/2006/04/metadata");
      call.B("type", "CustomObject");
      // One fullName parameter is added per object name, so a single call covers the whole batch.
      xxt<string> names = objectNames.a();
      try {
         while (names.MoveNext()) {
            call.B("fullName", names.Current);
         }
      } finally {
         if (names != null) {
            ((IDisposable)names).Dispose();
         }
      }
      call.p(true, input);
      string response = call.p();
      HM handler = new HM(this.context);
      handler.S(this);
      xxu mapping = new xxu();
      // Each response path maps to a row column that NQ reads by name.
      mapping.a("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fullName", "ObjectName");
      mapping.a("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/description", "ObjectDescription");
      mapping.a("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields/fullName", "FieldName");
      mapping.a("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields/description", "FieldDescription");
      handler.sH(mapping);
      // Both records and their fields are repeating elements. NQ handles rows that carry an object
      // name with or without a field.
      IcB<string> repeatPaths = new IcB<string>();
      repeatPaths.Add("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records");
      repeatPaths.Add("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields");
      handler.sg(repeatPaths);
      handler.u(response);
   }
   /// <summary>
   /// Rows without an object name are ignored. Object names are lower-cased to match the lookups in
   /// xVM. A field is stored only when both its name and description are present, in a per-object
   /// map created on first use.
   /// </summary>
   public void NQ(AVM row) {
      xRV values = row.iK();
      string objectName = values.wK("ObjectName");
      string objectDescription = values.wK("ObjectDescription");
      if (objectName != null) {
         objectName = objectName.ToLower();
         if (objectDescription != null) {
            objectDescriptions.Pi(objectName, objectDescription);
         }
         string fieldName = values.wK("FieldName");
         string fieldDescription = values.wK("FieldDescription");
         if (fieldName != null && fieldDescription != null) {
            AcR<string, string> columns = columnDescriptions.W(objectName);
            if (columns == null) {
               columns = new AcR<string, string>();
               columnDescriptions.Pi(objectName, columns);
            }
            columns.Pi(fieldName, fieldDescription);
         }
      }
   }
   /// <summary>
   /// Example: batch index 3 gives 'ReadMetaData-3'.
   /// </summary>
   public string c() {
      string name = "ReadMetaData-" + index;
      return name;
   }
}
}
