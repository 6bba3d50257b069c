/*
 * Extension methods that turn tracking enums into the lowercase, underscore-separated strings sent
 * with events. Each overload is a plain switch, chosen by the argument's static enum type and
 * called as value.StringValue(). None of them throws: any value with no case, such as an integer
 * cast to the enum, gives string.Empty.
 */
namespace Wellezo.Dravalin.Services.Track
{
    public static class TrackEnums
    {
        /// <summary>
        /// Gender maps to "male", "female" or "unknown", and any other value maps to an empty
        /// string.
        /// </summary>
        public static string StringValue(this Gender gender)
        {
            switch (gender)
            {
                case Gender.Male:
                    return "male";
                case Gender.Female:
                    return "female";
                case Gender.Unknown:
                    return "unknown";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Friend-count metrics map to snake_case names; for example, NumFriendsWithApp gives
        /// "num_friends_with_app".
        /// </summary>
        public static string StringValue(this NumFriendsMetric metric)
        {
            switch (metric)
            {
                case NumFriendsMetric.NumNeighbor:
                    return "num_neighbor";
                case NumFriendsMetric.NumSnFriends:
                    return "num_sn_friends";
                case NumFriendsMetric.NumFriendsWithApp:
                    return "num_friends_with_app";
                case NumFriendsMetric.NumNonFriendNeighbors:
                    return "num_non_friend_neighbors";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Nine performance metric values each map to one lowercase word or phrase, such as
        /// MemUsage to "mem_usage".
        /// </summary>
        public static string StringValue(this PerfMetric metric)
        {
            switch (metric)
            {
                case PerfMetric.Api:
                    return "api";
                case PerfMetric.Fps:
                    return "fps";
                case PerfMetric.Bandwidth:
                    return "bandwidth";
                case PerfMetric.MemUsage:
                    return "mem_usage";
                case PerfMetric.Transition:
                    return "transition";
                case PerfMetric.Request:
                    return "request";
                case PerfMetric.Load:
                    return "load";
                case PerfMetric.Error:
                    return "error";
                case PerfMetric.Timing:
                    return "timing";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Payment providers map to lowercase ids, multi-word names joined by underscores, such as
        /// PaypalEco to "paypal_eco".
        /// </summary>
        public static string StringValue(this Provider provider)
        {
            switch (provider)
            {
                case Provider.Android:
                    return "android";
                case Provider.Att:
                    return "att";
                case Provider.FbCredits:
                    return "fb_credits";
                case Provider.GameCard:
                    return "game_card";
                case Provider.GlobalCollect:
                    return "global_collect";
                case Provider.Itunes:
                    return "itunes";
                case Provider.Offerpal:
                    return "offerpal";
                case Provider.Paymentech:
                    return "paymentech";
                case Provider.PaypalEco:
                    return "paypal_eco";
                case Provider.Sprint:
                    return "sprint";
                case Provider.Tmobile:
                    return "tmobile";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only Consumable and Durable have strings here; any other value gives an empty string.
        /// </summary>
        public static string StringValue(this GoodsType goodsType)
        {
            switch (goodsType)
            {
                case GoodsType.Consumable:
                    return "consumable";
                case GoodsType.Durable:
                    return "durable";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// GoodsSubtype.Null maps to the literal text "null", not to a null reference.
        /// </summary>
        public static string StringValue(this GoodsSubtype goodsSubtype)
        {
            switch (goodsSubtype)
            {
                case GoodsSubtype.Null:
                    return "null";
                case GoodsSubtype.Perpetual:
                    return "perpetual";
                default:
                    return string.Empty;
            }
        }
    }
}
