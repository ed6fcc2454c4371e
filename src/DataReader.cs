/*
 * Reads named resources out of one packed file under Define.LOCAL_PATH, seeking to the offset and
 * size that ListData.List holds for each name. The static dic_ maps names to list indexes and must
 * be filled by Init before any read. Read blocks until the bytes are in, while ReadAsync starts a
 * read that GetAsync hands back once Reading turns false. Next lets readers be chained into a
 * pool.
 */
using System;
using System.Collections.Generic;

public class DataReader
{
	public DataReader Next;
	private Garrimex.File.Reader reader_;
	private byte[] bytes_;
	
	public DataReader()
	{
		string path = Define.LOCAL_PATH + "/data.bin";
		reader_ = new Garrimex.File.Reader(path);
	}
	
	//!<	リソースの名前とリストのインデックス番号を結ぶキャッシュ
	public static Dictionary<string, int> dic_ = new Dictionary<string, int>();

	~DataReader()
	{
		this.Delete();
	}

	public void Delete()
	{
		if (reader_ != null)
		{
			reader_.Close();
			reader_ = null;
		}
	}

	public byte[] Read(string name)
	{
		// Keys match only if the list stores names in lower case; an unknown name returns null
		// without touching the file.
		name = name.ToLower();

		int key;
		if (dic_.TryGetValue(name, out key))
		{
			reader_.Seek(ListData.List[key].pos);

			uint size = ListData.List[key].size;
			byte[] bytes = new byte[size];
			reader_.Read(bytes, (int)size);

			return bytes;
		}

		return null;
	}

	public void ReadAsync(string name)
	{
		name = name.ToLower();

		int key;
		if (dic_.TryGetValue(name, out key))
		{
			reader_.Seek(ListData.List[key].pos);

			uint size = ListData.List[key].size;
			bytes_ = new byte[size];
			reader_.ReadAsync(bytes_, (int)size);
		}
		else
		{
			bytes_ = null;
		}
	}

	public bool Reading
	{
		get { return reader_.Reading; }
	}

	/// <summary>
	/// Null while reading, when the name was not found, or when the read failed or fell short.
	/// </summary>
	public byte[] GetAsync()
	{
		if (!reader_.Reading && bytes_ != null && reader_.ReadSize == bytes_.Length)
		{
			return bytes_;
		}
		return null;
	}

	//起動時に呼ぶ
	public static void Init()
	{
		for (int i = 0; i < ListData.List.Length; ++i)
		{
			string name = ListData.List[i].name;
			// Names are dropped from the list once cached, so lookups go through dic_ only; a
			// duplicate name makes Add throw, and so does a second Init.
			ListData.List[i].name = null;
			dic_.Add(name, i);
		}
	}

	private uint GetHash(byte[] bytes)
	{
		uint hash = 2166136261;
		// The shifts sum to a multiply by 16777619, wrapping at 32 bits, before each byte is XORed
		// in.
		foreach (var v in bytes) hash = (hash + (hash << 1) + (hash << 4) + (hash << 7) + (hash << 8) + (hash << 24)) ^ v;
		return hash;
	}
}
