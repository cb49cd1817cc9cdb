/*
 * Notification kinds; messages store the member name through ToString, not the number.
 */
namespace CYDAREL.North.BaseCore.Model
{
    public enum NotifyType
    {
        DATA_CHANGED = 1,
        EVENT_CHANGED = 2,
        STATUS_CHANGED = 3,
        COMMAND_RESPONSE = 4,
    }
}
