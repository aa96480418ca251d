/*
 * Keeps one binary file in a Teleprompter folder under the user's local application data, and
 * reads or overwrites its bytes.
 */
using DotNetFramework.Extension.MVCFramework;
using System;
using System.IO;
using System.IO.Ports;

namespace Teleprompter.Core.Services
{
    public class SystemManager : ServicesModule<SystemManager>
    {
        /// <summary>
        /// Init must run before ReadCode or WriteCode, because they combine paths with _localPath,
        /// which is null until then.
        /// </summary>
        public override void Init(object arg)
        {
            base.Init(arg);
            _localPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            _localPath = Path.Combine(_localPath, "Teleprompter");
            if (!Directory.Exists(_localPath))
                Directory.CreateDirectory(_localPath);
        }

        public byte[] ReadCode()
        {
            var path = Path.Combine(_localPath, _data);
            // A missing file is first created empty, so the first read returns an empty array; a
            // read error returns null.
            if (!File.Exists(path))
                File.Create(path).Close();
            try
            {
                var da = File.ReadAllBytes(path);
                return da;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public void WriteCode(byte[] data)
        {
            var path = Path.Combine(_localPath, _data);
            if (!File.Exists(path))
                File.Create(path).Close();
            // Replaces the whole file content with data.
            File.WriteAllBytes(path, data);
        }

        private string _data = ".data.bin";
        private string _localPath;
    }
}
