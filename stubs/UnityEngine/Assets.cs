// Stand-in for Unity's asset bundles and loaded assets (DESIGN): a bundle is a ZIP archive, one
// entry per asset named by its asset path. Data entries load as TextAsset, .png as Texture2D or
// Sprite with the PNG's size, other art as a blank Sprite, .prefab as a blank placeholder
// GameObject, sound as an AudioClip. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundle : Object
	{
		static readonly string[] DataExt = { ".txt", ".bytes", ".tsv", ".csv", ".xml", ".json", ".bin" };
		static readonly string[] SoundExt = { ".wav", ".ogg", ".mp3" };
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			try
			{
				var bundle = new AssetBundle();
				using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						var ms = new MemoryStream();
						using (Stream s = e.Open()) s.CopyTo(ms);
						bundle.entries[e.FullName] = ms.ToArray();
					}
				return bundle;
			}
			catch (InvalidDataException)
			{
				Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
				return null;
			}
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			// Completes at once, with isDone already true on return, unlike Unity, where an async
			// bundle load finishes on a later frame.
			return new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary), isDone = true };
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundle bundle = File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null;
			if (bundle == null) Debug.LogError("Unable to open archive file: " + path);
			return new AssetBundleCreateRequest { assetBundle = bundle, isDone = true };
		}

		public string[] GetAllAssetNames() { return entries.Keys.Select(k => k.ToLowerInvariant()).ToArray(); }

		/// <summary>An asset is named by its path or, as in Unity, by its file name without extension.</summary>
		string Resolve(string name)
		{
			if (entries.ContainsKey(name)) return entries.Keys.First(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
			return entries.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase));
		}

		public bool Contains(string name) { return Resolve(name) != null; }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			string key = Resolve(name);
			if (key == null) return null;
			// Each call builds a new object, unlike Unity, which hands back the same loaded asset
			// when it is loaded again.
			Object asset = Create(key, entries[key], type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			return new AssetBundleRequest { asset = LoadAsset(name, type), isDone = true };
		}

		/// <summary>
		/// Ignores unloadAllLoadedObjects and only marks the bundle destroyed; in Unity, true also
		/// destroys the assets loaded from it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }

		static Object Create(string key, byte[] data, Type type)
		{
			string ext = Path.GetExtension(key).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(key);
			if (ext == ".prefab")
			{
				GameObject go = GameObject.CreateAsset(name);
				Engine.BuildPrefab(key.Substring(0, key.Length - ext.Length), go);
				return go;
			}
			if (SoundExt.Contains(ext)) return new AudioClip { name = name, length = WavLength(data) };
			if (ext == ".png" && data.Length >= 24)
			{
				int w = BigEndian(data, 16), h = BigEndian(data, 20);
				var tex = new Texture2D(w, h) { name = name };
				if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Object)) return tex;
				return new Sprite { name = name, texture = tex, rect = new Rect(0, 0, w, h) };
			}
			if (DataExt.Contains(ext)) return new TextAsset { name = name, bytes = data };
			return new Sprite { name = name, texture = new Texture2D(0, 0) { name = name } };
		}

		static int BigEndian(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

		/// <summary>Seconds of a PCM WAV: data chunk size over the byte rate.</summary>
		static float WavLength(byte[] d)
		{
			int byteRate = 0;
			for (int i = 12; i + 8 <= d.Length;)
			{
				string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
				int size = BitConverter.ToInt32(d, i + 4);
				if (id == "fmt ") byteRate = BitConverter.ToInt32(d, i + 16);
				else if (id == "data" && byteRate > 0) return (float)size / byteRate;
				i += 8 + size;
			}
			return 0f;
		}
	}
}
