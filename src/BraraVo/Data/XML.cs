/**
 * @class XML.cs
 * @brief 暗号化またはバイナリを考慮した処理.
 */
namespace BraraVo.Data
{
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Saves and loads objects as XML text through the base class's text mode, so files always end
    /// in ".txt" and may be encrypted. SaveObject serializes the object to an XML string and passes
    /// it to the base save. LoadObject reads that string back through the base load and parses it
    /// with DTD processing prohibited.
    /// </summary>
    public class XML : Crypto
    {
        public XML ( bool isCrypto = false, string cryptoKey = mDefaultKey ) : base( false, isCrypto, cryptoKey )
        {
        }

        /// <summary>
        /// オブジェクトをXML形式のファイルに保存.
        /// </summary>
        new public void SaveObject(string path, object data )
        {
            // The serializer is built from the object's runtime type, while loading uses
            // typeof(T), so T must match the saved type.
            XmlSerializer serializer = new XmlSerializer( data.GetType() );
            using( var ms = new MemoryStream() )
            using( var sr = new StreamReader(ms) )
            using( var sw = new StreamWriter( ms, Encoding.UTF8 ) )
            {
                serializer.Serialize( sw, data );
                // Rewinds the shared stream so the reader gets the XML from its start as a string.
                ms.Seek( 0, SeekOrigin.Begin );
                string result = sr.ReadToEnd();
                base.SaveObject( path, result );
            }
        }

        /// <summary>
        /// ファイルからXML形式のオブジェクトに読み込む.
        /// </summary>
        new public T LoadObject<T>( string path )
        {
            // The base load returns a string here because this class always passes isBinary false.
            string xmlString = base.LoadObject<string>( path );
            object result = null;
            byte[] buf = Encoding.UTF8.GetBytes( xmlString );
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are prohibited and no resolver is set, so the reader does not fetch external
            // resources.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using( var ms = new MemoryStream( buf ) )
            using( var reader = XmlReader.Create( ms, settings ) )
            {
                result = serializer.Deserialize( reader );
            }
            return (T)result;
        }
    }
}
