/*
 * Imports
 */
using System.Collections.Generic;


namespace MBOXMergeTool
{
    /// <summary>
    /// Holds one parsed document: its file name, document type, key/value node data, attachment
    /// references, attachments with their contents, and body parts.
    /// </summary>
    public class dxlfiledataobject
    {
        public string filename { get; set; }
        public string doctype { get; set; }
        public List<NodeDataValue> dxldata { get; set; }

        public List<AttachmentRef> attachmentref { get; set; }

        public List<AttachmentFal> Attachments { get; set; }

        public List<messageBody> Body { get; set; }
    }

    /// <summary>
    /// One body part, with its type, text and encoding, each stored as a plain string.
    /// </summary>
    public class messageBody
    {
        public string messagetype { get; set; }
        public string MessageBody { get; set; }
        public string encoding { get; set; }
    }

    public class AttachmentRef
    {


    }

    /// <summary>
    /// One attachment, with its name, raw bytes in filedata, and a file path.
    /// </summary>
    public class AttachmentFal
    {
        public string filename { get; set; }
        public byte[] filedata { get; set; }

        public string filepath { get; set; }
    }

    /// <summary>
    /// One key/value entry. The type field is a free-form string.
    /// </summary>
    public class NodeDataValue
    {
        public string Key;
        public string Value;
        public string type;
    }
}
