/*
 * Extends IWithKey with a second read-only key, Key2.
 */
namespace CalvaNor.Base
{
    public interface IWith2Keys<TKey1, TKey2> : IWithKey<TKey1>
    {
        TKey2 Key2{ get; }
    }
}
