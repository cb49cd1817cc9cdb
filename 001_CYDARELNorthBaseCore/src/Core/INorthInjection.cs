/*
 * Lets a module add its own registrations to a shared IServiceCollection.
 */
using Microsoft.Extensions.DependencyInjection;

namespace CYDAREL.North.BaseCore.Core
{
    public interface INorthInjection
    {
        void Invoke(IServiceCollection services);
    }
}
