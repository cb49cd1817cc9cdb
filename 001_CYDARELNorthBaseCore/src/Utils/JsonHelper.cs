/*
 * Provides extension methods around Newtonsoft.Json that turn objects into JSON and back, plus
 * DataTable conversion. Each call builds its own settings, and all of them use camelCase names and
 * drop nulls. ToJson and DataTableToJson write type names, while FromJson and FromJson2 read with
 * type handling off. DataTableToList maps rows to objects through GetItem by matching column names
 * to property names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CYDAREL.North.BaseCore.Utils
{
    /// <summary>
    /// Json序列化帮助类
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// 序列化对象 成Json字符串
        /// </summary>
        public static string ToJson(this object obj)
        {
            // TypeNameHandling.All adds a "$type" entry to objects and collections, so this output
            // is not the plain camelCase shape that another reader might expect.
            var jsonConfig = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.All,
                ContractResolver = new CamelCasePropertyNamesContractResolver() //序列化时，key转换为驼峰模式
            };
            return JsonConvert.SerializeObject(obj, jsonConfig);
        }

        /// <summary>
        /// 序列化对象成jtoken
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static JArray ToJsonToken(this object obj)
        {
            // JArray.FromObject throws unless obj serializes to an array, such as a list, and it
            // uses default settings, not the camelCase ones above.
            return JArray.FromObject(obj);
        }

        /// <summary>
        /// 反序列化Json字符串 成 Object对象
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T FromJson<T>(this object json) where T : class
        {
            var jsonConfig = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.None,
                ContractResolver = new CamelCasePropertyNamesContractResolver() //序列化时，key转换为驼峰模式
            };
            // Any object is accepted and its ToString text is parsed, so a string is used as is.
            // Null input returns default, which is null for a class T.
            if (json != null) {
                var jsonStr = json.ToString();
                return JsonConvert.DeserializeObject<T>(jsonStr!, jsonConfig);
            }

            return default;
           

        }

        /// <summary>
        /// 反序列化Json字符串 成 Object对象
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T FromJson2<T>(this string value)
        {
            var jsonConfig = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.None,
                ContractResolver = new CamelCasePropertyNamesContractResolver() //序列化时，key转换为驼峰模式
            };
            // Unlike FromJson, this has no class constraint and no null check, and
            // DeserializeObject throws on a null value.
            return JsonConvert.DeserializeObject<T>(value, jsonConfig);

        }

        /// <summary>
          /// DataTable转换为Json
          /// </summary>
          /// <param name="dt"></param>
          /// <returns></returns>
        public static string DataTableToJson(System.Data.DataTable dt)
        {
            var jsonConfig = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.All,
                ContractResolver = new CamelCasePropertyNamesContractResolver() //序列化时，key转换为驼峰模式
            };
            string jsonString = string.Empty;
            // A null table or one with no rows gives an empty string, not "[]".
            if (dt != null && dt.Rows.Count > 0)
            {
                return JsonConvert.SerializeObject(dt, jsonConfig);

            }
            return jsonString;
        }

        public static List<T> DataTableToList<T>(this System.Data.DataTable dt)
        {
            List<T> list = new List<T>();
            // dt must not be null; each row becomes one T, in row order.
            foreach (System.Data.DataRow dataRow in dt.Rows)
            {
                //这里也用到了反射，构造实例
                T obj = GetItem<T>(dataRow);
                list.Add(obj);
            }
            return list;
        }

        private static T GetItem<T>(System.Data.DataRow dr)
        {
            Type temp = typeof(T);
            // Activator.CreateInstance<T> needs T to have a public parameterless constructor.
            T obj = Activator.CreateInstance<T>();

            foreach (System.Data.DataColumn column in dr.Table.Columns)
            {
                foreach (System.Reflection.PropertyInfo pro in temp.GetProperties())
                {
                    // The name match is case-sensitive and ordinal, and columns without a
                    // property, or properties without a column, are skipped. A DBNull cell or a
                    // mismatched cell type makes SetValue throw.
                    if (pro.Name == column.ColumnName)
                        pro.SetValue(obj, dr[column.ColumnName], null);
                }
            }
            return obj;
        }
    }
}
