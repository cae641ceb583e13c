/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace CloudPosUpdate.Bizlogic
{
    class FormShowAct
    {
    }
}
