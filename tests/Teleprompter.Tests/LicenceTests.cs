/*
 * Checks that Validator encodes and decodes licence strings with a key and IV given either as
 * bytes or as Base64 strings of those bytes, and that an altered or non-Base64 code is refused.
 * VerificationModule is registered in a fresh home. With no licence, Verify gives null, an invalid
 * code stays refused on the next Verify, and the dongle check fails with an exception.
 * DocumentUtil's mapping from dotted extensions, case aside, is checked last.
 */
using System;
using System.Text;
using DotNetFramework.Extension.MVCFramework;
using DotNetFramework.Extension.MVCFramework.Services;
using Teleprompter.Core.Bussiness;
using Teleprompter.Models;
using TeleprompterUtils;
using Xunit;

namespace Teleprompter.Tests
{
    /// <summary>
    /// The licence-code codec, with keys of the tests' own, and the licence check's refusals.
    /// </summary>
    public class LicenceTests
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("TESTKEY1");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("TESTIV01");
        private const string Licence = "customer|2030-01-01";

        [Fact]
        public void CodeDecodesWithTheSameKeyGivenEitherWay()
        {
            var binary = new Validator.Validator(Key, IV);
            var base64 = new Validator.Validator(Convert.ToBase64String(Key), Convert.ToBase64String(IV));

            // Crossing the two instances shows that the Base64 forms give the same key.
            Assert.Equal(Licence, base64.Decode(binary.Encode(Licence)));
            Assert.Equal(Licence, binary.Decode(base64.Encode(Licence)));
        }

        [Fact]
        public void TamperedCodeIsRefused()
        {
            var validator = new Validator.Validator(Key, IV);
            var code = validator.Encode(Licence).ToCharArray();
            // The fifth character always changes: 'A' becomes 'B', and anything else becomes 'A'.
            code[4] = code[4] == 'A' ? 'B' : 'A';

            // A changed code throws on Decode, while input that is not Base64 gives null instead.
            Assert.ThrowsAny<Exception>(() => validator.Decode(new string(code)));
            Assert.Null(validator.Decode("not base64!"));
        }

        [Fact]
        public void CheckRefusesWhatIsNotAValidLicence()
        {
            TestHome.Create();
            ModuleManager.Instance.Register(new VerificationModule());
            object Send(string method, params object[] args) =>
                ModuleManager.Instance.HandleMessage(ModuleDef.VerificationModule, method, args);

            Assert.Null(Send("Verify"));

            // A rejected Activate carries the message "Invalid Verification", and a later Verify
            // reports the same.
            var activated = (ModuleEventArgs<string>)Send("Activate", "not-a-code!");
            Assert.Equal("Invalid Verification", activated.Exception.Message);
            var stored = (ModuleEventArgs<string>)Send("Verify");
            Assert.Equal("Invalid Verification", stored.Exception.Message);

            var dongle = (ModuleEventArgs<bool>)Send("VerifyBySoftDog");
            Assert.False(dongle.Result);
            Assert.NotNull(dongle.Exception);
        }

        [Fact]
        public void FileTypeAndEditSupportFollowTheDottedExtension()
        {
            Assert.Equal("txt", DocumentUtil.FileType(".TXT"));
            Assert.Equal("word", DocumentUtil.FileType(".doc"));
            Assert.Equal("word", DocumentUtil.FileType(".Docx"));
            Assert.Equal("pdf", DocumentUtil.FileType(".pdf"));
            // Without the leading dot, "txt" is unidentifiedfile. Of these inputs, only the dotted
            // Word extension supports editing, and null gives false.
            Assert.Equal("unidentifiedfile", DocumentUtil.FileType("txt"));

            Assert.True(DocumentUtil.IsSupportEdit(".DOCX"));
            Assert.False(DocumentUtil.IsSupportEdit(".txt"));
            Assert.False(DocumentUtil.IsSupportEdit("docx"));
            Assert.False(DocumentUtil.IsSupportEdit(null));
        }
    }
}
