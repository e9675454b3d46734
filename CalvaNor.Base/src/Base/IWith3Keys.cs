/*
 * Adds a read-only Key3 to the two-key contract.
 */
namespace CalvaNor.Base
{
    public interface IWith3Keys<TKey1, TKey2, TKey3> : IWith2Keys<TKey1, TKey2>, IWithKey<TKey1>
    {
        TKey3 Key3{ get; }
    }
}
