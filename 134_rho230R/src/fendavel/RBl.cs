/*
 * Builds the descriptor that the fendavel message classes share, and builds it once. The static
 * constructor decodes an embedded Base64 blob into bytes. It pairs those bytes with a table of
 * nine message registrations, each holding a CLR type, a parser, property names and nested
 * registrations. It then hands both to RxJ.G. e() returns that cached RxJ, and message classes
 * such as RDE index into it through rF() to find their own RxB descriptor.
 */
namespace fendavel {
  /// <summary>Holder for reflection information of the HBase REST protocol buffer messages.</summary>
  internal static class RBl {
    /// <summary>
    /// Only the static constructor writes this field. C# runs that constructor before the first
    /// call to e(), so callers see the built value.
    /// </summary>
    private static RxJ descriptor_;
    /// <summary>
    /// Returns the cached descriptor instead of building it again.
    /// </summary>
    public static RxJ e() {
        RxJ descriptor = descriptor_;
        return descriptor;
    }    
      static RBl() {
        // The Base64 text is joined from fragments and decoded into the raw descriptor bytes that
        // RxJ.G receives below.
        byte[] descriptorData = System.Convert.FromBase64String(
            string.Concat(
          "ChNoYmFzZXByb3RvYnVmLnByb3RvEhVyc3NidXMuYXBhY2hlaGJhc2VvcHMi",
          "cwoHVmVyc2lvbhITCgtyZXN0VmVyc2lvbhgBIAEoCRISCgpqdm1WZXJzaW9u",
          "GAIgASgJEhEKCW9zVmVyc2lvbhgDIAEoCRIVCg1zZXJ2ZXJWZXJzaW9uGAQg",
          "ASgJEhUKDWplcnNleVZlcnNpb24YBSABKAki3gMKFFN0b3JhZ2VDbHVzdGVy",
          "U3RhdHVzEkMKCWxpdmVOb2RlcxgBIAMoCzIwLnJzc2J1cy5hcGFjaGVoYmFz",
          "ZW9wcy5TdG9yYWdlQ2x1c3RlclN0YXR1cy5Ob2RlEhEKCWRlYWROb2RlcxgC",
          "IAMoCRIPCgdyZWdpb25zGAMgASgFEhAKCHJlcXVlc3RzGAQgASgFEhMKC2F2",
          "ZXJhZ2VMb2FkGAUgASgBGokBCgZSZWdpb24SDAoEbmFtZRgBIAEoDBIOCgZz",
          "dG9yZXMYAiABKAUSEgoKc3RvcmVmaWxlcxgDIAEoBRIXCg9zdG9yZWZpbGVT",
          "aXplTUIYBCABKAUSFgoObWVtc3RvcmVTaXplTUIYBSABKAUSHAoUc3RvcmVm",
          "aWxlSW5kZXhTaXplTUIYBiABKAUaqQEKBE5vZGUSDAoEbmFtZRgBIAEoCRIR",
          "CglzdGFydENvZGUYAiABKAMSEAoIcmVxdWVzdHMYAyABKAUSEgoKaGVhcFNp",
          "emVNQhgEIAEoBRIVCg1tYXhIZWFwU2l6ZU1CGAUgASgFEkMKB3JlZ2lvbnMY",
          "BiADKAsyMi5yc3NidXMuYXBhY2hlaGJhc2VvcHMuU3RvcmFnZUNsdXN0ZXJT",
          "dGF0dXMuUmVnaW9uIhkKCVRhYmxlTGlzdBIMCgRuYW1lGAEgAygJIqsBCglU",
          "YWJsZUluZm8SDAoEbmFtZRgBIAEoCRI4CgdyZWdpb25zGAIgAygLMicucnNz",
          "YnVzLmFwYWNoZWhiYXNlb3BzLlRhYmxlSW5mby5SZWdpb24aVgoGUmVnaW9u",
          "EgwKBG5hbWUYASABKAkSEAoIc3RhcnRLZXkYAiABKAwSDgoGZW5kS2V5GAMg",
          "ASgMEgoKAmlkGAQgASgDEhAKCGxvY2F0aW9uGAUgASgJItwBCgtUYWJsZVNj",
          "aGVtYRIMCgRuYW1lGAEgASgJEjsKBWF0dHJzGAIgAygLMiwucnNzYnVzLmFw",
          "YWNoZWhiYXNlb3BzLlRhYmxlU2NoZW1hLkF0dHJpYnV0ZRI0Cgdjb2x1bW5z",
          "GAMgAygLMiMucnNzYnVzLmFwYWNoZWhiYXNlb3BzLkNvbHVtblNjaGVtYRIQ",
          "Cghpbk1lbW9yeRgEIAEoCBIQCghyZWFkT25seRgFIAEoCBooCglBdHRyaWJ1",
          "dGUSDAoEbmFtZRgBIAEoCRINCgV2YWx1ZRgCIAEoCSK7AQoMQ29sdW1uU2No",
          "ZW1hEgwKBG5hbWUYASABKAkSPAoFYXR0cnMYAiADKAsyLS5yc3NidXMuYXBh",
          "Y2hlaGJhc2VvcHMuQ29sdW1uU2NoZW1hLkF0dHJpYnV0ZRILCgN0dGwYAyAB",
          "KAUSEwoLbWF4VmVyc2lvbnMYBCABKAUSEwoLY29tcHJlc3Npb24YBSABKAka",
          "KAoJQXR0cmlidXRlEgwKBG5hbWUYASABKAkSDQoFdmFsdWUYAiABKAkiRAoE",
          "Q2VsbBILCgNyb3cYASABKAwSDgoGY29sdW1uGAIgASgMEhEKCXRpbWVzdGFt",
          "cBgDIAEoAxIMCgRkYXRhGAQgASgMInwKB0NlbGxTZXQSMAoEcm93cxgBIAMo",
          "CzIiLnJzc2J1cy5hcGFjaGVoYmFzZW9wcy5DZWxsU2V0LlJvdxo/CgNSb3cS",
          "CwoDa2V5GAEgASgMEisKBnZhbHVlcxgCIAMoCzIbLnJzc2J1cy5hcGFjaGVo",
          "YmFzZW9wcy5DZWxsIm8KB1NjYW5uZXISEAoIc3RhcnRSb3cYASABKAwSDgoG",
          "ZW5kUm93GAIgASgMEg8KB2NvbHVtbnMYAyADKAwSDQoFYmF0Y2gYBCABKAUS",
          "EQoJc3RhcnRUaW1lGAUgASgDEg8KB2VuZFRpbWUYBiABKANCTAoVcnNzYnVz",
          "LmFwYWNoZWhiYXNlb3BzQg1IQmFzZVByb3RvQnVmqgIjUlNTQnVzLkFwYWNo",
          "ZWhiYXNlT3BzLkhCYXNlUHJvdG9CdWZiBnByb3RvMw=="));
        // No dependency descriptors are supplied, so this descriptor is built on its own.
        RxJ[] dependencies = new RxJ[0];
        // There are nine top-level registrations. RDE.C reads element 0 of rF(), and RDE is
        // registered at index 0 here, so reordering this array changes what such index lookups
        // return.
        Rxc[] messageTypes = new Rxc[9];
    // Each Rxc takes the message type, its parser cast to RDD, the property names of its fields,
    // three nulls, and an array of nested registrations, which is null when there are none.
    messageTypes[0] = new Rxc(typeof(RDE), (RDD)RDE.O(), new string[]{ "RestVersion", "JvmVersion", "OsVersion", "ServerVersion", "JerseyVersion" }, null, null, null);
    // RDM carries two nested registrations, RDM.wG.wd and RDM.wG.wk, each with its own property
    // list.
    messageTypes[1] = new Rxc(typeof(RDM), (RDD)RDM.Y(), new string[]{ "LiveNodes", "DeadNodes", "Regions", "Requests", "AverageLoad" }, null, null, new Rxc[]{ new Rxc(typeof(RDM.wG.wd), (RDD)RDM.wG.wd.e(), new string[]{ "Name", "Stores", "Storefiles", "StorefileSizeMB", "MemstoreSizeMB", "StorefileIndexSizeMB" }, null, null, null), new Rxc(typeof(RDM.wG.wk), (RDD)RDM.wG.wk.p(), new string[]{ "Name", "StartCode", "Requests", "HeapSizeMB", "MaxHeapSizeMB", "Regions" }, null, null, null) });
    messageTypes[2] = new Rxc(typeof(RDG), (RDD)RDG.w(), new string[]{ "Name" }, null, null, null);
    messageTypes[3] = new Rxc(typeof(RDW), (RDD)RDW.f(), new string[]{ "Name", "Regions" }, null, null, new Rxc[]{ new Rxc(typeof(RDW.wU.wx), (RDD)RDW.wU.wx.D(), new string[]{ "Name", "StartKey", "EndKey", "Id", "Location" }, null, null, null) });
    messageTypes[4] = new Rxc(typeof(RDh), (RDD)RDh.e(), new string[]{ "Name", "Attrs", "Columns", "InMemory", "ReadOnly" }, null, null, new Rxc[]{ new Rxc(typeof(RDh.wv.wP), (RDD)RDh.wv.wP.Y(), new string[]{ "Name", "Value" }, null, null, null) });
    messageTypes[5] = new Rxc(typeof(RDf), (RDD)RDf.k(), new string[]{ "Name", "Attrs", "Ttl", "MaxVersions", "Compression" }, null, null, new Rxc[]{ new Rxc(typeof(RDf.ww.wY), (RDD)RDf.ww.wY.q(), new string[]{ "Name", "Value" }, null, null, null) });
    messageTypes[6] = new Rxc(typeof(RDv), (RDD)RDv.B(), new string[]{ "Row", "Column", "Timestamp", "Data" }, null, null, null);
    messageTypes[7] = new Rxc(typeof(RDa), (RDD)RDa.O(), new string[]{ "Rows" }, null, null, new Rxc[]{ new Rxc(typeof(RDa.wc.wS), (RDD)RDa.wc.wS.B(), new string[]{ "Key", "Values" }, null, null, null) });
    messageTypes[8] = new Rxc(typeof(RDs), (RDD)RDs.O(), new string[]{ "StartRow", "EndRow", "Columns", "Batch", "StartTime", "EndTime" }, null, null, null);
    // The outer Rxc has no type of its own; it only wraps the nine registrations.
    descriptor_ = RxJ.G(descriptorData, dependencies, new Rxc((System.Type[])null, messageTypes));
  }
}
}
