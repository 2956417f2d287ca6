/*
 * Holds nine uMP fields and one integer, with a getter that returns each field's t() result; Reset
 * calls x() on every uMP field and zeroes the integer, and Clone makes a shallow copy.
 */
using System;
using frp240r;
namespace frp240r {
internal sealed class FieldRecord : ICloneable {

	public void Reset() {
		this.field1.x();
		this.field2.x();
		this.field3.x();
		this.field4.x();
		this.number = 0;
		this.field5.x();
		this.field6.x();
		this.field7.x();
		this.field8.x();
		this.field9.x();
	}
	public string GetField1() {
		string c = this.field1.t();
		return c;
	}
	public string GetField2() {
		string c = this.field2.t();
		return c;
	}
	public string GetField3() {
		string c = this.field3.t();
		return c;
	}
	public string GetField4() {
		string c = this.field4.t();
		return c;
	}
	public int GetNumber() {
		int c = this.number;
		return c;
	}
	public string GetField5() {
		string c = this.field5.t();
		return c;
	}
	public string GetField6() {
		string c = this.field6.t();
		return c;
	}
	public string GetField7() {
		string c = this.field7.t();
		return c;
	}
	public string GetField8() {
		string c = this.field8.t();
		return c;
	}
	public string GetField9() {
		string c = this.field9.t();
		return c;
	}
	public object Clone() {
		// MemberwiseClone copies references, so the clone shares the same nine uMP objects as the
		// original, and Reset on either one calls x() on objects the other still reads; only
		// number is copied by value.
		object c = MemberwiseClone();
		return c;
	}
	private uMP field1 = new uMP();
	private uMP field2 = new uMP();
	private uMP field3 = new uMP();
	private uMP field4 = new uMP();
	private uMP field5 = new uMP();
	private uMP field6 = new uMP();
	private uMP field7 = new uMP();
	private uMP field8 = new uMP();
	private uMP field9 = new uMP();
	/// <summary>
	/// As an int field it starts at 0, the same value Reset restores.
	/// </summary>
	private int number;
}
}
