/*
 * Declares the player id service. It maps between zids and player ids in both directions, and it
 * assigns or removes the player id of a session. The abstract base only restates the interface as
 * abstract members, so implementations derive from a class. The two lookups differ in shape: a zid
 * maps to one PidInfo, while a pid maps to a list of ZidInfo.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Auth
{
    public interface IPlayerIdService
    {
        /// <summary>
        /// The params array lets a caller pass a single zid or many.
        /// </summary>
        Task<GetPidsForPrimaryZidsResult> GetPidsForPrimaryZids(params Zid[] zids);

        Task<GetPrimaryZidsForPidsResult> GetPrimaryZidsForPids(params Pid[] playerIds);

        /// <summary>
        /// Assigns the pid in the context of the given session. UnrelatedZid is one of the typed
        /// failures it can report.
        /// </summary>
        Task<Result<AssignPlayerIdError>> Assign(Pid pid, ServiceSession contextSession);

        Task<Result<RemovePlayerIdError>> Remove(ServiceSession contextSession);
    }

    public abstract class PlayerIdServiceBase : IPlayerIdService
    {
        public abstract Task<GetPidsForPrimaryZidsResult> GetPidsForPrimaryZids(params Zid[] zids);

        public abstract Task<GetPrimaryZidsForPidsResult> GetPrimaryZidsForPids(params Pid[] playerIds);

        public abstract Task<Result<AssignPlayerIdError>> Assign(Pid pid, ServiceSession contextSession);

        public abstract Task<Result<RemovePlayerIdError>> Remove(ServiceSession contextSession);
    }

    public enum AssignPlayerIdError
    {
        Unknown,
        InternalError,
        UnrelatedZid
    }

    public enum RemovePlayerIdError
    {
        Unknown,
        InternalError,
        Unauthorized
    }

    // The player id that each asked zid has in this game; a zid without one is left out.
    public class GetPidsForPrimaryZidsResult : Result
    {
        /// <summary>
        /// The success path. On the error path ZidMappings stays null.
        /// </summary>
        public GetPidsForPrimaryZidsResult(Dictionary<Zid, PidInfo> zidMappings)
        {
            ZidMappings = zidMappings;
        }

        public GetPidsForPrimaryZidsResult(ErrorInfo errorInfo)
            : base(errorInfo)
        {
        }

        public Dictionary<Zid, PidInfo> ZidMappings { get; private set; }
    }

    public class GetPrimaryZidsForPidsResult : Result
    {
        /// <summary>
        /// A pid may have several zids, hence a list per key. On error, PidMappings stays null.
        /// </summary>
        public GetPrimaryZidsForPidsResult(Dictionary<Pid, List<ZidInfo>> pidMappings)
        {
            PidMappings = pidMappings;
        }

        public GetPrimaryZidsForPidsResult(ErrorInfo errorInfo)
            : base(errorInfo)
        {
        }

        public Dictionary<Pid, List<ZidInfo>> PidMappings { get; private set; }
    }
}
