/*
 * Builds a catalogue that maps SVG symbol names to file paths. The files come from an SvgSymbols
 * folder next to the assembly and from a per-application folder under the user's roaming
 * application data. The MD5 hash of each accepted file is kept, so a file whose content is already
 * registered is rejected even under another name. A name that is already taken is also rejected.
 * Callers can add entries, list names, resolve a name to a path, or test raw bytes against the
 * known hashes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Common.Labels
{
    public class SvgSymbolsService
    {
        /// <summary>
        /// Key is the file name without extension, value is the full file path.
        /// </summary>
        Dictionary<string, string> m_svgSymbolsDictionary;
        /// <summary>
        /// Base64 MD5 hashes of each registered file, added alongside each dictionary entry.
        /// </summary>
        List<string> m_hashs;

        /// <summary>
        /// Конструктор
        /// </summary>
        public SvgSymbolsService(string app)
        {
            m_svgSymbolsDictionary = new Dictionary<string, string>();
            m_hashs = new List<string>();

            // CodeBase is a file URI; stripping the scheme prefix gives a local path whose
            // directory holds the built-in SvgSymbols folder.
            string path = Path.Combine(Path.GetDirectoryName(GetType().Assembly.GetName().CodeBase.Replace(@"file:///", string.Empty)), "SvgSymbols");
            List<string> strings = new List<string>();

            /// Добавление встроенных фигур
            if (Directory.Exists(path))
            {
                // Все sgv файлы выполняют роль примеров и строительных блоков
                strings.AddRange(Directory.GetFiles(path, "*.svg"));
            }

            /// Добавление пользовательских фигур
            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), app) + "\\SvgSymbols\\";
            if (Directory.Exists(path))
            {
                strings.AddRange(Directory.GetFiles(path, "*.svg"));
            }

            // Built-in files are listed before user files, so on a clash of name or content the
            // built-in file is kept; Distinct removes only identical paths.
            strings.Distinct().ToList().ForEach(x =>
                {
                    string symName = Path.GetFileNameWithoutExtension(x);

                    if (!Exist(x) && !m_svgSymbolsDictionary.ContainsKey(symName))
                    {
                        m_svgSymbolsDictionary.Add(symName, x);
                        m_hashs.Add(GetHash(x));
                    }
                }
            );
        }
        /// <summary>
        /// Существует ли фигура по хешу
        /// </summary>
        public bool Exist(string fileName)
        {            
            // Reads and hashes the file on each call, so a missing file throws from
            // File.ReadAllBytes.
            if (m_hashs.Contains(GetHash(fileName)))
            {
                return true;
            }
            return false;
        }

        private string GetHash(string fileName)
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            MD5 md5 = MD5.Create();
            bytes = md5.ComputeHash(bytes);
            // Base64 of the 16-byte MD5 digest, the same form that Exist(byte[]) compares against.
            return Convert.ToBase64String(bytes);
        }
        /// <summary>
        /// Добавление фигуры в словарь
        /// </summary>
        public void AddSvgSymbol(string key, string value)
        {
            // Same rule as the constructor: duplicate content or an existing key leaves the
            // catalogue unchanged without an error.
            if(!Exist(value) && !m_svgSymbolsDictionary.ContainsKey(key))
            {
                m_svgSymbolsDictionary.Add(key, value);
                m_hashs.Add(GetHash(value));
            }
        }

        /// <summary>
        /// Получение фигуры по ключу
        /// </summary>
        public string GetSvgSymbolFilePathByName(string svgSymbolName)
        {
            /// ключ - имя файла без расширения
            svgSymbolName = Path.GetFileNameWithoutExtension(svgSymbolName);
            // For example, "arrow.svg" and "arrow" resolve to the same entry; an unknown name
            // throws FileNotFoundException with the name plus .svg as its message.
            if (m_svgSymbolsDictionary.Keys.Contains(svgSymbolName))
            {
                return m_svgSymbolsDictionary[svgSymbolName];
            }
            else
            {
                throw new FileNotFoundException(string.Format("{0}.svg", svgSymbolName));
            }
        }

        public List<string> SvgSymbols()
        {
            return m_svgSymbolsDictionary.Keys.ToList();
        }

        /// <summary>
        /// Существует ли фигура по хешу
        /// </summary>
        public bool Exist(byte[] bytes)
        {
            // Null or empty input is reported as unknown without hashing.
            if (bytes == null || bytes.Length == 0) return false;

            MD5 md5 = MD5.Create();
            bytes = md5.ComputeHash(bytes);

            return m_hashs.Contains(Convert.ToBase64String(bytes));
        }
    }
}
