/*
 * Reads and writes key=value entries under [section] headers in a UTF-8 text file, with nothing
 * cached. Every call re-reads the whole file through ReadLines, and writeIni rewrites the whole
 * file. Section and key matching is exact and case-sensitive after trimming, a missing file reads
 * as empty, and it is created on the first write.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RennoDor
{
    /// <summary>
    /// ini 配置文件读写（托管实现，每次调用都重新读取文件）
    /// </summary>
    public class IniFile
    {
        private string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        //读取 [section] key 的值，不存在时返回空字符串
        public string readIni(string section, string key)
        {
            string current = null;
            foreach (string line in ReadLines())
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    current = text.Substring(1, text.Length - 2).Trim();
                }
                else if (current == section && KeyOf(text) == key)
                {
                    // The value is everything after the first =, trimmed, so "k = a=b" yields
                    // "a=b", and the first matching line in the section wins.
                    return text.Substring(text.IndexOf('=') + 1).Trim();
                }
            }
            return "";
        }

        //写入 [section] key=value，文件、分区或键不存在时创建
        public void writeIni(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            string current = null;
            int insertAt = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    current = text.Substring(1, text.Length - 2).Trim();
                }
                else if (current == section && KeyOf(text) == key)
                {
                    // An existing key is rewritten in place as key=value with no spaces, dropping
                    // the line's old formatting.
                    lines[i] = key + "=" + value;
                    File.WriteAllLines(path, lines, new UTF8Encoding(false));
                    return;
                }
                if (current == section && text != "")
                {
                    // This tracks the line after the section's last non-blank line, header
                    // included, so a new key lands at the end of its section rather than after
                    // trailing blank lines. In an empty section it goes right below the header.
                    insertAt = i + 1;
                }
            }
            if (insertAt < 0)
            {
                // When the section is not found, a new header and the key are appended at the end
                // of the file.
                lines.Add("[" + section + "]");
                insertAt = lines.Count;
            }
            lines.Insert(insertAt, key + "=" + value);
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
        }

        private static string KeyOf(string line)
        {
            int index = line.IndexOf('=');
            // Requiring index > 0 rejects lines that start with = as well as lines with no =, so
            // those never match a key.
            return index > 0 ? line.Substring(0, index).Trim() : null;
        }
    }
}
