/*
 * Wraps another MD and forwards calls to it. Most methods call t first, or n in Dk, and then
 * forward the call. If the call throws an RSBException that LA.TM matches to qZ while z() is
 * nonzero, hO is called and the same method is invoked again recursively. Retries therefore
 * continue for as long as that error recurs and z() stays nonzero. gA, B, JE, JL, JB and DP
 * forward without this retry, and qW finds a gsV inside a chain of wrappers.
 */
using MelmeTro;




namespace dwo240f
{
/**
  * Description : An implementation of a DataAccess object that intercepts
  * execution exceptions containing session errors and handles them by
  * constructing a new session and retrying the user's task instead of
  * returning an exception to the user.
*/

   internal sealed class gsV : IN, MD, hT, fT
   {

      /// <summary>
      /// May be null. The retrying methods then return defaults such as true, -1 or an empty array,
      /// while gA, B, JE and JL return null.
      /// </summary>
      private MD wrapped;

      public gsV(kE settings, MD inner) : base(settings)
      {
         wrapped = inner;
      }
      /// <summary>
      /// Starts at connection.WA() and follows DM() links until it meets a gsV or reaches null.
      /// Because DM on this class returns the wrapped object, wrappers stacked inside each other
      /// are searched too.
      /// </summary>
      public static gsV qW(fk connection)
      {
          MD dataAccess = connection.WA();
          while(dataAccess != null) {
              if( dataAccess is gsV ) {
                  return (gsV)dataAccess;
              }
              dataAccess = dataAccess.DM();
          }
          return null;
      }

      public bool DB()
      {
         // Methods here pass 1 to t; gB, Dr, Or, Ok and OP pass 2 instead.
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               return wrapped.DB();
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            // Only a qZ-matched RSBException with z() nonzero leads to hO and a retry. Every other
            // RSBException is rethrown by the bare throw, which keeps its stack trace.
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return DB();
            } else {
               throw;
            }
         }
         // Reached only when nothing is wrapped, so DB then reports true.
         return true;
      }

      public void JM(bool commit)
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               wrapped.JM(commit);
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               JM(commit);
            } else {
               throw;
            }
         }
      }

      public void DT()
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               wrapped.DT();
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               DT();
            } else {
               throw;
            }
         }
      }

      public void Df()
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               wrapped.Df();
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               Df();
            } else {
               throw;
            }
         }
      }

      public void DI()
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               wrapped.DI();
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               DI();
            } else {
               throw;
            }
         }
      }

      /// <summary>
      /// Exposes the wrapped object. qW uses it to walk the chain, and gsW.Exec uses it to send its
      /// command and execute calls to the object beneath this wrapper.
      /// </summary>
      public MD DM()
      {
         MD result = wrapped;
         return result;
      }

      public int Du()
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               wrapped.DI();
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return Du();
            } else {
               throw;
            }
         }
         // Every path that returns from Du yields -1, including the retry path, which returns
         // another Du call.
         return -1;
      }

      public void Ju(int timeout)
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               wrapped.Ju(timeout);
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               Ju(timeout);
            } else {
               throw;
            }
         }
      }

      /// <summary>
      /// JB calls neither t nor the retry logic.
      /// </summary>
      public void JB(kY command)
      {
         if( wrapped != null ) {
             wrapped.JB(command);
         }
      }

      public void DC()
      {
      }

      public DDV[] DN()
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               return wrapped.DN();
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return DN();
            } else {
               throw;
            }
         }
         // With nothing wrapped, an empty array is returned so callers never get null from this
         // method.
         return new DDV[0];
      }

      public DJN[] Jq(string name)
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               return wrapped.Jq(name);
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return Jq(name);
            } else {
               throw;
            }
         }
         return new DJN[0];
      }

      public DJf[] M(string catalog, string schema, string table, string[] types)
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               return wrapped.M(catalog, schema, table, types);
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return M(catalog, schema, table, types);
            } else {
               throw;
            }
         }
         return new DJf[0];
      }

      public DDW[] u(string catalog, string schema, string table, string column)
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               return wrapped.u(catalog, schema, table, column);
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return u(catalog, schema, table, column);
            } else {
               throw;
            }
         }
         return new DDW[0];
      }

      /// <summary>
      /// gA and B return null rather than an empty array when nothing is wrapped, and they do not
      /// retry.
      /// </summary>
      public DJL[] gA(string catalog, string schema, string table)
      {
         DJL[] result;
         if( wrapped != null ) {
            result = wrapped.gA(catalog, schema, table);
         } else {
            result = null;
         }
         return result;
      }

      public DDY[] B(string catalog, string schema, string table, int option)
      {
         DDY[] result;
         if( wrapped != null ) {
            result = wrapped.B(catalog, schema, table, option);
         } else {
            result = null;
         }
         return result;
      }

      public DJs[] gq(string catalog, string schema, string table)
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               return wrapped.gq(catalog, schema, table);
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return gq(catalog, schema, table);
            } else {
               throw;
            }
         }
         return new DJs[0];
      }

      public DJk[] gE(string catalog, string schema, string table)
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               return wrapped.gE(catalog, schema, table);
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return gE(catalog, schema, table);
            } else {
               throw;
            }
         }
         return new DJk[0];
      }

      public DJP[] gL(string catalog, string schema, string table)
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               return wrapped.gL(catalog, schema, table);
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return gL(catalog, schema, table);
            } else {
               throw;
            }
         }
         return new DJP[0];
      }

      public DJk[] gM(string catalog, string schema, string table)
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               return wrapped.gM(catalog, schema, table);
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return gM(catalog, schema, table);
            } else {
               throw;
            }
         }
         return new DJk[0];
      }

      public DJP[] gu(string catalog, string schema, string table)
      {
         t((gsg)1);
         try
         {
            if( wrapped != null ) {
               return wrapped.gu(catalog, schema, table);
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return gu(catalog, schema, table);
            } else {
               throw;
            }
         }
         return new DJP[0];
      }

      /// <summary>
      /// JE and JL forward directly with no t call and no retry, and give null when nothing is
      /// wrapped.
      /// </summary>
      public kY JE(DJC request)
      {
         kY result;
         if( wrapped != null ) {
            result = wrapped.JE(request);
         } else {
            result = null;
         }
         return result;
      }

      public DJE JL(kY command)
      {
         DJE result;
         if( wrapped != null ) {
            result = wrapped.JL(command);
         } else {
            result = null;
         }
         return result;
      }

      /// <summary>
      /// A returned reader has WL called with this wrapper, the same call gsW.Exec makes with
      /// itself; both classes supply AE and AL.
      /// </summary>
      public Bs gB(kY command, DJu parameters, int behavior)
      {
         t((gsg)2);
         Bs result;
         try
         {
            if( wrapped != null ) {
               result = wrapped.gB(command, parameters, behavior);
               if( result != null ) {
                  result.WL(this);
               }
               return result;
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               return gB(command, parameters, behavior);
            } else {
               throw;
            }
         }
         return null;
      }

      public void Dr()
      {
         t((gsg)2);
         try
         {
            if( wrapped != null ) {
               wrapped.Dr();
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               Dr();
            } else {
               throw;
            }
         }
      }

      public void Dk()
      {
         // Dk calls n in place of the t call used by the other retrying methods.
         n();
         try
         {
            if( wrapped != null ) {
               wrapped.Dk();
            }
         }
         catch(MelmeTro.RSBException ex)
         {
            if( LA.TM(ex, typeof(qZ)) && z() != 0 ) {
               hO();
               Dk();
            } else {
               throw;
            }
         }
      }

      public void DP()
      {
         if( wrapped != null ) {
            wrapped.DP();
         }
      }

      public void AE(object state)
      {
         // Calls e only when LA.LS returns true for the value that y gives for
         // "_nextpage_ensureoauth" and the argument true.
         if( LA.LS(y("_nextpage_ensureoauth"), true) ) {
            e();
         }
      }

      /// <summary>
      /// The token is ignored here, unlike in gsW, where AL stores it.
      /// </summary>
      public void AL(DJA token)
      {
      }

      /// <summary>
      /// Or, Ok and OP forward only when the wrapped object also implements fT; otherwise Or and Ok
      /// return null and OP does nothing. None of the three retries.
      /// </summary>
      public Bs Or(string query)
      {
         t((gsg)2);
         Bs result;
         if( wrapped is fT ) {
            result = ((fT)wrapped).Or(query);
         } else {
            result = null;
         }
         return result;
      }

      public Bs Ok(string query)
      {
         t((gsg)2);
         Bs result;
         if( wrapped is fT ) {
            result = ((fT)wrapped).Ok(query);
         } else {
            result = null;
         }
         return result;
      }

      public void OP(string queryId)
      {
         t((gsg)2);
         if( wrapped is fT ) {
            ((fT)wrapped).OP(queryId);
         }
      }
   }
}
