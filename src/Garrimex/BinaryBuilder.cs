/*
 * Writes 32-bit integers little-endian into a byte array supplied by the caller, advancing a
 * cursor by four bytes per value. The array is held by reference, so GetArray returns the very
 * array that was passed in. Set and Clear only move the cursor back to zero and leave earlier
 * bytes in place until they are overwritten.
 */
using UnityEngine;

namespace Garrimex{
    /// <summary>
    /// データビルダー.
    /// byte配列に特定のデータ型で入れていく.
    /// </summary>
    public class BinaryBuilder
    {
        byte[] data_;
        int pos_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data">該当データ</param>
        public BinaryBuilder(byte[] data)
        {
            Set(data);
        }

        /// <summary>
        /// 再設定
        /// </summary>
        /// <param name="data">該当データ</param>
        public void Set(byte[] data)
        {
            data_ = data;
            pos_ = 0;
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            pos_ = 0;
        }

        /// <summary>
        /// 整数追加
        /// </summary>
        /// <param name="v">整数値</param>
        public void Add(int v)
        {
            // Writes the lowest byte first, so 0x01020304 becomes 04 03 02 01 at pos_..pos_+3, and
            // -1 writes four 0xFF bytes. With fewer than four bytes left, the indexer throws
            // IndexOutOfRangeException after the in-range bytes are written, and pos_ is not
            // advanced.
            data_[pos_] = (byte)v;
            v >>= 8;
            data_[pos_ + 1] = (byte)v;
            v >>= 8;
            data_[pos_ + 2] = (byte)v;
            v >>= 8;
            data_[pos_ + 3] = (byte)v;
            v >>= 8;
            pos_ += 4;
        }

        /// <summary>
        /// 符号なし整数追加
        /// </summary>
        /// <param name="v">符号なし整数値</param>
        public void Add(uint v)
        {
            // Uses the same byte order as the int overload; each cast to byte keeps only the low
            // eight bits.
            data_[pos_] = (byte)v;
            v >>= 8;
            data_[pos_ + 1] = (byte)v;
            v >>= 8;
            data_[pos_ + 2] = (byte)v;
            v >>= 8;
            data_[pos_ + 3] = (byte)v;
            v >>= 8;
            pos_ += 4;
        }

        /// <summary>
        /// バイト配列に変換
        /// </summary>
        /// <returns>該当配列</returns>
        public byte[] GetArray()
        {
            return data_;
        }
    }
}
