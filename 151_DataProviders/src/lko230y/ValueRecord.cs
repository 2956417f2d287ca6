using System;

namespace lko230y {
/// <summary>
/// Holds nine nsJ fields and one int, and each nsJ field gets its own instance when the record is
/// constructed.
/// </summary>
internal sealed class ValueRecord : ICloneable {
  private nsJ value1 = new nsJ();
  private nsJ value2 = new nsJ();
  private nsJ value3 = new nsJ();
  private nsJ value4 = new nsJ();
  private int number;
  private nsJ value5 = new nsJ();
  private nsJ value6 = new nsJ();
  private nsJ value7 = new nsJ();
  private nsJ value8 = new nsJ();
  private nsJ value9 = new nsJ();
  
  /// <summary>
  /// Calls B on every nsJ field and sets number back to 0, the same value a new record starts with.
  /// </summary>
  public void Reset() {
    value1.B();
    value2.B();
    value3.B();
    value4.B();
    number = 0;
    value5.B();
    value6.B();
    value7.B();
    value8.B();
    value9.B();
  }

  /// <summary>
  /// Each string getter returns whatever R yields for its own field, and GetNumber returns the int
  /// field directly.
  /// </summary>
  public string GetValue1() {
    string value1 = this.value1.R();
    return value1;
  }
  
  public string GetValue2() {
    string value2 = this.value2.R();
    return value2;
  }
  
  public string GetValue3() {
    string value3 = this.value3.R();
    return value3;
  }
  
  public string GetValue4() {
    string value4 = this.value4.R();
    return value4;
  }
  
  public int GetNumber() {
    int number = this.number;
    return number;
  }
  
  public string GetValue5() {
    string value5 = this.value5.R();
    return value5;
  }
  
  public string GetValue6() {
    string value6 = this.value6.R();
    return value6;
  }
  
  public string GetValue7() {
    string value7 = this.value7.R();
    return value7;
  }
  
  public string GetValue8() {
    string value8 = this.value8.R();
    return value8;
  }
  
  public string GetValue9() {
    string value9 = this.value9.R();
    return value9;
  }

  /// <summary>
  /// MemberwiseClone copies number by value. If nsJ is a reference type, the copy shares the same
  /// nsJ instances, so calling Reset on either record reaches both.
  /// </summary>
  public object Clone() {
    object clone = this.MemberwiseClone();
    return clone;
  }
}
}
