using System;
namespace DataProvider {
/// <summary>
/// Keeps a stack of open JSON outputs; each value or object is written into every open level, so
/// outer levels hold copies of inner content.
/// </summary>
internal class JsonWriter {
  private ResultList<JsonWriterNode> nodes;
  private int depth = -1;
  private bool encapsulate = true;
  private bool omitEmpty = true;
  public JsonWriter() {
    nodes = new ResultList<JsonWriterNode>();
    depth = -1;
  }
  /**
* To check if we are on the outmost JSONObject or JSONArray
* @return
*/
  public bool IsEmpty() {
    return depth < 0;
  }
  /**
* We are getting into the next level
*  @return
*/
  public int GetCount() {
    return depth + 1;
  }
  /**
* Called when encounter an start character '{' or '['
*  @param name name of the node pushed on the stack
*/
  public void Push(string name) {
    nodes.Add((object)new JsonWriterNode(name, encapsulate, omitEmpty));
    depth++;
  }
  /**
* Called when encountered the end character of '}' or ']'
*/
  public void Pop() {
    nodes.K(depth).Finish();
    // Popping removes the innermost writer; calling with no open level fails.
    nodes.T(depth);
    depth--;
  }
  /**
* Whether the current node is complete
*/
  public bool IsCurrentComplete() {
    return nodes.K(depth).IsFinished();
  }
  /**
* Get the name of the current node
* @return
*/
  public string GetCurrentName() {
    return nodes.K(depth).GetText();
  }
  /**
* @see  #toString()
* @return
*/
  public string GetCurrentText() {
    return nodes.K(depth).ToString();
  }
  /**
* Commit the specified value at every level.
* (Note that committing a value may cause a whole tree of JSON values
*  to be committed.)
*/
  public void BeginValueAll(String sb) {
    for (int c = 0; c <= depth; c++) {
      nodes.K(c).BeginValue(sb);
    }
  }
  public void EndAllValues() {
    for (int c = 0; c <= depth; c++) {
      nodes.K(c).EndValue();
    }
  }
  public void BeginObjectAll(string name) {
    for (int c = 0; c <= depth; c++) {
      nodes.K(c).BeginObject(name);
    }
  }
  public void EndAllObjects() {
    for (int c = 0; c <= depth; c++) {
      nodes.K(c).EndObject();
    }
  }
  /**
* Commit a name-value pair to all JSONObject(objects)
* @param name
* @param value
*/
  public void AddPairAll(string name, string value) {
    for (int f = 0; f <= depth; f++) {
      nodes.K(f).AddPair(name, value);
    }
  }
}
}
