/*
 * Validates a keystroke string and its word before a user dictionary entry is added or edited. It
 * returns false on the first broken rule and records in a static flag whether the failure came
 * from the length limits, which callers can read afterwards.
 */
using System;
using System.Windows.Forms;

namespace ObriVex.Library {
    internal static class UserDicRuleProvider {
        public const int USER_DIC_MAX_WORD_LENGTH = 6;
        public const int USER_DIC_MAX_BPMF_LENGTH = 29;
        private static bool m_isLengthVerifierFail = false;
        public static bool IsLengthVerifierFail {
            get { return m_isLengthVerifierFail; }
            set { m_isLengthVerifierFail = value; }
        }


        public static bool DataVerifier(string key, string pattern) {   //新增、編輯時驗證使用
            // The flag is reset on every call, so it describes only the latest check.
            m_isLengthVerifierFail = false;

            if (key.Length > UserDicRuleProvider.USER_DIC_MAX_BPMF_LENGTH || pattern.Length > UserDicRuleProvider.USER_DIC_MAX_WORD_LENGTH) {
                m_isLengthVerifierFail = true;
                return false;
            }

            //無鍵前字
            if (string.IsNullOrEmpty(key.Replace(" ", "").Replace("　", "").Replace("\t", "")) || string.IsNullOrEmpty(pattern.Replace(" ", "").Replace("　", "").Replace("\t", "")))
            { 
                return false;
            }

            //按鍵字串相較詞彙內容，長度大於一者或雙邊為空白，資料不正確；按鍵以-為斷詞
            if (key.Split("-".ToCharArray()).Length > pattern.Length) { 
                return false;
            }

            //含有半形字母
            if (FindAsciiChar(key)) { 
                return false;
            }

            return true;
        }
        private static bool FindAsciiChar(string keyString) {
            foreach (char key in keyString) { 
                int i = System.Convert.ToInt32(key); 
                // Any character in the range 0 to 255 except '-' fails the check, which includes
                // ASCII letters, digits, spaces and tabs; the full-width space lies outside this
                // range.
                if (i >= 0 && i <= 255 && key != '-')//轉換為整數 
                    return true;
            }return false;
        }

    }
}
