/*
 * Label type built from nothing, from text alone, or from an id and text, each handled by HiL.
 */
namespace Configuration
{
   internal class Label2: HiL
   {
      /// <summary>
      /// The parameterless form passes only 0 to HiL, with no text.
      /// </summary>
      public Label2() : base( 0 ) { }
      public Label2( int id, string text ): base( id, text ) { }
      public Label2( string text ): base( text ) { }
   }
}
