/*
 * Builds paths from Unity's persistent, streaming-assets and temporary-cache locations, and reads,
 * writes, deletes and sizes whole files through static helpers. The nested Writer and Reader each
 * keep one FileStream open for incremental or asynchronous access. Their asynchronous calls finish
 * in a callback that clears the Writing or Reading flag. Callers therefore poll that flag, and for
 * reads ReadSize, instead of blocking.
 */
using UnityEngine;
using System.IO;

namespace Garrimex{
    /// <summary>
    /// 入出力クラス
    /// </summary>
    public class File
    {
        /// <summary>
        /// データパス
        /// </summary>
        private static string path_ = null;
        /// <summary>
        /// Cached on the first get. The returned path ends in a slash, so a file name can be
        /// appended directly.
        /// </summary>
        public static string DataPath{
            get {
                if ( path_ == null ) {
                    path_ = Application.persistentDataPath + "/";
                }
                return path_;
            }
        }

        /// <summary>
        /// ストリーミングパス
        /// </summary>
        private static string stream_ = null;
        public static string StreamAssetPath{     
            get {
                if (stream_ == null){
                    // Removes that literal prefix wherever it occurs and keeps the rest of the
                    // path; a path without it is unchanged.
                    stream_ = Application.streamingAssetsPath.Replace("jar:file://","") + "/";
                }
                return stream_;
            }
        }
        
        /// <summary>
        /// Not cached like the two paths above, so each get calls Application.temporaryCachePath
        /// again.
        /// </summary>
        public static string TempDataPath
        {
            get {
                return Application.temporaryCachePath + "/";
            }
        }

        /// <summary>
        /// ファイルが存在しているか
        /// </summary>
        /// <returns><c>true</c>, if file was exist, <c>false</c> otherwise.</returns>
        /// <param name="filename">Filename.</param>
        public static bool Exist(string filename)
        {
           return System.IO.File.Exists(filename);
        }

        /// <summary>
        /// ファイル削除
        /// </summary>
        /// <param name="filename">Filename.</param>
        public static void Delete(string filename)
        {
            if ( System.IO.File.Exists(filename) ) {
                System.IO.File.Delete(filename);
            }
        }

        /// <summary>
        /// 読み出し機能
        /// </summary>
        /// <returns>The read.</returns>
        /// <param name="filename">Filename.</param>
        public static byte[] Read( string filename )
        {
            // A missing file yields null rather than an exception, so callers must check the
            // result.
            if ( !Exist(filename) )
                return null;
            
            FileStream fsr = System.IO.File.OpenRead(filename);
            int size = (int)fsr.Length;
            byte[] data = new byte[size];
            System.IO.BinaryReader br = new System.IO.BinaryReader(fsr);
            try {
                br.Read( data, 0, size );
            } finally {
                // Closing the BinaryReader also closes the FileStream beneath it.
                br.Close();
            }
            return data;
        }

        /// <summary>
        /// ファイル書き込み
        /// </summary>
        /// <param name="filename">書き込みファイル名.</param>
        /// <param name="data">Data.</param>
        public static void Write( string filename, byte[] data )
        {
            // Deleting first makes the new data replace the file entirely; OpenWrite alone would
            // keep old bytes past the end of shorter data.
            Delete(filename);

            FileStream fsw = System.IO.File.OpenWrite(filename);
            if ( fsw != null ) {
                BinaryWriter bw = new BinaryWriter(fsw);
                try {
                    bw.Write(data);
                } finally {
                    bw.Close();
                }
            }
        }

        /// <summary>
        /// ディレクトリが無ければ作る
        /// </summary>
        /// <param name="path">Path.</param>
        public static void CreateDirectory( string path )
        {
            // Recurses on the part before the last '/' first, so for a/b/c with none existing it
            // creates a, then a/b, then a/b/c. Only '/' is treated as a separator.
            if ( !Directory.Exists( path ) ) {
                int pos = path.LastIndexOf('/');
                if ( pos >= 0 ) {
                    string dir = path.Remove( pos );
                    CreateDirectory( dir );
                }
                Directory.CreateDirectory( path );
            }
        }

        /// <summary>
        /// ファイルサイズ取得
        /// </summary>
        /// <returns>The size.</returns>
        /// <param name="filename">Filename.</param>
        public static int GetSize( string filename )
        {
           // Opens the file only to read its length. A missing file throws here, unlike Read,
           // which returns null.
           FileStream fsr = System.IO.File.OpenRead(filename);
            int size = (int)fsr.Length;
            fsr.Close();
            return size;
        }

        /// <summary>
        /// ライター
        /// </summary>
        public class Writer
        {
            private FileStream stm_;
            private System.AsyncCallback func_;
            public Writer( string filename, bool newfile = true )
            {
                // When newfile is true, FileMode.Create truncates the file. When it is false, the
                // existing bytes are kept and writes overwrite them from position zero unless Seek
                // or Position moves the stream first.
                stm_ = new FileStream( filename, newfile ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite );
                func_ = new System.AsyncCallback( CallBack );
                Writing = false;
            }
            public void Close() {
                stm_.Close();
                stm_ = null;
            }
            public uint Length{
                get { return (uint)stm_.Length; }
                set { stm_.SetLength(value); }
            }
            public void Write( byte[] data )
            {
                stm_.Write( data, 0, data.Length );
            }
            public void Write(byte[] data, int offset, int size )
            {
                stm_.Write( data, offset, size );
            }
            public void WriteAsync( byte[] data )
            {
                // The flag is raised before BeginWrite so that a callback finishing on another
                // thread cannot be followed by a late true.
                Writing = true;
                stm_.BeginWrite( data, 0, data.Length, func_, null );
            }
            public void WriteAsync( byte[] data, int offset, int size )
            {
                Writing = true;
                stm_.BeginWrite( data, offset, size, func_, null );                
            }
            /// <summary>
            /// A failed write is thrown here, to the caller that waits for it, as EndWrite throws it.
            /// </summary>
            public bool Writing {
                // error_ is never cleared, so once an asynchronous write fails, every later read
                // of Writing throws.
                get { if ( error_ != null ) throw new IOException( "WriteAsync failed", error_ ); return writing_; }
                private set { writing_ = value; }
            }
            private bool writing_;
            private System.Exception error_;
            public void Seek( long offset )
            {
                // When the offset lies past the end, the file first grows to offset+1 bytes. For
                // example, Seek(20) on a 10-byte file leaves it 21 bytes long, positioned at 20.
                if ( stm_.Length < offset ) {
                    stm_.SetLength (offset+1);
                }
                stm_.Seek( offset, SeekOrigin.Begin );
            }
            public long Position{
                set { stm_.Position = value; }
                get { return stm_.Position; }
            }
            ~Writer(){
                // Close sets stm_ to null, so the finalizer only closes a stream the owner left
                // open.
                if ( stm_ != null ) {
                    Close();
                }
            }
            private void CallBack( System.IAsyncResult ar )
            {
                // EndWrite rethrows a failed write. The exception is stored for the Writing
                // getter, and the flag is cleared even on failure so a polling loop still ends.
                try { stm_.EndWrite( ar ); } catch ( System.Exception e ) { error_ = e; }
                Writing = false;
            }
        }

        /// <summary>
        /// リーダー
        /// </summary>
        public class Reader
        {
            private FileStream stm_;
            private System.AsyncCallback func_;
            public Reader( string filename )
            {
                // FileMode.Open throws if the file is missing. FileShare.ReadWrite lets a Writer
                // keep the same file open at the same time.
                stm_ = new FileStream( filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
                func_ = new System.AsyncCallback( CallBack );
                Reading = false;
            }
            public void Close() {
                stm_.Close();
                stm_ = null;
            }
            public uint Length{
                get { return (uint)stm_.Length; }
            }
            public void Read( byte[] data, int size )
            {
                // A short read throws EndOfStreamException rather than leaving stale bytes.
                stm_.ReadExactly( data, 0, size );
            }
            public void Read( byte[] data, int offset, int size )
            {
                stm_.ReadExactly( data, offset, size );                
            }
            public void ReadAsync( byte[] data, int size )
            {
                // As in Writer, the flag is raised before BeginRead. ReadSize keeps its previous
                // value until the callback runs.
                Reading = true;
                stm_.BeginRead( data, 0, size, func_, null );
            }
            public void ReadAsync( byte[] data, int offset, int size )
            {
                Reading = true;
                stm_.BeginRead( data, offset, size, func_, null );
            }
            public bool Reading { get; private set; }
            /// <summary>
            /// The bytes the last ReadAsync read (EndRead's count), -1 when it failed.
            /// </summary>
            public int ReadSize { get; private set; }
            public void Seek( long offset )
            {
                stm_.Seek( offset, SeekOrigin.Begin );
            }
            ~Reader(){
                if ( stm_ != null ) {
                    Close();
                }
            }
            private void CallBack( System.IAsyncResult ar )
            {
                // EndRead may return fewer bytes than requested, and 0 at end of file. Any
                // exception becomes -1 here instead of propagating, and Reading is cleared in both
                // cases.
                try { ReadSize = stm_.EndRead( ar ); } catch ( System.Exception ) { ReadSize = -1; }
                Reading = false;
            }
        }
    }
}
