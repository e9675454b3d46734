/*
 * Adds read-only Key4 on top of the three-key chain.
 */
namespace CalvaNor.Base
{
    public interface IWith4Keys<TKey1, TKey2, TKey3, TKey4> : IWith3Keys<TKey1, TKey2, TKey3>, IWith2Keys<TKey1, TKey2>, IWithKey<TKey1>
    {
        TKey4 Key4{ get; }
    }
}
