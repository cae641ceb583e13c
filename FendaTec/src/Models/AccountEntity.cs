using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A sign-in account remembered on this till, keyed by a GUID text id. accounttype "1" is a
    /// phone account (phone and phonepwd), "2" a shop account (shopcode, username and password).
    /// exceedtime is the number of days after createtime the account stays valid; 0 means it never
    /// expires.
    /// </summary>
    public class AccountEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string accounttype { get; set; }

        [SugarColumn(IsNullable = true)]
        public string phone { get; set; }

        [SugarColumn(IsNullable = true)]
        public string phonepwd { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string username { get; set; }

        [SugarColumn(IsNullable = true)]
        public string password { get; set; }

        [SugarColumn(IsNullable = true)]
        public int exceedtime { get; set; }

        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
    }
}
