/*
 * Lets a module attach its event handlers through the given bus factory.
 */
using CYDAREL.North.BaseCore.EventBus;
using Microsoft.Extensions.DependencyInjection;

namespace CYDAREL.North.BaseCore.Core
{
    public interface ISubscriber
    {
        void Invoke(INorthEventBusFactory busFactory);
    }
}
