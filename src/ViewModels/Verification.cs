/*
 * Checks registration and login input with regular expressions. Each check chains into the next
 * through recursive RegAuthMethod calls and reports the outcome in a ref flag. The first failing
 * check clears the flag, shows a localized message box and ends the chain. IsSpac separately
 * reports characters that are forbidden in file names.
 */
using System.Windows.Controls;
using System.Windows;
using System.Text.RegularExpressions;

namespace FenbeTec
{
    public class Verification
    {
        public  enum RegAuth
        {
            IsPSWFormat, IsEmailFromat, IsEqualsIDPass, IsIDPassEmpty, IsLength, IsPassTowEqual
        }

        /// <summary>
        /// Register Auth
        /// </summary>

        public  void RegAuthMethod(RegAuth regAuth, string ID, string Password, string PasswordTwo, ref bool isAuth)
        {
            // There are two chains: IsEmailFromat, IsPSWFormat, IsEqualsIDPass; and IsIDPassEmpty,
            // IsLength, IsPassTowEqual. Both end in the shared case that compares Password with
            // PasswordTwo, so isAuth ends true only when every step from the starting case passes.
            switch (regAuth)
            {
                case RegAuth.IsEmailFromat:
                    if (IsValidEmail(ID))
                    {
                        isAuth = true;
                        RegAuthMethod(RegAuth.IsPSWFormat, ID, Password, PasswordTwo, ref isAuth);
                    }
                    else
                    {
                        isAuth = false;
                        MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_erroremail_reminder"));
                    }
                    break;
                case RegAuth.IsPSWFormat:
                    if (IsValidByte(Password))
                    {
                        isAuth = true;
                        RegAuthMethod(RegAuth.IsEqualsIDPass, ID, Password, PasswordTwo, ref isAuth);
                    }
                    else
                    {
                        isAuth = false; MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_errorpsw_reminder"));
                    }
                    break;

                case RegAuth.IsIDPassEmpty:

                    if (!string.IsNullOrEmpty(ID) && !string.IsNullOrEmpty(Password))
                    {
                        isAuth = true;
                        RegAuthMethod(RegAuth.IsLength, ID, Password, PasswordTwo, ref isAuth);
                    }
                    else
                    {
                        isAuth = false;
                        MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_errorpsw_reminder"));
                    }
                    break;

                case RegAuth.IsLength:
                    // Accepts 8 to 25 printable non-space ASCII characters with at least one
                    // letter and one digit. For example, abc12345 passes, but abcdefgh fails
                    // because it has no digit. Success leaves isAuth unchanged and lets the final
                    // step set it.
                    if ((Regex.IsMatch(Password, @"^(?!.*[^\x21-\x7e])(?=.{8,25}$)(?=.*[a-zA-Z])(?=.*\d).*$")))
                    {
                        RegAuthMethod(RegAuth.IsPassTowEqual, ID, Password, PasswordTwo, ref isAuth);
                    }
                    else
                    {
                        isAuth = false;
                        MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_errorpsw_reminder"));
                    }

                    break;
                case RegAuth.IsEqualsIDPass:
                case RegAuth.IsPassTowEqual:

                    // Password must be non-null here, since Equals is called on it.
                    if (Password.Equals(PasswordTwo))
                        isAuth = true;
                    else
                    {
                        isAuth = false;
                        MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_errorpsw_reminder"));
                    }
                break;
            }
        }

        // Define a validation method.
        private bool IsValidEmail(string strInput)
        {
            return Regex.IsMatch(strInput, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
        }

        public bool IsSpac(string strInput)
        {
            // True when the input contains any of these: \ / : * ? < > | [ ] + or a double quote.
            return Regex.IsMatch(strInput, @"[\\\/\:\*\?\<\>\|\[\]\+\""]");
        }

        private bool IsValidByte(string strInput)
        {
            // Accepts only 4 to 12 lowercase ASCII letters. For example, abcd passes, while Abcd
            // and abc fail.
            return Regex.IsMatch(strInput, @"^[a-z]{4,12}$");
        }
    }
}
