namespace QueryRewriting
{
	// 
	//  Hybrid key share combining a classical and a post-quantum key exchange. 
	//  
	internal sealed class HybridKeyShare:KeyShareBase
	{
		// 
		//  Constructor 
		//  
		public HybridKeyShare ()
		{
		}
		
		public override void OnBeginMessage (SessionContext message)
		{
		}
		
		public override void OnEndMessage (SessionContext message)
		{
		}
		
		public override void Reset ()
		{
		}
		
		// 
		//  Returns the public share of both parts. 
		//  
		public override byte[] GetPublicShare ()
		{
			byte[] share = ExportPublicKey ();
			return share;
		}
		
		// 
		//  Concatenates the public keys of both parts; for group 4588 the post-quantum key comes first. 
		//  
		public override byte[] ExportPublicKey ()
		{
			BufferUtils buffer = new BufferUtils();
			// Group 4588 puts the post-quantum key first and every other group puts the classical
			// key first. ImportPublicKey splits shares in the same order, so the two methods must
			// change together.
			if (this.s == 4588)
			{
				buffer.P (PostQuantumPart.ExportPublicKey ());
				buffer.P (ClassicalPart.ExportPublicKey ());
			}
			else
			{
				buffer.P (ClassicalPart.ExportPublicKey ());
				buffer.P (PostQuantumPart.ExportPublicKey ());
			}
			// The result is the two public keys joined with nothing between them. The receiver
			// splits it by fixed lengths alone.
			return buffer.u ();
		}
		
		// 
		//  Splits a peer's share into its classical and post-quantum parts and imports both. 
		//  
		public override void ImportPublicKey (byte[] share)
		{
			// The lengths stay zero when SetGroup was never called. Then only an empty share
			// passes the size check.
			int classicalLength = 0;
			int postQuantumLength = 0;
			if (this.s == 4588)
			{
				// For 4588 a share is 32 + 1088 = 1120 bytes or 32 + 1184 = 1216 bytes, depending
				// on PostQuantumPart.u().
				classicalLength = 32;
				postQuantumLength = PostQuantumPart.u () ? 1088 : 1184;
			}
			else if (this.s == 4587)
			{
				// For 4587 a share is 65 + 1088 = 1153 bytes or 65 + 1184 = 1249 bytes.
				classicalLength = 65;
				postQuantumLength = PostQuantumPart.u () ? 1088 : 1184;
			}
			else if (this.s == 4589)
			{
				// For 4589 a share is 97 + 1568 = 1665 bytes whatever PostQuantumPart.u() returns.
				classicalLength = 97;
				postQuantumLength = PostQuantumPart.u () ? 1568 : 1568;
			}
			// An exact total is required because the split below has no length prefix. Any other
			// size is rejected before either part is touched.
			if (share.Length != classicalLength + postQuantumLength)
			{
				throw new As4Exception ("Invalid share size.");
			}
			byte[] classical = new byte[classicalLength];
			byte[] postQuantum = new byte[postQuantumLength];
			// The split order must match ExportPublicKey, which puts the post-quantum part first
			// only for 4588.
			if (this.s == 4588)
			{
				ArrayCopier.u (share, 0, postQuantum, 0, postQuantumLength);
				ArrayCopier.u (share, postQuantumLength, classical, 0, classicalLength);
			}
			else
			{
				ArrayCopier.u (share, 0, classical, 0, classicalLength);
				ArrayCopier.u (share, classicalLength, postQuantum, 0, postQuantumLength);
			}
			// The classical part is imported first. If it throws, the post-quantum part is left
			// unchanged.
			ClassicalPart.ImportPublicKey (classical);
			PostQuantumPart.ImportPublicKey (postQuantum);
		}
		
		// 
		//  Returns the private share of both parts. 
		//  
		public override byte[] GetPrivateShare ()
		{
			byte[] share = ExportPrivateKey ();
			return share;
		}
		
		// 
		//  Concatenates the private keys of both parts; for group 4588 the post-quantum key comes first. 
		//  
		public override byte[] ExportPrivateKey ()
		{
			BufferUtils buffer = new BufferUtils();
			// Private keys use the same order rule as ExportPublicKey.
			if (this.s == 4588)
			{
				buffer.P (PostQuantumPart.ExportPrivateKey ());
				buffer.P (ClassicalPart.ExportPrivateKey ());
			}
			else
			{
				buffer.P (ClassicalPart.ExportPrivateKey ());
				buffer.P (PostQuantumPart.ExportPrivateKey ());
			}
			return buffer.u ();
		}
		
		// 
		//  Set hybrid key group id. 
		//  
		public void SetGroup (int group)
		{
			// Both parts are configured before the group id is stored. An unknown id throws and
			// leaves the previous group in place.
			if (group == 4588)
			{
				ClassicalPart.r (5);
				PostQuantumPart.N (768);
			}
			else if (group == 4587)
			{
				ClassicalPart.r (0);
				PostQuantumPart.N (768);
			}
			else if (group == 4589)
			{
				ClassicalPart.r (1);
				PostQuantumPart.N (1024);
			}
			else
			{
				throw new As4Exception ("Unknown hybrid group id.");
			}
			// The import and export methods read this id to choose sizes and order, so this method
			// has to run before them.
			this.s = group;
		}
		
		// 
		//  Clears both key parts. 
		//  
		public void ClearKeys ()
		{
			ClassicalPart.x ();
			PostQuantumPart.r ();
		}
		
		// 
		//  Clears the classical key part only. 
		//  
		public void ClearClassicalKey ()
		{
			// Only the classical part is cleared; the post-quantum part keeps its key.
			ClassicalPart.x ();
		}
		
		internal ClassicalKeyShare ClassicalPart = new ClassicalKeyShare();
		internal PostQuantumKeyShare PostQuantumPart = new PostQuantumKeyShare();
	}
}
