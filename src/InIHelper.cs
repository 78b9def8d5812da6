/*
 * Reads and writes single INI key values through IniFile, converting read text to the requested
 * type.
 */
using System;
using System.IO;

namespace PubOperate
{
    public class InIHelper
    {
        /// <summary>
        /// 读取配置
        /// </summary>
        /// <param name="file">ini文件路径</param>
        /// <param name="section">节点</param>
        /// <param name="key">键</param>
        public static T ReadConfig<T>(string file, string section, string key)
        {
            // A missing file, or a null or empty value, yields default(T); reading never creates
            // the file.
            if (File.Exists(file))
            {
                var read = new IniFile(file);
                string value = read.ReadContentValue(section, key);
                if (string.IsNullOrEmpty(value)) return default(T);
                // Enum names match ignoring case; other types go through Convert.ChangeType, so
                // unparsable text throws rather than returning the default.
                if (typeof(T).IsEnum)
                {
                    return (T)Enum.Parse(typeof(T), value, true);
                }
                else
                {
                    return (T)Convert.ChangeType(value, typeof(T));
                }
            }
            return default(T);
        }

        /// <summary>
        /// 写入配置
        /// </summary>
        /// <param name="file">ini文件路径</param>
        /// <param name="section">节点</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public static void WriteConfig(string file, string section, string key, string value)
        {
            // An empty path is ignored silently; a missing file is created empty and closed by the
            // using block before IniFile opens it.
            if (string.IsNullOrEmpty(file))
            {
                return;
            }
            if (!File.Exists(file))
            {
                using (var stream = new FileStream(file, FileMode.Create))
                {
                }
            }
            var write = new IniFile(file);
            write.WriteContentValue(section, key, value);
        }
    }
}
