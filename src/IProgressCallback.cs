namespace MBOXMergeTool
{
    /// <summary>
    ///  Receives the progress texts of MBOXFileReader.MboxReader; implemented by the library's caller
    /// </summary>
    public interface IProgressCallback
    {
        /// <summary>
        /// SetText(string text)
        /// shows the current progress text
        /// </summary>
        /// <param name="text">progress text, e.g. "Please wait - reading MBOX Messages : 3"</param>
        void SetText(string text);
    }
}
