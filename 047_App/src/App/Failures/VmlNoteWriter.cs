using System;

namespace App.Failures
{
	/// <summary>
	/// The object model starting from xl/drawings/vmlDrawing1.vml as root.
	/// </summary>
    internal class VmlNoteWriter : XmlElementHandler
	{
		/// <summary>
		/// Shape.
		/// </summary>
        private VmlNoteWriter.NoteShape shape = null;

		private string shapeLayoutXml = null, shapeTypeXml = null;
		/// <summary>
		/// Instance of the worksheet we belong to.
		/// </summary>
		private Worksheet sheet = null;

		/// <summary>
		/// State of parser.
		/// 0. Not yet in root element.
		/// 1. shapelayout tag.
		/// 2. shapetype tag.
		/// 3. shape tag.
		/// 4. In ClientData tag.
		/// </summary>
		private int state = 0;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="newSheet">Instance of the worksheet.</param>
		public VmlNoteWriter(Worksheet newSheet)
		{
			sheet = newSheet;
		}

		/// <summary>
		/// Resets the state of parser to continue parsing of data.
		/// </summary>
		public void ResetState()
		{
			this.state = 0;
		}

		// interface implementation.
		
		/// <summary>
		/// Receives notification of the start of an element.
		/// </summary>
		/// <param name="namespaceURI">Namespace URI.</param>
		/// <param name="localName">Local tag name.</param>
		/// <param name="qName">Qualified tag name.</param>
		/// <param name="stillOpen">If the element is still open.</param>
        protected internal override void StartElement(string namespaceURI, string localName, string qName, bool stillOpen)
		{
			if(localName.Equals("shapelayout"))
			{
				this.state = 1;
				b();
			}
			else if(localName.Equals("shapetype"))
			{
				this.state = 2;
				b();
			}
			else if(localName.Equals("shape"))
			{
				this.state = 3;
				shape = new VmlNoteWriter.NoteShape();
				shape.SetShapeId(x("id"));
				shape.SetFillColor(x("fillcolor"));
				shape.SetShapeType(x("type"));
				shape.SetStyle(x("style"));
				shape.SetInsetMode(x("insetmode"));
			}
			else if(localName.Equals("ClientData") && this.state == 3)
			{
				this.state = 4;
			}
			else if(localName.Equals("textbox") || localName.Equals("fill") || localName.Equals("shadow")
				|| localName.Equals("path") || localName.Equals("AutoFill"))
			{
				this.b();
			}
		}

		/// <summary>
		/// End of an element.
		/// </summary>
		/// <param name="namespaceURI">Namespace URI.</param>
		/// <param name="localName">Local tag name.</param>
		/// <param name="qName">Qualified tag name.</param>
		/// <param name="stillOpen">If the element is still open.</param>
		protected internal override void EndElement(string namespaceURI, string localName, string qName, bool stillOpen)
		{
			try
			{
				if(localName.Equals("shapelayout"))
				{
					this.state = 0;
					shapeLayoutXml = this.g();
				}
				else if(localName.Equals("shapetype"))
				{
					this.state = 0;
					shapeTypeXml = this.g();
				}
				else if(localName.Equals("shape"))
				{
					this.state = 0;
					if("Note".Equals(shape.ObjectType()))
					{
						sheet.SetComment(shape.Row(),shape.Column(),shape);
					}
				}
				else if(localName.Equals("ClientData") && this.state == 4)
				{
					this.shape.SetObjectType(x("ObjectType"));
					this.state = 3;
				}
				else if(localName.Equals("Anchor") && this.state == 4)
				{
					String _a = h();
					String []_numbers = PathUtil.j(_a,",");
					try
					{
						CellRange2 _x = new CellRange2(StringUtil2.pu(_numbers[2],0),StringUtil2.pu(_numbers[0],0),
							StringUtil2.pu(_numbers[6],0),StringUtil2.pu(_numbers[4],0));
						CellRange2 _y = new CellRange2(StringUtil2.pu(_numbers[3],0),StringUtil2.pu(_numbers[1],0),
							StringUtil2.pu(_numbers[7],0),StringUtil2.pu(_numbers[5],0));
						this.shape.SetAnchorFrom(_x);
						this.shape.SetAnchorTo(_y);
					}
					catch(System.Exception ex) { }
				}
				else if(localName.Equals("Row") && this.state == 4)
				{
					this.shape.SetRow(StringUtil2.pu(h(),0));
				}
				else if(localName.Equals("Column") && this.state == 4)
				{
					this.shape.SetColumn(StringUtil2.pu(h(),0));
				}
				else if(localName.Equals("textbox") && this.state == 3)
				{
					this.shape.SetPathXml(this.g());
				}
				else if(localName.Equals("fill") && this.state == 3)
				{
					this.shape.SetTextboxXml(this.g());
				}
				else if(localName.Equals("shadow") && this.state == 3)
				{
					this.shape.SetFillXml(this.g());
				}
				else if(localName.Equals("path") && this.state == 3)
				{
					this.shape.SetShadowXml(this.g());
				}
				else if(localName.Equals("AutoFill") && this.state == 4)
				{
					this.shape.SetAutoFillXml(this.g());
				}
			}
			catch(System.Exception ex) 
            { 
                throw new ProcessingException(ex); 
            }
		}

		/// <summary>
		/// Returns the xml of the vmlDrawing1.vml.
		/// </summary>
		public string ToXml()
		{
			XmlBuilder _builder = new XmlBuilder();
			_builder.Bn("<xml xmlns:o=\"urn:schemas-microsoft-com:office:office\" " +
				"xmlns:v=\"urn:schemas-microsoft-com:vml\" " +
				"xmlns:x=\"urn:schemas-microsoft-com:office:excel\">");
			if(!StringUtil2.TU(shapeLayoutXml))
				_builder.Bn(shapeLayoutXml);
			if(!StringUtil2.TU(shapeTypeXml))
				_builder.Bn(shapeTypeXml);
			// Append all shapes
			_builder.Bn(sheet.GetCommentsPath());			
			_builder.Bn("");
			string retVal = _builder.ToString();
			return retVal;
		}

		/// <summary>
		/// A Notes element in VML format.
		/// </summary>
		public sealed class NoteShape
		{
			private string objectType = null;
			private string shapeId = null;
			private string shapeType = null;
			private string style = null;
			private string fillColor = null;
			private string insetMode = null;
			private string fillXml = null;
			private string shadowXml = null;
			private string pathXml = null;
			private string textboxXml = null;
			private string autoFillXml = null;
			// From ClientData clause.
			/// <summary>
			/// Row position. If value is -1, then not specified.
			/// </summary>
			private int row = -1;
			/// <summary>
			/// Column position. If value is -1, then not specified.
			/// </summary>
			private int column = -1;
			/// <summary>
			/// Bounds.
			/// </summary>
			private CellRange2 anchorFrom = CellRange2.Empty;
			/// <summary>
			/// Bounds.
			/// </summary>
			private CellRange2 anchorTo = CellRange2.Empty;

			/// <summary>
			/// A Note's note type from ObjectType.
			/// </summary>
			/// <returns></returns>
			public string ObjectType()
			{
				return this.objectType;
			}

			/// <summary>
			/// Starting row of notes.
			/// </summary>
			/// <returns></returns>
            public int Row()
			{
				return this.row;
			}

			/// <summary>
			/// Starting column of notes.
			/// </summary>
			/// <returns></returns>
            public int Column()
			{
				return this.column;
			}

			/// <summary>
			/// Sets the note type.
			/// </summary>
			/// <param name="newVal"></param>
            public void SetObjectType(string newVal)
			{
				this.objectType = newVal;
			}

			/// <summary>
			/// Starting row of notes.
			/// </summary>
			/// <param name="newVal"></param>
            public void SetRow(int newVal)
			{
				this.row = newVal;
			}

			/// <summary>
			/// Starting column of notes.
			/// </summary>
			/// <param name="newVal"></param>
            public void SetColumn(int newVal)
			{
				this.column = newVal;
			}

			/// <summary>
			/// Sets the range of cell position for starting row , column and width, heigh.
			/// </summary>
			/// <param name="newBoundX"></param>
            public void SetAnchorFrom(CellRange2 newBoundX)
			{
				anchorFrom = newBoundX;
			}

			/// <summary>
			/// Stores the range of cell position for ending row , column and width, heigh.
			/// </summary>
			/// <param name="newBoundY"></param>
            public void SetAnchorTo(CellRange2 newBoundY)
			{
				anchorTo = newBoundY;
			}

			/// <summary>
			/// v:shape attribute id to be used with v:imagedata referenced in
			/// x:Note element.
			/// </summary>
			/// <param name="newId"></param>
            public void SetShapeId(string newId)
			{
				shapeId = newId;
			}

			/// <summary>
			/// Shape type id to be used with v:shape type attribute.
			/// </summary>
			/// <param name="newType"></param>
            public void SetShapeType(string newType)
			{
				shapeType = newType;
			}

			/// <summary>
			/// Color of note.
			/// </summary>
			/// <param name="newFillCol"></param>
            public void SetFillColor(string newFillCol)
			{
				this.fillColor = newFillCol;
			}

			/// <summary>
			/// Insetting mode of note(outside/inside).
			/// </summary>
			/// <param name="newInsetMode"></param>
            public void SetInsetMode(string newInsetMode)
			{
				this.insetMode = newInsetMode;
			}

			/// <summary>
			/// Fill of note.
			/// </summary>
			/// <param name="newData"></param>
            public void SetTextboxXml(string newData)
			{
				this.fillXml = newData;
			}

			/// <summary>
			/// Shadow of note.
			/// </summary>
			/// <param name="newData"></param>
            public void SetFillXml(string newData)
			{
				this.shadowXml = newData;
			}

			/// <summary>
			/// Path of note.
			/// </summary>
			/// <param name="newData"></param>
            public void SetShadowXml(string newData)
			{
				this.pathXml = newData;
			}

			/// <summary>
			/// Text box of note.
			/// </summary>
			/// <param name="newData"></param>
            public void SetPathXml(string newData)
			{
				this.textboxXml = newData;
			}

			/// <summary>
			/// Auto fill of note.
			/// </summary>
			/// <param name="newData"></param>
            public void SetAutoFillXml(string newData)
			{
				this.autoFillXml = newData;
			}

			/// <summary>
			/// Style element of v:shape element.
			/// </summary>
			/// <param name="newStyle"></param>
	        public void SetStyle(string newStyle)
			{
				this.style = newStyle;
			}

			/// <summary>
			/// Change an ending row or column position by supplied amount if <code>startingRowOrCol</code> is
			/// less than or equal to it.
			/// </summary>
			/// <param name="startingRowOrCol">A row or column position to compare on.</param>
			/// <param name="amount">The amount number to increment.</param>
            public void ShiftColumns(int startingRowOrCol, int amount)
			{
				if(column >= startingRowOrCol)
				{
					column += amount;
				}
				if(!(anchorFrom.IsUnbounded()) && anchorFrom.firstColumn >= startingRowOrCol)
				{
					anchorFrom.firstColumn += amount;
					anchorFrom.lastColumn += amount;
					if(anchorFrom.firstColumn < 0)
					{
						anchorFrom = CellRange2.Empty;
					}
				}
			}

			/// <summary>
			/// Change an ending row or column position by supplied amount if <code>startingRowOrCol</code> is
			/// less than or equal to it.
			/// </summary>
			/// <param name="startingRowOrCol">A row or column position to compare on.</param>
			/// <param name="amount">The amount number to increment.</param>
            public void ShiftRows(int startingRowOrCol, int amount)
			{
				if(row >= startingRowOrCol)
				{
					row += amount;
				}
				if(!(anchorFrom.IsUnbounded()) && anchorFrom.firstRow >= startingRowOrCol)
				{
					anchorFrom.firstRow += amount;
					anchorFrom.lastRow += amount;
					if(anchorFrom.firstRow < 0)
					{
						anchorFrom = CellRange2.Empty;
					}
				}
			}

			/// <summary>
			/// Returns the VML of the note shape.
			/// </summary>
			public string ToXml()
			{
				XmlBuilder _builder = new XmlBuilder();
				_builder.Bn("<v:shape");
				if(!StringUtil2.TU(this.fillColor))
					_builder.Bn(CellUtil.x(" fillcolor=\"{0}\"",this.fillColor));
				if(!StringUtil2.TU(shapeId))
					_builder.Bn(CellUtil.x(" id=\"{0}\"",shapeId));
				if(!StringUtil2.TU(insetMode))
					_builder.Bn(CellUtil.x(" o:insetmode=\"{0}\"",insetMode));
				if(!StringUtil2.TU(style))
					_builder.Bn(CellUtil.x(" style=\"{0}\"",style));
				if(!StringUtil2.TU(shapeType))
					_builder.Bn(CellUtil.x(" type=\"{0}\"",shapeType));
				_builder.Bn(">");
				if(!StringUtil2.TU(fillXml))
					_builder.Bn(fillXml);
				if(!StringUtil2.TU(shadowXml))
					_builder.Bn(shadowXml);
				if(!StringUtil2.TU(pathXml))
					_builder.Bn(pathXml);
				if(!StringUtil2.TU(textboxXml))
					_builder.Bn(textboxXml);
				_builder.Bn("<x:ClientData ObjectType=\"Note\">");
                if(!(anchorFrom.IsUnbounded() || this.anchorTo.IsUnbounded()))
				{
					_builder.Bn("<x:Anchor>");
					_builder.Bn(anchorFrom.firstColumn).Bn(", ").Bn(anchorTo.firstColumn).Bn(", ").Bn(anchorFrom.firstRow).Bn(", ").Bn(anchorTo.firstRow).Bn(", ");
					_builder.Bn(anchorFrom.lastColumn).Bn(", ").Bn(anchorTo.lastColumn).Bn(", ").Bn(anchorFrom.lastRow).Bn(", ").Bn(anchorTo.lastRow);
					_builder.Bn("</x:Anchor>");
				}
				if(!StringUtil2.TU(autoFillXml))
					_builder.Bn(autoFillXml);
				_builder.Bn("<x:Row>").Bn(row).Bn("</x:Row>");
				_builder.Bn("<x:Column>").Bn(column).Bn("</x:Column>");
				_builder.Bn("</x:ClientData>");
				_builder.Bn("</v:shape>");
				string retVal = _builder.ToString();
				return retVal;
			}
		}
	}
}
