/*
 * Holds one element's name, its copied attributes, a text buffer and an optional prefix and
 * suffix. Y joins prefix, text and suffix, and O returns an attribute value by name. The enabled
 * flag is only stored and read back through V and q.
 */
using System;

namespace rxo220u {
internal sealed class WSh {
  private string elementName = "";
  private WQZ<string, string> attributes = new WQZ<string, string>();
  private ckS text = new ckS();
  private String prefix = "";
  private String suffix = "";
  private String extraText = "";

  private bool enabled = false;

  public WSh(string name) {
	elementName = name;
  }

  public bool q() {
	return  enabled;
  }

  public void V(bool value) {
	enabled = value;
  }

  /// <summary>
  /// Copies attributes pairwise by index from source.w(index) and source.j(index), with source.w()
  /// as the bound.
  /// </summary>
  public void w(AIf source) {
	for (int index = 0; index < source.w(); index++) {
	  attributes.i(source.w(index), source.j(index));
	}
  }

  public void b(String value) {
	text.Mg(value);
  }

  public void f(string value) {
	prefix = value;
  }

  public void A(string value) {
	suffix = value;
  }

  public string h() {
	return  text.ToString();
  }

  public string Y() {
	return  prefix + this.h() + suffix;
  }

  /// <summary>
  /// A missing attribute gives "" rather than null, so callers cannot tell absent from empty.
  /// </summary>
  public String O(String name) {
	if (attributes.A(name)) {
	  return  attributes.S(name);
	} else {
	  return  "";
	}
  }
}
}
