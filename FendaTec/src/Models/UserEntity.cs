using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// The signed-in cashier as saved on this till, one row per user and shop (userid with shopcode
    /// is the key), so a user who has worked for several shops can sign in offline to each. Saving
    /// stamps inserttime; when a sign-in matches several rows the newest one is taken.
    /// </summary>
    public class UserEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string userid { get; set; }

        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string username { get; set; }

        [SugarColumn(IsNullable = true)]
        public string account { get; set; }

        [SugarColumn(IsNullable = true)]
        public string password { get; set; }

        [SugarColumn(IsNullable = true)]
        public string fullname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string servercode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string access_code { get; set; }

        [SugarColumn(IsNullable = true)]
        public string account_id { get; set; }

        [SugarColumn(IsNullable = true)]
        public DateTime inserttime { get; set; }
    }
}
