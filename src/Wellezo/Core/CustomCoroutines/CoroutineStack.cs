/*
 * Captures a chain of nested coroutines, innermost first, and formats it as a text trace with the
 * coroutine it was built for marked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Wellezo.Core.CustomCoroutines
{
    public class CoroutineStack
    {
        public List<CustomCoroutine> Frames { get; private set; }
        private CustomCoroutine coroutine;

        public CoroutineStack(CustomCoroutine coroutine)
        {
            this.coroutine = coroutine;

            Frames = new List<CustomCoroutine>();
            // Follows Child links down to the deepest nested coroutine; with no child, lastChild
            // stays the given coroutine.
            CustomCoroutine child = coroutine.Child;
            CustomCoroutine lastChild = coroutine;
            while (child != null)
            {
                lastChild = child;
                child = child.Child;
            }

            // Walks Parent links back up from that deepest frame, so Frames runs innermost first
            // to outermost last and also includes ancestors above the given coroutine.
            CustomCoroutine parent = lastChild;
            while (parent != null)
            {
                Frames.Add(parent);
                parent = parent.Parent;
            }
        }

        public override string ToString()
        {
            StringBuilder generator = new StringBuilder();
            generator.AppendLine("Coroutine stack trace:");
            foreach (CustomCoroutine enumerator in Frames)
            {
                if (enumerator == coroutine)
                {
                    generator.Append(" **");
                }

                generator.Append("\t").Append(enumerator.ToString());
                generator.Append("\n");
            }

            return generator.ToString();
        }
    }
}
