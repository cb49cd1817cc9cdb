/*
 * Static helpers for input checks, comma splitting, DataTable-to-object mapping, a password rule
 * and a blocking HTTP call. The Is* checks each wrap a single conversion in try/catch and turn any
 * exception into false, so they return a result rather than throw. IsArray and IsInexOf return
 * empty or -1 on blank input. The methods share no state and can be called in any order.
 */
using GWDataCenter;
using System.Globalization;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;

namespace CYDAREL.North.BaseCore.Utils
{
    /// <summary>
    /// 辅助类
    /// </summary>
    public static class ComHelper
    {
        #region 是否为数字
        /// <summary>
        /// 是否为数字
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsNumberic(string message)
        {
            try
            {
                // Convert.ToInt32 on a string takes only whole numbers in Int32 range: "12"
                // passes, while "1.5" and "3000000000" fail. A null string passes, because
                // Convert.ToInt32 turns it into 0.
                System.Convert.ToInt32(message);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 是否为bool
        public static bool IsBool(string strValue)
        {
            try
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case, so "1" or "yes"
                // fail; a null string passes, as it converts to false.
                System.Convert.ToBoolean(strValue);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 是否为日期
        /// <summary>
        /// 是否为日期 
        /// </summary>
        /// <param name="strDate"></param>
        /// <returns></returns>
        public static bool IsDate(string strDate)
        {
            try
            {
                // DateTime.Parse uses the current culture, so a day-month string that parses on
                // one machine may fail or mean another day on a machine with different settings.
                // Null throws and gives false.
                DateTime.Parse(strDate);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 是否为数组
        /// <summary>
        /// 判断是否为数组
        /// </summary>
        /// <param name="strArray"></param>
        /// <returns></returns>
        public static string[] IsArray(string strArray)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(strArray))
                {
                    return Array.Empty<string>();
                }

                // Splits on commas only, with no trimming and no removal of empty parts: "a, b,,c"
                // gives "a", " b", "" and "c".
                return strArray.Split(',');
            }
            catch
            {
                return Array.Empty<string>();
            }
        }
        #endregion

        #region 是否包含指定字符数
        /// <summary>
        /// 判断是否包含指定字符数
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public static int IsInexOf(string strData, string s)
        {
            if (!string.IsNullOrWhiteSpace(strData))
            {
                // Returns the zero-based position of s, ignoring case, or -1. For example,
                // ("AbcDef", "CD") gives 2, an empty s gives 0, and a blank strData gives -1
                // without looking at s.
                return strData.IndexOf(s, StringComparison.OrdinalIgnoreCase);
            }
            return -1;
        }
        #endregion

        #region 将数据集转换相应的实体类列表
        public static List<T> GetEntityFromDataTable<T>(System.Data.DataTable sourceDT) where T : class
        {
            List<T> list = new List<T>();
            if (sourceDT != null)
            {
                Type targetType = typeof(T);
                foreach (System.Data.DataRow dr in sourceDT.Rows)
                {
                    //创建T类型的实例
                    T t = Activator.CreateInstance(targetType) as T;
                    foreach (var prop in targetType.GetProperties())
                    {
                        // Every public property of T needs a column of the same name, because
                        // dr[prop.Name] throws when one is missing. SetValue throws when the
                        // cell's type does not fit, including DBNull in a null cell.
                        prop.SetValue(t, dr[prop.Name], null);
                    }
                    list.Add(t);
                }
            }
            return list;
        }
        #endregion


        /// <summary>
        /// 判断是否包含重复的参数Name
        /// </summary>
        /// <param name="strs">参数数组</param>
        /// <returns></returns>
        public static bool hasRepeat(string[] strs)
        {
            if (strs == null || strs.Length == 0)
            {
                return false;
            }

            // Compares each entry with every earlier one, so the work grows with the square of the
            // length. The == comparison is ordinal and case-sensitive, so "a" and "A" are not
            // repeats, while two nulls are.
            for (int i = 1; i < strs.Length; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    if (strs[j] == strs[i])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 密码规则
        /// </summary>
        /// <param name="passWord"></param>
        /// <returns></returns>
        public static bool PassWordInspect(string passWord)
        {
            if (string.IsNullOrWhiteSpace(passWord))
            {
                return false;

            }

            // The length check runs before the regex, so "Ab1!", with 4 characters, fails here.
            if (passWord.Length < 8 || passWord.Length > 30)
            {
                return false;
            }

            if (passWord.IndexOf(" ", StringComparison.Ordinal) > -1)
            {
                return false;
            }

            // Rejects any character in the CJK ideograph range from 一 to 龻.
            string patten = "[一-龻]";
            if (Regex.IsMatch(passWord, patten))
            {
                return false;
            }
            int res = 0;
            Regex regex1;//传统密码规则
            // Needs at least one ASCII letter, one digit and one listed symbol anywhere, with 8 to
            // 30 characters overall: "abcd1234" fails for lack of a symbol, while "abcd123!"
            // passes.
            regex1 = new Regex(@"^(?=.*[a-zA-Z])(?=.*\d)(?=.*[!@#$%^&*()_+~\-={};:'<>?,.\\/]).{8,30}$");
            if (regex1.IsMatch(passWord))
            {
                res++;
            }
            // res counts matched rule sets, and with the single regex above the method passes
            // exactly when that regex matches.
            if (res < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="httpMethod">POST GET</param>
        /// <returns></returns>
        public static string? PostSsl3(Uri url, string httpMethod)
        {
            string content = null;
            // A blank httpMethod returns null without sending anything.
            if (string.IsNullOrWhiteSpace(httpMethod))
                return content;

            using (HttpClientHandler clientHandler = new HttpClientHandler())
            using (HttpClient httpClient = new HttpClient(clientHandler))
            {
                using (MemoryStream fs = new MemoryStream())
                {

                    // Any method other than POST, in any letter case, is sent as GET. POST sends
                    // the empty MemoryStream as its body and returns the response text whatever
                    // the status code, while GetStringAsync throws on a non-success status.
                    if (httpMethod.ToUpper(CultureInfo.InvariantCulture).Equals("POST"))
                    {
                        using (HttpContent httpContent = new StreamContent(fs))
                        {
                            // .Result and GetResult block the calling thread until the response
                            // arrives, and each call creates and disposes its own HttpClient.
                            HttpResponseMessage result = httpClient.PostAsync(url, httpContent).Result;
                            content = result.Content.ReadAsStringAsync().Result;
                        }
                    }
                    else
                    {
                        string result = httpClient.GetStringAsync(url).GetAwaiter().GetResult();
                        content = result;
                    }
                }
            }
            return content;
        }




    }
}
