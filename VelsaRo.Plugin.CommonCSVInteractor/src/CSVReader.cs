/*
 * Reads a semicolon-separated cheque export into row models, but only after checking that the file
 * ends with an end-of-file marker. Read is a lazy iterator, so the marker check, the file opening
 * and all parsing happen only when the caller enumerates the result. It stops at the first
 * malformed line and skips rows that CSVRowModel.Parse rejects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VelsaRo.Plugin.CommonCSVInteractor.Models;
using Microsoft.VisualBasic.FileIO;

namespace VelsaRo.Plugin.CommonCSVInteractor
{
    public class CSVReader
    {
        public IEnumerable<CSVRowModel> Read(string fullPath)
        {
            // This runs on the first MoveNext, not when Read is called, because the method is an
            // iterator.
            if (!IsConsistent(fullPath))
            {
                Plugin.Ctx.Log.ErrorFormat(this, "File {0} is inconsistent, skip", fullPath);
                yield break;
            }

            string[] fields;
            CSVRowModel rm;
            using (var tfp = new TextFieldParser(fullPath))
            {
                // Lines starting with '#' are skipped, and quoted fields may contain ';' without
                // being split.
                tfp.CommentTokens = new[] { "#" };
                tfp.SetDelimiters(new[] { ";" });
                tfp.HasFieldsEnclosedInQuotes = true;

                while (!tfp.EndOfData)
                {
                    // Read in the fields for the current line (csv line)
                    try
                    {
                        fields = tfp.ReadFields();
                    }
                    catch (MalformedLineException)
                    {
                        Plugin.Ctx.Log.WarnFormat(this, "Can't parse line {0}, abort reading", tfp.ErrorLine);
                        // Rows yielded before the bad line have already reached the caller; only
                        // the rest of the file is dropped.
                        yield break;
                    }
                    rm = CSVRowModel.Parse(fields);
                    if (rm != null)
                    {
                        yield return rm;
                    }
                    else
                    {
                        // The raw fields are joined back with ';' so the rejected line appears
                        // roughly as it was in the file.
                        Plugin.Ctx.Log.WarnFormat(this, "Can't parse line {0}, skip", string.Join(";", fields));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the 9-byte UTF-8 marker ends at the end of the file or up to 9 bytes
        /// before it, which allows trailing bytes such as a line break.
        /// </summary>
        public bool IsConsistent(string fullPath)
        {
            byte[] eofMark = Encoding.UTF8.GetBytes("___EOF___");
            var markLength = eofMark.Length;
            long fileSize = new FileInfo(fullPath).Length;
            if (fileSize < markLength) return false;
            using (var fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
            {
                byte[] lastBytes = new byte[markLength];
                // The scan is limited to 10 offsets and to the bytes in front of the marker; for
                // example, a 12-byte file gets 3 offsets.
                long checkCycle = (fileSize - markLength >= 10 ? 10 : fileSize - markLength);
                for (int i = 0; i < checkCycle; i++)
                {
                    // On pass i the window starts markLength + i bytes before the end; for
                    // example, "___EOF___\r\n" matches at i = 2.
                    fs.Seek(-(markLength + i), SeekOrigin.End);
                    fs.Read(lastBytes, 0, markLength);
                    if (eofMark.SequenceEqual(lastBytes)) return true;
                }
                return false;
            }
        }
    }
}
