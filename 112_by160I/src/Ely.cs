/*
 * Its static constructor sets the module's shared configuration. It registers an Elb through SH.H,
 * adds "UseOAuth=*" to L and maps eight operation keys to handler types in K, including ElE for
 * SELECT, Ela for UPDATE and Elo for TESTCONNECTION.
 */
using System;
using EvdeFen.Trax;

namespace by160I
{
	class Ely
	{

		public static Boolean x;
		public static Boolean u;
		public static string[] a;
		public static string[] g;
		public static EXp<string,Type> K;
		public static EXp<string,Type> p;
		public static pa L;

		static Ely() 
		{	
			x = false;
			u = false;
			a = null;
			g = new string[]{"CreateCustomSchema.RSB"};
			K = new EXp<string,Type>();
			p = null;
	
			L = new pa ();

		
			SH.H (new Elb ());

			L.t ("UseOAuth=*");
				// Each key ends with an operation name, and the type stored under it handles that
				// operation.
				K.R ("MELMETRO.YOUTUBEANALYTICSADOOPS.SELECT", typeof(ElE));
					K.R ("MELMETRO.YOUTUBEANALYTICSADOOPS.INSERT", typeof(ESZ));
						K.R ("MELMETRO.YOUTUBEANALYTICSADOOPS.UPDATE", typeof(Ela));
							K.R ("MELMETRO.YOUTUBEANALYTICSADOOPS.DELETE", typeof(ESV));
								K.R ("MELMETRO.YOUTUBEANALYTICSADOOPS.EXECUTEOPERATION", typeof(ESr));
									K.R ("MELMETRO.YOUTUBEANALYTICSADOOPS.TESTCONNECTION", typeof(Elo));
										K.R ("MELMETRO.YOUTUBEANALYTICSADOOPS.CLOSEHTTPCONNECTION", typeof(Elg));
											K.R ("MELMETRO.YOUTUBEANALYTICSADOOPS.CREATESCHEMA", typeof(ESl));

		}
	}
}
