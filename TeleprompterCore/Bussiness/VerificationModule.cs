/*
 * Checks a USB dongle and an activation code stored through SystemManager. Create initialises
 * SystemManager before the base module, because Verify and Activate read and write the stored code
 * through it. The private Verify decodes a code with Validator, using the fixed key and IV. The
 * public checks split the decoded text on '|', parse its second field as an expiry date, and
 * return either the remaining whole days as a string or an exception. Activate runs the same check
 * on a new code and stores that code whatever the outcome.
 */
using System;
using System.Text;
using DotNetFramework.Extension.MVCFramework;
using Teleprompter.Validator;
using Teleprompter.Core.Services;

namespace Teleprompter.Core.Bussiness 
{
    public class VerificationModule : BusinessModule
    {
        private const string key = "KEY00000";
        private const string iv = "IV000000";
        private const string s = "000000";

        public override void Create(object arg = null)
        {
            ServicesModule<SystemManager>.Instance.Init(arg);
            base.Create(arg);
        }

        /// <summary>
        /// Opens the dongle with an empty first argument and s, and closes it only when opening
        /// succeeded. An exception is stored in the result, with Result left false.
        /// </summary>
        public ModuleEventArgs<bool> VerifyBySoftDog()
        {
            ModuleEventArgs<bool> result = new ModuleEventArgs<bool>();
            try
            {
                result.Result = USBSoftDog.Open(string.Empty, s);
                if (result.Result)
                    USBSoftDog.Close();
            }
            catch (Exception e)
            {
                result.Exception = e;
            }
            return result;
        }

        public ModuleEventArgs<string> Verify()
        {
            var data = ServicesModule<SystemManager>.Instance.ReadCode();
            // Returns null, not an args object, when no code is stored, so callers have to check
            // for null.
            if (data == null || data.Length == 0)
                return null;
            var content = Verify(Encoding.ASCII.GetString(data));
            if (string.IsNullOrEmpty(content.Result))
            {
                content.Exception = new Exception("Invalid Verification");
            }
            else
            {
                var values = content.Result.Split('|');
                if (DateTime.TryParse(values[1], out DateTime date))
                {
                    // TimeSpan.Days truncates: an expiry 10.5 days away gives "10", and one 0.4
                    // days away gives "0" without an error.
                    var time = date - DateTime.Now;
                    // Uses less-than, while Activate uses less-than-or-equal, so a time exactly at
                    // expiry passes here but fails in Activate.
                    if (time < TimeSpan.Zero)
                    {
                        content.Exception = new Exception("Verify the overdue");
                    }
                    else
                    {
                        content.Result = time.Days.ToString();
                    }
                }
                else
                {
                    content.Exception = new Exception("Invalid Verification");
                }
            }

            return content;
        }

        public ModuleEventArgs<string> Activate(string code)
        {
            ModuleEventArgs<string> result = Verify(code);
            if (result.Exception == null)
            {
                if (string.IsNullOrEmpty(result.Result))
                {
                    result.Exception = new Exception("Invalid Verification");
                }
                else
                {
                    var values = result.Result.Split('|');
                    if (DateTime.TryParse(values[1], out DateTime date))
                    {
                        var time = date - DateTime.Now;
                        if (time <= TimeSpan.Zero)
                        {
                            result.Exception = new Exception("Verify the overdue");
                        }
                        else
                        {
                            result.Result = time.Days.ToString();
                        }
                    }
                    else
                    {
                        result.Exception = new Exception("Invalid Verification");
                    }
                }
            }

            // Runs even when result carries an exception, so an invalid or expired code still
            // replaces the stored one.
            ServicesModule<SystemManager>.Instance.WriteCode(Encoding.ASCII.GetBytes(code));
            return result;
        }

        private ModuleEventArgs<string> Verify(string content)
        {
            // The key and IV strings are converted to ASCII bytes for the Validator constructor.
            var bKey = Encoding.ASCII.GetBytes(key);
            var bIV = Encoding.ASCII.GetBytes(iv);
            var result = new ModuleEventArgs<string>();
            var verify = new Validator.Validator(bKey, bIV);
            var info = string.Empty;
            try
            {
                info = verify.Decode(content);
                result.Result = info;
            }
            catch (Exception e)
            {
                // When decoding throws, Result stays null and the exception is returned for the
                // caller to inspect.
                result.Exception = e;
            }
            return result;
        }
    }
}
