namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// The reply to a sign-in without password: state "1" with the remembered login and the new
    /// access code, or state "0" when the page has to sign in normally.
    /// </summary>
    public class LoginFreeResponse
    {
        public string state { get; set; }

        public string logintype { get; set; }

        public string shopcode { get; set; }

        public string branchcode { get; set; }

        public string username { get; set; }

        public string password { get; set; }

        public string phone { get; set; }

        public string createtime { get; set; }

        public string access_code { get; set; }

        public string regiesterinfo { get; set; }
    }
}
