/*
 * Buffers log entries in memory and posts them together in one JSON request to the log endpoint
 * for the configured app. Initialize must run first to create the single static instance, and
 * until then Debug, Info, Warn, Error and Fatal drop their data without notice. Each of those
 * starts a Log coroutine that tags the entry with its level, appends it and decides whether to
 * flush. FlushInternal then snapshots and clears the buffer before it sends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Wellezo.Core.CustomCoroutines;
using Wellezo.Core.Net;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Payments.IAP
{
  /// <summary>
  /// Service to cache the logs and send off as a bulk
  /// </summary>
  internal class LogService
  {
    private const string logResource = "/log/v1/app/{0}/levels";

    /// <summary>
    /// These strings become the "level" value of each entry, and Log compares against ERROR and
    /// FATAL to force an immediate flush.
    /// </summary>
    private const string DEBUG = "debug";
    private const string INFO = "info";
    private const string WARN = "warn";
    private const string ERROR = "error";
    private const string FATAL = "fatal";

    private IServiceClient serviceClient;
    private InAppPurchaseSettings settings;
    private string wellezoAppId;
    private List<Dictionary<string, object>> dataList;
    private DateTime lastFlushTime;

    private Coroutines coroutines;

    private static LogService logService;

    private LogService(IServiceClient serviceClient, Coroutines coroutines, InAppPurchaseSettings settings)
    {
      this.serviceClient = serviceClient;
      this.settings = settings;
      dataList = new List<Dictionary<string, object>>();
      lastFlushTime = DateTime.Now;
      this.coroutines = coroutines;
    }

    /// <summary>
    /// Initialize the LogService
    /// </summary>
    /// <param name="serviceClient">Service client</param>
    /// <param name="coroutines">Coroutines instance</param>
    /// <param name="settings">In-App purchase settings instance</param>
    public static void Initialize(IServiceClient serviceClient, Coroutines coroutines, InAppPurchaseSettings settings)
    {
      // Calling this again replaces the instance, which starts with an empty buffer and a fresh
      // flush time.
      logService = new LogService(serviceClient, coroutines, settings);
    }

    private IEnumerator Log(string level, Dictionary<string, object> data)
    {
      // This writes into the caller's own dictionary.
      data["level"] = level;

      dataList.Add(data);
      TimeSpan lastFlushInterval = DateTime.Now.Subtract(lastFlushTime);

      // A flush happens when any one of these holds: the level is error or fatal, batching is off,
      // the buffer is bigger than LogBatchSize, or more time than LogFlushTimer has passed since
      // the last flush. With a batch size of 10, the eleventh entry triggers the flush. Otherwise
      // the entry waits for a later call.
      if (ERROR == level || FATAL == level || !settings.LogBatchMode || dataList.Count > settings.LogBatchSize ||
          lastFlushInterval.CompareTo(settings.LogFlushTimer) > 0)
      {
        yield return FlushAll();
      }
    }
    public static void Debug(Dictionary<string, object> data)
    {
      if (IsInitialized())
      {
        logService.coroutines.Begin(logService.Log(DEBUG, data));
      }
    }

    public static void Info(Dictionary<string, object> data)
    {
      if (IsInitialized())
      {
        logService.coroutines.Begin(logService.Log(INFO, data));
      }
    }

    public static void Warn(Dictionary<string, object> data)
    {
      if (IsInitialized())
      {
        logService.coroutines.Begin(logService.Log(WARN, data));
      }
    }

    public static void Error(Dictionary<string, object> data)
    {
      if (IsInitialized())
      {
        logService.coroutines.Begin(logService.Log(ERROR, data));
      }
    }

    public static void Fatal(Dictionary<string, object> data)
    {
      if (IsInitialized())
      {
        logService.coroutines.Begin(logService.Log(FATAL, data));
      }
    }

    private static bool IsInitialized()
    {
      if (logService == null)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Flush all the logs in cache
    /// </summary>
    /// <returns>Coroutine enumerator.</returns>
    public static IEnumerator FlushAll()
    {
      // Unlike the level methods, this does not check IsInitialized, so Initialize must have run
      // before it is called.
      yield return logService.FlushInternal();
    }

    private IEnumerator FlushInternal()
    {
      Dictionary<string, object> request = new Dictionary<string, object>();
      // The buffer is copied before it is cleared, so the request keeps its entries while new ones
      // are added during the send.
      request["data"] = new List<Dictionary<string, object>>(dataList);
      dataList.Clear();
      // The flush time resets before the request goes out, so the timer counts from the send
      // whether or not it succeeds.
      lastFlushTime = DateTime.Now;

      // The resource path is formatted with settings.WellezoAppId; the wellezoAppId field is not
      // used.
      yield return serviceClient.RequestJson(string.Format(logResource, settings.WellezoAppId), WebMethod.Post, request);
    }
  }
}
