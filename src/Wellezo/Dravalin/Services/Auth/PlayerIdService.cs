/*
 * Looks up, assigns and removes player ids on a remote player-id service through an injected
 * IServiceClient. Each method builds a string-keyed request dictionary and posts it as JSON to a
 * "playerId/..." endpoint. A continuation then hands the result to ExtractResponse, with one
 * lambda that parses the JSON into a typed result and one that wraps error info. The app id from
 * the injected settings scopes lookups, assignment and removal; GetPrimaryZidsForPids sends no app
 * id. Assign and Remove act on the zid of whichever session they pick, and that same session is
 * sent with the request.
 */
namespace Wellezo.Dravalin.Services.Auth
{
  using System;
  using System.Collections.Generic;
  using System.Threading.Tasks;
  using System.Linq;
  using Wellezo.Core.Net;
  using Wellezo.Core.Tasks;
  using Wellezo.Core.Util;
  using Wellezo.Dravalin.Services.Common;

  public class PlayerIdService : Wellezo.Dravalin.Services.Auth.PlayerIdServiceBase
  {
    /// <summary>
    /// Error keys join a category and a message with '|'. Assign passes this map to
    /// ExtractResponse, with Unknown and InternalError as the other two error values.
    /// </summary>
    private static readonly Dictionary<string, object> assignPlayerIdErrors = new Dictionary<string, object>()
    {
        { "assign.unrelated|player-id is not related to the network-id.", AssignPlayerIdError.UnrelatedZid },
    };

    /// <summary>
    /// Same layout as assignPlayerIdErrors, used only by Remove.
    /// </summary>
    private static readonly Dictionary<string, object> removePlayerIdErrors = new Dictionary<string, object>()
    {
        { "unauthorized.user|The current user is not authorized to remove this player-id", RemovePlayerIdError.Unauthorized },
    };

    private IServiceClient serviceClient;
    private Wellezo.Dravalin.Services.Common.ServicesSettings settings;

    /// <summary>
    /// Only stores the client and settings. Every request method reads them later.
    /// </summary>
    public PlayerIdService(
      IServiceClient serviceClient,
      Wellezo.Dravalin.Services.Common.ServicesSettings settings)
    {
      this.serviceClient = serviceClient;
      this.settings = settings;
    }

    /// <summary>
    /// Only entries under the configured WellezoAppId are read, so ids linked for other apps never
    /// appear in the result. A zid listed twice keeps the last entry seen.
    /// </summary>
    public override Task<GetPidsForPrimaryZidsResult> GetPidsForPrimaryZids(params Zid[] zids)
    {
      // The request always names the single configured app id. An empty zids array still sends a
      // request, with an empty networkIds array.
      IDictionary<string, object> request = new Dictionary<string, object>
      {
        { "appIds", new string[] { settings.WellezoAppId }},
        { "networkIds", zids.Select(zid => zid.ToString()).ToArray() }
      };

      // The continuation reads task.Result and maps it either to a populated result or to one
      // built from the error info.
      return serviceClient.RequestJson("playerId/get", WebMethod.Post, request)
          .CallbackOrForwardErrors(task =>
          {
            ServiceClientResult<Dictionary<string, object>> result = task.Result;
            return result.ExtractResponse(
                json =>
                {
                  var pidMap = new Dictionary<Zid, PidInfo>();

                  // Expected shape: "list" holds entries whose "playerIds" is keyed by app id, and
                  // each app entry maps zid strings to {snId, playerId}. For example,
                  // {"z1":{"snId":1,"playerId":"p1"}} under the app id yields pidMap[Zid("z1")] =
                  // PidInfo((Snid)1, Pid("p1")).
                  List<object> pidList = json.GetObjectOrThrow<List<object>>("list");
                  pidList.SafeForEach((Dictionary<string, object> item) =>
                  {
                    Dictionary<string, object> pidInfo = item as Dictionary<string, object>;
                    Dictionary<string, object> playerIdsForNetwork = pidInfo.GetDictionaryOrThrow("playerIds");
                    Dictionary<string, object> wellezoAppPidInfo = playerIdsForNetwork.GetDictionaryOrThrow(
                        this.settings.WellezoAppId);

                    wellezoAppPidInfo.SafeForEach((string key, Dictionary<string, object> value) =>
                    {
                      var zid = new Zid(key);
                      // snId is read as a long here but as an int in GetPrimaryZidsForPids.
                      Snid snid = (Snid) value.GetLongOrThrow("snId");
                      Pid pid = new Pid(value.GetStringOrThrow("playerId"));
                      pidMap[zid] = new PidInfo(snid, pid);
                    });
                  });
                  return new GetPidsForPrimaryZidsResult(pidMap);
                },
                errorInfo => new GetPidsForPrimaryZidsResult(errorInfo)
             );
          });
    }

    public override Task<GetPrimaryZidsForPidsResult> GetPrimaryZidsForPids(params Pid[] playerIds)
    {
      // The key is "playerId" even though it carries the whole array of ids. No app id is sent, so
      // links for all apps can come back.
      IDictionary<string, object> request = new Dictionary<string, object>
      {
        { "playerId", playerIds.Select(id => id.ToString()).ToArray() }
      };

      return serviceClient.RequestJson("playerId/getNetworkIds", WebMethod.Post, request)
          .CallbackOrForwardErrors(task =>
          {
            ServiceClientResult<Dictionary<string, object>> result = task.Result;
            return result.ExtractResponse(
              json =>
              {
                // Maps each returned pid to every network id linked to it.
                var results = new Dictionary<Pid, List<ZidInfo>>();

                var list = json.GetListOrThrow<object>("list");
                list.SafeForEach((Dictionary<string, object> item) =>
                {
                  var pid = new Pid(item.GetStringOrThrow("playerId"));
                  var networkIds = item.GetListOrThrow<object>("networkIds");
                  // The list starts empty, so a pid whose "networkIds" is an empty list still gets
                  // an entry with an empty list.
                  var zidList = new List<ZidInfo>(0);
                  networkIds.SafeForEach((Dictionary<string, object> networkIdInfo) =>
                  {
                    string zid = networkIdInfo.GetStringOrThrow("zid");
                    int snid = networkIdInfo.GetIntOrThrow("snId");
                    zidList.Add(new ZidInfo((Snid)snid, new Zid(zid)));
                  });
                  // The indexer is used rather than Add, so a pid listed twice keeps only its last
                  // list.
                  results[pid] = zidList;
                });

                return new GetPrimaryZidsForPidsResult(results);
              },
              errorInfo => new GetPrimaryZidsForPidsResult(errorInfo)
            );
          });
    }

    public override Task<Result<AssignPlayerIdError>> Assign(Pid pid, ServiceSession contextSession)
    {

      // The caller's session is used only when it is non-null and carries a token; otherwise the
      // client's own session is used. That choice decides both the target zid and the credentials
      // sent.
      ServiceSession session = 
          null != contextSession && contextSession.HasToken ? contextSession : serviceClient.Session;
     
      // The zid is captured before the request so that the success parser can compare it with what
      // the service echoes back.
      Zid targetZid = session.Zid;
      IDictionary<string, object> request = new Dictionary<string, object>
      {
        { "appId", this.settings.WellezoAppId },
        { "playerId", pid.ToString() }
      };

      return serviceClient.RequestJson("playerId/assign", WebMethod.Post, request, session)
          .CallbackOrForwardErrors(task =>
              task.Result.ExtractResponse(assignPlayerIdErrors, 
                        AssignPlayerIdError.Unknown, 
                        AssignPlayerIdError.InternalError, 
                       json =>
                       {
                          Dictionary<string, object> platformAssignList = json.GetDictionaryOrThrow("list");
                       
                          string zidpid = platformAssignList.GetStringOrThrow("playerId");
                          Dictionary<string, object> netWorkId = platformAssignList.GetDictionaryOrThrow("networkId");           
                          string zid = netWorkId.GetStringOrThrow("zid");
                         
                          // Success requires the service to echo both the requested pid and the
                          // session's zid. For example, assigning Pid("p1") from a session whose
                          // zid is "z1" succeeds only if list.playerId is "p1" and
                          // list.networkId.zid is "z1"; any mismatch throws from the parser
                          // instead of returning Success.
                          if (zidpid != pid.ToString() || zid != targetZid.ToString())
                          {
                            throw new Exception("The response from playerId.assign did not have a valid playerId or zid.");
                          }
                         
                          return Result<AssignPlayerIdError>.Success();
                       },
                       error => Result<AssignPlayerIdError>.Error(error))
                 );
    }

    public override Task<Result<RemovePlayerIdError>> Remove(ServiceSession contextSession)
    {
      // Uses the same session choice as Assign. The request names the session's zid, not a pid.
      ServiceSession session =
         null != contextSession && contextSession.HasToken ? contextSession : serviceClient.Session;

      Zid targetZid = session.Zid;
      IDictionary<string, object> request = new Dictionary<string, object>
      {
        { "appId", this.settings.WellezoAppId },
        { "networkId", targetZid.ToString() }
      };

      // Success carries no data, and the response body is not read.
      return serviceClient.RequestJson("playerId/remove", WebMethod.Post, request, session)
          .CallbackOrForwardErrors(
              task => task.Result.ExtractResponse(
                  removePlayerIdErrors,
                  RemovePlayerIdError.Unknown,
                  RemovePlayerIdError.InternalError,
                  json => Result<RemovePlayerIdError>.Success(),
                  error => Result<RemovePlayerIdError>.Error(error)
              )
          );
    }
  }
}
