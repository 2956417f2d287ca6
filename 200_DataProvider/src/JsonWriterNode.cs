/*
 * Builds one JSON subtree of JsonNode objects as its owner replays value, object and pair events
 * to it, then renders that tree as text. BeginValue and BeginObject create a node, nest it under
 * current when one exists, and make it current. AddPair attaches a leaf to current. The End
 * methods move current to current.g() until that is null, and at that point the node is marked
 * finished. Finish and ToString both call into current, so at least one Begin call must come
 * first.
 */
using System;
namespace DataProvider {
internal sealed class JsonWriterNode {
  private string name = "";
  private int kind = KindDefault;
  private JsonNode current = null;
  /// <summary>
  /// Starts true, so a node that has received no Begin call reports itself finished.
  /// </summary>
  private bool finished = true;
  private bool encapsulate = true;
  private bool omitEmpty = true;
  public static int KindValue = 0;
  public static int KindDefault = 1;
  public static int KindObject = 2;
  /**
*  @param nodeName name of the node
*/
  public JsonWriterNode(String nodeName, bool encapsulateOutput, bool omitEmptyComposites) {
    name = nodeName;
    encapsulate = encapsulateOutput;
    omitEmpty = omitEmptyComposites;
  }
  public string GetText() {
    string result = name;
    return result;
  }
  public bool IsFinished() {
    bool result = finished;
    return result;
  }
  /**
* Creates the text representation of this node.
* @return String representation of this node
*/
  public override string ToString() {
    SqlBuilder sb = new SqlBuilder();
    current.I("", sb, encapsulate);
    string result; //temporary return value
    // With omitEmpty set, output of exactly two characters that are "[]" or "{}" becomes an empty
    // string. Any other output, including a three-character "[1]", is returned as built.
    if (omitEmpty && sb.I() == 2) {
      // We have an empty, non-encapuslated composite, i.e. a composite which equals the empty array
      if (sb.A(0) == '[' && sb.A(1) == ']') {
        result = "";
      } else if (sb.A(0) == '{' && sb.A(1) == '}') {
        result = "";
      } else {
        result = sb.ToString();
      }
    } else {
      result = sb.ToString();
    }
    return result;
  }
  public void Finish() {
    current.l();
  }
  /**
*
* @param value
*/
  public void BeginValue(string value) {
    // The first value becomes the root; each later value nests under the current node.
    if (current == null) {
      current = new JsonNode(CW.O);
      kind = KindDefault;
    } else {
      JsonNode child = new JsonNode(CW.O);
      child.d(current);
      current.x(child);
      current = child;
    }
    current.H(value);
    finished = false;
  }
  public void EndValue() {
    if (current.g() != null) {
      current = current.g();
    } else {
      finished = true;
    }
  }
  /**
* @param objectName
*/
  public void BeginObject(string objectName) {
    if (current == null) {
      current = new JsonNode(CW.A);
      kind = KindValue;
    } else {
      if (current.g() == null && current.j() == CW.O) {
        kind = KindObject;
      }
      JsonNode child = new JsonNode(CW.A);
      child.d(current);
      current.x(child);
      current = child;
    }
    current.H(objectName);
    finished = false;
  }
  public void EndObject() {
    if (current.g() != null) {
      current = current.g();
    } else {
      finished = true;
    }
  }
  /**
* @param pairName
* @param value
*/
  public void AddPair(string pairName, string value) {
    JsonNode pair = new JsonNode(CW.V, pairName, value);
    current.x(pair);
  }
}
}
