/*
 * Holds a found flag, three strings and a string array behind one-letter getters and setters, with
 * no logic of its own.
 */
using System.Resources;
using System;
using CDC = System.Data.CData.Common.CDataCommon;
namespace rvp220H{

internal class SdW {
	private bool isFound = false;

	private String modifierArray;
	private String exploitation;
	private String exploitationLevel;
	private String[] exploitationArray;

	//the interface function to get member
	public bool P() { return isFound; }
	public String n() { return modifierArray; }
	public String g() { return exploitation; }
	public String S() { return exploitationLevel; }
	public String[] u() { return exploitationArray; }

	//the interface function to set member
	public void b(bool a) { this.isFound = a; }
	public void S(String a) { this.modifierArray = a; }
	public void q(String a) { this.exploitation = a; }
	public void V(String a) { this.exploitationLevel = a; }
	public void u(String[] a) { this.exploitationArray = a; }

}
}
