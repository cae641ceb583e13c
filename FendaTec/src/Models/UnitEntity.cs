namespace FendaTec.Models
{
    /// <summary>
    /// A goods unit downloaded from the cloud, keyed by its cloud id. The columns are those of the
    /// older FendaTec.ModelsOld.UnitEntity; this class gives the table its FendaTec.Models name,
    /// under which the table repair looks the type up.
    /// </summary>
    public class UnitEntity : ModelsOld.UnitEntity
    {
    }
}
