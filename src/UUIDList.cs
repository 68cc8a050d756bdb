/*
 * Keeps a list of UUID strings so duplicate SaveStateID values can be caught. MainList loads one
 * shared asset from Resources/Data/UUIDList on first use and caches it.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(menuName = "Meta Data/UUID List")]
public class UUIDList : ScriptableObject {
	[ReadOnly,InfoBox("DON'T FUCKING TOUCH THIS",EInfoBoxType.Warning)]
	public List<string> AllUuids = new List<string>();
	private static UUIDList _instance;
	public static UUIDList MainList
	{
		get
		{
			// Unity's Object bool test also counts a destroyed asset as missing, which triggers a
			// reload.
			if(!(_instance))
			{
				_instance = Resources.Load("Data/UUIDList") as UUIDList;
			}
			return _instance;
		}
	}

	public bool TryRegister(SaveStateID id)
	{
		// A duplicate is only flagged on the id; it is not added, and the global counter does not
		// change.
		if(AllUuids.Contains(id.UUID))
		{
			id.isDuplicate = true;
			id.willDirty = true;

			return false;
		}

		AllUuids.Add(id.UUID);
		SaveStateID.totalUUIDsRegistered ++;

		return true;
	}
	public void TryUnregister(SaveStateID id)
	{
		if(AllUuids.Contains(id.UUID))
		{
			// List.Remove drops only the first match.
			AllUuids.Remove(id.UUID);
		}
	}
}
