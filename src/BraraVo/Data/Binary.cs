/**
 * @class Binary.cs
 * @brief BinaryFormatterを思い出させた為に作成.
 */
namespace BraraVo.Data
{
    public class Binary : Crypto
    {
        /// <summary>
        /// Passes a fixed true first argument to Crypto; encryption stays off unless isCrypto is
        /// set.
        /// </summary>
        public Binary( bool isCrypto = false, string cryptoKey = mDefaultKey ) : base ( true, isCrypto, cryptoKey )
        {
        }
    }
}
