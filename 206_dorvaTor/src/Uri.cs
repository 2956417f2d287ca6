/*
 * Reuses Url's file-name formatter unchanged under another class name.
 */
namespace dorvaTor 
{
using System;

internal class Uri : Url {
}
}
