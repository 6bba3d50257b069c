using System.Threading.Tasks;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Misocial.Common
{
    // The game's side of the progressive flow: it keeps the zid its saved game is locked to and
    // merges the local game into the account a channel brings.
    public interface IProgressiveAuthFlowBroker
    {
        Zid? GetBlobLockedZid();

        Task SetBlobLockedZid(Zid zid);

        Task MergeLocalToRemote(IChannel channel);
    }
}
