using System;

namespace ConnectionProperties {
/// <summary>
/// Holds a records grammar: version, release and format taken from the file name, the
/// segment structure and the record definitions.
/// </summary>
internal sealed class RecordsDocument : CertificateItemBase {

	private string version;

	public string GetVersion() {
		return version;
	}

	public void SetVersion(string value) {
		this.version = value;
	}


	private string release;


	public string GetRelease() {
		return release;
	}

	public void SetRelease(string value) {
		this.release = value;
	}


	/// <summary>
	/// 0 for an X12 file name, 1 for an EDIFACT name; an unmatched name leaves 0 and no version or
	/// release.
	/// </summary>
	private Int32 format;

	public int GetFormat() {
		return format;
	}

	public void SetFormat(Int32 value) {
		format = value;
	}


	private SegmentNode structure;

	public SegmentNode GetStructure() {
		return this.structure;
	}

	public void SetStructure(SegmentNode value) {
		this.structure = value;
	}


	private System.Collections.Hashtable records;

	public void SetRecords(System.Collections.Hashtable records) {
		this.records = records;
	}


	/// <summary>
	/// Returns the record definition with the specified tag.
	/// </summary>
	public RecordDefinition FindRecord(string tag) {
		// Records are keyed by record name, which is also the segment tag looked up by the
		// converter.
		RecordDefinition result = (RecordDefinition) CollectionUtil.Get(this.records, tag);
		return result;
	}
}
}
