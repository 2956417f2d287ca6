/*
 * Models a note line with three fields: an id, a date and a text. SetupFields creates the fields
 * and registers them in apb in id, date, note order. GetNoteXml and GetNoteIdXml then emit only
 * the fields that hold a value. An id of -1, or an empty raw date or note, counts as unset; with
 * id 5, an empty date and note "x", GetNoteXml returns the id element followed by the note
 * element.
 */
using System;
using System.Data;

namespace QuickBooksAdapter
{
	internal sealed class AdditionalNotes: LineBase, System.ICloneable
	{
		private IntField noteId;

		private DateField date;

		private StringField note;

		public AdditionalNotes()
			 : this( null, "AdditionalNotes", "AdditionalNotes", 1, 1, 2 )
		{
		}

		public AdditionalNotes( object owner, string name, string xmlTag, int addUsage, int modUsage, int queryUsage)
			: base(owner, name, xmlTag, addUsage, modUsage, queryUsage)
		{
			g( "AdditionalNotes", 1, 1, 2 );
			this.l("AdditionalNotes");
		}


		/// <summary>
		/// MemberwiseClone copies the field references, so the clone shares its IntField, DateField
		/// and StringField objects with the original.
		/// </summary>
		public object Clone() 
		{
			object vN1 = this.MemberwiseClone();
			return vN1;
		}	


		protected internal override void SetupFields()
		{
			noteId = new IntField(null, -1, "NoteID", "NoteID", 2, 0, 2);


			date = new DateField(null, "", "Date", "Date", 2, 2, 0);

			note = new StringField(null, "", "Note", "Note", 0, 0, 2);

			apc = 0;

			apb = new FieldDescriptor[ 3 ];

			apb[ apc ++ ] = noteId;

			apb[ apc ++ ] = date;

			apb[ apc ++ ] = note;
		}

		public override string GetOpenTag()
		{
			return "<AdditionalNotes>";
		}

		public override string GetCloseTag()
		{
			return "</AdditionalNotes>";
		}

		public string GetNoteXml()
		{
			string sBuf = "";
			if(noteId.GetValue() != -1)
			{
				sBuf += noteId.ToXmlElement();
			}
			if(date.GetRawValue().Length != 0)
			{
				sBuf += date.ToXmlElement();
			}
			if(note.GetRawValue().Length != 0)
			{
				sBuf += note.ToXmlElement();
			}
			return sBuf;
		}

		public string GetNoteIdXml()
		{
			string sBuf;
			if( this.noteId.GetValue() != -1 )
			{
				sBuf = this.noteId.ToXmlElement();
			}
			else
			{
				sBuf = "";
			}

			return sBuf;
		}
	}
}
