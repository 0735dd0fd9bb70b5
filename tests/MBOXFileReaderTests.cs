/*
 * IMPORTS
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace MBOXMergeTool.Tests
{
    /// <summary>
    ///  Writes the small input files of the tests in a folder of their own
    /// </summary>
    public static class TestFiles
    {
        /// <summary>
        /// Each call makes a new folder under the temp path, named with a 32-digit hex Guid, so
        /// test inputs never share a folder; the file inside is always mail.mbox, and its full path
        /// is returned.
        /// </summary>
        public static string Write(string text)
        {
            string folder = Path.Combine(Path.GetTempPath(), "mbox-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "mail.mbox");
            File.WriteAllText(path, text);
            return path;
        }
    }

    /// <summary>
    ///  checkMbox and EraseDirectory
    /// </summary>
    public class CheckAndEraseTests
    {
        [Fact]
        public void CheckMboxIsTrueWhenTheFirstLineStartsWithFrom()
        {
            string path = TestFiles.Write("From alice@example.com Mon Jan  1 00:00:00 2024\nSubject: hi\n\nbody\n");

            Assert.True(new MBOXFileReader().checkMbox(path));
        }

        [Fact]
        public void CheckMboxIsFalseForAnotherFileAndAMissingPath()
        {
            MBOXFileReader reader = new MBOXFileReader();

            // This text does contain a From line, but not as its first line, so it is rejected.
            // The missing path must give false rather than throw.
            Assert.False(reader.checkMbox(TestFiles.Write("Subject: hi\nFrom alice@example.com\n")));
            Assert.False(reader.checkMbox(Path.Combine(Path.GetTempPath(), "no-such-" + Guid.NewGuid().ToString("N") + ".mbox")));
        }

        [Fact]
        public void EraseDirectoryRemovesFilesSubfoldersAndTheFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "erase-" + Guid.NewGuid().ToString("N"));
            // Two nested levels, each holding a file, so the true flag has to remove contents
            // below the top folder before the folder itself can go.
            string nested = Path.Combine(folder, "a", "b");
            Directory.CreateDirectory(nested);
            File.WriteAllText(Path.Combine(folder, "top.txt"), "x");
            File.WriteAllText(Path.Combine(nested, "deep.txt"), "y");

            Assert.True(MBOXFileReader.EraseDirectory(folder, true));
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void EraseDirectoryIsFalseForAMissingFolder()
        {
            // A folder that does not exist gives false rather than an exception.
            Assert.False(MBOXFileReader.EraseDirectory(Path.Combine(Path.GetTempPath(), "no-such-" + Guid.NewGuid().ToString("N")), true));
        }
    }

    /// <summary>
    ///  MboxReader: all in one class, since every call writes to and erases the same output folder
    /// </summary>
    public class MboxReaderTests
    {
        /// <summary>
        /// A fixed folder shared by every MboxReader test; the message files are expected here. The
        /// non-MBOX test expects it to hold no files after its call.
        /// </summary>
        private static readonly string Output = Path.Combine(Path.GetTempPath(), "mbox-output");

        private class RecordingCallback : IProgressCallback
        {
            public List<string> Texts = new List<string>();

            public void SetText(string text)
            {
                Texts.Add(text);
            }
        }

        /// <summary>
        /// Each progress text creates a directory with the second message's file name, so writing
        /// 00000001.eml must fail. Repeat calls are harmless because CreateDirectory does nothing
        /// when the folder exists.
        /// </summary>
        private class FolderInTheWayCallback : IProgressCallback
        {
            public void SetText(string text)
            {
                Directory.CreateDirectory(Path.Combine(Output, "00000001.eml"));
            }
        }

        /// <summary>
        /// Builds a mailbox of the given number of messages, each a From line, a Subject, a blank
        /// line and a body. For example, 2 gives sender0 and sender1 with bodies "body 0" and "body
        /// 1"; 0 gives an empty file.
        /// </summary>
        private static string Mailbox(int messages)
        {
            string text = "";
            for (int i = 0; i < messages; i++)
            {
                text += "From sender" + i + "@example.com Mon Jan  1 00:00:00 2024\nSubject: message " + i + "\n\nbody " + i + "\n";
            }
            return TestFiles.Write(text);
        }

        [Fact]
        public void MboxReaderWritesOneEmlFilePerMessageInOrder()
        {
            List<string> files = new MBOXFileReader().MboxReader(Mailbox(3));

            // File names are the message index padded to eight digits, starting at 0: index 2
            // becomes 00000002.eml.
            Assert.Equal(new[] { "00000000.eml", "00000001.eml", "00000002.eml" }, files.ConvertAll(Path.GetFileName).ToArray());
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(Path.Combine(Output, i.ToString("D8") + ".eml"), files[i]);
                string eml = File.ReadAllText(files[i]);
                Assert.StartsWith("From sender" + i + "@example.com", eml);
                Assert.Contains("Subject: message " + i, eml);
                Assert.Contains("body " + i, eml);
                // Checks that a message stops before the next From line, so no text of the
                // following message leaks in.
                Assert.DoesNotContain("sender" + (i + 1), eml);
            }
        }

        [Fact]
        public void MboxReaderReportsProgressToTheCallbackAndTheLabel()
        {
            RecordingCallback callback = new RecordingCallback();
            List<string> labelTexts = new List<string>();
            using (Label label = new Label())
            {
                // Records every change of the label's text, so the test sees each progress update
                // in order.
                label.TextChanged += (sender, e) => labelTexts.Add(label.Text);

                new MBOXFileReader().MboxReader(Mailbox(2), false, callback, label);
            }

            // One text per message, counting from 1, while file names count from 0.
            string[] expected = { "Please wait - reading MBOX Messages : 1", "Please wait - reading MBOX Messages : 2" };
            Assert.Equal(expected, callback.Texts.ToArray());
            Assert.Equal(expected, labelTexts.ToArray());
        }

        [Fact]
        public void MboxReaderThrowsWhenAMessageFileCannotBeWritten()
        {
            Exception ex = Record.Exception(() => new MBOXFileReader().MboxReader(Mailbox(3), false, new FolderInTheWayCallback()));

            // Either exception type is accepted, since writing a file over a directory can raise
            // either.
            Assert.True(ex is IOException || ex is UnauthorizedAccessException, "got " + ex);
        }

        [Fact]
        public void MboxReaderWritesNothingForAFileThatIsNotAnMbox()
        {
            // "From me" is not on the first line, so no message is read.
            Assert.Empty(new MBOXFileReader().MboxReader(TestFiles.Write("Subject: hi\n\nFrom me\n")));
            Assert.Empty(Directory.GetFiles(Output));
        }

        [Fact]
        public void MboxReaderWithMboxCheckStopsAfterFourMessages()
        {
            // With the check flag set, a six-message mailbox yields only four files.
            Assert.Equal(4, new MBOXFileReader().MboxReader(Mailbox(6), true).Count);
        }

        [Fact]
        public void MboxReaderCleansEudoraXHtmlMessages()
        {
            // The first message carries x-html tags and a multipart/related header. The second
            // message ends just before a line starting with an ordinary From.
            string path = TestFiles.Write(
                "From ???@??? Mon Jan 01 00:00:00 2024\n" +
                "Content-Type: multipart/alternative; boundary=\"b\"\n" +
                "<x-html>\n" +
                "Content-Type: multipart/related; boundary=\"c\"\n" +
                "<p>Hello</p></x-html>\n" +
                "From ???@??? Tue Jan 02 00:00:00 2024\n" +
                "last line\n" +
                "From carol@example.com Wed Jan 03 00:00:00 2024\n" +
                "Subject: plain\n");

            List<string> files = new MBOXFileReader().MboxReader(path);

            Assert.Equal(3, files.Count);
            string first = File.ReadAllText(files[0]);
            Assert.Contains("Content-Type: multipart/alternative; boundary=\"b\"", first);
            // The inner multipart/related type is expected as text/html, keeping its boundary.
            Assert.Contains("Content-Type: text/html; boundary=\"c\"", first);
            Assert.Contains("<p>Hello</p>" + Environment.NewLine, first);
            Assert.DoesNotContain("x-html", first);
            // Lines are written with Environment.NewLine even though the input uses \n, and the
            // message ends with its last line before the next From.
            Assert.EndsWith("2024" + Environment.NewLine + "last line" + Environment.NewLine, File.ReadAllText(files[1]));
            Assert.StartsWith("From carol@example.com", File.ReadAllText(files[2]));
        }
    }
}
