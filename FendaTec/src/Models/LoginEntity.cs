namespace FendaTec.Models
{
    /// <summary>
    /// A sign-in request from the page, also used to look up the local user and account. account
    /// is the phone number of a phone sign-in; otherwise shopcode and username name the user.
    /// accounttype is "1" for a phone account and "2" for a shop account.
    /// </summary>
    public class LoginEntity
    {
        public string account { get; set; }

        public string accounttype { get; set; }

        public string shopcode { get; set; }

        public string username { get; set; }

        public string password { get; set; }
    }
}
