/*
 * Declares the parameterless delegate used for suspend events.
 */
namespace SilentUpdate.Forms
{
    public delegate void SuspendEventHandler();
}
