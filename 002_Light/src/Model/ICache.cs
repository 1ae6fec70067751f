/*
 * Keyed object cache contract with adjustable capacity, enumerable as whole.
 */
using System;
using System.Collections;

namespace Light.Model
{
    public interface ICache : IEnumerable
    {
        void Put(string key, Object item);

        Object Get(string key);

        int Size { get; set; }
    }

}
