using System;
using System.Web;
using cmbh1u;

namespace almera
{
    //''' <summary>
    //'''This class is a script activity used to represent the rsb:catch within the simple tag langugate.
    //''' </summary>
    sealed class BYC : BYL
    {
        //''' the error code to catch. Defaults to * meaning catch all
        Bas code;
        //''' flag meaning we already caught an error on this container.
        bool caught = false;
        //''' the name of the error item.
        string errorItemName = null;
        //''' the evaluated error code
        string codeValue;
        //''' item to log the error under when caught
        BaL errorItem;
        //''' the error that was caught
        BYN pendingError;
        //''' the script definition of this activity
        BCT script;


        //''' <summary>
        //'''constructor
        //''' </summary>
        //''' <param name="definition">the script context</param>
        public BYC(BCT definition)
        {
            //''' keep context
            script = definition;
            //''' indicate that no error has been caught yet
            this.caught = false;

            BdG.f(script.t());

            // rsb:catch may only be nested directly inside call, try, render or script, and the
            // tag name must match exactly.
            bool check = script.t().u().Equals("call") || script.t().u().Equals("try") || script.t().u().Equals("render") || script.t().u().Equals("script");
            if (!check)
            {
                throw new BYr("rsb:catch", "rsb:catch is not allowed as a child of " + script.t().y() + ".", script);
            }

            //''' Initialize default resutl attribute: all errors
            code = new Bas("*", script);

            BET attributes = script.S.Fx();
            while (attributes.FS())
            {
                BCk attribute = (BCk)attributes.FR();
                string name = attribute.t();
                string value = attribute.P();

                // The only attribute allowed is code, and its default "*" catches every error
                // code.
                check = !name.Equals("code");
                //''' Set the code to catch errors for.
                if (!check)
                {
                    code = new Bas(value, script);
                }
                else
                {
                    throw new BYr("rsb:catch", "Unknown attribute " + name + ".", script);
                }
            }
        }

        //''' <summary>
        //''' Indicates whether the error was caught in this container.
        //''' </summary>
        //''' <returns>true if the error was caught</returns>
        public bool b()
        {
            bool result = this.caught;
            return result;
        }

        //''' <summary>
        //'''If an error was caught, it ensures that the structure for the error details is updated
        //''' </summary>
        //''' <param name="context">context of currently executing operation</param>
        public void Fd(BdX context)
        {
            context.f();

            context.vx(script.bza);
            //''' check whether there is an error to handle.
            if (pendingError == null)
            {
                return;
            }
            //''' Evaluate the error code to catch.
            if (code.J() || codeValue == null)
            {
                codeValue = code.A(context);
            }
            //''' check if this is the right handler.
            if (!BWf.eJ(pendingError.X(), codeValue))
            {
                return;
            }
            //''' update state
            this.caught = true;
            //''' build the error message
            string message = pendingError.L();

            BaL callerItem = context.t();
            //''' Create the error item on first use.
            if (errorItem == null || errorItemName == null)
            {
                errorItemName = context.vy("_error");
                errorItem = context.q(errorItemName);
            }
            errorItem.HS("_description", message);
            errorItem.HS("_message", message);
            errorItem.HS("_code", pendingError.X());
            errorItem.HS("_details", pendingError.c());
            // The caller's attributes are merged into the error item, so the handler body can see
            // them alongside _code and _message.
            errorItem.FZ(callerItem);
            context.vt(errorItem);

            try
            {
                //''' Run all activities of the exception handler.
                BEi activities = script.A();
                BET iterator = activities.Fx();
                while (iterator.FS())
                {
                    //''' Get the current activity
                    BCT child = (BCT)iterator.FR();
                    BYL activity = (BYL)child.bzd;
                    //''' execute the current activity handler. Let it throw any script exceptions up the stack.
                    if (activity != null)
                    {
                        activity.Fd(context);
                    }
                }
            }
            finally
            {
                //''' clean up the context
                context.z();
                pendingError = null;
                errorItem.Nw(null);
                errorItem.FQ();
            }
        }

        //''' mark an error as delayed raised
        public void u(BYN error)
        {
            //''' indicate we haven't handled the error
            this.caught = false;
            //''' delay handling the error until we achieve a clean state in the operation container where we raised the exception
            pendingError = error;
        }
    }
}
