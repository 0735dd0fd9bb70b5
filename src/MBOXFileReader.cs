/*
 * IMPORTS
 * 
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Aspose.Email;
using Aspose.Email.Mime;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace MBOXMergeTool
{
    /// <summary>
    ///  Read a Mbox file returns the extracted EML Files
    /// </summary>
    public class MBOXFileReader
    {
        /// <summary>
        /// checkMbox(string mboxPath)
        /// checks if the MBox file is valid
        /// </summary>
        /// <param name="mboxPath">path to MBox File</param>
        /// <returns>returns TRUE if the mbox file is valid</returns>
        public bool checkMbox(string mboxPath)
        {
            // Stays false unless the first line is read, is non-empty and starts with the mbox
            // separator "From "; a missing file, an unreadable file or any other exception while
            // opening or reading also leaves it false.
            bool mboxCheck = false;
            try
            {

                using (FileStream fileStream = File.OpenRead(mboxPath))
                {
                    // Encoding.Default is used unless a byte order mark is found, because
                    // detectEncodingFromByteOrderMarks is true; 1024 is the buffer size.
                    using (StreamReader streamReader = new StreamReader(fileStream, Encoding.Default, true, 1024))
                    {
                        string line = streamReader.ReadLine();
                        if (!string.IsNullOrEmpty(line) && line.StartsWith("From "))
                        {
                            mboxCheck = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return mboxCheck;
        }

        /// <summary>
        /// PathCombine(string sourcePath, string append)
        /// Combines two paths and appends folder name to path
        /// </summary>
        /// <param name="sourcePath">base path</param>
        /// <param name="append">folder to append to base path</param>
        /// <returns></returns>
        private string PathCombine(string sourcePath, string append)
        {
            // The append string is split on backslashes and each non-empty segment is joined with
            // Path.Combine, so leading, trailing or doubled backslashes add nothing. For example,
            // append "a\b\" on base "C:\t" gives "C:\t\a\b". A null or empty append returns
            // sourcePath unchanged.
            if (!string.IsNullOrEmpty(append))
            {
                string[] sFolders = append.Split('\\');
                foreach (string sf in sFolders)
                {
                    if (!string.IsNullOrEmpty(sf))
                    {
                        sourcePath = Path.Combine(sourcePath, sf);

                    }
                }
            }
            return sourcePath;
        }

        /// <summary>
        /// EraseDirectory(string folderPath, bool recursive)
        /// Erases the folder and its files from the local file system
        /// </summary>
        /// <param name="folderPath">path of the folder to be removed</param>
        /// <param name="recursive">whether sub folders are removed too</param>
        /// <returns>false if the folder does not exist</returns>
        public static bool EraseDirectory(string folderPath, bool recursive)
        {
            // Each file, each subfolder and the final delete has its own try block, so one failure
            // does not stop the rest. A true result only means the folder existed when the call
            // began, not that it is gone.
            try
            {
                // Check if the folder exists
                if (!Directory.Exists(folderPath)) return false;
                // Delete all files contained
                try
                {
                    foreach (string path in Directory.GetFiles(folderPath))
                    {
                        try
                        {
                            File.Delete(path);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }

                // Subfolders are emptied and deleted depth-first before this folder's own
                // Directory.Delete runs, because Directory.Delete without the recursive flag fails
                // on a folder that is not empty.
                if (recursive)
                {
                    try
                    {
                        foreach (string subFolder in Directory.GetDirectories(folderPath))
                        {
                            try
                            {
                                // The recursive call's result is ignored; a subfolder that could
                                // not be removed only makes the parent's Directory.Delete fail,
                                // and that failure is swallowed too.
                                EraseDirectory(subFolder, recursive);
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                try
                {
                    Directory.Delete(folderPath);
                }
                catch
                {
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Mboxreader
        /// Reads the Mbox File and returns the list of eml files
        /// </summary>
        /// <param name="mboxPath">path of the mbx file</param>
        /// <param name="mboxCheck">indicates whether its a valid mbox file</param>
        /// <returns></returns>
        public List<string> MboxReader(string mboxPath, bool mboxCheck = false, IProgressCallback _callback = null, Label pr_status = null)
        {
            // Holds the paths of the .eml files written, in message order. If a non-IO exception
            // stops processing, the paths collected so far are still returned.
            List<string> fileList = new List<string>();
            try
            {
                string mboxoutput = "";
                try
                {
                    if (string.IsNullOrEmpty(mboxoutput))
                    {
                        // Output always goes to a fixed "mbox-output" folder under the temp path,
                        // which is wiped and recreated on each call, so any .eml paths returned by
                        // an earlier call no longer point to files.
                        mboxoutput = PathCombine(Path.GetTempPath(), "mbox-output");
                        if (Directory.Exists(mboxoutput))
                        {
                            EraseDirectory(mboxoutput, true);
                            Directory.CreateDirectory(mboxoutput);
                        }
                        else
                        {
                            Directory.CreateDirectory(mboxoutput);
                        }
                    }
                }
                catch (Exception)
                {
                }

                // The first line is checked again here, so a file that does not start with "From "
                // yields an empty list, while the output folder has still been cleared.
                if (checkMbox(mboxPath))
                {
                    using (FileStream fileStream = File.OpenRead(mboxPath))
                    {
                        using (StreamReader streamReader = new StreamReader(fileStream, Encoding.Default, true, 1024))
                        {
                            StringBuilder sb = new StringBuilder();
                            int count = 0;
                            string line = null;
                            // Becomes true once a line contains the x-html marker, and stays true
                            // until the current message is written to disk.
                            bool x_html = false;
                            // The prefix that marks the start of a new message. Inside x-html
                            // content it switches to "From ???@???", and it returns to "From "
                            // once that message is flushed.
                            string fileStart = "From ";
                            while ((line = streamReader.ReadLine()) != null)
                            {
                                if (!string.IsNullOrEmpty(line))
                                {
                                    if (line.Contains("x-html>"))
                                    {
                                        line = line.Replace("<x-html>", "");
                                        line = line.Replace("</x-html>", "");
                                        line = line.Replace("<X-HTML>>", "");
                                        line = line.Replace("</X-HTML>", "");
                                        x_html = true;
                                    }

                                    if (x_html)
                                    {

                                        if (line.StartsWith("From ???@???"))
                                        {
                                            fileStart = "From ???@???";
                                        }

                                        if (line.StartsWith("Content-Type"))
                                        {
                                            // In x-html messages, multipart Content-Type headers
                                            // are rewritten to text/html. The lazy match stops at
                                            // the first semicolon, so "Content-Type:
                                            // multipart/alternative; boundary=x" becomes
                                            // "Content-Type: text/html; boundary=x".
                                            line = Regex.Replace(line, "Content-Type: multipart(.|\n)*?;", "Content-Type: text/html;");
                                        }
                                    }
                                }
                                // When mboxCheck is true, reading stops after the fourth message
                                // is written, because count is then 4, so only a sample of the
                                // file is extracted.
                                if (mboxCheck && count > 3)
                                {
                                    break;
                                }
                                try
                                {
                                    // A message is flushed when the next separator line arrives or
                                    // when the stream ends. The separator line then starts the
                                    // next message's buffer.
                                    if (line.StartsWith(fileStart) || streamReader.EndOfStream)
                                    {
                                        // On the final line, that line is added to the buffer
                                        // before writing unless it is itself a separator.
                                        if (streamReader.EndOfStream && !line.StartsWith(fileStart))
                                        {
                                            sb.AppendLine(line);
                                        }
                                        // The buffer is empty only when the very first separator
                                        // is read, so no empty file is written before the first
                                        // message.
                                        if (sb.Length > 0)
                                        {
                                            string messageData = sb.ToString();
                                            // write to provide local directory path
                                            string fileNM = count.ToString("D8");
                                            string fileName = PathCombine(mboxoutput, fileNM + ".eml");
                                            if (x_html)
                                            {
                                                x_html = false;
                                                fileStart = "From ";
                                            }
                                            File.WriteAllText(fileName, messageData);
                                            fileList.Add(fileName);
                                            // Incremented after the write, so count always equals
                                            // the number of messages written and drives both the
                                            // progress text and the sample limit.
                                            count++;
                                            if (_callback != null)
                                            {
                                                _callback.SetText("Please wait - reading MBOX Messages : " + count.ToString());
                                            }
                                            if (pr_status != null)
                                            {
                                                // A Label created on another thread must be updated
                                                // through Invoke, which runs the delegate on the UI
                                                // thread and waits for it to finish. Errors while
                                                // setting the text are ignored.
                                                if (pr_status.InvokeRequired)
                                                {
                                                    pr_status.Invoke(new MethodInvoker(delegate ()
                                                    {
                                                        try
                                                        {
                                                            pr_status.Text = "Please wait - reading MBOX Messages : " + count.ToString();
                                                        }
                                                        catch { }
                                                    }));
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        pr_status.Text = "Please wait - reading MBOX Messages : " + count.ToString();
                                                    }
                                                    catch { }
                                                }
                                            }
                                        }
                                        // At end of stream there is no next message, so no new
                                        // buffer is started.
                                        if (!streamReader.EndOfStream)
                                        {
                                            sb = new StringBuilder();
                                            sb.AppendLine(line);
                                        }
                                    }
                                    else
                                    {
                                        sb.AppendLine(line);
                                    }
                                }
                                catch (Exception ex) when (!(ex is IOException || ex is UnauthorizedAccessException))
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) when (!(ex is IOException || ex is UnauthorizedAccessException))
            {
            }
            return fileList;
        }

    }
}
