/*
 * Formatters that each turn an attribute's values plus a positional string array of parameters
 * into a string, and that also return an info string through fz describing the call, its inputs
 * and its output. Most of them derive from SingleAttributeFormatter or NullableAttributeFormatter.
 * In those classes the Jh(string[], string[]) overload checks how many values arrived and then
 * forwards the lone value to the subclass's Jh(string, string[]) override. Any exception along
 * that path is rethrown as a new Amy. ArrayFindFormatter instead implements the array overload
 * itself and looks at every value. Parameters are read by position, so callers must pass them in
 * the order each info string lists.
 */
using System;
using System.Net;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace valritec
{
	///<summary>Base class for formatters that only accepts a single input attribute.</summary>
	abstract class SingleAttributeFormatter
	{


		///<summary>Formats an input using the parameters provided.</summary>
		public abstract string Jh(string input, string[] parameters);

		///<summary>Formats an input using the parameters provided.</summary>
		public string Jh(string[] inputs, string[] parameters)
		{

			// The count checks and the subclass call all sit inside this try, so the Amy thrown
			// for a bad count is itself caught below and rethrown as a new Amy built from its Qa()
			// result.
			try
			{

				//Check to make sure the value exists or if not enough inputs are provided.
				if (inputs.Length > 1)
				{
					// Two or more values are rejected even when the extra ones are null, for
					// example an inputs array of length 2 whose second entry is null.
					throw new Amy(this.Ql(), "This formatter accepts only single valued attributes.");
				}
				else if (inputs.Length < 1 || inputs[0] == null)
				{
					// An empty array and a null first value both count as an absent attribute,
					// whereas NullableAttributeFormatter lets a null value through.
					throw new Amy(this.Ql(), "The attribute does not exist. This formatter cannot be called with nonexistent attributes.");
				}

				// The parameters array is passed to the override unchanged.
				return this.Jh(inputs[0], parameters);
			}
			catch (Exception e)
			{

				// Whatever failed, the caller sees an Amy tagged with this formatter's Ql() value.
				throw new Amy(this.Ql(), e.Qa());
			}

		}
	}
	

	
	class AbsFormatter : SingleAttributeFormatter, gU
	{

		#region gU Members
		

		public string fz()
		{
			// The title embeds this.Ql(), so the documented call name follows that value instead
			// of a fixed literal, unlike the and and arrayfind entries.
			string info = "<rsb:info title='[rss:attr | " + this.Ql() +
				"()]' desc='Returns the absolute value of the numeric attribute value.'><ns prefix=" +
				"Math             name=http://www.formatlib.example/formatters/math /><output desc='The absolute value of the specified attribute value.'/>" +
				"</rsb:info>";
			return info;
		}

		public override string Jh(string input, string[] parameters)
		{
			// 0d is passed to Any.s together with the input, and the result goes through Math.Abs
			// before Any.Rb, so a value of -3.5 comes out as 3.5.
			string retObject = Any.Rb(System.Math.Abs(Any.s(input, 0d)));
			return retObject;
		}
		#endregion
	}

	class AddFormatter : SingleAttributeFormatter, gU
	{

		#region gU Members


		public string fz()
		{
			string info = "<rsb:info title='[rss:attr | " + this.Ql() +
				"([value])]' desc='Returns the sum of the numeric attribute value and the value" +
				" specified by the parameter.'><ns prefix=Math             " +
				"name=http://www.formatlib.example/formatters/math /><input name='value' desc='The optional numeric value" +
				" to add to the specified attribute value. Default is 1.' default='1'/><output desc='Result of " +
				"adding the specified parameter value to the attribute value.'/></rsb:info>";
			return info;
		}

		public override string Jh(string input, string[] parameters)
		{
			double val1 = Any.s(input, 0d);
			// The addend defaults to 1 when parameters is null or empty, which matches the
			// default='1' in the info string.
			double val2 = 1;


			string retObject;
			if (parameters != null && parameters.Length > 0)
			{
				// Only the first parameter is used, and 1d is passed with it, the same value as
				// the no-parameter default; with values 4 and 2.5 the result is 6.5, and with 4
				// and no parameters it is 5.
				val2 = Any.s(parameters[0], 1d);
			}

			retObject = Any.Rb((val1 + val2));

			return retObject;
		}
		#endregion
	}


	///<summary>Adds style to values.</summary>
	class StyleFormatter : SingleAttributeFormatter, gU
	{

		#region gU Members

		///<summary>Returns the formatter documentation.</summary>
		public string fz()
		{
			string info = "<rsb:info title='[rss:attr | " + this.Ql() + "(style)]' desc='Adds style to the string represented " +
				"by the attribute value.'><ns prefix=HTML             name=http://www.formatlib.example/formatters/html /><input " +
				" name='style' desc='The style to apply to the string represented by the attribute value." +
				"' required='true' /><output desc='The string after the style was added.' /></rsb:info>";
			return info;
		}

		///<summary>Adds style to the input string.</summary>
		public override string Jh(string input, string[] parameters)
		{
			string retObject;
			// A missing style parameter is an error, while a null first parameter is turned into
			// an empty style just below.
			if (parameters.Length < 1)
			{
				throw new Amy(this.Ql(), "You must set one parameter.");
			}

			string style = parameters[0] ?? "";
			// Strips one pair of matching outer quotes, single or double, so 'color:red' becomes
			// color:red; a value that opens with ' and closes with " is kept as is because the
			// ends differ, and so is a lone one-character quote.
			if (style.Length >= 2 && (style[0] == '\'' || style[0] == '"') && style[style.Length - 1] == style[0])
			{
				style = style.Substring(1, style.Length - 2);
			}

			// Both the style and the input are HTML-encoded, so a double quote in the style
			// becomes &quot; inside the attribute and a < in the input becomes &lt; in the span
			// text.
			retObject = "<span style=\"" + WebUtility.HtmlEncode(style) + "\">" + WebUtility.HtmlEncode(input) + "</span>";
			return retObject;
		}

		#endregion
	}


	///<summary>Returns a string of the result of ANDing two boolean values.</summary>
	class AndFormatter : SingleAttributeFormatter, gU
	{

		#region gU Members

		///<summary>Returns the formatter documentation.</summary>
		public string fz()
		{
			string info = "<rsb:info title='[rss:attr | and(value)]' desc='Returns the AND of two values.  The" +
				" values provided on each side must be 1/0, yes/no or true/false.'>" +
				"<ns prefix=Math             name=http://www.formatlib.example/formatters/math />" +
				"<input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary AND of the" +
				" two inputs.'/></rsb:info>";
			return info;
		}



		///<summary>Performs the AND operation.</summary>
		public override string Jh(string input, string[] parameters)
		{
			// The second operand comes from the first parameter only, and any further parameters
			// are ignored.
			if (parameters.Length < 1)
			{
				throw new Amy(this.Ql(), "You must provide one parameter.");
			}

			// The check stops early, so the parameter is not examined once the input fails, and an
			// exception from Any.kg on either operand is answered with "false" instead of being
			// propagated.
			try
			{
				if (!Any.kg(input, false))
				{
					return "false";
				}
			}
			catch (Exception a)
			{
				return "false";
			}

			try
			{
				if (!Any.kg(parameters[0], false))
				{
					return "false";
				}
			}
			catch (Exception b)
			{
				return "false";
			}

			// Reached only when Any.kg returned true for both operands; the result is this
			// lowercase literal.
			return "true";
		}
		#endregion
	}


	/// <summary>
	/// Implements gU without a base class, so it receives the whole inputs array, nulls included,
	/// instead of a single value.
	/// </summary>
	class ArrayFindFormatter : gU
	{
		#region gU Members

		///<summary>Returns the formatter documentation.</summary>
		public string fz()
		{
			string info = "<rsb:info title='[rss:attr | arrayfind(substring)]' desc='Returns the index at which the" +
				" string is found in the attribute array. The index is 1 based.'><ns prefix=String         " +
				"name=http://www.formatlib.example/formatters/string /><input name='searchstring' desc='The" +
				" string to search for in the original value.' required='true' /><output desc=" +
				"'The index at which the string is found.  If the string is not found, -1 is returned." +
				"'/></rsb:info>";
			return info;
		}




		public string Jh(string[] inputs, string[] parameters)
		{
			if (parameters.Length < 1)
			{
				throw new Amy(this.Ql(), "You must set one parameter.");
			}

			// A linear scan using ordinal, case-sensitive string equality in which null entries
			// are skipped and the first match wins, so inputs [a, b, a] with parameter a give 1.
			for (int i = 0; i < inputs.Length; i++)
			{
				if (inputs[i] != null && inputs[i].Equals(parameters[0]))
					return Any.RT(i + 1);
			}
			// -1 also comes back for an empty inputs array.
			return Any.RT(-1);
		}
		#endregion
	}


	/// <summary>
	/// Performs the same count check as SingleAttributeFormatter except that a null value is passed
	/// through, so overrides must cope with a null input.
	/// </summary>
	abstract class NullableAttributeFormatter
	{
		#region Abstract Methods

		///<summary>Formats the single input value, which may be null.</summary>
		public abstract string Jh(string input, string[] parameters);

		#endregion


		#region gU Members



		public string Jh(string[] inputs, string[] parameters)
		{

			try
			{
				if (inputs.Length > 1)
				{
					throw new Amy(this.Ql(), "This formatter accepts only single valued attributes.");
				}
				else if (inputs.Length < 1)
				{
					// Only an empty array is rejected; a single null entry goes on to the
					// override.
					throw new Amy(this.Ql(), "Attribute value is required.");
				}

				return Jh(inputs[0], parameters);

			}
			catch (Exception e)
			{
				throw new Amy(this.Ql(), e.Qa());
			}
		}

		#endregion
	}


	class AzureLinkFormatter : NullableAttributeFormatter, gU
	{

		#region gU Members

		public string fz()
		{
			string info = "<rsb:info title='[ rss:attr | azurelink(sharedkey, account, container, blob [, contenttype]) ]' " +
				"desc='Retrieves the link required for Azure.'><ns prefix=Miscellaneous    " +
				"name=http://www.formatlib.example/formatters/misc /><input name=sharedkey   " +
				"desc='The shared key used to access Azure.' required=true /><" +
				"input name=account     desc='The account used to access Azure.' required=true /><input " +
				"name=container   desc='The name of the container.' required=true /><input name=blob        " +
				"desc='The name of the blob.' required=true />" +
				"<input name=contenttype desc='The optional content type of the file.' /><output desc=" +
				"'The link required for Azure.'/></rsb:info>";

			return info;

		}

		public override string Jh(string input, string[] parameters)
		{
			// At least four positional parameters are needed, namely key, account, container and
			// blob, while a fifth content type is optional and anything past it is ignored.
			if (parameters.Length < 4)
			{
				// This Amy is tagged with a fixed string, but when the call comes through the base
				// array overload it is caught there and rethrown tagged with Ql().
				throw new Amy(
					"missingparameters",
				"You must provide at least a shared key, account, container, and blob name in order to retrieve a link."
				);
			}
			// The parameter order differs from the output order: parameters[1] becomes the start
			// of the host name, [2] and [3] become the path segments, and only the key [0] goes
			// through RO() into the SharedKey query value.
			string results = "mscs://" + parameters[1] + ".blob.core.windows.net/"
				+ parameters[2] + "/" + parameters[3] + "?SharedKey=" + parameters[0].RO();

			// The content type is appended only when a fifth parameter exists, and the attribute
			// value itself never reaches the result.
			if (parameters.Length > 4)
			{
				results += "&contentType=" + parameters[4].RO();
			}


			return results;
		}
		#endregion

	}
	///<summary>Base64Decode formatter.</summary>
	class Base64DecodeFormatter : SingleAttributeFormatter, gU
	{
		#region gU Members

		///<summary>Returns the formatter info.</summary>
		public string fz()
		{
			return "<rsb:info title = '[rss:attr | base64decode()]' desc='Converts the attribute value to a base 64 " +
									  "decoded string.'><ns prefix=String         name=http://www.formatlib.example/formatters/string /><output desc='The result of " +
									  "base 64 decoding.'/></rsb:info>";
		}

		///<summary>Decodes the input value.</summary>
		public override string Jh(string inputString, string[] parameters)
		{
			string cast = null;
			// Through the base array overload the input is never null, since that overload rejects
			// a null value; an input for which Rx() holds becomes "" without reaching QE().
			if (inputString.Rx())
			{
				cast = "";
			}
			else
			{
				cast = inputString.QE();
			}
			return cast;
		}
		#endregion
	}
	///<summary>Base64Encode formatter.</summary>
	class Base64EncodeFormatter : SingleAttributeFormatter, gU
	{
		#region gU Members

		///<summary>Returns the formatter info.</summary>
		public string fz()
		{
			return "<rsb:info title = '[rss:attr | base64encode()]' desc='Converts the attribute value to a base 64 " +
									  "encoded string.'><ns prefix=String         name=http://www.formatlib.example/formatters/string /><output desc='The result of " +
									  "base 64 encoding.'/></rsb:info>";
		}

		///<summary>Encodes the input value.</summary>
		public override string Jh(string inputString, string[] parameters)
		{
			string cast = null;
			// As in the decoder, an input for which Rx() holds yields "" without calling QP().
			if (inputString.Rx())
			{
				cast = "";
			}
			else
			{
				cast = inputString.QP();
			}
			return cast;
		}
		#endregion
	}
	///<summary>Capitalizes a string.</summary>
	class CapitalizeFormatter : SingleAttributeFormatter, gU
	{

		#region gU Members

		public string fz()
		{
			string info = "<rsb:info title='[rss:attr | capitalize()]' desc='Returns the original attribute value with only its first character capitalized.'>" +
				"<ns prefix=String         name=http://www.formatlib.example/formatters/string /><output desc='The attribute" +
				" value with its first letter capitalized.'/></rsb:info>";
			return info;
		}

		///<summary>Formats the attribute input.</summary>
		public override string Jh(string input, string[] parameters)
		{

			if (input.Rx())
			{
				return "";
			}

			char first = input[0];

			// A non-letter first character is kept unchanged, so "1abc" stays "1abc"; the rest of
			// the string keeps its case.
			if (char.IsLetter(first))
			{
				first = char.ToUpper(first);
			}

			return first + input.v(1);
		}
		#endregion
	}

	///<summary>Capitalizes the first letter of all words.</summary>
	class CapitalizeAllFormatter : SingleAttributeFormatter, gU
	{

		#region gU Members

		public string fz()
		{
			string info = "<rsb:info title='[rss:attr | capitalizeall()]' desc='Returns the original attribute value with the first character of all words capitalized.'>" +
				"<ns prefix=String         name=http://www.formatlib.example/formatters/string /><output desc='The attribute" +
				" value with the first letter of all words capitalized.'/></rsb:info>";
			return info;
		}

		///<summary>Capitalizes the first letter of each word.</summary>
		public override string Jh(string input, string[] parameters)
		{

			if (input.Rx())
			{
				return "";
			}

			AUm sb = new AUm();

			char[] inp = input.ToCharArray();
			// The flag stays set across non-letters until a letter uses it up, so "(ab" becomes
			// "(Ab".
			bool capnext = true;

			for (int i = 0; i < inp.Length; i++)
			{

				char c = inp[i];

				// Only a letter clears the flag, so "3rd" becomes "3Rd", and letters that are not
				// first in a word keep their case.
				if (capnext && char.IsLetter(c))
				{
					sb.gE(char.ToUpper(c));
					capnext = false;
				}
				else
				{
					sb.gE(c);
				}

				// The separator test runs after the character is appended, so the character after
				// a space, period, double quote, CR or LF may be capitalized; a comma or hyphen
				// does not start a word, so "a-b" becomes "A-b".
				switch (c)
				{
					case ' ':
					case '.':
					case '"':
					case '\r':
					case '\n':
						capnext = true;
						break;
				}

			}
			return sb.ToString();
		}
		#endregion
	}
	

	
	class CaptchaFormatter : SingleAttributeFormatter, gU
	{
		/// <summary>
		/// The image size in pixels sets the bounds rectangle, the font fitting, the warp offsets
		/// and the noise ranges.
		/// </summary>
		int width = 140;
		int height = 50;
		/// <summary>
		/// A single Random per formatter instance is shared by every call and supplies the warp
		/// corners and the noise.
		/// </summary>
		System.Random rgen = new System.Random();

		#region gU Members


		public string fz()
		{
			string info = "<rsb:info title='[rss:attr | captcha([filename])]' desc='" +
				"Returns a captcha image.  " +
				"If the file name is not defined the result will be streamed.'>" +
				"<ns prefix='Graphic'    name='http://www.formatlib.example/formatters/graphics' />" +
				"<input name='filename' desc='The optional file name to write the image to.' />" +
				"<output desc='The captcha.'/></rsb:info>";
			return info;
		}

		///<summary>Creates the captcha image.</summary>
		public override string Jh(string input, string[] parameters)
		{

			// The attribute value is the text that is drawn.
			string captchaString = input;
			string filename = "";

			//Use the file name when one is provided.
			if (parameters.Length == 1)
			{
				// Only exactly one parameter is taken as the file name; zero, two or more leave it
				// empty, which leads to the throw below.
				filename = parameters[0];
			}



			Bitmap wm = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			System.Drawing.Graphics gFromWM = System.Drawing.Graphics.FromImage(wm);

			gFromWM.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			//Create a rectangular background using a hatch effect
			Rectangle wmBounds = new Rectangle(0, 0, width, height);
			HatchBrush wmHatch = new HatchBrush(HatchStyle.Weave,
			   Color.LightGray, Color.White);
			gFromWM.FillRectangle(wmHatch, wmBounds);

			//Determine the font size
			//needed to fill the rectangle
			float fontSize = wmBounds.Height + 1;
			Font wmFont;
			SizeF wmStringSize = new SizeF();

			//Decrement the font size until the
			//string fits in the rectangle
			do
			{
				// Starting at height + 1 and decrementing first makes 50 the first size tried, and
				// the loop stops at the first size whose measured width is within 140.
				fontSize--;

				wmFont = new Font("Verdana", fontSize, FontStyle.Bold);
				wmStringSize = gFromWM.MeasureString(captchaString, wmFont);

			} while (wmStringSize.Width > wmBounds.Width);

			// The drawn font is 5 points larger than the size that fit, so a fit at 20 draws at
			// 25.
			wmFont = new Font("Verdana", fontSize + 5, FontStyle.Bold);

			//Position the string in the center of the rectangle
			StringFormat wmFormat = new StringFormat();
			wmFormat.Alignment = StringAlignment.Center;
			wmFormat.LineAlignment = StringAlignment.Center;

			//Create a path
			GraphicsPath wmStringPath = new GraphicsPath();
			// The size comes from wmFont.Size, which is the enlarged size, and the outline is
			// centered in wmBounds.
			wmStringPath.AddString(captchaString,
			   wmFont.FontFamily, (int)wmFont.Style,
			   wmFont.Size, wmBounds, wmFormat);

			//Create the warp matrix
			float intStringWarp = 4;
			// The corners are listed in the order upper-left, upper-right, lower-left,
			// lower-right, and each moves inward by up to a quarter of the dimension because
			// Next(n) stays below n and is divided by 4; with a width of 140 the top-left x lies
			// between 0 and 34.75.
			PointF[] wmStringDest = {
				new PointF(rgen.Next(wmBounds.Width) / intStringWarp, 
					rgen.Next(wmBounds.Height) / intStringWarp),
				new PointF(wmBounds.Width - rgen.Next(wmBounds.Width) / intStringWarp, 
					rgen.Next(wmBounds.Height) / intStringWarp),
				new PointF(rgen.Next(wmBounds.Width) / intStringWarp, 
					wmBounds.Height - rgen.Next(wmBounds.Height) / intStringWarp),
				new PointF(wmBounds.Width - rgen.Next(wmBounds.Width) / intStringWarp, 
					wmBounds.Height - rgen.Next(wmBounds.Height) / intStringWarp)
			};
			Matrix stringMatrix = new Matrix();
			// Translating by zero leaves the matrix as identity, so only the destination corners
			// shape the warp.
			stringMatrix.Translate(0, 0);
			wmStringPath.Warp(wmStringDest, wmBounds, stringMatrix,
			   WarpMode.Perspective, 0);

			//Draw the warped path onto the image
			HatchBrush wmBackgroundBrush = new HatchBrush(
			   HatchStyle.LargeConfetti,
			   Color.LightSlateGray, Color.DarkGray);
			// The same hatch brush fills the text and later the noise ellipses.
			gFromWM.FillPath(wmBackgroundBrush, wmStringPath);


			//Create a large number of small ellipses
			//to make OCR harder
			int confettiSize = Math.Max(wmBounds.Width, wmBounds.Height);
			// The noise count is 140 * 50 / 30 = 233 ellipses, and each size is Next(140 / 50) =
			// Next(2), so every ellipse is 0 or 1 pixel wide and tall.
			for (int i = 0; i < (int)(wmBounds.Width * wmBounds.Height / 30f); i++)
			{
				int x = rgen.Next(wmBounds.Width);
				int y = rgen.Next(wmBounds.Height);
				int w = rgen.Next(confettiSize / 50);
				int h = rgen.Next(confettiSize / 50);
				gFromWM.FillEllipse(wmBackgroundBrush, x, y, w, h);
			}

			wmFont.Dispose();
			wmBackgroundBrush.Dispose();
			gFromWM.Dispose();

			// An empty file name gives no place to write the image, so an Amy is thrown instead of
			// saving.
			if (filename.Equals(""))
			{
				throw new Amy("Captcha", "To use Captcha outside of web context, please provide a filename");
			}
			// The image is written as JPEG whatever the file name's extension.
			wm.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);



			// The string result is always empty, and the image exists only in the saved file.
			string retObject = "";

			return retObject;
		}
		#endregion
	}

	class CeilingFormatter : SingleAttributeFormatter, gU
	{

		#region gU Members


		public string fz()
		{
			string info = "<rsb:info title='[rss:attr | " + this.Ql() +
				"()]' desc='Returns the smallest integer greater than or equal to a numeric attribute value.'><ns prefix=" +
				"Math             name=http://www.formatlib.example/formatters/math /><output desc='The smallest integer" +
				" greater than or equal to the specified attribute value.'/>" +
				"</rsb:info>";
			return info;
		}

		public override string Jh(string input, string[] parameters)
		{
			// Math.Ceiling rounds toward positive infinity, so -2.5 gives -2 and 2.1 gives 3.
			string retObject = Any.Rb(System.Math.Ceiling(Any.s(input, 0d)));
			return retObject;
		}
		#endregion
	}
}
