/*
 * Parses VML drawing markup for cell comments and writes it back out. The element start (Wt) and
 * end (WP) handlers move state through 1 inside shapelayout, 2 inside shapetype, 3 inside a shape
 * and 4 inside that shape's ClientData, with 0 between elements. Each shape's attributes and child
 * markup are gathered into a Dn, and at the shape's end it is put into the WSI comment store,
 * keyed by row and column, when its ObjectType is Note. Y is called where an element starts whose
 * markup is then read back with q at its end. n rebuilds the document from the saved shapelayout
 * and shapetype markup and the comment store's output.
 */
using System;

namespace rxo220u {
internal class WWV : WcO
{
	/// <summary>
	/// One comment shape: its cell, two anchors, its attributes and its raw child markup, written
	/// back out by G.
	/// </summary>
	public sealed class Dn
	{
		private string objectType = null;

		/// <summary>
		/// Stays -1 until a Row element sets it; column works the same way.
		/// </summary>
		private int row = -1;

		private int column = -1;

		/// <summary>
		/// Both anchors start as WcI.f, and fromAnchor goes back to it when a shift moves it below
		/// zero.
		/// </summary>
		private WcI fromAnchor = WcI.f;

		private WcI toAnchor = WcI.f;

		private string id;

		private string type = null;

		private string style = null;

		private string fillColor;

		private string insetMode;

		private string fill;

		private string shadow;

		private string path;

		private string textbox;

		private string autoFill;

		public string U()
		{
			return objectType;
		}

		public int n()
		{
			return row;
		}

		public int O()
		{
			return column;
		}

		public void G(string value)
		{
			objectType = value;
		}

		public void O(int value)
		{
			row = value;
		}

		public void m(int value)
		{
			column = value;
		}

		public void Y(WcI value)
		{
			fromAnchor = value;
		}

		public void p(WcI value)
		{
			toAnchor = value;
		}

		public void q(string value)
		{
			id = value;
		}

		public void E(string value)
		{
			type = value;
		}

		public void A(string value)
		{
			fillColor = value;
		}

		public void z(string value)
		{
			insetMode = value;
		}

		public void Gu(string value)
		{
			fill = value;
		}

		public void GG(string value)
		{
			shadow = value;
		}

		public void GJ(string value)
		{
			path = value;
		}

		public void GF(string value)
		{
			textbox = value;
		}

		public void GL(string value)
		{
			autoFill = value;
		}

		public void Gc(string value)
		{
			style = value;
		}

		/// <summary>
		/// Shifts the column positions by delta when they are at or after start; fromAnchor's J and
		/// t move together. For example, with start 3 and delta -2, column 5 becomes 3, and a
		/// fromAnchor J of 4 becomes 2.
		/// </summary>
		public void p(int start, int delta)
		{
			if (column >= start)
			{
				column += delta;
			}
			if (!fromAnchor.E() && fromAnchor.J >= start)
			{
				fromAnchor.J += delta;
				fromAnchor.t += delta;
				// A J pushed below zero means the anchor no longer fits, so it is replaced by
				// WcI.f.
				if (fromAnchor.J < 0)
				{
					fromAnchor = WcI.f;
				}
			}
		}

		/// <summary>
		/// Same as p, but for rows: row and fromAnchor's H and L move by delta.
		/// </summary>
		public void C(int start, int delta)
		{
			if (row >= start)
			{
				row += delta;
			}
			if (!fromAnchor.E() && fromAnchor.H >= start)
			{
				fromAnchor.H += delta;
				fromAnchor.L += delta;
				if (fromAnchor.H < 0)
				{
					fromAnchor = WcI.f;
				}
			}
		}

		/// <summary>
		/// Writes each attribute and each captured child only when pO.YF is false for it, then
		/// writes ClientData with ObjectType always set to Note.
		/// </summary>
		public string G()
		{
			ckS output = new ckS();
			output.Mg("<v:shape");
			if (!pO.YF(fillColor))
			{
				output.Mg( WSd.A( " fillcolor=\"{0}\"", new string[1] { fillColor }));
			}
			if (!pO.YF(id))
			{
				output.Mg( WSd.A( " id=\"{0}\"", new string[1] { id }));
			}
			if (!pO.YF(insetMode))
			{
				output.Mg( WSd.A( " o:insetmode=\"{0}\"", new string[1] { insetMode }));
			}
			if (!pO.YF(style))
			{
				output.Mg( WSd.A( " style=\"{0}\"", new string[1] { style }));
			}
			if (!pO.YF(type))
			{
				output.Mg( WSd.A( " type=\"{0}\"", new string[1] { type }));
			}
			output.Mg(">");
			if (!pO.YF(fill))
			{
				output.Mg(fill);
			}
			if (!pO.YF(shadow))
			{
				output.Mg(shadow);
			}
			if (!pO.YF(path))
			{
				output.Mg(path);
			}
			if (!pO.YF(textbox))
			{
				output.Mg(textbox);
			}
			output.Mg("<x:ClientData ObjectType=\"Note\">");
			// The eight anchor numbers are written only when neither anchor reports E(), in the
			// order fromJ, toJ, fromH, toH, fromt, tot, fromL, toL.
			if (!fromAnchor.E() && !toAnchor.E())
			{
				output.Mg("<x:Anchor>");
				output.Mg(fromAnchor.J).Mg(", ").Mg(toAnchor.J).Mg(", ")
					.Mg(fromAnchor.H)
					.Mg(", ")
					.Mg(toAnchor.H)
					.Mg(", ")
					.Mg(fromAnchor.t)
					.Mg(", ")
					.Mg(toAnchor.t)
					.Mg(", ")
					.Mg(fromAnchor.L)
					.Mg(", ")
					.Mg(toAnchor.L);
				output.Mg("</x:Anchor>");
			}
			if (!pO.YF(autoFill))
			{
				output.Mg(autoFill);
			}
			// Row and column are always written, even when they are still -1.
			output.Mg("<x:Row>").Mg(row).Mg("</x:Row>");
			output.Mg("<x:Column>").Mg(column).Mg("</x:Column>");
			output.Mg("</x:ClientData>");
			output.Mg("</v:shape>");
			return output.ToString();
		}
	}

	private Dn currentShape = null;

	private string shapeLayout;

	private string shapeType;

	private WSI comments;

	private int state = 0;

	public WWV(WSI commentStore)
	{
		comments = commentStore;
	}

	/// <summary>
	/// Puts state back to 0 before another parse; the current shape and the saved markup are kept.
	/// </summary>
	public void m()
	{
		state = 0;
	}

	protected internal override void Wt(string uri, string name, string qualifiedName, bool flag)
	{
		if (name.Equals("shapelayout"))
		{
			state = 1;
			Y();
		}
		else if (name.Equals("shapetype"))
		{
			state = 2;
			Y();
		}
		else if (name.Equals("shape"))
		{
			state = 3;
			// Each shape start replaces the previous Dn and reads the shape's attributes right
			// away.
			currentShape = new Dn();
			currentShape.q(R("id"));
			currentShape.A(R("fillcolor"));
			currentShape.E(R("type"));
			currentShape.Gc(R("style"));
			currentShape.z(R("insetmode"));
		}
		else if (name.Equals("ClientData") && state == 3)
		{
			// ClientData counts only inside a shape, so state goes from 3 to 4.
			state = 4;
		}
		else if (name.Equals("textbox") || name.Equals("fill") || name.Equals("shadow") || name.Equals("path") || name.Equals("AutoFill"))
		{
			// These children are captured without a change of state; the end handler uses state to
			// decide which one they belong to.
			Y();
		}
	}

	protected internal override void WP(string uri, string name, string qualifiedName, bool flag)
	{
		try
		{
			if (name.Equals("shapelayout"))
			{
				state = 0;
				shapeLayout = q();
			}
			else if (name.Equals("shapetype"))
			{
				state = 0;
				shapeType = q();
			}
			else if (name.Equals("shape"))
			{
				state = 0;
				// ClientData ends before its shape does, so the object type is already known here.
				if ("Note".Equals(currentShape.U()))
				{
					comments.h(currentShape.n(), currentShape.O(), currentShape);
				}
			}
			else if (name.Equals("ClientData") && state == 4)
			{
				// Sets the object type from ObjectType and goes back to state 3.
				currentShape.G(R("ObjectType"));
				state = 3;
			}
			else if (name.Equals("Anchor") && state == 4)
			{
                string text = R();
				string[] parts = cuZ.q(text, ",");
				try
				{
					// Anchor text holds eight comma-separated values; indices 2, 0, 6 and 4 build
					// the from anchor and 3, 1, 7 and 5 build the to anchor.
					WcI from = new WcI(pO.Qw(parts[2], 0), pO.Qw(parts[0], 0), pO.Qw(parts[6], 0), pO.Qw(parts[4], 0));
					WcI to = new WcI(pO.Qw(parts[3], 0), pO.Qw(parts[1], 0), pO.Qw(parts[7], 0), pO.Qw(parts[5], 0));
					currentShape.Y(from);
					currentShape.p(to);
					return;
				}
				catch (Exception)
				{
					// With fewer than eight parts the indexing throws, and this returns with both
					// anchors unchanged.
					return;
				}
			}
			// Row, Column and AutoFill count only inside ClientData (state 4); textbox, fill,
			// shadow and path count only directly inside a shape (state 3).
			if (name.Equals("Row") && state == 4)
			{
				currentShape.O(pO.Qw(R(), 0));
			}
			else if (name.Equals("Column") && state == 4)
			{
				currentShape.m(pO.Qw(R(), 0));
			}
			else if (name.Equals("textbox") && state == 3)
			{
				currentShape.GF(q());
			}
			else if (name.Equals("fill") && state == 3)
			{
				currentShape.Gu(q());
			}
			else if (name.Equals("shadow") && state == 3)
			{
				currentShape.GG(q());
			}
			else if (name.Equals("path") && state == 3)
			{
				currentShape.GJ(q());
			}
			else if (name.Equals("AutoFill") && state == 4)
			{
				currentShape.GL(q());
			}
		}
		catch (Exception ex)
		{
			// Any other failure while handling an end tag is wrapped in WWf and rethrown.
			throw new WWf(ex);
		}
	}

	/// <summary>
	/// Writes the root element with the o, v and x namespaces, then the saved layout and type
	/// markup when pO.YF is false for them, then whatever comments.TI() produces.
	/// </summary>
	public string n()
	{
		ckS output = new ckS();
		output.Mg("<xml xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\">");
		if (!pO.YF(shapeLayout))
		{
			output.Mg(shapeLayout);
		}
		if (!pO.YF(shapeType))
		{
			output.Mg(shapeType);
		}
		output.Mg(comments.TI());
		output.Mg("");
		return output.ToString();
	}
}
}
