/*
 * Classifies a reroute string by its leading prefix and keeps the value with any recognised prefix
 * removed. It also defines plain field holders for a reader context, a schema catalog and request
 * settings, each with empty or null defaults. ContentSource reads its kind and value only in the
 * constructor and exposes them through getters afterwards.
 */
using System;

namespace Compression {

  sealed class ReaderContext {
    public SchemaElement Source = null;
    public SortableEntry Target = null;
    public string Label = "";

    public ReaderContext() { }
  }

  class ContentSource {
    private readonly string originalRerouteValue;
    private readonly ContentSourceKind rerouteType;
    private string searchUrl;
    private int jumpStart;
    private int jumpEnd;

    /// <summary>
    /// The whitespace test runs first, so StartsWith is never called on a null value. The prefixes
    /// are tested in order and the first match wins. A value that matches none of them stays None
    /// and is kept unchanged.
    /// </summary>
    public ContentSource(string rerouteValue) {
      searchUrl = null;
      ContentSourceKind rerouteType = ContentSourceKind.None;
      if (StringUtil.IsNullOrWhitespace(rerouteValue)) {
        rerouteType = ContentSourceKind.Ignore;
      }
      else if (rerouteValue.StartsWith("cdataoffset")) {
        rerouteType = ContentSourceKind.Offset;
      }
      else if (rerouteValue.StartsWith("rabbithole=")) {
        rerouteType = ContentSourceKind.Rabbithole;
      }
      else if (rerouteValue.StartsWith("http")) {
        rerouteType = ContentSourceKind.Uri;
      }
      else if (rerouteValue.StartsWith("CLIENTPAGE")) {
        rerouteType = ContentSourceKind.ClientPage;
      }
      else if (rerouteValue.StartsWith(CustomPrefix)) {
        rerouteType = ContentSourceKind.Custom;
      }
      this.rerouteType = rerouteType;
      // This must come after the field assignment above, because SetOriginalRerouteValue branches
      // on the field rerouteType, not on the local variable.
      this.originalRerouteValue = this.SetOriginalRerouteValue(rerouteValue);
    }

    /// <summary>
    /// For ClientPage the value is kept whole, and the jump start and end are read from it; the
    /// one-element array receives the end. If that lookup throws, both stay 0. For Custom,
    /// "custom:abc" becomes "abc", and for Rabbithole, "rabbithole=x" becomes "x".
    /// </summary>
    private string SetOriginalRerouteValue(string rerouteValue) {
      if (rerouteType == ContentSourceKind.ClientPage) {
        int[] out1 = new int[1];
        try {
          this.jumpStart = ServerPageProvider.GetClientPageCallBackJumpStart(rerouteValue, out1);
          this.jumpEnd = out1[0];
        }
        catch (Exception) {
          // ignore
        }
        return rerouteValue;
      }
      if (rerouteType == ContentSourceKind.Custom) {
        return rerouteValue.Substring(ContentSource.CustomPrefix.Length);
      }
      if (rerouteType == ContentSourceKind.Rabbithole) {
        return rerouteValue.Substring("rabbithole=".Length);
      }
      return rerouteValue;
    }

    public override string ToString() {
      string _returnValue = originalRerouteValue;
      return _returnValue;
    }

    /// <summary>
    /// This is the jump start, which is 0 unless a ClientPage value was parsed successfully.
    /// </summary>
    public int GetParseCode() {
      int _returnValue = this.jumpStart;
      return _returnValue;
    }

    /// <summary>
    /// This is the jump end, which is 0 unless a ClientPage value was parsed successfully.
    /// </summary>
    public int GetValueOffset() {
      int _returnValue = this.jumpEnd;
      return _returnValue;
    }

    public ContentSourceKind GetSourceKind() {
      ContentSourceKind _returnValue = rerouteType;
      return _returnValue;
    }

    /// <summary>
    /// As a static field initializer, this is set before any instance is built, so the constructor
    /// can compare against it.
    /// </summary>
    public static readonly string CustomPrefix = "custom:";
  }


  class SchemaCatalog2 {
    public string Name;
    public EntryList<AnnotationTarget> EntitySets;
    public LookupTable<string, SchemaElement> EntityTypes = new LookupTable<string, SchemaElement>();
    public LookupTable<string, CaseInsensitiveNameComparer> Associations = new LookupTable<string, CaseInsensitiveNameComparer>();
    public LookupTable<string, StructuralDefinition> Annotations = new LookupTable<string, StructuralDefinition>();
    public EntryList<TypeNameComparer> Actions = new EntryList<TypeNameComparer>();
    public LookupTable<string, ContainerNode2> Containers = new LookupTable<string, ContainerNode2>();
    public EntryList<CaseInsensitiveNameComparer> Parameters = new EntryList<CaseInsensitiveNameComparer>();
    public string Namespace = "";
    public string Revision = "";
    public bool IsLoaded = false;

    public SchemaCatalog2() {
    }
  }

  class RequestSettings {
    public string Namespace = "";
    public string Prefix = "";
    public string Location = "";
    public string Version = "";
    public ContainerNode2 Descriptor = null;
    public SortableEntry2 Provider = null;
    public string Culture = "";
    public string Flags = "";
    public RequestSettings() {
    }

    public RequestSettings(ContainerNode2 descriptor) {
      this.Descriptor = descriptor;
    }
  }
}
