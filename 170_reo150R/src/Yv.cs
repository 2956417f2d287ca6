namespace reo150R
{
	using System;
	
	/// <summary>
	/// <para>
	/// Keeps the Gmail search criteria in one place.
	/// </para>
	/// </summary>
	internal sealed class Yv : ICloneable
	{
		/// <summary>
		/// Each criterion is cleared on creation; an empty value means that criterion is left out
		/// of the search.
		/// </summary>
		private vU gmailMessageID = new vU();
		private vU gmailQuery = new vU();
		private vU gmailThreadID = new vU();
		private vU gmailLabels = new vU();
		
		/// <summary>
		/// <para>
		/// Creates a new instance of the Yv class.
		/// </para>
		/// </summary>
		public Yv()
		{
			y();
		}

		/// <summary>
		/// <para>
		/// Clears the internal settings of this object.
		/// </para>
		/// </summary>
		public void y()
		{
			this.gmailMessageID.r();
			this.gmailQuery.r();
			this.gmailThreadID.r();
			this.gmailLabels.r();
		}
		
		public String T()
		{
			String gmailMessageID = this.gmailMessageID.w();
			
			
			return gmailMessageID;
		}
		
		public String N()
		{
			String gmailQuery = this.gmailQuery.w();
			
			
			return gmailQuery;
		}
		
		public String w()
		{
			String gmailThreadID = this.gmailThreadID.w();
			
			
			return gmailThreadID;
		}
		
		public String S()
		{
			String gmailLabels = this.gmailLabels.w();
			
			return gmailLabels;
		}

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		public object Clone()
		{
			// Shallow copy: the clone shares the same vU instances, so clearing one also clears
			// the other.
			object objectCopy = MemberwiseClone();
			
			
			return objectCopy;
		}
	}
}
