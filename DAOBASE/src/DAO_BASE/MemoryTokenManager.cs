/*
 * Each instance holds its own dictionary. Its key is "<tokenName>_<cf>", e.g. "auth_X" for token
 * "auth" and cf "X", and its value pairs the token with its expiry time.
 */
using log4net;
using Millennium.Millewin.Contract;
using System;
using System.Collections.Generic;

namespace DAO_BASE
{
    /// <summary>
    /// An in-memory token cache keyed by name and cf. It is not thread-safe; a token is no longer
    /// returned once its Expires has passed.
    /// </summary>
    public class MemoryTokenManager : ITokenManager
    {

        Dictionary<string, KeyValuePair<object, DateTime>> tokensMap = new Dictionary<string, KeyValuePair<object, DateTime>>();

        /// <summary>
        /// A missing or expired entry gives default(T), which is null for reference types; an
        /// expired entry stays in the map. A stored object that is not a T throws
        /// InvalidCastException.
        /// </summary>
        public T GetToken<T>(string tokenName, string cf)
        {
            T ret = default(T);
            string key = tokenName + "_" + cf;
            if (tokensMap.ContainsKey(key) && tokensMap[key].Value > DateTime.Now)
            {
                ret = (T)tokensMap[key].Key;
            }
            return ret;
        }

        /// <summary>
        /// Replaces any entry under the same key, so the latest token and expiry win. Always
        /// returns true.
        /// </summary>
        public bool PutToken<T>(T token, string tokenName, string cf, System.DateTime Expires)
        {
            string key = tokenName + "_" + cf;
            if (tokensMap.ContainsKey(key))
            {
                tokensMap.Remove(key);
            }
            tokensMap.Add(key, new KeyValuePair<object, DateTime>(token, Expires));
            return true;
        }

        /// <summary>
        /// Returns true when the key is absent, so removing twice is not an error.
        /// </summary>
        public bool RemoveToken(string tokenName, string cf)
        {
            string key = tokenName + "_" + cf;
            if (!tokensMap.ContainsKey(key))
            {
                return true;
            }

            return tokensMap.Remove(key);
        }


    }
}
