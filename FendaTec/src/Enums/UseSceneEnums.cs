/*
 * Two scenes, Cash and Cook, with implicit values 0 and 1.
 */
namespace FendaTec.Enums
{
    public enum UseSceneEnums
    {
        Cash, Cook
    }
}
