/*
 * Tests small helpers: command-line switch parsing, building and reading XML with XmlEx, quoting,
 * trailing backslashes, and deleting a directory tree. Each test builds its own input and removes
 * any file it writes.
 */
using System;
using System.IO;
using System.Xml;
using MELMETIX.Corelib;
using Xunit;

namespace Accelerator.Tests
{
    public class CommandLineParametersTests
    {
        [Fact]
        public void SwitchesMapLetterToValueIgnoringCase()
        {
            // -Lda-DK gives switch L the value da-DK, and /x is a switch with no value. plain has
            // no leading sign, so it sets no switch and Value('p') returns the empty string.
            CommandLineParameters p = new CommandLineParameters(new[] { "-Lda-DK", "/x", "plain" });
            Assert.Equal("da-DK", p.Value('l'));
            Assert.True(p.Exists('X'));
            Assert.False(p.ExistsNotEmpty('x'));
            Assert.Equal("", p.Value('p'));
        }

        [Fact]
        public void CaseMattersWhenNotIgnored()
        {
            // The second argument, false, makes case matter, so L and l are different switches.
            CommandLineParameters p = new CommandLineParameters(new[] { "-Lda" }, false);
            Assert.False(p.Exists('l'));
            Assert.Equal("da", p.Value('L'));
        }

        [Fact]
        public void RepeatedSwitchAndBareDashThrow()
        {
            // With case ignored, -la and -Lb name the same switch, so the repeat throws. A lone
            // dash names no letter and throws as well.
            Assert.ThrowsAny<ArgumentException>(() => new CommandLineParameters(new[] { "-la", "-Lb" }));
            Assert.ThrowsAny<ArgumentException>(() => new CommandLineParameters(new[] { "-" }));
        }
    }

    public class XmlExTests
    {
        [Fact]
        public void BuildsTreeAndReadsValues()
        {
            XmlDocument doc = new XmlDocument();
            XmlNode root = XmlEx.AddTag(doc, "bialicense");
            XmlEx.AddAttribute(XmlEx.AddTag(root, "area"), "licenseid", "FIN");
            XmlEx.AddText(XmlEx.AddTag(root, "database"), "BIA");
            Assert.Equal("FIN", XmlEx.Value(doc, "/bialicense/area/@licenseid"));
            Assert.Equal("BIA", XmlEx.Value(doc, "/bialicense/database/text()"));
            // A missing node yields the given default, or the empty string when the flag is false.
            // The path-only overload must throw exactly Exception, since Assert.Throws rejects
            // subtypes.
            Assert.Equal("none", XmlEx.Value(doc, "/bialicense/missing", "none"));
            Assert.Equal("", XmlEx.Value(doc, "/bialicense/missing", false));
            Assert.Throws<Exception>(() => XmlEx.Value(doc, "/bialicense/missing"));
        }

        [Fact]
        public void CloneCopiesElementsAttributesAndFirstTextOnly()
        {
            XmlDocument source = new XmlDocument();
            source.LoadXml("<a k='1'>t<!--c--><b>u</b></a>");
            XmlDocument target = new XmlDocument();
            XmlEx.AddTag(target, "root");
            // With true, the comment is dropped and the child element b is copied along with the
            // attribute and text.
            XmlEx.Clone(source.DocumentElement, target.DocumentElement, true);
            Assert.Equal("<root><a k=\"1\">t<b>u</b></a></root>", target.OuterXml);

            // Clone appends, so this second copy becomes root's last child. With false it gets
            // only the attribute and the first text.
            XmlEx.Clone(source.DocumentElement, target.DocumentElement, false);
            Assert.Equal("<a k=\"1\">t</a>", target.DocumentElement.LastChild.OuterXml);
        }

        [Fact]
        public void SaveWritesUnicodeFile()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<a>æ</a>");
            string file = Path.GetTempFileName();
            XmlEx.Save(doc, file);
            byte[] bytes = File.ReadAllBytes(file);
            File.Delete(file);
            // FF FE is the UTF-16 little-endian byte order mark, which shows the file was written
            // as Unicode.
            Assert.Equal(0xFF, bytes[0]);
            Assert.Equal(0xFE, bytes[1]);
        }
    }

    public class CorelibHelperTests
    {
        [Fact]
        public void QuoteDoublesTheQuoteCharacter()
        {
            // The text is wrapped in the quote character, and each quote inside it is doubled.
            Assert.Equal("'it''s'", StringEx.Quote("it's", '\''));
        }

        [Fact]
        public void BackslashIsAddedOrRemovedOnce()
        {
            Assert.Equal(@"C:\a\", PathEx.IncludeBackslash(@"C:\a"));
            Assert.Equal(@"C:\a\", PathEx.IncludeBackslash(@"C:\a\"));
            // Only one trailing backslash is removed, so a doubled one leaves a single backslash.
            Assert.Equal(@"C:\a\", PathEx.ExcludeBackslash(@"C:\a\\"));
            Assert.Equal(@"C:\a", PathEx.ExcludeBackslash(@"C:\a"));
        }

        [Fact]
        public void DeleteRemovesTreeWithReadOnlyFiles()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            string file = Path.Combine(root, "sub", "f.txt");
            File.WriteAllText(file, "x");
            // The read-only file inside the tree must not stop the delete.
            File.SetAttributes(file, FileAttributes.ReadOnly);
            DirectoryEx.Delete(root);
            Assert.False(Directory.Exists(root));
        }
    }
}
