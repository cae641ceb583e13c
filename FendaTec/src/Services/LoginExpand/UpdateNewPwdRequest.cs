namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// The page's request to change a password. logintype "phoneLogin" or "yzmLogin" names a phone
    /// account (account); otherwise shopcode and username name the user.
    /// </summary>
    public class UpdateNewPwdRequest
    {
        public string logintype { get; set; }

        public string account { get; set; }

        public string shopcode { get; set; }

        public string username { get; set; }

        public string oldpassword { get; set; }

        public string newpassword { get; set; }
    }
}
