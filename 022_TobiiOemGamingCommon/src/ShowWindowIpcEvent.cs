/*
 * An IpcEvent on one fixed name, shared by every process creating it.
 */
namespace Tobii.Oem.Gaming.Common
{
    public class ShowWindowIpcEvent : IpcEvent
    {
        public ShowWindowIpcEvent() : base("b41d609c-4c65-4263-adfd-606a391eb67f")
        {
        }
    }
}
