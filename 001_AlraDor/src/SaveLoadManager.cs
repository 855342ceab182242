/*
 * Stores objects as JsonUtility JSON strings in PlayerPrefs under a key; loading returns null when
 * the key is missing or holds an empty string.
 */
using UnityEngine;

public static class SaveLoadManager
{
	public static void DeleteData(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public static void SaveData<T>(string key, T data)
	{
		var json = JsonUtility.ToJson(data);
		PlayerPrefs.SetString(key, json);
	}

	public static T LoadData<T>(string key) where T : class
	{
		if (PlayerPrefs.HasKey(key) == false)
		{
			return null;
		}
		var json = PlayerPrefs.GetString(key);
		if (json == string.Empty || json == null)
		{
			return null;
		}
		return JsonUtility.FromJson<T>(json);
	}
}
