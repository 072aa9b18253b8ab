/*
 * A reference-type key and value pair whose Key and Value can both be reassigned.
 */
namespace CalKj.Core.Helpers
{
    public class MutableKeyValuePair<TKey, TValue>
    {
        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }
}
