using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;

namespace Mellaza
{
    /// <summary>
    /// Gives the text of a string id in the UI culture's language, from the strings file of that
    /// language beside the exe (Languages\US.txt: one "id=text" a line, UTF-8), read once. A
    /// language with no file falls back to US; an id with no text gives "".
    /// </summary>
    public static class TranslationManager
    {
        private static Dictionary<int, string> _strings = null;

        public static FlowDirection TextDirection
        {
            get
            {
                return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            }
        }

        public static string GetString(int id)
        {
            if (_strings == null)
            {
                _strings = Load(LangIniParser.GetLang(CultureInfo.CurrentUICulture.LCID));
            }

            string text;
            return _strings.TryGetValue(id, out text) ? text : "";
        }

        private static Dictionary<int, string> Load(string lang)
        {
            Dictionary<int, string> strings = new Dictionary<int, string>();
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
                string pathName = Path.Combine(folder, lang + ".txt");
                if (!File.Exists(pathName))
                {
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("No strings file for {0} - Use US", lang));
                    pathName = Path.Combine(folder, "US.txt");
                }

                foreach (string line in File.ReadAllLines(pathName, Encoding.UTF8))
                {
                    int pos = line.IndexOf('=');
                    int id;
                    if (pos > 0 && int.TryParse(line.Substring(0, pos), out id))
                    {
                        strings[id] = line.Substring(pos + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException("TranslationManager.Load", ex);
            }
            return strings;
        }
    }
}
