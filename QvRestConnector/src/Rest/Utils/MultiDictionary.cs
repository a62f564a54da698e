using System.Collections.Generic;

namespace Garvovex.Connectors.Rest.Utils
{
    /// <summary>
    /// Values under two keys.
    /// </summary>
    public class MultiDictionary<TKey1, TKey2, TValue> : Dictionary<TKey1, Dictionary<TKey2, TValue>>
    {
    }
}
