/*
 * Checks Translator lookups: a known button name, the ArgumentException for an unknown key, and
 * formatting a string taken from the calling assembly's table.
 */
using System;
using Dravelin.Shared;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;
using Xunit;

namespace Dravelin.Tests.Shared
{
    public class TranslatorTests
    {
        [Fact]
        public void LooksUpTheStringsTableAndRefusesAMissingKey()
        {
            Assert.Equal("Cancel", CommonStrings.GetButtonName("Cancel"));

            // The message names the missing key prefixed by the type name, here
            // InvException_NoSuchKey.
            ArgumentException exception = Assert.Throws<ArgumentException>(() => Translator.GetString(typeof(InvException), "NoSuchKey"));
            Assert.Contains("InvException_NoSuchKey", exception.Message);
        }

        [Fact]
        public void FormatsAStringOfTheCallersOwnTable()
        {
            // No type is passed, so the key resolves in this test assembly's table, with Dravelin
            // filling the placeholder.
            Assert.Equal("Hello, Dravelin.", Translator.GetFormattedString("TranslatorTests_Greeting", "Dravelin"));
        }
    }
}
