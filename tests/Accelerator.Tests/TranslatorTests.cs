/*
 * Checks the Translator lookups: UI texts with format placeholders, solution texts that follow
 * AcceleratorRegistry's SolutionLocale or a given language and context, and the fallback for keys
 * or languages without their own text.
 */
using Accelerator.Registry;
using Xunit;

namespace Accelerator.Tests
{
    public class TranslatorTests
    {
        [Fact]
        public void UIKeyGivesEnglishTextWithPlaceholdersForFormat()
        {
            // LicensePage2 holds a placeholder that string.Format fills with the date.
            Assert.Equal("The licence expires on 1 May 2030.",
                         string.Format(Translator.TranslateUI("LicensePage2"), "1 May 2030"));
        }

        [Fact]
        public void TranslateSolutionFollowsSolutionLocale()
        {
            string saved = AcceleratorRegistry.Instance.SolutionLocale;
            try
            {
                // The locale is process-wide, so it is saved above and restored in finally.
                AcceleratorRegistry.Instance.SolutionLocale = "de";
                // The context is an array holding one default LangContext.
                Assert.Equal("Januar", Translator.TranslateSolution("january", new LangContext[1]));
                AcceleratorRegistry.Instance.SolutionLocale = "w1";
                Assert.Equal("January", Translator.TranslateSolution("january", new LangContext[1]));
            }
            finally
            {
                AcceleratorRegistry.Instance.SolutionLocale = saved;
            }
        }

        [Fact]
        public void ProductContextAndLanguageWithoutOwnTextFallBackToGeneralEnglish()
        {
            Assert.Equal("January", Translator.TranslateSolution("january", "fr", LangContext.DynamicsNAV));
        }

        [Fact]
        public void UnknownKeyComesBackAsItself()
        {
            // An unknown key comes back unchanged instead of throwing.
            Assert.Equal("noSuchKey", MELMETIX.Corelib.Translator.TranslateUI("noSuchKey"));
        }
    }
}
