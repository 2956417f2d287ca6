/*
 * Streams a search for a plain slash path. p() parses the document from a URI or from text, and JV
 * and JJ track elements by depth while it runs. When an element closes at the target depth and
 * every level's name matches, an XPath made of positions is built, the parser is moved there, and
 * an output item is pushed. During the parse "_xml" in the context points to this object and is
 * restored afterwards.
 */
using MelmeTro;
namespace dwo240f
{
	internal sealed class VuO : VuW
	{
		/// <summary>
		/// p holds one element name per path level.
		/// </summary>
		public VuO(string uri, bool preservewhitespace, string[] p) : base(uri, preservewhitespace)
		{
			pathNames = p;
		}

		MelmeTro.RSBContext context = null;
		string[] pathNames = null;
		string[] currentNames = null;
		int[] positions = null;
		int[] matchCounts = null;

		JqO buffer = new JqO();

		bool recurseNodes = false;

		int depth = 0;
		
		public void p(MelmeTro.RSBContext r, object oldobj, bool recurse, bool isUri)
		{
			context = r;
			recurseNodes = recurse;
			currentNames = new string[pathNames.Length];
			// There is one extra slot so JV can reset the child counter one level below the
			// element being opened.
			positions = new int[(pathNames.Length + 1)];
			matchCounts = new int[pathNames.Length];
			positions[0] = (matchCounts[0] = 0);
			depth = 0;
			try
			{
				r.SetObject("_xml", this);
				if (isUri)
					Io(y);
				else
					ID(y);

				// a() runs the parse, which calls JV and JJ for each element.
				a();
			}
			finally
			{
				r.SetObject("_xml", oldobj);
			}
		}

		public override void JV(string _nsURI, string _localName, string _rawName, bool _isEmpty)
		{
			// Only levels within the path length are tracked, but depth always rises so JJ's
			// decrement stays balanced.
			if ( depth < pathNames.Length )
			{
				currentNames[depth] = _rawName;
				// Counts elements opened at this level under the current parent, so the third
				// child gives a position of 3.
				positions[depth]++;
				positions[depth + 1] = 0;
				// Without recursion, IsTargetPath rejects a match when an ancestor level's name
				// matched more than once.
				if (!recurseNodes && _rawName.Equals(pathNames[depth]))
					matchCounts[depth]++;
			}
			depth++;
		}

		public override void JJ(string _nsURI, string _localName, string _rawName, bool _isEmpty)
		{
			if (IsTargetPath())
			{
				// Two levels at positions 1 and 3 give "/[1]/[3]/".
				buffer.Q(0);
				buffer.Pu('/');
				for (int i = 0; i < pathNames.Length; i++)
					buffer.Pu('[').Pu(positions[i]).Pu("]/");

				string save = buffer.ToString();
				// The parser is moved to the match before pushing so the item's handler sees that
				// node, then set again in finally.
				C(save);
				try
				{
					context.SetOutput("xpath", save);
					context.SetOutput("xname", _rawName);
					context.PushItem();
				}
				catch (System.Exception t)
				{
					throw new System.Exception(LA.hx(t));
				}
				finally
				{
					C(save);
				}
				IB(false);
			}
			depth--;
		}

		bool IsTargetPath()
		{
			if (depth != pathNames.Length)
				return false;

			for (int i = 0; i < pathNames.Length; i++)
			{
				// The repeat check leaves out the last level, so repeated target elements are each
				// reported.
				if (!pathNames[i].Equals(currentNames[i]) || (!recurseNodes && i < pathNames.Length - 1 && matchCounts[i] > 1))
					return false;
			}
			return true;
		}
	}
}
