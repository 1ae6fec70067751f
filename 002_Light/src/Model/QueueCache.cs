using System;

using System.Collections;
using System.Collections.Specialized;

namespace Light.Model
{
	/// <summary>
	/// This cache evicts in insertion order: when it is full, the oldest entries are removed first.
	/// </summary>
	internal class QueueCache : ICache
	{
		private int size;
		private OrderedDictionary contents;
		
		internal QueueCache(int size)
		{
            // Sizes under 10 are raised to 10. For example, new QueueCache(4) holds up to 10
            // items.
            this.size = (size<10) ? 10 : size;
            contents = new OrderedDictionary(this.size);
		}

		/// <summary>
		/// Gets or sets the size the cache.
		/// </summary>
		public int Size
		{
			get { return size; }
            set { 
                // We do not allow size to be instantiated lower than 10
                int newsize = (value<10) ? 10 : value;

                //					 | newsize < size | contents.Count | OP                               |
                //					 |--------------------------------------------------------------------
                // drastic redim     |        +       |       +       |  delete contents.Count - size-1  |
                // !drastic redim    |        +       |       -       |  contents.Size = size            |
                // no redim          |        -       |       +       |  you are fine with it            |
                // no redim          |        -       |       -       |  you are fine with it            |     

                lock(contents){
                if(newsize < size && newsize < contents.Count){
                    // This removes the oldest Count - newsize items. For example, with Count 20
                    // and newsize 12, last is 7 and indices 7 down to 0 are removed, leaving 12.
                    int last = contents.Count - newsize -1;

                        for(int i=last; i>=0; i--)
                            contents.RemoveAt(i);
                }
                size = newsize;
                }
            }
		}

		/// <summary>
		/// Inserts an element of the queue.
		/// </summary>
		/// <param name="key">Element's key.</param>
		/// <param name="item">Element to be added.</param>
		/// <remarks>If the cache is full, it removes half of the keys automatically.</remarks>
		public void Put(string key, object item)
		{
			// Overwriting an existing key still triggers a Clean when the cache is full.
			lock(contents){
			if(contents.Count >= size)
                Clean();
			contents[key] = item;
			}
		}

		/// <summary>
		/// Gets an element of the cache.
		/// </summary>
		/// <param name="key">Element's key</param>
		/// <returns>Element or null if the element does not exist</returns>
		public object Get(string key)
		{
			lock(contents)
			if(contents.Contains(key))
				return contents[key];

			return null;
		}

		/// <summary>
		/// Removes items to get enough empty space in the list.
		/// </summary>
		private void Clean()
		{
			lock(contents){
                if(contents.Count == size){
                    // This removes size/2 + 1 of the oldest entries. For example, with size 10,
                    // indices 5 down to 0 go, so 6 are removed and 4 remain.
                    int last = size/2;
                for(int i=last; i>=0; i--)
                    contents.RemoveAt(i);

                }
            }

		}	


        /// <summary>
        /// This enumerates keys in insertion order, not the cached values.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return contents.Keys.GetEnumerator();
        }
    }	
}
