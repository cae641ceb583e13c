/*
 * Passes msg to the Func callback when type is one of five listed message codes, and returns
 * whether it did.
 */
using System;

namespace FendaTec.Bizlogic
{
    public class Reducer
    {
        public Action<String> Func { get; set; }
        public Boolean Payload(String type, String msg)
        {
            if(type == "MSGCODE-155" || type == "MSGCODE-156" || type == "MSGCODE-103" || type == "MSGCODE-142" || type == "MSGCODE-161")
            {
                Func(msg);
                return true;
            }
            return false;
        }
    }
}
