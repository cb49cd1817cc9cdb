namespace CYDAREL.North.BaseCore.EventBus
{
    /// <summary>
    /// Marks a type that can be published on the north event bus.
    /// </summary>
    public interface INorthEvent
    {
    }
}
