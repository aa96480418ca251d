/*
 * Turns text into a DES token and back, using the key and IV that a constructor stores. Encode
 * puts the text's ASCII bytes in a frame with a leading 0xAA and a trailing 0xEF, Base64-encodes
 * that frame, encrypts the string with DES, and Base64-encodes the ciphertext. Decode undoes these
 * steps in reverse order and uses Message.Parse to check and remove the frame markers.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;


namespace Teleprompter.Validator
{
    /// <summary>
    ///推文解密器
    /// </summary>
    public class Validator
    {
        private Byte[] key;
        private Byte[] iv;

        /// <summary>
        /// 二进制密钥初始化
        /// </summary>
        public Validator(Byte[] key64, Byte[] iv64)
        {
            key = key64;
            iv = iv64;
        }

        /// <summary>
        /// Base64字符串密钥初始化
        /// </summary>
        public Validator(String key64Str, String iv64Str)
        {
            // A string that is not valid Base64 throws here; key and IV sizes are not checked
            // until a DES transform is created.
            key = Convert.FromBase64String(key64Str);
            iv = Convert.FromBase64String(iv64Str);
        }
        /// <summary>
        /// DESC加密算法加盐
        /// </summary>
        public String Encode(String data)
        {
            // The framing is done first, so the cipher always receives Base64 ASCII text rather
            // than the raw input.
            Message message = new Message(data);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            int keysize = des.KeySize;

            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, des.CreateEncryptor(key, iv), CryptoStreamMode.Write);

            StreamWriter w = new StreamWriter(cStream);
            w.Write(message.ToString());
            w.Flush();
            // FlushFinalBlock pads and writes the last DES block; mStream holds the complete
            // ciphertext only after this call.
            cStream.FlushFinalBlock();
            w.Flush();
            // GetBuffer returns the whole internal array, which can be longer than the data, so
            // only the first Length bytes are encoded.
            return Convert.ToBase64String(mStream.GetBuffer(), 0, (int)mStream.Length);
        }

        /// <summary>
        /// DESC解密算法脱盐
        /// </summary>
        public String Decode(String data)
        {

            Byte[] b;
            try
            {
                b = Convert.FromBase64String(data);
            }
            catch
            {
                // Only malformed outer Base64 returns null; a wrong key or a broken frame still
                // throws later.
                return null;
            }
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            CryptoStream cStream = new CryptoStream(new MemoryStream(b), des.CreateDecryptor(key, iv), CryptoStreamMode.Read);
            StreamReader sReader = new StreamReader(cStream);
            String message = sReader.ReadToEnd();
            sReader.Close();
            cStream.Close();
            var bytes = Message.Parse(message);
            var s = System.Text.Encoding.ASCII.GetString(bytes);
            return s;
        }

        /// <summary>
        /// 自定义消息格式
        /// </summary>
        private class Message
        {
            private String s;

            /// <summary>
            /// 消息头标记字节
            /// </summary>
            public byte Flag { get; set; }
            /// <summary>
            /// 消息内容字节
            /// </summary>
            public byte[] Content { get; set; }
            /// <summary>
            /// 消息模式字节
            /// </summary>
            public byte Mode { get; set; }

            public Message(String content)
            {
                s = content;
                Flag = 0xAA;
                Mode = 0xEF;
            }

            public override string ToString()
            {
                // ASCII encoding turns characters outside ASCII into '?', for example "hi" gives
                // 68 69, and the frame becomes AA 68 69 EF.
                Content = Encoding.ASCII.GetBytes(s);
                Byte[] temp = new Byte[Content.Length + 2];
                temp[0] = Flag;
                temp[temp.Length - 1] = Mode;
                
                Buffer.BlockCopy(Content, 0, temp, 1, Content.Length);
                return Convert.ToBase64String(temp,0, temp.Length);
            }

            public static byte[] Parse(string content)
            {
                var bytes = Convert.FromBase64String(content);
                // Input that decodes to fewer than two bytes gives a negative length, which throws
                // before the markers are checked.
                var arr = new byte[bytes.Length - 2];
                if (bytes[0] != 0xAA || bytes[bytes.Length - 1] != 0xEF)
                    throw new Exception("Invalid Code");

                Buffer.BlockCopy(bytes, 1, arr, 0, arr.Length);
                return arr;
            }
        }
    }
}
