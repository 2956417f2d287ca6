/*
 * Runs the jUm F path for a request item from a jUd generator. D takes n and m from the generator
 * unless OAuthGrantType is CLIENT, then sets the callback flag and prompt. It then calls config.R,
 * which sends the request through a jUO operation. b supplies the resource and can be overridden.
 */
using System;
using System.Web;
using MelmeTro;
using System.Resources;
using dwo230R.DataTypes;

namespace dwo230R
{
    internal class jUh : RSBOperation
    {
        public void D(RSBContext context, jUd generator)
        {
            RSBItem outputItem = generator.ut(context);
            cN connection = (cN)context.GetObject("connection");
            jUm config = new jUm(this.b(connection, generator), outputItem);
            bool flag = (!KK.aG(connection.OP("OAuthGrantType")) && KK.Rd(connection.OP("OAuthGrantType"), "CLIENT"));
            if (!flag)
            {
                config.n = generator.nm();
                config.m = generator.nP();
            }
            // iscdataapp wins over UseEvdeFenCallback, with false as the last default; prompt
            // defaults to select_account and is lowercased.
            config.dee = KK.Rk(outputItem.GetAttr("iscdataapp"), KK.Rk(outputItem.GetAttr("UseEvdeFenCallback"), false));
            string prompt = outputItem.GetAttr("prompt");
            flag = (!KK.aG(prompt));
            if (!flag)
            {
                prompt = "select_account";
            }
            outputItem.SetAttr("param:prompt", prompt.ToLower());

            config.R(context, outputItem);
        }

        public virtual string b(cN connection, jUd generator)
        {
            string text = generator.nw();

            return text;
        }

        public virtual void Exec(RSBContext context)
        {
        }

        public String Info()
        {
            String info = "";

            return info;
        }
    }
}
