using System;
using System.Collections.Generic;
using UnityEngine;

// Counts the users of a material whose main texture is loaded on demand: the first Load gives it
// the loader's texture, and the last Unload hands the texture to the unloader and clears it.
public static class ManagedMaterial
{
	private static readonly Dictionary<Material, int> ms_Users = new Dictionary<Material, int>();

	public static void Load(Material material, Func<Texture> loader)
	{
		if (material == null)
		{
			return;
		}
		int nUsers;
		ms_Users.TryGetValue(material, out nUsers);
		if (nUsers == 0 && loader != null)
		{
			material.mainTexture = loader();
		}
		ms_Users[material] = nUsers + 1;
	}

	public static void Unload(Material material, Action<Texture> unloader)
	{
		int nUsers;
		if (material == null || !ms_Users.TryGetValue(material, out nUsers))
		{
			return;
		}
		if (nUsers > 1)
		{
			ms_Users[material] = nUsers - 1;
			return;
		}
		ms_Users.Remove(material);
		Texture texture = material.mainTexture;
		material.mainTexture = null;
		if (texture != null && unloader != null)
		{
			unloader(texture);
		}
	}
}
