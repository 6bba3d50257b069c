using System;

namespace Wellezo.Payments.IAP
{
    public class InAppPurchaseSettings
    {
        public InAppPurchaseSettings(string wellezoAppId, bool logBatchMode = true, int logBatchSize = 10, TimeSpan? logFlushTimer = null)
        {
            WellezoAppId = wellezoAppId;
            LogBatchMode = logBatchMode;
            LogBatchSize = logBatchSize;
            LogFlushTimer = logFlushTimer ?? TimeSpan.FromSeconds(60);
        }

        public string WellezoAppId { get; private set; }

        // With batch mode on, log entries are sent once more than LogBatchSize wait or
        // LogFlushTimer has passed since the last send; otherwise each is sent at once.
        public bool LogBatchMode { get; private set; }
        public int LogBatchSize { get; private set; }
        public TimeSpan LogFlushTimer { get; private set; }
    }
}
