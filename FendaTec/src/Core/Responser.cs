/*
 * Forwards GET and POST to ResponseBlz; these methods hide the virtual ones, but both paths run
 * the same base code.
 */
using log4net;
using System.Collections.Generic;

namespace FendaTec.Core
{
    class Responser : ResponseBlz
    {
        public string RequestData(string url, Dictionary<string, string> parameters)
        {
            return base.RequestData(url, parameters);
        }
        public string RequestDataPost(string url, Dictionary<string, string> parameters)
        {
            return base.RequestDataPost(url, parameters);
        }
    }
}
