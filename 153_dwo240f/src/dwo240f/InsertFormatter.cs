namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// Inserts a string at a specified index<br><BR>Syntax: [rss:attr | insert(integer_index, string)]</br><br><BR>Specify the zero-based index where you would like to insert the string. If you specify an integer that is less than 0, the insert position is set to 0. If you specify an integer that is greater than the index of the last character in the string, the formatter sets the insert position to position after the last character in the string.</BR></br>
	/// </summary>
	///	<title>insert</title>
    ///	<desc>Inserts the specified string at the specified index.</desc>
	///	<param name="0" required="true">The zero-based index of the position in the original value where the new string should be inserted.</param>
	///	<param name="1" required="true">The string to insert into the original value.</param>
	///
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	///		[rss:emailUsername | insert(5, '###')]
	/// 	</cs:code>
	///		Returns HELLO###WORLD if HELLOWORLD is entered.
	/// </example>
	/// </remarks>
	///
	internal class InsertFormatter: JEP, RSBFormatter {
	#pragma warning disable
	public string Info() {

		String o = "<rsb:info title='[rss:attr | " + "insert" + "(integer_index, string)]' desc='Inserts the specified string at the specified index.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' /><input name='string' desc='The string to insert into the original value.' required='true' /><output desc='The updated string.'/></rsb:info>";
		return o;
	}
	#pragma warning restore
	
	///
	/// <summary>
	///	Formats the supplied value.
	/// </summary>
	/// <param name="value">Attribute value to format.</param>
	/// <param name="args">
	/// <br>Required. Specify the zero-based index where you would like to insert <i>string</i>. If you specify an integer that is less than 0, the insert position is set to 0. If you specify an integer that is greater than the index of the last character in the string, the formatter sets the insert position to position after the last character in the string</br>
	/// <br>Required. Enter the string to insert into the attribute.</br>
	/// </param>
	///
	public override string Format(string value, string[] args) {
		int index;
		String insertion;
		// A null args array throws here before the count check.
		if(args.Length < 2){
			throw new RSBException(LA.hn(this), "Not enough arguments.");
		}
		// A first argument that cannot be read as a number falls back to 0, which inserts at the
		// start.
		index = LA.LQ(args[0], 0);
		// The index is clamped to the range 0 to value.Length, so for "HELLOWORLD" both -3 and 99
		// are valid, giving a prefix or a suffix.
		index = Math.Max(index, 0);
		index = Math.Min(index, value.Length);
		insertion = args[1];
		// Splitting at the clamped index keeps both pieces in range; "HELLOWORLD" at 5 with "###"
		// gives "HELLO###WORLD".
		return JqD.Q(value, 0, index) + insertion + JqD.H(value, index);
	}
		
	}
}
