/*
 * Adds read-only Key6; restating every narrower interface in the base list changes no members.
 */
namespace CalvaNor.Base
{
    public interface IWith6Keys<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6> : IWith5Keys<TKey1, TKey2, TKey3, TKey4, TKey5>, IWith4Keys<TKey1, TKey2, TKey3, TKey4>, IWith3Keys<TKey1, TKey2, TKey3>, IWith2Keys<TKey1, TKey2>, IWithKey<TKey1>
    {
        TKey6 Key6{ get; }
    }
}
