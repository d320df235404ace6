/*
 * Asynchronous, cancellable contract returning the asset result that ToLornerixObject requires for
 * every non-video file.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Lornerix.Optimizely.Services
{
    public interface ILornerixAssetService
    {
        Task<LornerixAssetResult> UseAsync(LornerixAssetRequest request, LornerixAssetCaller caller, CancellationToken cancellationToken = default);
    }
}
