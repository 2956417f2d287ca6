/*
 * Changes a group's settings. HQ builds a Sul client and runs the shared setup, calls i(), then
 * sets each supplied input at position 0. The inputs are name, newname, description, ownerlogin,
 * defaultlogin and an ownertype that is turned into 0 or 1. HQ then attaches itself through mx and
 * calls S(). sL writes a result row named after the client's value at position 0.
 */
using cefs;
using System;

namespace rxo220u
{
    internal class SGl : fV, St
    {

        private Sul client;

        public void HQ(cef context)
        {
            // Unlike the other Sul handlers here, the client is built without this. The handler is
            // attached later through mx, just before S() runs.
            this.client = new Sul();
            SuB.G(context, this.client);
            bool flag = !pO.S();
            if (!flag)
            {
                pO.rA(context, null);
                this.client.mQ("UsePlatformHTTPClient=true");
            }
            try
            {
                // i() runs before any of the index-0 setters below.
                this.client.i();
                flag = pO.YF(context.kc("name"));
                if (!flag)
                {
                    // Presence is tested on kc(name), but the value passed on is ay(name, 0).
                    this.client.G(0, context.ay("name", 0));
                }
                flag = pO.YF(context.kc("newname"));
                if (!flag)
                {
                    this.client.T(0, context.ay("newname", 0));
                }
                flag = pO.YF(context.kc("description"));
                if (!flag)
                {
                    this.client.O(0, context.ay("description", 0));
                }
                flag = pO.YF(context.kc("ownerlogin"));
                if (!flag)
                {
                    this.client.A(0, context.ay("ownerlogin", 0));
                }
                flag = pO.YF(context.kc("defaultlogin"));
                if (!flag)
                {
                    this.client.h(0, context.ay("defaultlogin", 0));
                }
                flag = pO.YF(context.kc("ownertype"));
                if (!flag)
                {
                    // "user" in any letter case becomes 0, and any other non-empty ownertype
                    // becomes 1. For example, "User" gives 0, while "group" and "team" both give
                    // 1.
                    flag = !context.ay("ownertype", 0).ToLower().Equals("user");
                    if (!flag)
                    {
                        this.client.w(0, 0);
                    }
                    else
                    {
                        this.client.w(0, 1);
                    }
                }
                ((SuS)this.client).mx(this);
                this.client.S();
            }
            catch (SGu requestError)
            {
                SuB.m(context, this.client, requestError);
                SuB.p(context, requestError);
            }
            catch (Af error)
            {
                SuB.m(context, this.client, error);
                throw;
            }
            SuB.q(context, this.client);
        }

        public string yg()
        {
            string description = "";

            return description;
        }

        public void sL(cef context)
        {
            // A null client.A(0) is written as an empty name instead of null.
            context.aa("name", this.client.A(0) ?? "");
            bool flag = !pO.YF(context.Jg().MH(""));
            if (!flag)
            {
                context.aa("@affectedrows", "1");
            }
            context.FL();
        }
    }

}
