/*
 * Translates per-network user ids (snuids) into zids through the "zids/map" endpoint of an
 * injected IServiceClient. MapSnuidsToZids turns the snuids into strings and posts them with the
 * network id as an int. It then parses every top-level key of the JSON response as a snuid whose
 * value holds the zid. Error responses go through mapZidsErrors, with Unknown and InternalError as
 * the other two error values.
 */
namespace Wellezo.Dravalin.Services.Auth
{
  using System.Collections.Generic;
  using System.Threading.Tasks;
  using Wellezo.Core.Net;
  using Wellezo.Core.Tasks;
  using Wellezo.Core.Util;
  using Wellezo.Dravalin.Services.Common;

  public class ZidsService : Wellezo.Dravalin.Services.Auth.ZidsServiceBase
  {
    private readonly IServiceClient serviceClient;

    public ZidsService(IServiceClient serviceClient)
    {
      this.serviceClient = serviceClient;
    }

    /// <summary>
    /// The key is a category and a message joined by '|'.
    /// </summary>
    private static readonly Dictionary<string, object> mapZidsErrors = new Dictionary<string, object>()
    {
        { "plugin.argumentException|Invalid input for mapping", MapZidsError.InvalidSnuids },
    };

    public override Task<MapZidsResult> MapSnuidsToZids(Snid fromNetwork, Snuid[] snuids)
    {
      // Set up the request.
      string[] snuidValues = new string[snuids.Length];

      // Keeps the input order. The service matches results by key, not by position.
      for (int i = 0; i < snuids.Length; ++i)
      {
        snuidValues[i] = snuids[i].ToString();
      }

      IDictionary<string, object> request = new Dictionary<string, object>()
      {
        { "fromNetwork", (int)fromNetwork },
        { "uids", snuidValues }
      };

      return serviceClient.RequestJson("zids/map", WebMethod.Post, request)
          .CallbackOrForwardErrors(task => {
        ServiceClientResult<Dictionary<string, object>> result = task.Result;
        return result.ExtractResponse(
            mapZidsErrors,
            MapZidsError.Unknown,
            MapZidsError.InternalError,
            (Dictionary<string, object> json) =>
            {
              // The zid inside each snuid's entry is read under this key, which is built with
              // ToStringInvariant.
              string zidNamespaceName = 18.ToStringInvariant();
              var zidMapping = new Dictionary<Snuid, Zid>();
              // Every top-level key is treated as a snuid. For example, {"abc":{"18":"z9"}} yields
              // Snuid("abc") → Zid("z9").
              foreach (var snuidKey in json.Keys)
              {
                var zidNamespace = json[snuidKey] as Dictionary<string, object>;
                zidMapping.Add(new Snuid(snuidKey), new Zid(zidNamespace.GetStringOrThrow(zidNamespaceName)));
              }

              return new MapZidsResult(zidMapping);
            },
            error => new MapZidsResult(error)
        );
      });
    }
  }
}
