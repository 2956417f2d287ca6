/*
 * Creates one or more groups in a single batch. Exec adds one procedure entry per name input, sets
 * each optional field at the same index, registers itself as the paged handler and executes.
 * VisitPage reads the group from the client field it shares with Exec and pushes one row per page.
 */
using System;
using MelmeTro;

using EvdeFen.AmazonADO;


namespace EvdeFen.AmazonADO {
   class OP_CREATEGROUP : RSBOperation, IProcedurePaged {

      /// <summary>
      /// A field, because VisitPage reads results from the client that Exec configured.
      /// </summary>
      private AmazonAdoGroupClient native;

      public void Exec(RSBContext ctx) {
         native = new AmazonAdoGroupClient();
         BridgeInternals.LoadConnectionProps(ctx, native);
         if (KnowledgeConvert.UsePlatformHttpClient()) {
           KnowledgeConvert.SetDebugHttpLogger(ctx, null);
           native.Config("UsePlatformHTTPClient=true");
         }
         BridgeInternals.ValidateRequiredInputs("name", ctx);

         try {
            int i;
            for (i = 0; i < ctx.GetInputCount("name"); ++i) {
               native.PrepareProcedure();

               if (ctx.GetInputCount("name") > i)
                  native.SetName(i, ctx.GetInput("name", i));

               // Optional inputs are matched by position, so description i belongs to name i. A
               // shorter list leaves the later groups without that field.
               if (ctx.GetInputCount("description") > i)
                  native.SetDescription(i, ctx.GetInput("description", i));

               if (ctx.GetInputCount("ownerlogin") > i)
                  native.SetOwnerLogin(i, ctx.GetInput("ownerlogin", i));

               if (ctx.GetInputCount("defaultlogin") > i)
                  native.SetDefaultLogin(i, ctx.GetInput("defaultlogin", i));

               // Owner type is 0 only for the text user, in any case; every other value gives 1.
               if (ctx.GetInputCount("ownertype") > i) {
                  if (ctx.GetInput("ownertype", i).ToLower().Equals("user"))
                     native.SetOwnerType(i, 0);
                  else
                     native.SetOwnerType(i, 1);
               }

            }

            native.AddPagedProcedure(this);
            native.Execute();
         } catch (QueryNeedsRequestException e) {
            BridgeInternals.ErrorInfo(ctx, native, e);
            BridgeInternals.ErrorCatcher(ctx, e);
         } catch (RSBException e) {
            BridgeInternals.ErrorInfo(ctx, native, e);
            throw;
         }
         BridgeInternals.UpdateRecordsUpdated(ctx, native);
      }

      public string Info() {
         string ts = "";
         return ts;
      }

      public void VisitPage(RSBContext ctx) {
         ctx.SetOutput("@affectedrows", "1");
         // Every page reads the values at index 0.
         ctx.SetOutput("defaultlogin", native.GetDefaultLogin(0));
         ctx.SetOutput("description", native.GetDescription(0));
         // A null name is output as an empty string; the other fields are passed through as
         // returned.
         ctx.SetOutput("name", native.GetName(0) ?? "");
         ctx.SetOutput("ownerlogin", native.GetOwnerLogin(0));

         // Maps 0 back to User and any other value to Group, the reverse of the input mapping.
         if (native.GetOwnerType(0) == 0) {
            ctx.SetOutput("ownertype", "User");
         } else {
            ctx.SetOutput("ownertype", "Group");
         }
         ctx.PushItem();
      }

   }
}
