/*
 * Adds read-only Key5 and inherits Key1 to Key4 from the narrower interfaces.
 */
namespace CalvaNor.Base
{
    public interface IWith5Keys<TKey1, TKey2, TKey3, TKey4, TKey5> : IWith4Keys<TKey1, TKey2, TKey3, TKey4>, IWith3Keys<TKey1, TKey2, TKey3>, IWith2Keys<TKey1, TKey2>, IWithKey<TKey1>
    {
        TKey5 Key5{ get; }
    }
}
