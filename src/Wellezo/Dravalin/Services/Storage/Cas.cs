/*
 * Immutable string token compared by ordinal string equality; the storage service returns it from
 * creates, saves and reads and accepts it optionally on SaveBlob and DeleteBlob.
 */
namespace Wellezo.Dravalin.Services.Storage
{
#pragma warning disable 0660 // type defines operator == or operator != but does not override Object.Equals(object o)
#pragma warning disable 0661 // type defines operator == or operator != but does not override Object.GetHashCode()
	public struct Cas
	{
		private string cas;

		public Cas(string cas)
		{
			this.cas = cas;
		}

		public override string ToString()
		{
			return this.cas;
		}

		public override bool Equals(object obj)
		{
			return obj != null && obj is Cas && ((Cas)obj).cas == this.cas;
		}

		public override int GetHashCode()
		{
			return this.cas.GetHashCode();
		}

     	/// <summary>
     	/// Both operators go through Equals, which boxes the other operand; two default values,
     	/// each holding null, compare equal.
     	/// </summary>
     	public static bool operator ==(Cas o1, Cas o2)
		{
			return o1.Equals(o2);
		}

		public static bool operator !=(Cas o1, Cas o2)
		{
			return !o1.Equals(o2);
		}
	}
#pragma warning restore 0660
#pragma warning restore 0661
}
