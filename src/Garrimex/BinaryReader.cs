/*
 * Reads values in order from a byte array through a cursor that starts at zero and moves past each
 * value read.
 */
namespace Garrimex{
    /// <summary>
    /// データリーダー.
    /// BinaryBuilderで入れたbyte配列から順に取り出す.
    /// </summary>
    public class BinaryReader
    {
        byte[] data_;
        int pos_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data">該当データ</param>
        public BinaryReader(byte[] data)
        {
            data_ = data;
            pos_ = 0;
        }

        /// <summary>
        /// 整数取得(リトルエンディアン)
        /// </summary>
        /// <returns>整数値</returns>
        public int GetInt()
        {
            // Bytes 01 02 00 00 give 513; the fourth byte lands in the sign bit, so FF FF FF FF
            // gives -1.
            int v = data_[pos_] | (data_[pos_ + 1] << 8) | (data_[pos_ + 2] << 16) | (data_[pos_ + 3] << 24);
            pos_ += 4;
            return v;
        }
    }
}
