/*
 * Maps a Windows locale ID to the name of the section in the embedded Lang resource, read as ini
 * text, whose body holds that ID as a hexadecimal value. "US" is returned when no line matches or
 * when reading the resource throws.
 */
using System;
using System.Linq;


namespace Mellaza
{
    static class LangIniParser
    {
        public static string GetLang(int LCID)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, String.Format("  LangIniParser.GetLang"));
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, String.Format("    [IN] LCID = {0}", LCID));

            try
            {
                // For LCID 1033 this builds "=0x409": upper-case hex with no zero padding, so
                // entries in the resource must be written in that form to be found.
                string IDStr = String.Format("={0}", "0x" + LCID.ToString("X"));
                string RetVal = "";

                // this string is loaded from resource code ... use string as source of ini
                string[] lines = Mellaza.Properties.Resources.Lang.Split(new[] { "\r\n" }, StringSplitOptions.None);
                string CurContainer = "";
                for (int i = 0; i < lines.Length; i++)
                {
                    string Str = lines[i];
                    if ((Str.StartsWith("[")) && (Str.EndsWith("]")))
                    {
                        CurContainer = Str.Substring(1, Str.Length - 2);
                    }
                    // This is a plain substring test on every line, headers included, so the first
                    // line containing the text anywhere wins and the section seen most recently is
                    // returned. A match before any header gives "", which then becomes "US".
                    int Pos = Str.IndexOf(IDStr);
                    if (Pos != -1)
                    {
                        RetVal = CurContainer;
                        LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, String.Format("    [SET] RetValue = {0}", RetVal));
                        break;
                    }
                } // end of for
                if (RetVal == "")
                {
                    LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, String.Format("No Code of {0} - Return US", LCID));
                    RetVal = "US";
                }
                return RetVal;
            }
            catch (Exception e)
            {
                string CommentTag = String.Format("LangIniParser.GetLang");
                LogManager.LogException(CommentTag, e);
                return "US";
            }
        } // end of GetLang

    }
}
