/*
 * Holds a mutable value and records whether it was ever assigned, so a default value differs from
 * unset.
 */
namespace Wellezo.Core.Util
{

    public class Ref<T>
    {
        private T _value;
        public Ref()
        {
            IsSet = false;
        }

        public bool IsSet { get; private set; }

        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                IsSet = true;
            }
        }
    }
}
