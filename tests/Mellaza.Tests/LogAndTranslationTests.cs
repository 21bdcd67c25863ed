/*
 * Checks string lookup and exception logging against the real strings file and log file, with no
 * settings changed.
 */
using System;
using System.IO;
using Xunit;

namespace Mellaza.Tests
{
    public class LogAndTranslationTests
    {
        [Fact]
        public void GetStringGivesTheUSTextAndEmptyForAnUnknownId()
        {
            // The strings load once into a static cache from the UI culture's file, so these texts
            // hold only when that culture resolves to US.
            Assert.Equal("Version 00", TranslationManager.GetString(37));
            Assert.Equal("Home", TranslationManager.GetString(600));
            Assert.Equal("", TranslationManager.GetString(99999));
        }

        [Fact]
        public void LoggedExceptionGoesToTheLogFileWithItsTagAndMessage()
        {
            // A GUID tag makes the expected line unique in the shared log.
            string tag = "LogTest." + Guid.NewGuid().ToString("N");
            try
            {
                throw new InvalidOperationException("disk went away");
            }
            catch (Exception ex)
            {
                LogManager.LogException(tag, ex);
            }

            string log = File.ReadAllText(LogManager.LogFilePathName);
            Assert.Contains(tag + ": disk went away", log);
            Assert.Contains("[EXCEPTION]", log);
        }
    }
}
