/*
 * Returns a new random GUID as lowercase, hyphenated 36-character text.
 */
using System;

namespace FendaTec.Utils
{
    class GuidUtils
    {
        //生成Guid
        public static string GetNewGuid ()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
