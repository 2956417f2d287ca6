/*
 * Collects media parts from an archive, keyed by file name, keeping only the first path seen for
 * each name. It later writes every collected entry back under "xl/media/". The names and contents
 * lists are appended together, so their indices match.
 */
using System;

namespace rxo220u {
  internal class WSV {
	private cup names;
	private cup contents;
	public WSV() {
	  names = new cup(0);
	  contents = new cup(0);
	}

	public bool C(string name) {
	  {
		bool found = !(-1 == IndexOf(name));
		return found;
	  }
	}

	public void j(WSX archive, string path) {
	  // The index passed to cuZ.l is one past the last "/", or 0 when path has none because
	  // LastIndexOf returns -1.
	  string name = cuZ.l(path, (path.LastIndexOf("/") + 1));

	  // Two paths ending in the same name keep only the first, so "a/x.png" and "b/x.png" store a
	  // single entry.
	  if (!C(name)) {
		if (archive.E(path)) {
		  WSR reader = new WSR(archive.K(path).s);
		  reader.tF(path);
		  reader.Ps();
		  contents.Add(reader.h());
		  names.Add(name);
		  reader.PL();
		}
	  }
	}

	public void U(WSX archive) {
	  for (int index = 0; index < names.O(); index++) {
		archive.i((("xl/media/" + (string)names.C(index))), (byte[])contents.C(index));
	  }
	}

	private int IndexOf(string name) {
	  if (!(names.O() > 0)) {
		return -1;
	  }

	  for (int index = 0; index < names.O(); index++) {
		if (name.Equals((string)names.C(index))) {
		  return index;
		}
	  }

	  return -1;
	}
  }
}
