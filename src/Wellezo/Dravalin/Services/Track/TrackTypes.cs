namespace Wellezo.Dravalin.Services.Track
{
    public enum PerfMetric
    {
        Api,
        Fps,
        Bandwidth,
        MemUsage,
        Transition,
        Request,
        Load,
        Error,
        Timing
    }

    public enum NumFriendsMetric
    {
        NumNeighbor,
        NumSnFriends,
        NumFriendsWithApp,
        NumNonFriendNeighbors
    }

    public enum Gender
    {
        Unknown,
        Male,
        Female
    }

    public enum Provider
    {
        Android,
        Att,
        FbCredits,
        GameCard,
        GlobalCollect,
        Itunes,
        Offerpal,
        Paymentech,
        PaypalEco,
        Sprint,
        Tmobile
    }

    public enum GoodsType
    {
        Consumable,
        Durable
    }

    public enum GoodsSubtype
    {
        Null,
        Perpetual
    }

    // Why a batched call was given up, as for the core batcher's jobs.
    public enum TrackCallDroppedCause
    {
        QueueSizeExceeded,
        MaxRetriesReached,
        Canceled
    }

    // One queued call of a batched track service.
    public interface ITrackCall
    {
    }

    // The keys that count details go under, by position.
    public static class TrackServiceConstants
    {
        public static readonly string[] StringNames = { "string1", "string2", "string3", "string4", "string5" };
        public static readonly string[] NumberNames = { "number1", "number2", "number3", "number4", "number5" };
    }
}
