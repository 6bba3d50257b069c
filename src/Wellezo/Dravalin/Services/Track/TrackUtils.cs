/*
 * Builds the bodies of tracking events: each public Write method adds the fields of one event kind
 * to a JsonFragment the caller supplies. Required arguments are put directly. Optional ones go
 * through private PutIfSet overloads, which drop null values (and, for strings, empty ones) and
 * decide whether each type is written as a number, a boolean or text. Most methods also stamp
 * clientDeviceTs with the current time from TimeUtil. WriteTaxonomy flattens a taxonomy into
 * top-level keys from kingdom to genus, and WriteOverrideTaxonomy does the same with
 * override-prefixed keys. No method opens or closes the enclosing object; each only adds keys to
 * what the fragment already holds.
 */
using System;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;


namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Holds no state: every member is static and writes only into the JsonFragment passed in, so
	/// each result depends only on the arguments and the clock.
	/// </summary>
	public class TrackUtils {
	
		/// <summary>
		/// Writes a counter event. counter is put unconditionally, whereas attribute is dropped
		/// when null or empty. value reaches the long? overload of PutIfSet through the implicit
		/// int? to long? conversion, so 5 is written as the number 5, not "5".
		/// </summary>
		public static void WriteCount(JsonFragment json, string counter, int? value=null, Taxonomy taxonomy=null, string attribute=null, bool? sampleByUser=null, double? sampleRate=null, DateTime? overrideFromTime=null){
			json.Put("counter", counter);
            // A given overrideFromTime replaces the device timestamp in clientDeviceTs instead of
            // being added under its own key; without it the current time from TimeUtil is used.
            json.Put("clientDeviceTs", (overrideFromTime == null) ? TimeUtil.CurrentTimestamp() : TimeUtil.DateTimeToTimestamp((DateTime) overrideFromTime));
		
			PutIfSet(json, "value", value);
			PutIfSet(json, "attribute", attribute);
			PutIfSet(json, "sampleByUser", sampleByUser);
			PutIfSet(json, "sampleRate", sampleRate);
		
			WriteTaxonomy(json, taxonomy);
		}
		
		/// <summary>
		/// Writes the detail fields of a counter. Values are positional: the i-th string lands
		/// under the i-th name of TrackServiceConstants.StringNames, and the i-th number under the
		/// i-th name of TrackServiceConstants.NumberNames.
		/// </summary>
		public static void WriteCountDetail(JsonFragment json, string[] stringValues = null, int[] numberValues = null, bool? sampleByUser = null, double? sampleRate = null){
			json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			PutIfSet(json, "sampleByUser", sampleByUser);
			PutIfSet(json, "sampleRate", sampleRate);
		
			// A null array writes nothing. Each array must be no longer than its name list, since
			// the index is used on the names with no bounds check; two strings, for example, fill
			// only the first two names.
			if(stringValues != null){
				for(int i = 0; i < stringValues.Length; i++) {
					json.Put(TrackServiceConstants.StringNames[i], stringValues[i]);
				}
			}
			
			// Numbers are put as int directly rather than through PutIfSet, so a zero is still
			// written.
			if(numberValues != null){
				for(int i = 0; i < numberValues.Length; i++) {
					json.Put(TrackServiceConstants.NumberNames[i], numberValues[i]);
				}
			}
		}
		
		/// <summary>
		/// Writes a performance metric, turning the enum into its wire text with
		/// TrackEnums.StringValue. Unlike most writers here, it adds no clientDeviceTs.
		/// </summary>
		public static void WritePerf(JsonFragment json, PerfMetric metric, int? value=null, Taxonomy taxonomy=null, bool? sampleByUser=null, double? sampleRate=null){
			json.Put("metric", TrackEnums.StringValue(metric));
		
			PutIfSet(json, "value", value);
			PutIfSet(json, "sampleByUser", sampleByUser);
			PutIfSet(json, "sampleRate", sampleRate);
		
			WriteTaxonomy(json, taxonomy);
		}
		
		/// <summary>
		/// value1 and value2 go out as JSON numbers and isChanged as a JSON boolean, since none of
		/// these calls sets asString.
		/// </summary>
		public static void WriteLanguage(JsonFragment json, String language, int? value1=null, int? value2=null, Taxonomy taxonomy=null, bool? isChanged=null){
			json.Put("language", language);
			json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			PutIfSet(json, "value1", value1);
			PutIfSet(json, "value2", value2);
			PutIfSet(json, "isChanged", isChanged);
		
			WriteTaxonomy(json, taxonomy);
		}
		
		/// <summary>
		/// numFriends is a plain int and is always written, so zero friends is still recorded; only
		/// experimentName is optional, and it is dropped when null or empty.
		/// </summary>
		public static void WriteNumFriends(JsonFragment json, NumFriendsMetric metric, int numFriends, string experimentName=null){
			json.Put("metric", TrackEnums.StringValue(metric));
			json.Put("numFriends", numFriends);
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			PutIfSet(json, "experimentName", experimentName);
		}
		
		/// <summary>
		/// Writes a demographic record. The eight leading parameters are put unconditionally; the
		/// rest go through PutIfSet and are left out when unset.
		/// </summary>
		public static void WriteDemographic (JsonFragment json, int age, string firstName, string lastName, string userName, Gender gender, string email, string locale,
                    string timezone, int? ageMax = null, int? ageMin = null, DateTime? birthdate = null, String city = null, String state = null, 
                    String country = null, String zip = null, String ip = null, String ipCountry = null, String phone = null, String pictureUrl = null, 
                    bool? emailStatus = null, String education = null) {
			json.Put("age", age);
			json.Put("firstName", firstName);
			json.Put("lastName", lastName);
			json.Put("userName", userName);
			json.Put("gender", TrackEnums.StringValue(gender));
			json.Put("email", email);
			json.Put("locale", locale);
			json.Put("timezone", timezone);
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());

			// ageMax and ageMin are sent as strings because asString is true, so an ageMax of 35
			// becomes "35" rather than 35.
			PutIfSet(json, "ageMax", ageMax, true);
			PutIfSet(json, "ageMin", ageMin, true);
			PutIfSet(json, "city", city);
			PutIfSet(json, "state", state);
			PutIfSet(json, "country", country);
			PutIfSet(json, "zip", zip);
			PutIfSet(json, "ip", ip);
			PutIfSet(json, "ipCountry", ipCountry);
			PutIfSet(json, "phone", phone);
			PutIfSet(json, "pictureUrl", pictureUrl);
			// emailStatus has no asString flag, so it is a JSON boolean here, unlike ssoStatus in
			// WriteAuth.
			PutIfSet(json, "emailStatus", emailStatus);
			PutIfSet(json, "education", education);
			
			// The birthdate is written as a date only, in yyyy-MM-dd form with the invariant
			// culture, so the thread's culture cannot change its digits or separators. Its time of
			// day is dropped, whereas every other DateTime in this class goes through
			// TimeUtil.DateTimeToTimestamp.
			if(birthdate != null)
            json.Put("birthdate", ((DateTime)birthdate).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
		}
	
        /// <summary>
        /// Every field of an auth event is optional, so an all-default call adds nothing to the
        /// fragment; no clientDeviceTs is added.
        /// </summary>
        public static void WriteAuth(JsonFragment json, String authFlow = null, DateTime? authTime = null, String ip = null, bool? ssoStatus = null,
                    Snuid? connectedSnUid = null, Snid? connectedSnid = null, Zid? connectedZid = null, String sessionId = null)
		{
			PutIfSet(json, "authFlow", authFlow);
			// authTime goes through the DateTime? overload and is written as a TimeUtil timestamp.
			PutIfSet(json, "authTime", authTime);
			// ssoStatus and connectedZid are written as text because asString is true: ssoStatus
			// true becomes "true", and connectedZid becomes its ToString result instead of a
			// parsed long.
			PutIfSet(json, "ssoStatus", ssoStatus, true);
			PutIfSet(json, "ip", ip);
			PutIfSet(json, "connectedSnUid", connectedSnUid);
			PutIfSet(json, "connectedSnid", connectedSnid);
			PutIfSet(json, "connectedZid", connectedZid, true);
			PutIfSet(json, "sessionId", sessionId);
		}
		
		/// <summary>
		/// attribute, value1 and the device timestamp are always written. The taxonomy ranks come
		/// next, then value2 to value4: the two longs stay JSON numbers, and value4 is dropped when
		/// empty.
		/// </summary>
		public static void WriteAssociate(JsonFragment json, String attribute, String value1, Taxonomy taxonomy = null,
                                            long? value2 = null, long? value3 = null, String value4 = null) {
            json.Put("attribute", attribute);
            json.Put("value1", value1);
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			WriteTaxonomy(json, taxonomy);
		
			PutIfSet(json, "value2", value2);
			PutIfSet(json, "value3", value3);
			PutIfSet(json, "value4", value4);
		}
		
		/// <summary>
		/// Writes a key and value pair, then an encryptFields array holding the key name "value",
		/// so the payload itself names which of its fields are to be encrypted.
		/// </summary>
		public static void WriteEncryptAssociate(JsonFragment json, String key, String value, Taxonomy taxonomy = null,
                                                    String value2 = null, String value3 = null, String value4 = null) {
            json.Put("key", key);
            json.Put("value", value);
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			WriteTaxonomy(json, taxonomy);

            // ObjectKey must come just before ArrayBegin so the array is attached to
            // encryptFields, and ArrayEnd must close the array before the next PutIfSet adds a
            // key.
            json.ObjectKey("encryptFields");
            json.ArrayBegin(0);
            json.Write("value");
            json.ArrayEnd();
		
			PutIfSet(json, "value2", value2);
			PutIfSet(json, "value3", value3);
			PutIfSet(json, "value4", value4);
		}
		
		/// <summary>
		/// Writes only value2 and value3: the prior snid as its int value and the prior zid as its
		/// text, with no timestamp or other field.
		/// </summary>
		public static void WriteSocialNetworkTransition(JsonFragment json, Snid priorSnid, Zid priorZid){
            json.Put("value2", (int) priorSnid);
            json.Put("value3", priorZid.ToString());
		}
		
		/// <summary>
		/// fromZid is sent as text through asString, while fromSnid is sent as its int value and
		/// fromTs as a TimeUtil timestamp.
		/// </summary>
		public static void WriteVisit(JsonFragment json, bool? isActive=null, Taxonomy taxonomy=null, String channel=null, Zid? fromZid=null, 
                                                    Snid? fromSnid=null, DateTime? fromTs=null, int? externalSendId=null){
		
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			PutIfSet(json, "channel", channel);
			PutIfSet(json, "isActive", isActive);
			PutIfSet(json, "fromZid", fromZid, true);
			PutIfSet(json, "fromSnid", fromSnid);
			PutIfSet(json, "fromTs", fromTs);
			PutIfSet(json, "externalSendId", externalSendId);
		
			WriteTaxonomy(json, taxonomy);
		}
		
		/// <summary>
		/// startTs and endTs are required and converted with TimeUtil.DateTimeToTimestamp.
		/// activeTime, although a DateTime?, is converted the same way when present.
		/// </summary>
		public static void WriteSession(JsonFragment json, DateTime startTs, DateTime endTs, DateTime? activeTime=null,
                Taxonomy taxonomy=null, string attribute1=null){
		
		    json.Put("startTs", TimeUtil.DateTimeToTimestamp(startTs));
		    json.Put("endTs", TimeUtil.DateTimeToTimestamp(endTs));
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			PutIfSet(json, "attribute1", attribute1);
			PutIfSet(json, "activeTime", activeTime);
			WriteTaxonomy(json, taxonomy);
		}
		
		/// <summary>
		/// channel and the timestamp are put first and the taxonomy ranks follow; externalSendId
		/// and sendKey are added last, and only when set.
		/// </summary>
		public static void WriteInstall(JsonFragment json, string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null) {
		 	json.Put("channel", channel);
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			WriteTaxonomy(json, taxonomy);
		
			PutIfSet(json, "externalSendId", externalSendId);
			PutIfSet(json, "sendKey", sendKey);
		}
		
		/// <summary>
		/// A preinstall carries only the device timestamp and whatever taxonomy ranks are set.
		/// </summary>
		public static void WritePreinstall(JsonFragment json, Taxonomy taxonomy = null) {
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			WriteTaxonomy(json, taxonomy);
		}
		
		/// <summary>
		/// Has the same body as WriteInstallSendKey: sendKey and the timestamp always,
		/// externalSendId only when non-null. externalSendId has no default here, so callers must
		/// pass it, even as null.
		/// </summary>
		public static void WritePreinstallSendKey(JsonFragment json, string sendKey, int? externalSendId){
		 	json.Put("sendKey", sendKey);
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			PutIfSet(json, "externalSendId", externalSendId);
		}
		
		public static void WriteInstallSendKey(JsonFragment json, string sendKey, int? externalSendId){
		 	json.Put("sendKey", sendKey);
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			PutIfSet(json, "externalSendId", externalSendId);
		}
		
		/// <summary>
		/// An uninstall event carries only the device timestamp.
		/// </summary>
		public static void WriteUninstall(JsonFragment json) {
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		}
		
		/// <summary>
		/// milestone and value are put directly, so an empty value is still written, unlike
		/// optional strings that go through PutIfSet.
		/// </summary>
		public static void WriteMilestone(JsonFragment json, string milestone, string value) {
		    json.Put("milestone", milestone);
		    json.Put("value", value);
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		}
		
		/// <summary>
		/// level is always written, including 0.
		/// </summary>
		public static void WriteLevel(JsonFragment json, int level) {
		    json.Put("level", level);
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		}
		
		/// <summary>
		/// Writes a send key request with no clientDeviceTs. fromClientId and toClientId are
		/// written as their int values, and toZid, with asString left false, is written as a long
		/// parsed from its text.
		/// </summary>
		public static void WriteBuildSendKey(JsonFragment json, string channel, Taxonomy taxonomy = null, int? externalSendId = null, ClientId? fromClientId = null, 
                    ClientId? toClientId = null, int? toGameId = null, Snid? toSnid = null, Zid? toZid = null) {
		    json.Put("channel", channel);
		
		    WriteTaxonomy(json, taxonomy);
		
		    PutIfSet(json, "externalSendId", externalSendId);
		    PutIfSet(json, "fromClientId", fromClientId);
		    PutIfSet(json, "toClientId", toClientId);
		    PutIfSet(json, "toGameId", toGameId);
		    PutIfSet(json, "toSnid", toSnid);
		    PutIfSet(json, "toZid", toZid);
		}
		
		/// <summary>
		/// Every override is optional and left out when unset. The taxonomy goes under
		/// override-prefixed keys via WriteOverrideTaxonomy, so its keys differ from the plain
		/// kingdom to genus keys.
		/// </summary>
		public static void WriteRebuildSendKey(JsonFragment json, String sendKeyOld, String overrideChannel = null, Taxonomy overrideTaxonomy = null,
                      int? overrideExternalSendId = null, String overrideKey1 = null, String overrideKey2 = null, String overrideKey3 = null, 
                      String overrideKey4 = null, String overrideKey5 = null, bool? setNewSendTime = null, ClientId? overrideFromClientId = null,
                      ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, Zid? overrideToZid = null) {
		    json.Put("sendKeyOld", sendKeyOld);
		
		    WriteOverrideTaxonomy(json, overrideTaxonomy);
		
		    PutIfSet(json, "overrideChannel", overrideChannel);
		    PutIfSet(json, "overrideExternalSendId", overrideExternalSendId);
		    // setNewSendTime is a JSON boolean, not text.
		    PutIfSet(json, "setNewSendTime", setNewSendTime);
		    PutIfSet(json, "overrideKey1", overrideKey1);
		    PutIfSet(json, "overrideKey2", overrideKey2);
		    PutIfSet(json, "overrideKey3", overrideKey3);
		    PutIfSet(json, "overrideKey4", overrideKey4);
		    PutIfSet(json, "overrideKey5", overrideKey5);
		    PutIfSet(json, "overrideFromClientId", overrideFromClientId);
		    PutIfSet(json, "overrideToClientId", overrideToClientId);
		    PutIfSet(json, "overrideToGameId", overrideToGameId);
		    PutIfSet(json, "overrideToSnid", overrideToSnid);
		    PutIfSet(json, "overrideToZid", overrideToZid);
		}
		
		/// <summary>
		/// A null toZidList leaves out the toZidList key entirely, while an empty array writes an
		/// empty JSON array; each zid is written as its ToString text.
		/// </summary>
		public static void WriteMessageSendKey(JsonFragment json, String sendKey, String status, Zid[] toZidList = null) {
            json.Put("sendKey", sendKey);
            json.Put("status", status);
            json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());

            if (toZidList != null)
            {
                json.ObjectKey("toZidList");
                json.ArrayBegin(0);
                for (int i = 0; i < toZidList.Length; i++)
                    json.Write(toZidList[i].ToString());
                json.ArrayEnd();
            }
		}
		
		/// <summary>
		/// targetZidList is required and is read without a null check, so a null array throws a
		/// NullReferenceException at its Length, after action, the key and the array opening have
		/// already been written.
		/// </summary>
		public static void WriteSocial(JsonFragment json, string action, Zid[] targetZidList, Taxonomy taxonomy = null, string actionObject = null,
                int? amount = null, string attribute1 = null, bool? sampleByUser = null, double? sampleRate = null, ClientId? targetClientId = null,
                int? targetGameId = null, Snid? targetSnid = null) {
            json.Put("action", action);

            json.ObjectKey("targetZidList");
            json.ArrayBegin(0);
            for (int i = 0; i < targetZidList.Length; i++)
                json.Write(targetZidList[i].ToString());
            json.ArrayEnd();

            PutIfSet(json, "amount", amount);
            PutIfSet(json, "actionObject", actionObject);
            PutIfSet(json, "attribute1", attribute1);
            PutIfSet(json, "sampleByUser", sampleByUser);
            PutIfSet(json, "sampleRate", sampleRate);
            PutIfSet(json, "targetClientId", targetClientId);
            PutIfSet(json, "targetGameId", targetGameId);
            PutIfSet(json, "targetSnid", targetSnid);
		
		    WriteTaxonomy(json, taxonomy);
		}
		
		/// <summary>
		/// Shared body of WriteGoodsPurchase and WriteGoodsUse. It writes the goods name, type and
		/// subtype, then the optional amounts, values and balances as JSON numbers and the
		/// currencies as text, then the taxonomy. It adds no clientDeviceTs, and neither caller
		/// adds one.
		/// </summary>
		private static void WriteGoods(JsonFragment json, string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype,
                                Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null,
                                string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null,
                                double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null,
                                double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null,
                                double? sampleRate = null){
		    json.Put("goodsName", goodsName);
		    json.Put("goodsType", TrackEnums.StringValue(goodsType));
		    // The key is spelled goodsSubType, with a capital T, and differs from the parameter
		    // name; renaming the parameter must not change the key.
		    json.Put("goodsSubType", TrackEnums.StringValue(goodsSubtype));
		
		    PutIfSet(json, "amount1", amount1);
		    PutIfSet(json, "totalAmount", totalAmount);
		    PutIfSet(json, "currency1", currency1);
		    PutIfSet(json, "currency2", currency2);
		    PutIfSet(json, "currency3", currency3);
		    PutIfSet(json, "currency4", currency4);
		    PutIfSet(json, "currencyFlow", currencyFlow);
		    PutIfSet(json, "sampleRate", sampleRate);
		    PutIfSet(json, "value1", value1);
		    PutIfSet(json, "value2", value2);
		    PutIfSet(json, "value3", value3);
		    PutIfSet(json, "value4", value4);
		
		    PutIfSet(json, "paidAmount", paidAmount);
		    PutIfSet(json, "paidBalance", paidBalance);
		    PutIfSet(json, "freeAmount", freeAmount);
		    PutIfSet(json, "freeBalance", freeBalance);
		
		    WriteTaxonomy(json, taxonomy);
		}
		
		public static void WriteGoodsPurchase(JsonFragment json, string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype,
                                Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null,
                                string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null,
                                double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null,
                                double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null,
                                double? sampleRate = null, string itemCode = null, string imageUrl = null){
		    // Writes the shared goods fields first, then appends the purchase-only itemCode and
		    // image_url keys; image_url is the only key in this class with an underscore.
		    WriteGoods(json, goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, 
                        currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate);

            PutIfSet(json, "itemCode", itemCode);
            PutIfSet(json, "image_url", imageUrl);
		}
		
		public static void WriteGoodsUse(JsonFragment json, string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype,
                                Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null,
                                string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null,
                                double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null,
                                double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null,
                                double? sampleRate = null, string useType = null){
		    // Writes the same shared fields, followed by useType only when it is non-empty.
		    WriteGoods(json, goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, 
                        currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate);

		    PutIfSet(json, "useType", useType);
		
		}
		
		/// <summary>
		/// amount1 and currency1 are required. totalAmount and amount2 to amount4 are int? values
		/// written as numbers through the long? overload, so 0 is kept and only null is dropped.
		/// </summary>
		public static void WriteEconomy(JsonFragment json, int amount1, string currency1, Taxonomy taxonomy = null, string currency2 = null, 
                                string currency3 = null, string currency4 = null, string currencyFlow = null, int? amount2 = null, 
                                int? amount3 = null, int? amount4 = null, int? totalAmount = null){
		 	json.Put("amount1", amount1);
		 	json.Put("currency1", currency1);
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			PutIfSet(json, "totalAmount", totalAmount);
			PutIfSet(json, "currency2", currency2);
			PutIfSet(json, "currency3", currency3);
			PutIfSet(json, "currency4", currency4);
			PutIfSet(json, "currencyFlow", currencyFlow);
			PutIfSet(json, "amount2", amount2);
			PutIfSet(json, "amount3", amount3);
			PutIfSet(json, "amount4", amount4);
		
			WriteTaxonomy(json, taxonomy);
		}
		
		/// <summary>
		/// kingdom and phylum are plain strings here, not a Taxonomy, so only those two ranks can
		/// be set; class, family and genus are never written.
		/// </summary>
		public static void WritePayment(JsonFragment json, int amount1, String currency1, Provider provider, String transId = null,
                                String status = null, String kingdom = null, String phylum = null, int? amount2 = null){
		    json.Put("amount1", amount1);
		    json.Put("currency1", currency1);
		    // provider is turned into text with TrackEnums.StringValue, as the other enum
		    // arguments in this class are.
		    json.Put("provider", TrackEnums.StringValue(provider));
		 	json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			PutIfSet(json, "transId", transId);
			PutIfSet(json, "status", status);
			PutIfSet(json, "kingdom", kingdom);
			PutIfSet(json, "phylum", phylum);
			PutIfSet(json, "amount2", amount2);
		}
		
		/// <summary>
		/// Only userAgent is required. browser, version, os and locale are left out when null or
		/// empty, and no timestamp is added.
		/// </summary>
		public static void WriteUserAgent(JsonFragment json, String userAgent, String browser = null, String version = null,
                            String os = null, String locale = null){
            json.Put("userAgent", userAgent);
        
			PutIfSet(json, "browser", browser);
			PutIfSet(json, "version", version);
			PutIfSet(json, "os", os);
			PutIfSet(json, "locale", locale);
		}
		
		/// <summary>
		/// The zid list is written first, before channel. toZidList is read without a null check,
		/// so a null array throws at its Length after the key and the array opening have been
		/// written.
		/// </summary>
		public static void WriteMessage(JsonFragment json, Zid[] toZidList, string channel, string sendKey = null, string overrideKey1 = null,
                            string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null,
                            DateTime? overrideFromTime = null, int? overrideExternalSendId = null, Taxonomy overrideTaxonomy = null,
                            ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, string status = null){
		    json.ObjectKey("toZidList");
		    json.ArrayBegin(0);
		    for (int i = 0; i < toZidList.Length; i++)
		        json.Write(toZidList[i].ToString());
		    json.ArrayEnd();
		
		    json.Put("channel", channel);
		    json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
		
			PutIfSet(json, "sendKey", sendKey);
			PutIfSet(json, "overrideKey1", overrideKey1);
			PutIfSet(json, "overrideKey2", overrideKey2);
			PutIfSet(json, "overrideKey3", overrideKey3);
			PutIfSet(json, "overrideKey4", overrideKey4);
			PutIfSet(json, "overrideKey5", overrideKey5);
			// Unlike WriteCount, this method does not let overrideFromTime replace clientDeviceTs;
			// it is written as its own timestamp key next to the current device time.
			PutIfSet(json, "overrideFromTime", overrideFromTime);
			PutIfSet(json, "overrideExternalSendId", overrideExternalSendId);
			PutIfSet(json, "overrideToClientId", overrideToClientId);
			PutIfSet(json, "overrideToGameId", overrideToGameId);
			PutIfSet(json, "overrideToSnid", overrideToSnid);
			PutIfSet(json, "status", status);
		
			WriteOverrideTaxonomy(json, overrideTaxonomy);
		}
		
		
		/// <summary>
		/// sendPrimarySnid is written under the key sendPrimarySn, the same key WriteMessageClick
		/// uses. sendPrimaryZid becomes a number parsed from the zid's text because asString is
		/// false.
		/// </summary>
		public static void WriteMessageClickSendKey(JsonFragment json, String sendKey, String clickType1 = null, String clickType2 = null,
                            String clickType3 = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null){
            json.Put("sendKey", sendKey);
            json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());

			PutIfSet(json, "clickType1", clickType1);
			PutIfSet(json, "clickType2", clickType2);
			PutIfSet(json, "clickType3", clickType3);
			PutIfSet(json, "sendPrimarySn", sendPrimarySnid);
			PutIfSet(json, "sendPrimaryZid", sendPrimaryZid);
		}

        /// <summary>
        /// All arguments are optional, so a call with only defaults writes just clientDeviceTs; the
        /// override taxonomy goes last under its override-prefixed keys.
        /// </summary>
        public static void WriteMessageClick(JsonFragment json, String sendKey = null, String overrideChannel = null,
                            String overrideKey1 = null, String overrideKey2 = null, String overrideKey3 = null,
                            String overrideKey4 = null, String overrideKey5 = null, String clickType1 = null,
                            String clickType2 = null, String clickType3 = null, Taxonomy overrideTaxonomy = null,
                            int? overrideExternalSendId = null, Snid? overrideFromSnid = null, Zid? overrideFromZid = null,
                            Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null){
            json.Put("clientDeviceTs", TimeUtil.CurrentTimestamp());
        
			PutIfSet(json, "sendKey", sendKey);
			PutIfSet(json, "overrideChannel", overrideChannel);
			PutIfSet(json, "overrideKey1", overrideKey1);
			PutIfSet(json, "overrideKey2", overrideKey2);
			PutIfSet(json, "overrideKey3", overrideKey3);
			PutIfSet(json, "overrideKey4", overrideKey4);
			PutIfSet(json, "overrideKey5", overrideKey5);
			PutIfSet(json, "clickType1", clickType1);
			PutIfSet(json, "clickType2", clickType2);
			PutIfSet(json, "clickType3", clickType3);
			PutIfSet(json, "overrideExternalSendId", overrideExternalSendId);
			PutIfSet(json, "overrideFromSnid", overrideFromSnid);
			PutIfSet(json, "overrideFromZid", overrideFromZid);
			PutIfSet(json, "sendPrimarySn", sendPrimarySnid);
			PutIfSet(json, "sendPrimaryZid", sendPrimaryZid);
		
			WriteOverrideTaxonomy(json, overrideTaxonomy);
        }
        
        /// <summary>
        /// Flattens a taxonomy into five top-level keys, kingdom to genus. A null taxonomy writes
        /// nothing, and each rank goes through the PutIfSet overload matching its type, so an unset
        /// rank is skipped without affecting the others.
        /// </summary>
        private static void WriteTaxonomy(JsonFragment json, Taxonomy taxonomy) {
		    if(taxonomy != null){
				PutIfSet(json, "kingdom", taxonomy.Kingdom);
				PutIfSet(json, "phylum", taxonomy.Phylum);
				PutIfSet(json, "class", taxonomy.Class);
				PutIfSet(json, "family", taxonomy.Family);
				PutIfSet(json, "genus", taxonomy.Genus);
			}
		}
		
		/// <summary>
		/// Does the same flattening as WriteTaxonomy, but under override-prefixed keys, so its keys
		/// never match WriteTaxonomy's.
		/// </summary>
		private static void WriteOverrideTaxonomy(JsonFragment json, Taxonomy overrideTaxonomy) {
			if(overrideTaxonomy != null){
				PutIfSet(json, "overrideKingdom", overrideTaxonomy.Kingdom);
				PutIfSet(json, "overridePhylum", overrideTaxonomy.Phylum);
				PutIfSet(json, "overrideClass", overrideTaxonomy.Class);
				PutIfSet(json, "overrideFamily", overrideTaxonomy.Family);
				PutIfSet(json, "overrideGenus", overrideTaxonomy.Genus);
			}
		}
		
		/// <summary>
		/// Handles whole numbers; int? arguments land here too through the implicit int? to long?
		/// conversion. Null writes nothing; asString makes the value text, so 35 becomes "35",
		/// otherwise it is a JSON number.
		/// </summary>
		private static void PutIfSet(JsonFragment json, string key, long? value, bool asString = false) {
			if(value != null){
				if(asString)
					json.Put(key, ((long)value).ToString());
				else
					json.Put(key, (long)value);
			}
		}
		
		/// <summary>
		/// Null writes nothing. With asString, the value is the lowercase text "true" or "false",
		/// matching JSON literals, rather than bool.ToString's "True" or "False".
		/// </summary>
		private static void PutIfSet(JsonFragment json, string key, bool? value, bool asString = false) {
			if(value != null){
				if(asString)
					json.Put(key, (bool)value ? "true" : "false");
				else
					json.Put(key, (bool)value);
			}
		}
		
		/// <summary>
		/// Used for the goods amounts and for sampleRate. Null writes nothing, and as called in
		/// this class the value always goes out as a JSON number.
		/// </summary>
		private static void PutIfSet(JsonFragment json, string key, double? value, bool asString = false) {
			if(value != null){
				if(asString)
					json.Put(key, ((double)value).ToString());
				else
					json.Put(key, (double)value);
			}
		}
		
		/// <summary>
		/// Strings are left out when null and also when empty, unlike the required strings that
		/// other methods put directly.
		/// </summary>
		private static void PutIfSet(JsonFragment json, string key, string value) {
			if(!string.IsNullOrEmpty(value))
				json.Put(key, value);
		}
		
		
		/// <summary>
		/// A present value is converted with TimeUtil.DateTimeToTimestamp, the same conversion used
		/// for the WriteCount timestamp override and the session times.
		/// </summary>
		private static void PutIfSet(JsonFragment json, string key, DateTime? value) {
			if(value != null)
				json.Put(key, TimeUtil.DateTimeToTimestamp((DateTime) value));
		   
		}

		/// <summary>
		/// Writes the Snuid as its ToString text; this class has no numeric form for it.
		/// </summary>
		private static void PutIfSet(JsonFragment json, string key, Snuid? value){
		    if(value != null)
		        json.Put(key, ((Snuid) value).ToString());
		}
		
		/// <summary>
		/// Null writes nothing; without asString, the Snid is cast and written as an int.
		/// </summary>
		private static void PutIfSet(JsonFragment json, string key, Snid? value, bool asString = false){
		    if(value != null) {
		        if(asString)
		            json.Put(key, ((int) value).ToString());
		        else
		            json.Put(key, (int) value);
		    }
		}
		
		/// <summary>
		/// With asString, the zid's own text is written. Without it, the text is parsed with
		/// long.Parse, which throws FormatException or OverflowException if the text is not a whole
		/// number that fits in a long.
		/// </summary>
		private static void PutIfSet(JsonFragment json, string key, Zid? value, bool asString = false){
		    if(value != null) {
		        if(asString)
		            json.Put(key, ((Zid) value).ToString());
		        else
		            json.Put(key, long.Parse(value.ToString()));
		    }
		}
		
		/// <summary>
		/// Null writes nothing; without asString, the ClientId is cast and written as an int.
		/// </summary>
		private static void PutIfSet(JsonFragment json, string key, ClientId? value, bool asString = false){
		    if(value != null) {
		        if(asString)
		            json.Put(key, ((int) value).ToString());
		        else
		            json.Put(key, (int) value);
		    }
		}
	}	
}
