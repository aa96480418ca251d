/*
 * Maps a file extension to a short type label and to a yes/no edit flag, using two separate static
 * methods that share no state and need no call order. Both lower-case the extension first and
 * expect it to include the leading dot.
 */
using System;

namespace TeleprompterUtils
{
    /// <summary>
    /// Utility library used for managing files.
    /// </summary>
    public class DocumentUtil
    {

        /// <summary>
        /// Determine the file type base on the extension.
        /// </summary>
        /// <param name="extension">File extension</param>
        public static string FileType(string extension)
        {
            string fileType = "unidentifiedfile";

            // Extension must not be null here, since ToLower is called on it directly; an input
            // like ".PDF" becomes ".pdf" and yields "pdf".
            switch (extension.ToLower())
            {
                case ".txt":
                    fileType = "txt";
                    break;
                case ".pdf":
                    fileType = "pdf";
                    break;
                // Both Word extensions share one label, so ".DOCX" and ".doc" each return "word".
                case ".doc":
                    fileType = "word";
                    break;
                case ".docx":
                    fileType = "word";
                    break;
                default:
                    fileType = "unidentifiedfile";
                    break;
            }

            return fileType;
        }

        /// <summary>
        /// Determine if the given extension can be edited.
        /// </summary>
        public static bool IsSupportEdit(string extension)
        {
            bool isSupportEdit = false;

            // Null or empty input returns false without reaching the switch.
            if (!string.IsNullOrEmpty(extension))
            {
                string ext = extension.ToLower();

                // Only the listed extensions give true; ".txt" and ".pdf" have FileType labels but
                // stay not editable.
                switch (ext)
                {
                    case ".xls":
                    case ".xlsx":
                    case ".doc":
                    case ".docx":
                    case ".ppt":
                    case ".pptx":
                    case ".vsd":
                        isSupportEdit = true;
                        break;
                }
            }

            return isSupportEdit;
        }


    }
}
