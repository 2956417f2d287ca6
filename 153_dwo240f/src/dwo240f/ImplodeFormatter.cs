namespace dwo240f {
	using System;
	using System.Text;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// Implodes multi-value attribute into a string separated by a separator.
	/// </summary>
	///	<title>[rss:attr | implode([separator])]</title>
    ///	<desc>Implodes multiple values to a string separated by a separator.</desc>
	/// <param name="separator" default=" ">The optional separator.</param>
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	/// 		[rss:columna | implode]
	/// 		[rss:columna | implode('/')]
	/// 	</cs:code>
    /// 	When returned, the tag shows the outputs: 
	/// 	<cs:code>
	/// 		a b c d
	///			a/b/c/d
	/// 	</cs:code>
	/// </example>
	/// </remarks>
	///
	internal class ImplodeFormatter : RSBFormatter {
		#pragma warning disable
		public string Info() {
		String o = "<rsb:info title='[rss:attr | " + LA.hn(this) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='separator' desc='The optional separator.' default=' ' /><output desc='All the values of the attribute concatenated using the separator.'/>.'</rsb:info>";
		return o;
		}
		#pragma warning restore
		
		public String Format(String[] value, String[] args) {
		String sep = " ";
		StringBuilder build;
		int i;
		String out1;
		    // A missing attribute throws, but an empty array gives an empty string.
		    if (value == null) {
			throw new RSBException(LA.hn(this), "The attribute must exist for it to be exploded.");
		    }

		    if (!(args == null) && args.Length > 0)
		    {
			    sep = args[0];
		    }

		    build = new StringBuilder();
		    for (i = 0; i < value.Length; i++)
		    {
			    // The separator goes only between items, so values a, b and c with "/" give
			    // "a/b/c".
			    if (i != 0)
			    {
				    build.Append(sep);
			    }

			    build.Append(value[i]);
		    }

		out1 = build.ToString();
		return out1;
		}

	}
}
