// Stand-in for ABP's local event bus namespace (Volo.Abp.EventBus.Local), which the project only imports.
using System.Threading.Tasks;

namespace Volo.Abp.EventBus.Local
{
    public interface ILocalEventHandler<in TEvent> { Task HandleEventAsync(TEvent eventData); }
}
