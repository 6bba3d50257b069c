/*
 * Value object for an analytics-flow answer, made of a flow string and a sandbox flag. Equality,
 * hashing and text all come from exactly these two properties. Equals and GetHashCode read the
 * same fields, so equal objects hash equally, as dictionary keys need.
 */
using System.Text;

namespace Wellezo.Dravalin.Services.Track
{
    public class AnalyticsFlowResponse
    {
        public string AnalyticsFlow { get; set; }
        public bool IsSandbox { get; set; }

        public override bool Equals(object obj)
        {
            AnalyticsFlowResponse other = obj as AnalyticsFlowResponse;
            if (other == null)
            {
                return false;
            }
            return AnalyticsFlow == other.AnalyticsFlow && IsSandbox == other.IsSandbox;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            if (AnalyticsFlow != null)
            {
                hash ^= RotateBits(AnalyticsFlow.GetHashCode(), 2);
            }
            // Bool hashes to 1 or 0, so with a null flow the hash is 4 for true and 0 for false.
            hash ^= RotateBits(IsSandbox.GetHashCode(), 2);
            return hash;
        }

        private static int RotateBits(int val, int count)
        {
            // Rotates left by count, with the mask dropping the bits sign-extended by the
            // arithmetic right shift: 0x80000001 rotated by 2 gives 0x00000006.
            return (val << count) | ((val >> (32 - count)) & ((1 << count) - 1));
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            if (AnalyticsFlow != null)
            {
                builder.Append("AnalyticsFlow = ").Append(AnalyticsFlow);
            }
            // The flag is always printed, and the comma appears only when a flow was written
            // first, as in "AnalyticsFlow = x, IsSandbox = True".
            builder.Append(builder.Length != 0 ? ", " : string.Empty).Append("IsSandbox = ").Append(IsSandbox);
            return builder.ToString();
        }
    }
}
