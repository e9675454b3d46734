/*
 * Root of the key chain, exposing one read-only key, Key1.
 */
namespace CalvaNor.Base
{
    public interface IWithKey<TKey>
    {
        TKey Key1{ get; }
    }
}
