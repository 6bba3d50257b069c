/*
 * Sends identity requests (associate, disassociate, get and login) as JSON POSTs to "identities/"
 * endpoints through the injected service client, and turns the replies into typed results. Each
 * public method builds a request dictionary and calls RequestJson. In CallbackOrForwardErrors it
 * hands the reply to ServiceUtils.ExtractResponse with a success parser and an error factory.
 * Associate and Login both build their tokens with GetTokenForSession, which reads the app id from
 * settings. Login's reply is parsed by ParseIdentitiesLoginResult, which looks up that same app
 * id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Net;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;


namespace Wellezo.Dravalin.Services.Auth
{
    public class IdentitiesService : IdentitiesServiceBase
   	{    
        public IdentitiesService (IServiceClient serviceClient, ServicesSettings settings)
        {
            this.serviceClient = serviceClient;
            this.settings = settings;
        }
        
        /// <summary>
        /// Each key is an error code and a message joined by a bar, mapped to the AssociateError
        /// value for that reply. Only Associate uses this table, passing it to ExtractResponse
        /// together with AssociateError.Unknown and AssociateError.Internal.
        /// </summary>
        private static readonly Dictionary<string, object> associateErrors = 
        new Dictionary<string, object>
        {
            // Errors

            { "invalid.token|Token is not valid", AssociateError.InvalidToken },
            { "invalid.token|session validate NetworkAppIdNotFound", AssociateError.InvalidToken },
            { "invalid.token|Token was not issued for the user", AssociateError.TokenNotIssuedForUser },
            { "invalid.token|Token was not issued for this app", AssociateError.TokenNotIssuedForApp },
            
            //Spaces in the name of the error
            {"invalid.token|Failed To Validate Session; Error: Invalid session format", AssociateError.InvalidSessionFormat }
            
        };
            
        /// <summary>
        /// The request body holds only the token dictionary. If GetTokenForSession does not handle
        /// the session's network, the "token" entry is null.
        /// </summary>
        public override Task<Result<AssociateError>> Associate(ServiceSession session)
		{
            var token = GetTokenForSession(session);

            var jsonData = new Dictionary<string, object>
            {
                { "token", token }
            };

            return   
                		serviceClient.RequestJson("identities/associate", WebMethod.Post, jsonData)
						.CallbackOrForwardErrors(task => {

							var result = task.Result; //this is a ServiceClientResult
							var errorDictionary = associateErrors; //this is the dictionary of errors that maps an error from the json to its enum value
							return ServiceUtils.ExtractResponse<Result<AssociateError>, AssociateError, Dictionary<string, object>>(             	//this returns a Result<AssociateError> based on what you passed in
							
							
								result, 						//this is the service client result 
								errorDictionary, 				//this is the dictionary that contains error strings and an enum associated with them
								AssociateError.Unknown,
								AssociateError.Internal,
								json => Result<AssociateError>.Success(), //If it is successful we just return success
								errorInfo => Result<AssociateError>.Error(errorInfo) );	//if it failed we return the appropriate error
						
						} ); 
		}
        
        /// <summary>
        /// Only the zid's string form is sent, and a successful reply carries no data back.
        /// </summary>
        public override Task<Result> Disassociate (Zid zid)
        {
            var jsonData = new Dictionary<string, object>
            {
                { "zid", zid.ToString() }
            };
            
            return
                serviceClient.RequestJson ("identities/disassociate", WebMethod.Post, jsonData)
                    .CallbackOrForwardErrors (task => {
                            
                        var result = task.Result;
                        return ServiceUtils.ExtractResponse (result, json => Result.Success (), errorInfo => Result.Error (errorInfo));
                        
                    });
        }
        
        /// <summary>
        /// The request body is empty. On success the reply's "mappings" object is read into an
        /// IdentitiesGet; on failure the error info is wrapped in an IdentitiesGet instead.
        /// </summary>
        public override Task<IdentitiesGet> Get ()
        {
            var jsonData = new Dictionary<string, object> (0);

            return
                serviceClient.RequestJson ("identities/get", WebMethod.Post, jsonData)
                    .CallbackOrForwardErrors (task => {
                                                    
                        var result = task.Result;
                        
                        return ServiceUtils.ExtractResponse (result, json => {
                                                            
                            var errorResults = new Dictionary<Zid, List<ZidInfo>> ();
                            // "mappings" must be present as a dictionary or GetDictionaryOrThrow
                            // throws. Each key is a source zid string, and each value maps target
                            // zid strings to network id numbers.
                            var mappings = CollectionsUtil.GetDictionaryOrThrow (json, "mappings");
                            CollectionsUtil.SafeForEach<Dictionary<string, object>> (mappings, delegate(string fromZidStr, Dictionary<string, object> toZids) {

                                var zidInfos = new List<ZidInfo> (toZids.Count);
                                
                                foreach (var toZid in toZids) {
                                    
                                    var toZidObj = new Zid (toZid.Key);
                                    // GetLong falls back to 0 when the value is missing, so such
                                    // an entry gets the Snid whose value is 0. The long is
                                    // narrowed to int before the cast to Snid.
                                    var snid = (Snid)(int)CollectionsUtil.GetLong (toZids, toZid.Key, 0);
                                    
                                    zidInfos.Add (new ZidInfo (snid, toZidObj));
                                    
                                }
                                
                                // The indexer is used here rather than Add, so a repeated source
                                // zid replaces the earlier list instead of throwing.
                                errorResults [new Zid (fromZidStr)] = zidInfos;	
                                
                            });
                            
                            return new IdentitiesGet (errorResults);
                            
                        }, errorInfo => {
                            
                            return new IdentitiesGet (errorInfo);
                        });
                        
                    });
        }

        /// <summary>
        /// Every secondary session becomes one token dictionary, at the same index as in the input
        /// array. An unsupported network leaves a null at its index, and an empty array sends an
        /// empty "secondaryTokens" list.
        /// </summary>
        public override Task<IdentitiesLoginResult> Login (ServiceSession[] secondarySessions, LoginStyle loginStyle)
        {
            int sessionCount = secondarySessions.Length;

            var secondaryTokens = new Dictionary<string, object>[sessionCount];
            
            for (int i = 0; i < sessionCount; i++) {
                secondaryTokens [i] = GetTokenForSession (secondarySessions [i]);
            }

            var jsonData = new Dictionary<string, object>
            {
                { "style", loginStyle.GetStringValue() },
                { "secondaryTokens", secondaryTokens}
            };
                        
            return
                    serviceClient.RequestJson ("identities/login", WebMethod.Post, jsonData)
                        .CallbackOrForwardErrors (task => {

                                var result = task.Result;
                
                                return ServiceUtils.ExtractResponse ( result, (json) => {

                                                                    return ParseIdentitiesLoginResult(json);
                                                                
                                                            }, errorInfo => new IdentitiesLoginResult(errorInfo) );

                        
                    } );
        }

        /// <summary>
        /// Builds the token a network expects, or returns null for a network it does not handle.
        /// The common fields go first: snId is the decimal string of the enum's int value, and
        /// userId is the zid string. Only the "session" entry depends on the network.
        /// </summary>
        private Dictionary<string, object> GetTokenForSession(ServiceSession session)
		{
			var tokenDict = new Dictionary<string, object>
			{
				{ "appId", settings.WellezoAppId },
				{ "snId", ((int)session.Snid).ToString() },
				{ "userId", session.Zid.ToString() }
			};
			
            switch (session.Snid)
			{
				case Snid.AppleGameCenter:
					// Game Center tokens are sent as Base64 of their UTF-8 bytes; for example,
					// "abc" becomes "YWJj".
					tokenDict["session"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(session.Token));
					break;

				case Snid.EmailLogin:
				case Snid.Anonymous:
				case Snid.GooglePlus:
				case Snid.GoogleGames:
					tokenDict["session"] = session.Token;
					break;
				
				case Snid.Facebook:
					// Facebook's session is a nested object carrying the network user id as well
					// as the access token.
					tokenDict[ "session" ] = new Dictionary<string, object>{
				                                   {"user_id", session.Snuid.ToString() },
				                                   {"access_token", session.Token }
				                               };
					break;

				default:
					return null;
			}

			return tokenDict;
		}
        
        /// <summary>
        /// Reads the reply of a successful login. An empty or null "playerId" gives default(Pid)
        /// rather than throwing. The result also holds one PidInfo per zid listed under this app's
        /// id in "playerIds".
        /// </summary>
        private IdentitiesLoginResult ParseIdentitiesLoginResult(Dictionary<string,object> json)
        {
            var playerIdString = CollectionsUtil.GetStringOrThrow(json, "playerId");
            var playerId = String.IsNullOrEmpty(playerIdString) ? default(Pid) : new Pid(playerIdString);
			var playerIds = CollectionsUtil.GetDictionaryOrThrow(json, "playerIds");
            // The reply must have an entry for this app's id under "playerIds", or
            // GetDictionaryOrThrow throws; entries for other apps are ignored.
            var pidsForApp = CollectionsUtil.GetDictionaryOrThrow(playerIds, settings.WellezoAppId);
            var pidInfos = new Dictionary<Zid, PidInfo>();
            
            foreach (var zid in pidsForApp.Keys)
            {
                // When GetDictionary returns null for a zid, that zid is skipped, while a present
                // entry missing "snId" or "playerId" throws.
                var dict = CollectionsUtil.GetDictionary(pidsForApp, zid, null);
                if (dict == null) {
                    continue;
                }
                
                var zidObj = new Zid(zid);
                var snid = (Snid)CollectionsUtil.GetIntOrThrow(dict, "snId");
                var pid = new Pid(CollectionsUtil.GetStringOrThrow(dict, "playerId"));
                pidInfos.Add(zidObj, new PidInfo(snid, pid));
            }
            
            return new IdentitiesLoginResult(playerId, pidInfos);
        }

        /// <summary>
        /// Both are set once in the constructor and only read afterwards.
        /// </summary>
        private readonly IServiceClient serviceClient;
		private readonly ServicesSettings settings;
    }

}
