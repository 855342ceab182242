/*
 * Thin wrappers over the save library for key-based saving and loading, under a per-product folder
 * in the user's application data. There are also helpers to create folders and to wipe that
 * folder.
 */
using System;
using System.IO;
using UnityEngine;

namespace AlraDor.Independent
{
	public static class GenericSaveSystem
	{
		public static void Save<T>(T data, string key, string path)
		{
			ES3.Save(key, data, path);
		}

		public static T Load<T>(string key, string path)
		{
			// A missing key yields default(T), for example null or 0, instead of an exception.
			if (ES3.KeyExists(key, path)) {
				return ES3.Load<T>(key, path);
			}

			return default(T);
		}
		
		public static void LoadInto<T> (string key, string path, T obj) where T : class 
		{
			if (ES3.KeyExists(key, path)) {
				ES3.LoadInto(key, path, obj);
			}
		}

		public static string GetPath(string path)
		{
			
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AlraDor", Application.productName, path);
		}

		public static bool CheckIfDirectoryExists(string fullPath, string directoryPath, bool createIfNotExisting = false)
		{
			// Existence is tested on fullPath while creation targets directoryPath; when
			// createIfNotExisting is set, the result is always true.
			bool directoryExists = ES3.FileExists(fullPath);

			if (!createIfNotExisting) return directoryExists;
			
			if (directoryExists) return true;
					
			Directory.CreateDirectory(directoryPath);
			
			return true;
		}

		public static void DeleteEverything()
		{
			string path = GetPath("");
			
			// Both lists are read before anything is deleted; directory failures are logged, while
			// file failures are ignored.
			string[] files = Directory.GetFiles(path);

			string[] directories = Directory.GetDirectories(path);
		
			foreach (string directory in directories)
			{
				try
				{
					Directory.Delete(directory, true);
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
			
			foreach (string file in files)
			{
				try
				{
					File.Delete(file);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
