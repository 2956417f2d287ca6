/*
 * Forms one node of the parsed profile tree: a name, its key/value relations in file order, and
 * nested subsections. CollectValues is the lookup used for realm entries, and it appends matching
 * values to a list the caller supplies instead of returning a new one.
 */
using System;
namespace DataProvider {
internal sealed class ProfileSection {
  private string name; //name of node
  private RecordList2<ProfileRelation> relations; // each node representing a leaf macro
  private RecordList2<ProfileSection> subsections; // nested children sections
  public ProfileSection(string sectionName) {
    name = sectionName;
    relations = new RecordList2<ProfileRelation>();
    subsections = new RecordList2<ProfileSection>();
  }
  public string GetName() {
    string result = name;
    return result;
  }
  public RecordList2<ProfileSection> GetSubsections() {
    RecordList2<ProfileSection> result = subsections;
    return result;
  }
  public RecordList2<ProfileRelation> GetRelations() {
    RecordList2<ProfileRelation> result = relations;
    return result;
  }
  public bool HasSubsections() {
    if (subsections.Length() > 0) {
      return true;
    } else {
      return false;
    }
  }
  public void AddRelation(string key, string value) {
    relations.Add(new ProfileRelation(key, value));
  }
  /*
		 * add nested section
		 */
  public void AddSubsection(ProfileSection section) {
    subsections.Add(section);
  }
  public void CollectValues(string sectionName, string key, RecordList2<string> values) {
    if (key != null) {
      // With a section name, only subsections at any depth named exactly that are read, never this
      // section's own relations. Without a section name, this section's own relations are read. A
      // null key collects nothing.
      if (sectionName != null) {
        if (HasSubsections()) {
          CollectFromSections(subsections, sectionName, key, values);
        }
      } else {
        CollectFromRelations(relations, key, values);
      }
    }
  }
  private static void CollectFromSections(RecordList2<ProfileSection> sections, string sectionName, string key, RecordList2<string> values) {
    ProfileSection section = null;
    for (int j = 0; j < sections.Length(); j++) {
      section = sections.GetAt(j);
      // Names compare case-sensitively, and a matching section is read but not searched any
      // further. For example, realms > EXAMPLE.COM holding kdc = a and kdc = b appends a, then b.
      if (section.GetName().Equals(sectionName)) {
        CollectFromRelations(section.GetRelations(), key, values);
      } else {
        if (section.HasSubsections()) {
          CollectFromSections(section.GetSubsections(), sectionName, key, values);
        }
      }
    }
  }
  private static void CollectFromRelations(RecordList2<ProfileRelation> relations, string key, RecordList2<string> values) {
    ProfileRelation relation = null;
    for (int l = 0; l < relations.Length(); l++) {
      relation = relations.GetAt(l);
      if (relation.GetKey().Equals(key)) {
        values.Add(relation.GetValue());
      }
    }
  }
}
}
