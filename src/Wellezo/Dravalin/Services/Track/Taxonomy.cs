/*
 * Immutable five-level classification of strings whose fields are set only by the constructor.
 * Every field may be null. ToString, Equals and GetHashCode all treat null fields consistently, so
 * two instances with the same five values compare equal, hash alike and print the same.
 */
using System.Text;

namespace Wellezo.Dravalin.Services.Track
{
    public class Taxonomy
    {
        /// <summary>
        /// Every argument is optional, so new Taxonomy("a") leaves the other four levels null;
        /// clazz becomes Class.
        /// </summary>
        public Taxonomy(string kingdom = null, string phylum = null, string clazz = null, string family = null, string genus = null)
        {
            Kingdom = kingdom;
            Phylum = phylum;
            Class = clazz;
            Family = family;
            Genus = genus;
        }

        public string Kingdom { get; private set; }
        public string Phylum { get; private set; }
        public string Class { get; private set; }
        public string Family { get; private set; }
        public string Genus { get; private set; }

        /// <summary>
        /// Only non-null levels are printed, with a comma before every one after the first: ("a",
        /// null, "c") gives "Kingdom = a, Class = c", and all-null gives an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            if (Kingdom != null)
            {
                builder.Append("Kingdom = ").Append(Kingdom);
            }
            if (Phylum != null)
            {
                builder.Append(builder.Length != 0 ? ", " : string.Empty).Append("Phylum = ").Append(Phylum);
            }
            if (Class != null)
            {
                builder.Append(builder.Length != 0 ? ", " : string.Empty).Append("Class = ").Append(Class);
            }
            if (Family != null)
            {
                builder.Append(builder.Length != 0 ? ", " : string.Empty).Append("Family = ").Append(Family);
            }
            if (Genus != null)
            {
                builder.Append(builder.Length != 0 ? ", " : string.Empty).Append("Genus = ").Append(Genus);
            }
            return builder.ToString();
        }

        public override bool Equals(object obj)
        {
            Taxonomy other = obj as Taxonomy;
            if (other == null)
            {
                return false;
            }
            // Uses string equality by value, where null equals null, so a null level matches only
            // another null level.
            return Kingdom == other.Kingdom
                && Phylum == other.Phylum
                && Class == other.Class
                && Family == other.Family
                && Genus == other.Genus;
        }

        /// <summary>
        /// Each non-null level's hash is rotated by 2 and XORed in; a Taxonomy with all levels null
        /// hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            if (Kingdom != null)
            {
                hash ^= RotateBits(Kingdom.GetHashCode(), 2);
            }
            if (Phylum != null)
            {
                hash ^= RotateBits(Phylum.GetHashCode(), 2);
            }
            if (Class != null)
            {
                hash ^= RotateBits(Class.GetHashCode(), 2);
            }
            if (Family != null)
            {
                hash ^= RotateBits(Family.GetHashCode(), 2);
            }
            if (Genus != null)
            {
                hash ^= RotateBits(Genus.GetHashCode(), 2);
            }
            return hash;
        }

        private int RotateBits(int val, int count)
        {
            // Rotate-left where the mask drops the sign-extended bits: 0x40000000 rotated by 2
            // becomes 0x00000001.
            return (val << count) | ((val >> (32 - count)) & ((1 << count) - 1));
        }
    }
}
