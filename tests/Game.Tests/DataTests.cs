/*
 * Checks the save-data layer on disk under the fixture's persistent-data folder. It covers Binary
 * and XML object saves with and without encryption, and Binary's raw byte saves with a trailing
 * header. It also covers the Garrimex file helpers, the streaming reader and writer, and
 * little-endian int packing. Each case uses its own relative key or file name, so no case reads
 * another's output.
 */
using System;
using System.IO;
using BraraVo.Data;
using UnityEngine;
using Xunit;

[Serializable]
public class SaveSample
{
	public int Chapter;
	public string Title;
	public int[] Flags;
}

[Collection("Game")]
public class DataTests
{
	readonly GameFixture fx;
	public DataTests(GameFixture fx) { this.fx = fx; GameFixture.Quiet(); }

	/// <summary>
	/// The sample mixes an int, a non-ASCII string and an int array, so a round trip covers each
	/// kind.
	/// </summary>
	static SaveSample Sample() { return new SaveSample { Chapter = 3, Title = "第三章", Flags = new[] { 1, 0, 7 } }; }

	static void AssertSample(SaveSample s)
	{
		Assert.Equal(3, s.Chapter);
		Assert.Equal("第三章", s.Title);
		Assert.Equal(new[] { 1, 0, 7 }, s.Flags);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BinarySaveObjectRoundTripsUnderPersistentDataPath(bool crypto)
	{
		var bin = new Binary(crypto);
		// Keys carry no extension; the test expects Binary to add .dat under the persistent-data
		// path. The crypto flag in the key keeps the two cases in separate files.
		bin.SaveObject("test/object" + crypto, Sample());
		Assert.True(File.Exists(Path.Combine(fx.DataPath, "test", "object" + crypto + ".dat")));
		AssertSample(bin.LoadObject<SaveSample>("test/object" + crypto));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ObjectToBinaryRoundTrips(bool crypto)
	{
		var bin = new Binary();
		byte[] bytes = bin.ObjectToBinary(Sample(), crypto);
		// the serialized object alone, not the stream's whole buffer
		Assert.InRange(bytes.Length, 1, 4095);
		AssertSample(bin.BinaryToObject<SaveSample>(bytes, crypto));
	}

	[Fact]
	public void AFailedAsyncWriteReachesTheCallerThatWaitsForIt()
	{
		// a full disk
		var writer = new Garrimex.File.Writer("/dev/full", false);
		// The 64 KiB write is expected to fail later, thrown while Writing is polled rather than
		// from WriteAsync itself.
		writer.WriteAsync(new byte[1 << 16]);
		Assert.Throws<IOException>(() => { while (writer.Writing) System.Threading.Thread.Sleep(1); });
		writer.Close();
	}

	[Fact]
	public void EncryptedBinaryIsNotPlainAndNeedsTheKey()
	{
		byte[] plain = new Binary().ObjectToBinary("secret-text", false);
		byte[] enc = new Binary().ObjectToBinary("secret-text", true);
		Assert.Contains("secret-text", System.Text.Encoding.UTF8.GetString(plain));
		Assert.DoesNotContain("secret-text", System.Text.Encoding.UTF8.GetString(enc));
		// A Binary built with a different key must fail to read the encrypted bytes.
		Assert.ThrowsAny<Exception>(() => new Binary(true, "another-key-0123").BinaryToObject<string>(enc, true));
	}

	[Fact]
	public void XmlSaveObjectRoundTripsEncrypted()
	{
		var xml = new XML(true);
		xml.SaveObject("test/config", Sample());
		Assert.True(xml.isExist("test/config"));
		Assert.DoesNotContain("第三章", File.ReadAllText(Path.Combine(fx.DataPath, "test", "config.txt")));
		AssertSample(xml.LoadObject<SaveSample>("test/config"));
	}

	[Fact]
	public void SaveBinaryKeepsAHeaderReadableFromTheEnd()
	{
		var bin = new Binary();
		byte[] header = { 9, 8, 7 };
		byte[] data = new byte[] { 1, 2, 3, 4, 5 };
		// Layout, read from the end: 5 data bytes, then the 3 header bytes at 5 to 7, then the
		// header length 3 as four bytes at 8 to 11, 12 bytes in all.
		byte[] file = new byte[data.Length + header.Length + 4];
		data.CopyTo(file, 0);
		header.CopyTo(file, data.Length);
		BitConverter.GetBytes(header.Length).CopyTo(file, data.Length + header.Length);
		bin.SaveBinary("test/slot", file);
		Assert.True(bin.isExist("test/slot"));
		Assert.Equal(file, bin.LoadBinary("test/slot"));
		Assert.Equal(new byte[] { 1, 2 }, bin.LoadBinary("test/slot", 2));
		Assert.Equal(header, bin.LoadHeaderBinary("test/slot"));
		bin.DeleteBinary("test/slot");
		Assert.False(bin.isExist("test/slot"));
		Assert.Throws<FileNotFoundException>(() => bin.LoadBinary("test/slot"));
	}

	[Fact]
	public void FileReadWriteExistDeleteAndSize()
	{
		string dir = Garrimex.File.DataPath + "test/a/b";
		Garrimex.File.CreateDirectory(dir);
		Assert.True(Directory.Exists(dir));
		string f = dir + "/x.bin";
		// Reading a missing file yields null, while GetSize on a missing file throws.
		Assert.Null(Garrimex.File.Read(f));
		Garrimex.File.Write(f, new byte[] { 1, 2, 3, 4, 5, 6 });
		// The shorter second write replaces the file instead of overwriting its start, so its size
		// becomes 2.
		Garrimex.File.Write(f, new byte[] { 9, 9 });
		Assert.True(Garrimex.File.Exist(f));
		Assert.Equal(new byte[] { 9, 9 }, Garrimex.File.Read(f));
		Assert.Equal(2, Garrimex.File.GetSize(f));
		Garrimex.File.Delete(f);
		Assert.False(Garrimex.File.Exist(f));
		Assert.Throws<FileNotFoundException>(() => Garrimex.File.GetSize(f));
	}

	[Fact]
	public void WriterAndReaderWorkAtPositionsAndAsyncOverFrames()
	{
		string f = Garrimex.File.DataPath + "stream.bin";
		var w = new Garrimex.File.Writer(f);
		w.Write(new byte[] { 1, 2, 3, 4 });
		w.Seek(10);
		Assert.Equal(11u, w.Length);
		// Bytes 8 and 9 (offset 1, count 2) go to positions 10 and 11, which leaves the position
		// at 12.
		w.WriteAsync(new byte[] { 7, 8, 9 }, 1, 2);
		GameFixture.RunUntil(() => !w.Writing);
		Assert.Equal(12L, w.Position);
		w.Close();

		var r = new Garrimex.File.Reader(f);
		Assert.Equal(12u, r.Length);
		byte[] buf = new byte[4];
		r.Read(buf, 4);
		Assert.Equal(new byte[] { 1, 2, 3, 4 }, buf);
		r.Seek(10);
		// Reads those two bytes back into buf from index 1, giving 1, 8, 9, 4.
		r.ReadAsync(buf, 1, 2);
		GameFixture.RunUntil(() => !r.Reading);
		Assert.Equal(new byte[] { 1, 8, 9, 4 }, buf);
		r.Close();

		// Opened with false, the writer keeps the existing 12 bytes.
		var again = new Garrimex.File.Writer(f, false);
		Assert.Equal(12u, again.Length);
		again.Close();
	}

	[Fact]
	public void BinaryBuilderWritesIntsThatBinaryReaderReadsBack()
	{
		byte[] buf = new byte[12];
		var b = new Garrimex.BinaryBuilder(buf);
		b.Add(0x12345678);
		b.Add(-2);
		b.Add(0xEBC96788u);
		// Ints are stored low byte first.
		Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, buf[0..4]);
		var r = new Garrimex.BinaryReader(b.GetArray());
		Assert.Equal(0x12345678, r.GetInt());
		Assert.Equal(-2, r.GetInt());
		Assert.Equal(0xEBC96788u, (uint)r.GetInt());
		// Three 4-byte values fill the 12-byte buffer, so a fourth one runs past its end.
		Assert.Throws<IndexOutOfRangeException>(() => b.Add(1));
	}
}
