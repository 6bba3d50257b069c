/*
 * Holds the value types and exceptions shared by the service classes. Zid, Pid and Snuid each wrap
 * one string and compare by it, which lets the services use them as dictionary keys. PidInfo and
 * ZidInfo pair an Snid with one of those ids, as the lookup results return them. Two exception
 * types carry connection and service failures. DataObject is a deprecated base class with
 * bit-rotation and equality helpers.
 */
namespace Wellezo.Dravalin.Services.Common
{
  using System;
  using System.Collections.Generic;
  using Wellezo.Core.Net;
  using Wellezo.Core.Util;


  // Exception thrown from the DRAVALIN when trying to perform an action on the service but can't connect.
  public class ConnectException : Exception
  {
    /// <summary>
    /// The message is built from all three parts. For example, code 0 and msg "timeout" give
    /// "Failed to connect to server: &lt;error&gt;, error code: 0, message: timeout".
    /// </summary>
    public ConnectException(WebError error, string msg, int errorCode)
    : base("Failed to connect to server: " + error + ", error code: " + errorCode + ", message: " + msg)
    {
    }
  }

  public class ServiceException : Exception
  {
    /// <summary>
    /// The combined text goes to Message, while category and msg are also kept apart so callers can
    /// test ErrorCategory without parsing. ResponseHeaders stays null when no headers are given.
    /// </summary>
    public ServiceException(
        string category,
        string msg,
        Dictionary<string, string> responseHeaders = null)
    : base("Service error: " + category + " - " + msg)
    {
      this.ServiceMessage = msg;
      this.ErrorCategory = category;
      this.ResponseHeaders = responseHeaders;
    }

    public string ServiceMessage { get; private set; }

    public string ErrorCategory { get; private set; }

    public Dictionary<string, string> ResponseHeaders { get; private set; }
  }

  // Globally unique id (wellezo only): zid
  public struct Zid
  {
    /// <summary>
    /// Null in default(Zid), which ToString shows as "not set".
    /// </summary>
    private string zid;

    public Zid(string zid)
    {
      this.zid = zid;
    }

    public override string ToString()
    {
      return this.zid ?? "not set";
    }

    public override int GetHashCode()
    {
      return this.zid.GetHashCode();
    }

    public override bool Equals(object o)
    {
      // String == compares by ordinal value, so Zid("a") equals Zid("a"), and two default
      // instances are equal.
      return o != null && o is Zid && ((Zid)o).zid == zid;
    }

    public static bool operator ==(Zid o1, Zid o2)
    {
      return o1.Equals(o2);
    }

    public static bool operator !=(Zid o1, Zid o2)
    {
      return !o1.Equals(o2);
    }
  }

  // Per-game globally unique id: pid - zid
  public struct Pid
  {
    private string pid;

    public Pid(string pid)
    {
      this.pid = pid;
    }

    /// <summary>
    /// Only rewraps the same string; nothing is looked up. Pid("a").ToZid() == Zid("a").
    /// </summary>
    public Zid ToZid()
    {
      return new Zid(this.pid);
    }

    public static Pid FromZid(Zid zid)
    {
      // Goes through ToString, so a default Zid becomes Pid("not set") rather than a default Pid.
      return new Pid(zid.ToString());
    }

    public override string ToString()
    {
      return this.pid ?? "not set";
    }

    public override int GetHashCode()
    {
      return this.pid.GetHashCode();
    }

    public override bool Equals(object o)
    {
      return o != null && o is Pid && ((Pid)o).pid == pid;
    }

    public static bool operator ==(Pid o1, Pid o2)
    {
      return o1.Equals(o2);
    }

    public static bool operator !=(Pid o1, Pid o2)
    {
      return !o1.Equals(o2);
    }
  }

  // Per-game, per-network unique id: snuid - snid
  public struct Snuid
  {
    private string snuid;

    public Snuid(string snuid)
    {
      this.snuid = snuid;
    }

    public override string ToString()
    {
      return this.snuid ?? "not set";
    }

    public override int GetHashCode()
    {
      return this.snuid.GetHashCode();
    }

    public override bool Equals(object o)
    {
      return o != null && o is Snuid && ((Snuid)o).snuid == snuid;
    }

    public static bool operator ==(Snuid o1, Snuid o2)
    {
      return o1.Equals(o2);
    }

    public static bool operator !=(Snuid o1, Snuid o2)
    {
      return !o1.Equals(o2);
    }
  }

  /// <summary>
  /// Built by GetPidsForPrimaryZids as the value for each zid. ZidInfo is the counterpart built by
  /// GetPrimaryZidsForPids.
  /// </summary>
  public struct PidInfo
  {
    public readonly Snid Snid;
    public readonly Pid PlayerId;

    public PidInfo(Snid snid, Pid pid)
    {
      this.Snid = snid;
      this.PlayerId = pid;
    }

    public override string ToString()
    {
      return "snid = " + this.Snid + ", pid = " + this.PlayerId;
    }
  }

  public struct ZidInfo
  {
    public readonly Snid Snid;
    public readonly Zid Zid;

    public ZidInfo(Snid snid, Zid zid)
    {
      this.Snid = snid;
      this.Zid = zid;
    }

    public override string ToString()
    {
      return "snid = " + this.Snid + ", zid = " + this.Zid;
    }
  }

  [Obsolete("This class is deprecated. Do not use.")]
  public abstract class DataObject
  {
    protected DataObject()
    {
    }

    /// <summary>
    /// Rotates left by count. The bits shifted out at the top are brought down by &gt;&gt;, and the
    /// mask clears the sign-extended bits that &gt;&gt; leaves on an int. Example:
    /// RotateBits(unchecked((int)0x80000001), 1) gives 0x2 | 0x1 = 3.
    /// </summary>
    protected int RotateBits(int val, int count)
    {
      return ((val << count) | ((val >> (32 - count) & ((1 << count) - 1))));
    }

    /// <summary>
    /// Counts both sequences first, so different lengths return false before any element is
    /// compared. It then resets both enumerators and compares pairwise with a's Equals, or with
    /// compare when one is given. [1,2] vs [1,2,3] returns false on the count.
    /// </summary>
    protected bool SequenceEqual<T>(IEnumerable<T> a, IEnumerable<T> b, Func<T, T, bool> compare = null)
    {
      var aEnum = a.GetEnumerator();
      int countA = 0;

      var bEnum = b.GetEnumerator();
      int countB = 0;

      while (aEnum.MoveNext())
      {
        countA++;
      }

      while (bEnum.MoveNext())
      {
        countB++;
      }

      if (countA != countB)
      {
        return false;
      }

      aEnum.Reset();
      bEnum.Reset();

      while (aEnum.MoveNext() && bEnum.MoveNext())
      {
        if (compare == null)
        {
          if (!aEnum.Current.Equals(bEnum.Current))
          {
            return false;
          }
        }
        else if (!compare(aEnum.Current, bEnum.Current))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Checks reference equality and then null. Equal counts plus every key of a being found in b
    /// means the key sets match, so the values are then compared with the default comparer.
    /// </summary>
    protected bool DictionaryEqual<TKey, TValue>(Dictionary<TKey, TValue> a, Dictionary<TKey, TValue> b)
    {
      if (a == b)
      {
        return true;
      }
      if (a == null || b == null)
      {
        return false;
      }
      if (a.Count != b.Count)
      {
        return false;
      }

      var c = EqualityComparer<TValue>.Default;

      foreach (var kvp in a)
      {
        TValue value;
        if (!b.TryGetValue(kvp.Key, out value))
        {
          return false;
        }

        if (!c.Equals(kvp.Value, value))
        {
          return false;
        }
      }

      return true;
    }
  }
}
