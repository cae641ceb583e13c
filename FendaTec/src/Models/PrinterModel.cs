/*
 * A SqlSugar row that describes a print model and the branches it applies to, together with two
 * small helper types. PrinterModel's uid is the database identity key, and a separate string id
 * column is stored next to it.
 */
using System.Collections.Generic;
using SqlSugar;

namespace FendaTec.Models
{
    public class PrinterModel
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int uid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string name { get; set; }

        [SugarColumn(IsNullable = true)]
        public string model { get; set; }

        [SugarColumn(IsNullable = true)]
        public string modeltype { get; set; }

        [SugarColumn(IsNullable = true)]
        public string remarks { get; set; }

        [SugarColumn(IsNullable = true)]
        public string status { get; set; }

        [SugarColumn(IsNullable = true)]
        public string guid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string rangecode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string barcodestyle { get; set; }

        [SugarColumn(IsNullable = true)]
        public string drivertype { get; set; }

        [SugarColumn(IsNullable = true)]
        public string modelclass { get; set; }
        [SugarColumn(IsNullable = true)]
        public string applybranch { get; set; }
        [SugarColumn(IsNullable = true)]
        public string pagewidth { get; set; }
        [SugarColumn(IsNullable = true)]
        public string commoditystyle { get; set; }
        [SugarColumn(IsNullable = true)]
        public string id { get; set; }

        /// <summary>
        /// SqlSugar ignores modelpiclist, so it is never stored and stays null after a query unless
        /// code sets it.
        /// </summary>
        [SugarColumn(IsIgnore =true)]
        public string modelpiclist { get; set; }

        /// <summary>
        /// 门店,多个用逗号链接VARCHAR(500)
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        /// <summary>
        /// 服务器设备是否满足1是2否
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string autoposstatus { get; set; } = "0";
    }


    internal class JsonMidClass
    {
    }

    /// <summary>
    /// Wraps a list of ticket codes in an object, so when serialized it has one property,
    /// ticketcodelst, holding an array; the list is null unless assigned.
    /// </summary>
    public class ticketcodelstJson
    {
        public List<string> ticketcodelst { get; set; }
    } 
}
