/*
 * Holds one set of font and format values, each behind a getter and a setter, and records in the
 * bit mask duh which setters were called. Every setter stores its value and ORs its own power of
 * two into duh, so duh tracks calls made, not whether a value differs from its default. Y()
 * produces an independent copy that includes duh, while b() compares two instances on every value
 * field but leaves duh out.
 */
namespace rxo220u
{
using System;
 
class CellFont
{
	/// <summary>
	/// Copies all sixteen fields, duh included, into a new instance; every field is an int, double,
	/// bool or string, so the copy shares no mutable state with the original.
	/// </summary>
	public CellFont Y()
	{
		CellFont def = new CellFont();
		def.valueOne = valueOne;
		def.valueTwo = valueTwo;
		def.formatCode = formatCode;
		def.valueThree = valueThree;
		def.fontName = fontName;
		def.fontSize = fontSize;
		def.colorThree = this.colorThree;
		def.valueFour = valueFour;
		def.colorOne = colorOne;
		def.colorTwo = colorTwo;
		def.underline = underline;
		def.valueFive = valueFive;
		def.enabled = enabled;
		def.duh = duh;
		def.valueSix = valueSix;
		def.extra = extra;
		return def;
	}
	/// <summary>
	/// Two instances with equal values but different duh masks count as equal because duh is not
	/// compared; string fields are compared with Equals on this instance, so they must not be null
	/// when b() runs.
	/// </summary>
	public bool b(CellFont other)
	{
		return valueOne == other.valueOne && valueTwo == other.valueTwo && formatCode.Equals(other.formatCode) && valueThree == other.valueThree && valueFour == other.valueFour && fontSize == other.fontSize && this.colorThree.Equals(other.colorThree) && fontName.Equals(other.fontName) && colorTwo.Equals(other.colorTwo) && extra.Equals(other.extra) && colorOne.Equals(other.colorOne) && enabled == other.enabled && valueFive == other.valueFive && valueSix == other.valueSix && underline.Equals(other.underline);
	}
	public int j()
	{
		return valueOne;
	}
	/// <summary>
	/// Example of the mask: a fresh instance after G(5) and f("Arial") has duh == 1 | 16 == 17, and
	/// setting a value again leaves its bit set once; the value 512 is set by no setter here.
	/// </summary>
	public void G(int a)
	{
		valueOne = a;
		duh |= 1;
	}
	public int O()
	{
		return valueTwo;
	}
	public void O(int a)
	{
		valueTwo = a;
		duh |= 2;
	}
	public string C()
	{
		return colorOne;
	}
	public void w(string a)
	{
		colorOne = a;
		duh |= 128;
	}
	public int q()
	{
		return valueThree;
	}
	public void E(int a)
	{
		valueThree = a;
		duh |= 8;
	}
	public string T()
	{
		return fontName;
	}
	public void f(string a)
	{
		fontName = a;
		duh |= 16;
	}
	public double U()
	{
		return fontSize;
	}
	public void T(double a)
	{
		fontSize = a;
		duh |= 32;
	}
	public string R()
	{
		return this.colorThree;
	}
	public void A(string a)
	{
		this.colorThree = a;
		duh |= 4096;
	}
	public int p()
	{
		return valueFour;
	}
	public void m(int a)
	{
		valueFour = a;
		duh |= 64;
	}
	public bool E()
	{
		return enabled;
	}
	public void QJ(bool a)
	{
		enabled = a;
		duh |= 2048;
	}
	public int V()
	{
		return valueSix;
	}
	public void QQ(int a)
	{
		valueSix = a;
		duh |= 8192;
	}
	public string h()
	{
		return colorTwo;
	}
	public void Qb(string a)
	{
		colorTwo = a;
		duh |= 256;
	}
	public string S()
	{
		return underline;
	}
	public void Qr(string a)
	{
		underline = a;
		duh |= 16384;
	}
	public string z()
	{
		return formatCode;
	}
	public void QG(string a)
	{
		formatCode = a;
		duh |= 4;
	}
	public int WY()
	{
		return valueFive;
	}
	public void QL(int a)
	{
		valueFive = a;
		duh |= 1024;
	}
	public string Wj()
	{
		return extra;
	}
	public void QO(string a)
	{
		extra = a;
		duh |= 32768;
	}
	
	private int valueOne = 0;
	private int valueTwo = 0;
	private string formatCode = "0";
	private int valueThree = 0;
	private string fontName = "Calibri";
	private double fontSize = 11.0;
	private string colorThree = "auto=;indexed=;rgb=;tint=;theme=";
	private int valueFour = 0;
	private string colorOne = "auto=;indexed=;rgb=;tint=;theme=";
	private string colorTwo = "auto=;indexed=;rgb=;tint=;theme=";
	private string underline = "none";
	private int valueFive = 0;
	private bool enabled = false;
	private int valueSix = 0;
	private string extra = "";
	/// <summary>
	/// Only ever ORed into here, so nothing in this class clears a bit; only direct assignment from
	/// outside resets it.
	/// </summary>
	public int duh = 0;
	/// <summary>
	/// Shared instance holding the initializer defaults; its setters are public, so a change made
	/// through dtx is seen by every user of dtx.
	/// </summary>
	public static CellFont dtx = new CellFont();
}
}
