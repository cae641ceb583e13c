/*
 * Gives FTP requests that carry no credentials an anonymous login and leaves every other request
 * as the base WebClient builds it.
 */
using System;
using System.Net;

namespace FendaTec.Update
{
    class WebClientWrapper: WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request is FtpWebRequest&&request.Credentials==null)
            {
                request.Credentials = new NetworkCredential("anonymous", "anonymous@updates.example");
            }
            return request;
        }
    }
}
