using System.Collections.Generic;

// Key and value pairs in the order they were added; unlike a dictionary a key may repeat.
public class KVList<K, V> : List<KeyValuePair<K, V>>
{
	public void Add(K key, V value)
	{
		Add(new KeyValuePair<K, V>(key, value));
	}
}
