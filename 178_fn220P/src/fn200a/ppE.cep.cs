/*
 * T builds each error through FF.v with the shared instance N, a code, a format message and its
 * arguments. x returns the message it is given unless kind equals FF.t. In that case it looks the
 * message up in messages and uses the stored text only when FO.Se returns false for it.
 */
using System;
using evdefen.util;
using evdefen.core.sdf.co.Support;
using evdefen.core.meta.jpp;
using evdefen.core.io;
using evdefen.core.meta.jqj;
using evdefen.core.textreader;
using evdefen.core.data.streams;
using evdefen.core.meta.json;
using evdefen.core.host;
using evdefen.core.host.security;
using evdefen.core.host.util;
using evdefen.core.meta;
using evdefen.core.meta.data;
using evdefen.core.jdbc.common;
using evdefen.core.servlet;
using evdefen.core.sdf.co;
using evdefen.core.servlet.serveroperations;
using evdefen.core.servlet.serveroperations.util;
using evdefen.core.data.streams.http;
using evdefen.core.meta.soap.@interface;
using evdefen.core.porter;
using evdefen.core.meta.soap;
using evdefen.core.meta.oauth;
using evdefen.core.security.port;
using evdefen.core.meta.odata;
using evdefen.core.meta.util;
namespace fn200a
{
	internal class ppE : n
	{
		protected internal ppE()
		{
			messages = new WjL<string, string>();
			messages.Hg("Column {0} is required", "");
			messages.Hg("Operator {0} not supported", "");
		}
		public static kv T(string code, string message, params object[] args)
		{
			kv error = FF.v(N, code, message, args);
			return error;
		}
		public string x(string kind, string message)
		{
			string text = message;
			// kind must not be null, because Equals is called on it.
			if (kind.Equals(FF.t))
			{
					string translated = (string)messages.FO(message);
					if (!FO.Se(translated))
					{
							text = translated;
					}
			}
			return text;
		}
		private WjL<string, string> messages = null;
		/// <summary>
		/// N is created when the class is first used, so the constructor fills messages once and
		/// every T call shares that instance.
		/// </summary>
		public static ppE N = new ppE();
	}

}
