/*
 * Adds "Edm.Byte" to the inherited type list x for one format kind. It also overrides VA so its
 * answer depends on the enabled flag.
 */
using System;

namespace App.ConnectionMetadata
{
  class EdmByteTypeMapper : JsonBodyFormat{

  #region Fields

  internal FormatKind version;
	internal bool isEnabled;
	#endregion

	public EdmByteTypeMapper(FormatKind col,bool alias)
	{
        this.isEnabled = alias;
        this.version = col;

        // Runs last in the constructor because AddByteType reads version, which must already be
        // assigned.
        this.AddByteType();
   }
   /// <summary>
   /// Only for FormatKind.T: copies x into an array one slot longer and writes "Edm.Byte" into the
   /// last slot. Example: three entries become four. Each call adds another entry.
   /// </summary>
   void AddByteType()
   {
             if (this.version == FormatKind.T)
             {
                 String[] keywords = this.x;
                 x = new string[keywords.Length + 1];
                 for (int c = 0; c < keywords.Length; c++)
                            x[c] = keywords[c];
                 x[keywords.Length]="Edm.Byte";

            }

   }

	#region Public methods 
	/// <summary>
	/// When enabled, this always returns false; otherwise it returns the opposite of caseSensitive.
	/// </summary>
	public override bool VA(bool caseSensitive){

		if(this.isEnabled){
			return false;
		}
		else{
			return !caseSensitive;
		}

	}
	#endregion

    }


}
