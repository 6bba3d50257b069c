/*
 * Declares the lookup from users' ids on one social network to their zids. Its typed result holds
 * either the mapping or a MapZidsError.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Auth
{
    public interface IZidsService
    {
        Task<MapZidsResult> MapSnuidsToZids(Snid fromNetwork, Snuid[] snuids);
    }

    public abstract class ZidsServiceBase : IZidsService
    {
        public abstract Task<MapZidsResult> MapSnuidsToZids(Snid fromNetwork, Snuid[] snuids);
    }

    public enum MapZidsError
    {
        Unknown,
        InternalError,
        InvalidSnuids
    }

    public class MapZidsResult : Result<MapZidsError>
    {
        public MapZidsResult(Dictionary<Snuid, Zid> zidMappings)
        {
            ZidMappings = zidMappings;
        }

        public MapZidsResult(ErrorInfo<MapZidsError> errorInfo)
            : base(errorInfo)
        {
        }

        /// <summary>
        /// Keyed by each network user id that was asked for. Null when the result is an error.
        /// </summary>
        public Dictionary<Snuid, Zid> ZidMappings { get; private set; }
    }
}
