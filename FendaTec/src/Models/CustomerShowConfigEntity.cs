using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// The single customer display setting: serial port name and baud rate as text. id is generated
    /// on the first save; later saves update that row.
    /// </summary>
    public class CustomerShowConfigEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string port { get; set; }

        [SugarColumn(IsNullable = true)]
        public string intBaud { get; set; }
    }
}
