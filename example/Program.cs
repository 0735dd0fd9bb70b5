/*
 * IMPORTS
 */
using System;
using System.Collections.Generic;
using MBOXMergeTool;

namespace Example
{
    /// <summary>
    ///  Writes each progress text of MboxReader to the console
    /// </summary>
    public class ConsoleProgress : IProgressCallback
    {
        public void SetText(string text)
        {
            Console.WriteLine(text);
        }
    }

    /// <summary>
    ///  Splits the MBOX file named on the command line into one .eml file per message
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example.exe path/to/mail.mbox");
                // Exit code 2 means no path was given, 1 means the file is not an MBOX, and 0
                // means it was split.
                return 2;
            }

            MBOXFileReader reader = new MBOXFileReader();
            if (!reader.checkMbox(args[0]))
            {
                Console.Error.WriteLine(args[0] + " is not an MBOX file");
                return 1;
            }

            // false reads every message, while true would stop after four. Each returned path
            // names one written .eml file.
            List<string> files = reader.MboxReader(args[0], false, new ConsoleProgress());
            foreach (string file in files)
            {
                Console.WriteLine(file);
            }
            return 0;
        }
    }
}
