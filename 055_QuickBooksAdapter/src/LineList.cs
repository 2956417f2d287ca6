/*
 * Keeps a repeating set of line objects in Items and converts between them and XML. ParseLines
 * replaces Items with a fresh list and passes the text of each child node named ListItemTag or
 * ListItemValueTag through ParseValue to AddItem. AddItem does nothing here, so a subclass decides
 * which line object to create. BuildXml walks Items in order and concatenates each line's XML.
 */
namespace QuickBooksAdapter {
   using System;
   
   /// <summary>
   /// Repeating list of line elements.
   /// </summary>
   internal class LineList :FieldDescriptor
   {
      protected internal ItemList Items;
      
      internal string ListItemName;
      
      internal string ListKeyName;
      
      internal string ListItemTag;

       internal string ListItemValueTag;
      
      /// <summary>Internal code.</summary>
      public LineList( object owner, string listItemName, string listKeyName, string itemTag, string  valueTag, int option1, int option2, int option3 ) : 
            base( owner, listItemName, listItemName, option1, option2, option3 )
      {
         this.ListItemName = listItemName;
         this.ListKeyName = listKeyName;
         this.ListItemTag = itemTag;
         this.ListItemValueTag = valueTag;

         // Items starts as an empty list, so BuildXml and IsEmptyList see a non-null list unless
         // something replaces it.
         this.Items = new ItemList();
      }

      /// <summary>Returns the tag and its value in XML format for this repeating element. Internal code.</summary>
      internal override string BuildXml()
      {
         string yn;
         
         if( this.Items != null )
         {
            yn = "";
            
            for( int i = 0; i < this.Items.v(); i++ )
            {
               LineBase line = ( LineBase )this.Items.q( i );
               
               // A line whose S is non-empty is appended as that text directly, without the tag
               // copying below; otherwise, lines where MM() is false are skipped.
               if( line.S.Length > 0 )
               {
                  yn = yn + line.S;
               }
               else
               {
                  if( !line.MM() )
                     continue;
                  
                  // The list's item name, key name, tags and K are copied onto each line before kU
                  // is called, so a line takes them from whichever list builds it.
                  line.l( this.ListItemName );
                  line.g( this.ListKeyName );
                  line.A( this.ListItemTag );
                  line.O( this.ListItemValueTag );
                  
                  line.K = this.K;

                  yn = yn + line.kU( this.s() );
               }
            }
            
            return yn;
         }
         else
         {
            return "";
         }
      }

      /// <summary>Internal code.</summary>
      internal override bool IsEmptyList()
      {
         // Returns true only when Items exists and holds at least one line; null and empty both
         // give false.
         if( this.Items == null )
         {
            return false;
         }
         else if( this.Items.v() == 0 )
         {
            return false;
         }
         else
         {
            return true;
         }
      }
      
      /// <summary>Internal code only. Not visible to developer.</summary>
      internal override string GetRawValue()
      {
         string ret = this.BuildXml();
         return ret;
      }
      
      /// <summary>Internal code only. Not visible to developer.</summary>
      internal override void ParseValue( string line )
      {
         this.AddItem( line );
      }

      /// <summary>Add a new line</summary>
      public virtual void AddItem(string line)
      {
      }
      
      /// <summary>Get the list of lines.</summary>
      public ItemList GetLines()
      {
         ItemList eg = this.Items;
         return eg;
      }
      
      /// <summary>Internal code only. Not visible to developer.</summary>
      internal void ParseLines( QbXmlParser parser )
      {
         // Earlier lines are discarded on every call, so parsing twice does not append the same
         // lines again.
         this.Items = new ItemList();

         parser.Sn( "/[1]" );
         ItemList nodes = parser.ui();

         int j;

         for( j = 0; j < nodes.v(); j++ )
         {
            XmlNode node = ( XmlNode )nodes.v(j);

            if( !node.u().Equals( this.ListItemTag ) && !node.u().Equals( this.ListItemValueTag ) )
               continue;
            
            this.ParseValue( parser.GetDisplayName( node ) );
         }
      }

      /// <summary>Set element name.</summary>
      public void SetCurrentValue(string name)
      {
         // Changing ListItemTag affects both the name filter in ParseLines and the tag that
         // BuildXml copies onto each line.
         this.ListItemTag = name;
      }

      /// <summary>Set wrapper element name.</summary>
      public void SetListItemName(string name)
      {
         this.ListItemName = name;
      }
   }
}
