/*
 * Checks that a localized text starts with its default in every language and that a translation
 * set on one item is shared with any later item built from the same default.
 */
using System;
using Common.Localization;
using Xunit;

namespace WelroTor.Tests.Common
{
    public class LocalizationTests
    {
        [Fact]
        public void TextsFallBackToTheDefaultAndEachLanguageIsKeptInTheTable()
        {
            // The Guid suffix makes the default unique, so the shared table holds no translation
            // for it from another test.
            var text = "Copy pending orders " + Guid.NewGuid();
            var item = new LocalizationValues(text);
            Assert.Equal(text, item.EnglishValue);
            Assert.Equal(text, item.JapaneseValue);

            item.JapaneseValue = "保留中の注文をコピー";
            Assert.Equal("保留中の注文をコピー", item.JapaneseValue);
            Assert.Equal(text, item.EnglishValue);

            // A second text with the same default takes both languages from the shared table.
            var twin = new LocalizationValues(text);
            // Set through the first item only, yet the twin reads it back.
            Assert.Equal("保留中の注文をコピー", twin.JapaneseValue);
            Assert.Equal(text, twin.EnglishValue);
        }
    }
}
