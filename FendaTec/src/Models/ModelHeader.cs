/*
 * SqlSugar entity key contract: identity primary key uid, plus guid.
 */
using SqlSugar;

namespace FendaTec.Models
{
    interface ModelHeader
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity=true)]
        int uid { get; set; }

        string guid { get; set; }
    }
}
