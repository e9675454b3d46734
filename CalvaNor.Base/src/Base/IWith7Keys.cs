/*
 * Adds read-only Key7, completing the seven-key contract that SevenKeyDictionary reads to decide
 * where each stored value goes.
 */
namespace CalvaNor.Base
{
    public interface IWith7Keys<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TKey7> : IWith6Keys<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6>, IWith5Keys<TKey1, TKey2, TKey3, TKey4, TKey5>, IWith4Keys<TKey1, TKey2, TKey3, TKey4>, IWith3Keys<TKey1, TKey2, TKey3>, IWith2Keys<TKey1, TKey2>, IWithKey<TKey1>
    {
        TKey7 Key7{ get; }
    }
}
