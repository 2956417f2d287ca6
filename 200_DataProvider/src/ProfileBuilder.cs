/*
 * Receives ProfileParser callbacks and assembles them into a tree of ProfileSection objects, using
 * stacks of open sections and recently seen keys. Closed top-level sections are stored by name for
 * FindSection.
 */
namespace DataProvider {
internal sealed class ProfileBuilder : IFileLog {
  private FrameStack<string> keys = new FrameStack<string>(); // last seen name on context
  private FrameStack<ProfileSection> sections = new FrameStack<ProfileSection>(); // stack of section nodes
  private ConnectionProperties<string, ProfileSection> topSections = new ConnectionProperties<string, ProfileSection>(); //start from the outermost level
  public ProfileBuilder() {
  }
  public void BeginSection(string name) {
    // new context
    if (name == null) {
      // A brace section has no name of its own. For "EXAMPLE.COM = {" the parser reports the key
      // EXAMPLE.COM first, and keys.j supplies it as the section name.
      string key = keys.j();
      ProfileSection section = new ProfileSection(key);
      sections.U(section);
      return;
    }
    // new subcontext
    ProfileSection subsection = new ProfileSection(name);
    sections.U(subsection);
  }
  /**
		 * end section(sub)context
		 */
  public void EndSection() {
    int count = sections.x();
    // A count of one means a top-level section, which goes into topSections; otherwise the section
    // is attached to sections.K() as a subsection.
    if (count == 1) {
      ProfileSection top = sections.j();
      topSections.I(top.GetName(), top);
      return;
    } else {
      ProfileSection child = sections.j();
      ProfileSection parent = sections.K();
      parent.AddSubsection(child);
      return;
    }
  }
  public void BeginRelationKey(string key) {
    // add name-value pair to current section or context
    keys.U(key);
  }
  public void SetRelationValueOnSection(string value) {
    string key = keys.j();
    ProfileSection section = sections.K();
    section.AddRelation(key, value);
  }
  public ProfileSection FindSection(string name) {
    if (name != null) {
      return topSections.j(name);
    } else {
      return null;
    }
  }
}
}
