/**
 * @class Crypto.cs
 * @brief バイナリファイルの基底.
 */
namespace BraraVo.Data
{
    using System;
    using System.IO;
    using System.Text;
    using System.Security.Cryptography;
    using System.Runtime.Serialization.Formatters.Binary;

    /// <summary>
    /// Saves and loads objects and byte arrays as files under Unity's persistent data path. Each
    /// file is optionally serialized with BinaryFormatter and optionally encrypted with AES. The
    /// flags and key string set in the constructor choose both the file extension and the format,
    /// so a file can only be loaded by an instance set up the same way it was saved. Encrypted data
    /// always begins with a fresh random 16-byte IV, followed by the CBC ciphertext, and the load
    /// methods read those 16 bytes back before decrypting. Callers pass relative paths that use "/"
    /// and have no extension; getExt appends the extension.
    /// </summary>
    public class Crypto
    {
        /// <summary>
        /// Key string the constructors use when none is given; InitAes turns its ASCII bytes into
        /// the AES key.
        /// </summary>
        protected const string mDefaultKey = "CHANGE_ME_KEY_16";

        /// <summary>
        /// 暗号化キー
        /// </summary>
        protected string mCryptoKey;

        /// <summary>
        /// バイナリーかどうか.
        /// </summary>
        protected bool mIsBinary;

        /// <summary>
        /// 暗号化かどうか.
        /// </summary>
        protected bool mIsCrypto;

        /// <summary>
        /// 保存ディレクトリ
        /// </summary>
        protected string mRootPath = string.Empty;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public Crypto( bool isBinary = false, bool isCrypto = false,  string cryptoKey = mDefaultKey )
        {
            // Every file path is this root, then the caller's relative path, then the extension,
            // so the trailing "/" lets the parts be joined by plain concatenation.
            mRootPath = UnityEngine.Application.persistentDataPath + "/";
            mIsBinary = isBinary;
            mIsCrypto = isCrypto;
            // Kept as a string; InitAes converts it to key bytes each time an encryptor or
            // decryptor is built.
            mCryptoKey = cryptoKey;
        }

        /// <summary>
        /// バイナリ拡張子を取得.
        /// </summary>
        private string getExt()
        {
            // Only the binary flag picks the extension, not encryption, so an encrypted text file
            // still ends in ".txt" and binary and text saves of one path go to different files.
            return ( mIsBinary == true ) ? ".dat" : ".txt";
        }

        /// <summary>
        /// 暗号化設定初期化
        /// </summary>
        /// <param name="aes"></param>
        protected void InitAes( ref RijndaelManaged aes )
        {
            // AES with 128-bit blocks and key, CBC and PKCS7; every save and load path calls this,
            // so changing a setting here makes existing files unreadable.
            aes.BlockSize = 128;
            aes.KeySize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            // The key is the first 16 ASCII bytes of the key string, with zero bytes after it:
            // "abc" gives 3 bytes then 13 zeros, and a 20-character string is cut to its first 16.
            byte[]    tKey    = new byte[16];
            byte[]    tSource = Encoding.ASCII.GetBytes( mCryptoKey );
            for( int i = 0; i < tKey.Length; i++ )
            {
                if ( i < tSource.Length )
                {
                    tKey[i] = tSource[i];
                }
                else
                {
                    tKey[i] = 0x00;
                }
            }

            // The IV is not set here; each caller sets it after this call.
            aes.Key = tKey;
        }

        /// <summary>
        ///  保存.
        /// </summary>
        public void SaveObject( string path, object data)
        {
            // Creates the root directory if it is missing.
            if ( !Directory.Exists( mRootPath ) )
            {
                Directory.CreateDirectory ( mRootPath );
            }

            // For "save/slot1" the part before the last "/", "save", is created under the root;
            // "a/b/c" creates "a/b", because CreateDirectory makes every missing level.
            if( path.Contains( "/" ) == true )
            {
                string tPath = mRootPath + path.Remove( path.LastIndexOf( "/" ) );
                if ( !Directory.Exists( tPath ) )
                {
                    Directory.CreateDirectory( tPath );
                }
            }

            // FileMode.Create overwrites any existing file at this path.
            using( FileStream tFs = new FileStream( mRootPath + path + getExt(), FileMode.Create ) )
            {
                if ( mIsCrypto == true)
                {
                    RijndaelManaged tAes = new RijndaelManaged();
                    InitAes( ref tAes );

                    // 毎回暗号化キーを作り直す.
                    byte[] tCryptoKey = new byte[16];
                    // A new random IV with no zero bytes is made for every save; it is written
                    // unencrypted at the start of the file so LoadObject can read it back.
                    RNGCryptoServiceProvider tRng = new RNGCryptoServiceProvider();
                    tRng.GetNonZeroBytes( tCryptoKey );
                    tAes.IV = tCryptoKey;
                    tFs.Write( tCryptoKey, 0, 16 );
                    
                    // Everything written to the CryptoStream from here on is encrypted into tFs
                    // after the 16 IV bytes.
                    ICryptoTransform tEncryptor = tAes.CreateEncryptor( tAes.Key, tAes.IV );
                    using( CryptoStream tCryptoStream = new CryptoStream( tFs, tEncryptor, CryptoStreamMode.Write ) )
                    {
                        if( mIsBinary == true  )
                        {
                            BinaryFormatter tBf = new BinaryFormatter();
                            tBf.Serialize( tCryptoStream, data );
                        }
                        else
                        {
                            // Text mode stores only data.ToString() as UTF-8, so loading gives
                            // back that string, not the original object.
                            byte[] tData = Encoding.GetEncoding( "utf-8" ).GetBytes( data.ToString() );
                            tCryptoStream.Write( tData, 0, tData.Length );
                        }
                        // Closing the CryptoStream writes the final padded block; this must happen
                        // before the FileStream is disposed.
                        tCryptoStream.Close();
                    }
                }
                else
                {
                    if( mIsBinary == true  )
                    {
                        BinaryFormatter tBf = new BinaryFormatter();
                        tBf.Serialize( tFs, data );
                    }
                    else
                    {
                        byte[] tData = Encoding.GetEncoding( "utf-8" ).GetBytes( data.ToString() );
                        tFs.Write( tData, 0, tData.Length );
                    }
                    tFs.Close();
                }
            }
        }

        /// <summary>
        /// 読み込み.
        /// </summary>
        public T LoadObject<T>( string path )
        {
            object tObject;
            try
            {
                // FileMode.Open throws if the file does not exist; isExist can be checked first.
                using( FileStream tFs = new FileStream( mRootPath + path + getExt(), FileMode.Open ) )
                {
                    if ( mIsCrypto == true )
                    {
                        RijndaelManaged tAes = new RijndaelManaged();
                        InitAes ( ref tAes );

                        byte[]  tCryptoKey = new byte[16];
                        // The first 16 bytes are the IV written by SaveObject; the CryptoStream
                        // then reads the rest of the file as ciphertext.
                        tFs.Read( tCryptoKey, 0, 16);

                        tAes.IV = tCryptoKey;
                        ICryptoTransform tDecryptor = tAes.CreateDecryptor( tAes.Key, tAes.IV);
                        using ( CryptoStream tCs = new CryptoStream(tFs, tDecryptor, CryptoStreamMode.Read ) )
                        {
                            if( mIsBinary == true  )
                            {
                                BinaryFormatter tBf = new BinaryFormatter ();
                                tObject = tBf.Deserialize( tCs );

                            }
                            else
                            {
                                // In text mode the whole decrypted content is read as one string.
                                Encoding tEncoding = new UTF8Encoding( false );
                                using( StreamReader tSr = new StreamReader( tCs, tEncoding ) )
                                {
                                    tObject = tSr.ReadToEnd();
                                }
                            }
                        }
                    }
                    else
                    {
                        if( mIsBinary == true  )
                        {
                            BinaryFormatter tBf = new BinaryFormatter();
                            tObject = tBf.Deserialize( tFs );

                        }
                        else
                        {
                            Encoding tEncoding = new UTF8Encoding( false );
                            using( StreamReader tSr = new StreamReader( tFs, tEncoding ) )
                            {
                                tObject = tSr.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure, such as a missing file, a different key or a format mismatch, is
                // rethrown to the caller.
                tObject = null;
                throw;
            }

            // In text mode T must be string, and in binary mode it must match the saved type;
            // otherwise the cast throws InvalidCastException.
            return (T)tObject;
        }

        /// <summary>
        /// バイナリ変換.
        /// </summary>
        public byte[] ObjectToBinary( object data, bool isCrypto = false )
        {
            // The isCrypto parameter decides encryption, not mIsCrypto, but the key still comes
            // from mCryptoKey; the data is always serialized with BinaryFormatter.
            try
            {
                if ( isCrypto == true )
                {
                    // This is only the MemoryStream's starting capacity; the stream grows past it
                    // when needed.
                    int tUseMaxSize = 507904;
                    using (MemoryStream tMs = new MemoryStream(tUseMaxSize))
                    {
                        RijndaelManaged tAes = new RijndaelManaged();
                        InitAes( ref tAes );

                        // 毎回暗号化キーを作り直す.
                        byte[] tCryptoKey = new byte[16];
                        RNGCryptoServiceProvider tRng = new RNGCryptoServiceProvider();
                        tRng.GetNonZeroBytes( tCryptoKey );
                        tAes.IV = tCryptoKey;
                        // Uses the same layout as encrypted files, IV then ciphertext, so
                        // BinaryToObject with isCrypto true can read it back.
                        tMs.Write( tCryptoKey, 0, 16 );
                    
                        ICryptoTransform tEncryptor = tAes.CreateEncryptor( tAes.Key, tAes.IV );
                        using( CryptoStream tCryptoStream = new CryptoStream( tMs, tEncryptor, CryptoStreamMode.Write ) )
                        {
                            BinaryFormatter tBf = new BinaryFormatter();
                            tBf.Serialize( tCryptoStream, data );
                            // FlushFinalBlock writes the last padded block into tMs; calling
                            // ToArray before it would leave that block out.
                            tCryptoStream.FlushFinalBlock();
                            return tMs.ToArray();
                        }
                    }
                }
                else
                {
                    int tUseMaxSize = 507904;
                    using (MemoryStream tMs = new MemoryStream(tUseMaxSize))
                    {
                        BinaryFormatter tBf = new BinaryFormatter();
                        tBf.Serialize( tMs, data );
                        return tMs.ToArray();
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// バイナリ変換２.
        /// </summary>
        public T BinaryToObject<T>( byte[] bytes, bool isCrypto )
        {
            try
            {
                object tObject;
                try
                {
                    // The bytes must come from ObjectToBinary with the same isCrypto value and the
                    // same key string.
                    using (MemoryStream tMs = new MemoryStream( bytes ) )
                    {
                        if ( isCrypto == true )
                        {
                            RijndaelManaged tAes = new RijndaelManaged();
                            InitAes ( ref tAes );

                            byte[]  tCryptoKey = new byte[16];
                            // The first 16 bytes are the IV; decryption starts right after them.
                            tMs.Read( tCryptoKey, 0, 16);

                            tAes.IV = tCryptoKey;
                            ICryptoTransform tDecryptor = tAes.CreateDecryptor( tAes.Key, tAes.IV);
                            using ( CryptoStream tCs = new CryptoStream(tMs, tDecryptor, CryptoStreamMode.Read ) )
                            {
                                BinaryFormatter tBf = new BinaryFormatter ();
                                tObject = tBf.Deserialize( tCs );
                            }
                        }
                        else
                        {
                            BinaryFormatter tBf = new BinaryFormatter();
                            tObject = tBf.Deserialize( tMs );
                        }
                    }
                }
                catch
                {
                    tObject = null;
                    throw;
                }
                // Throws InvalidCastException if the deserialized object is not a T.
                return (T)tObject;
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        ///  保存(バイナリ).
        /// </summary>
        public void SaveBinary( string path, byte[] data)
        {
            // Writes the bytes exactly as given, without encryption even when mIsCrypto is set;
            // the extension still follows mIsBinary.
            try
            {
                if ( !Directory.Exists( mRootPath ) )
                {
                    Directory.CreateDirectory ( mRootPath );
                }

                if( path.Contains( "/" ) == true )
                {
                    string tPath = mRootPath + path.Remove( path.LastIndexOf( "/" ) );
                    if ( !Directory.Exists( tPath ) )
                    {
                        Directory.CreateDirectory( tPath );
                    }
                }

                // Replaces any existing file at the same path.
                using( FileStream tFs = new FileStream( mRootPath + path + getExt(), FileMode.Create ) )
                {
                    tFs.Write( data, 0, data.Length );
                }
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        ///  読み込み(バイナリ).
        /// </summary>
        public byte[] LoadBinary( string path, int length = 0 )
        {
            try
            {
                byte[] tData;
                using( FileStream tFs = new FileStream( mRootPath + path + getExt(), FileMode.Open ) )
                {
                    // A length of zero or less, or one longer than the file, reads the whole file;
                    // for a 100-byte file, length 10 gives 10 bytes and length 500 gives 100.
                    if ( length <= 0 || tFs.Length < length )
                    {
                        tData = new byte[ tFs.Length ];
                    }
                    else
                    {
                        tData = new byte[ length ];
                    }
                    // Reads from the start of the file in a single Read call.
                    tFs.Read( tData, 0, tData.Length );
                }
                return tData;
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// ヘッダー部分の読み込み.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public byte[] LoadHeaderBinary( string path )
        {
            try
            {
                byte[] tData;
                using( FileStream tFs = new FileStream( mRootPath + path + getExt(), FileMode.Open ) )
                {
                    using (BinaryReader tReader = new BinaryReader(tFs))
                    {
                        // Expects the file to end with a header and then its size as a 4-byte
                        // Int32; this seeks to that final Int32.
                        tFs.Seek(-(sizeof(Int32)*1), SeekOrigin.End);

                        int tSize = tReader.ReadInt32();
                        // Moves back past the header and the size field. For a file ending in 8
                        // header bytes and the size 8, it seeks to 12 bytes before the end and
                        // reads 8 bytes.
                        tFs.Seek(-(tSize + sizeof(int)), SeekOrigin.End);

                        tData = new byte[tSize];

                        tData = tReader.ReadBytes(tSize);
                    }
                }
                return tData;
            }
            catch
            {
                // Logs a fixed message to the Unity console, then rethrows the original exception.
                UnityEngine.Debug.LogError("aaaaa");
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 存在確認.
        /// </summary>
        public bool isExist( string path )
        {
            // Uses the same root, path and extension rule as save and load, so the answer depends
            // on mIsBinary.
            return File.Exists( mRootPath + path + getExt() );
        }

        /// <summary>
        /// 削除.
        /// </summary>
        public void DeleteBinary( string path )
        {
            // Deletes only the file with this instance's extension; a missing file is skipped
            // without error.
            if( isExist( path ) )
            {
                File.Delete( mRootPath + path + getExt() );
            }
        }
    }
}
