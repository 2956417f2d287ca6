/*
 * Combines the attribute value, used as a base path, with the path in the first parameter. A path
 * that starts with a slash replaces the base outright. A base that starts with a tilde is extended
 * piece by piece with plain string work. Any other base is joined through LA.LL and then
 * normalized by System.IO.Path.GetFullPath.
 */
namespace dwo240f {

internal class JNP :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | pathcombine(path)]' desc='Combines two path strings.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/><output desc='The combined path.' /></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    if(parameters.Length < 1) {
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this), 
        "You must set one parameter.");
    }

    string basePath = value;
    string path = parameters[0];
    string result = 
      null;
    if(
      path.StartsWith("/")) {
      result = path;
    }
    else {
      // This branch never touches the file system, so the tilde stays literal and '.' pieces are
      // appended as they are. Only '..' pieces are handled specially, by passing the base's last
      // slash position to JqD.Q.
      if(
        basePath.StartsWith("~")) {
        basePath = 
          this.TrimTrailing(basePath, '/');

        string[] parts =
          dwo240f.JqD.j(path, "/");

        for(int index=0;
          index<parts.Length; 
          index++) {
          if(parts[index].Equals("..")) {
            basePath = dwo240f.JqD.Q(
              basePath, 0, 
              basePath.LastIndexOf('/'));
          }
          else {
            basePath = basePath + "/" + parts[index];
          }
        }

        if(
          path.EndsWith("/") && 
          !basePath.EndsWith("/")) {
                  basePath += "/";
        }
      }
      else {
        basePath =
          dwo240f.LA.LL(basePath, path);
        // GetFullPath resolves a relative result against the process's current directory and
        // collapses '.' and '..' segments. It throws for paths it cannot accept.
        basePath = 
          System.IO.Path.GetFullPath(basePath);
      }

      result = basePath;
    }
    
    return result;
  }

  /// <summary>
  /// Counts the trailing occurrences of the character by walking back through the original text,
  /// and calls JqD.Q once for each. An empty string, or one that does not end with the character,
  /// is returned as given.
  /// </summary>
  private string TrimTrailing(string text, 
    char character) {
    string trimmed = text;
    for(int position=(text.Length - 1); 
      position>=0; 
      position--) {
      if(text[position] == character) {
        trimmed = dwo240f.JqD.Q(trimmed, 0, (trimmed.Length - 1));
      }
      else {
        break;
      }
    }
    return trimmed;
  }

  public JNP() {
  }
}

}
