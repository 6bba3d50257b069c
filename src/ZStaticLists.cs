using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Lists shared by the whole game for as long as it runs: the managed texture cache (by name, the
// name of each texture, and the textures in load order).
public class ZStaticLists
{
	private static ZStaticLists ms_Instance;

	public Hashtable ms_oManagedTextures = new Hashtable();
	public Hashtable ms_oManagedTextureToName = new Hashtable();
	public List<Texture> ms_oManagedTexturesList = new List<Texture>();

	public static ZStaticLists instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = new ZStaticLists();
			}
			return ms_Instance;
		}
	}
}
