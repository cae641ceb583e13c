/*
 * Returns the device ID that RegHelper stores, first creating and saving a new one whenever the
 * stored value is empty.
 */
using FendaTec.Core.InterFaces;

namespace FendaTec.Bizlogic
{
    public class PublicMethod : IPublicMethod
    {
        public string GetDeviceId()
        {
            if (RegHelper.GetKey2(false) == "")
            {
                RegHelper.CreateAndSaveNewKey2();
            }
            return RegHelper.GetKey2(false);
        }
    }
}
