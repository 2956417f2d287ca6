/*
 * Writes a $text query operator from up to four arguments in order: search string, language, case
 * sensitivity and diacritic sensitivity. Missing trailing arguments are left out and those past
 * the fourth are ignored; for example, two arguments yield only $search and $language.
 */
using System;

namespace DataProvider
{
	internal sealed class TextClause : QueryClause
	{
		public TextClause (Collection<TableSource> v) : base (v)
		{
		}

		internal override void AppendTo (BsonDocumentWriter msb)
		{
			msb.BeginElement ("$text", 3);
			if (clauses.Count () > 0) {
				msb.BeginElement ("$search", 2);
				msb.SetValue (clauses.GetItem (0).Evaluate ().GetText (""));
				msb.EndElement ();
			}

			if (clauses.Count () > 1) {
				msb.BeginElement ("$language", 2);
				msb.SetValue (clauses.GetItem (1).Evaluate ().GetText (""));
				msb.EndElement ();
			}

			if (clauses.Count () > 2) {
				msb.BeginElement ("$caseSensitive", 8);
				msb.SetValue (clauses.GetItem (2).Evaluate ().GetText (""));
				msb.EndElement ();
			}

			if (clauses.Count () > 3) {
				msb.BeginElement ("$diacriticSensitive", 8);
				msb.SetValue (clauses.GetItem (3).Evaluate ().GetText (""));
				msb.EndElement ();
			}

			msb.EndElement ();
		}
	}
}
