// Stand-in for the DotNetDBF reader (not served by the package registry): reads dBASE / FoxPro
// tables record by record, with memo text from the FoxPro memo (.fpt) file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DotNetDBF
{
    public class DBFField
    {
        public string Name { get; internal set; }
        public char DataType { get; internal set; }
        public int FieldLength { get; internal set; }
        public int DecimalCount { get; internal set; }
    }

    /// <summary>
    /// Values come back by field type: C as trimmed string, N and F as decimal, D as DateTime,
    /// L as bool, M as the memo text; a blank value is null. Deleted records are skipped.
    /// </summary>
    public class DBFReader : IDisposable
    {
        private readonly BinaryReader _reader;
        private readonly int _recordCount;
        private readonly int _recordLength;
        private int _recordsRead;
        private FileStream _memo;
        private int _memoBlockSize;

        public DBFField[] Fields { get; private set; }
        public Encoding CharEncoding { get; set; }
        /// <summary>
        /// Path of the memo file; it is opened when the first memo value is read.
        /// </summary>
        public string DataMemoLoc { get; set; }

        public DBFReader(string path)
        {
            CharEncoding = Encoding.ASCII;
            _reader = new BinaryReader(File.OpenRead(path));
            var header = _reader.ReadBytes(32);
            if (header.Length < 32) throw new IOException("Not a DBF table: " + path);
            _recordCount = BitConverter.ToInt32(header, 4);
            int headerLength = BitConverter.ToUInt16(header, 8);
            _recordLength = BitConverter.ToUInt16(header, 10);
            var fields = new List<DBFField>();
            while (_reader.BaseStream.Position + 32 <= headerLength)
            {
                var descriptor = _reader.ReadBytes(32);
                if (descriptor[0] == 0x0D) break;
                var nameLength = Array.IndexOf(descriptor, (byte)0, 0, 11);
                fields.Add(new DBFField
                {
                    Name = Encoding.ASCII.GetString(descriptor, 0, nameLength < 0 ? 11 : nameLength),
                    DataType = (char)descriptor[11],
                    FieldLength = descriptor[16],
                    DecimalCount = descriptor[17]
                });
            }
            Fields = fields.ToArray();
            _reader.BaseStream.Position = headerLength;
        }

        /// <summary>
        /// The next record that is not deleted, or null after the last one.
        /// </summary>
        public object[] NextRecord()
        {
            while (_recordsRead < _recordCount)
            {
                var record = _reader.ReadBytes(_recordLength);
                _recordsRead++;
                if (record.Length < _recordLength) break;
                if (record[0] == '*') continue;
                var values = new object[Fields.Length];
                var offset = 1;
                for (var i = 0; i < Fields.Length; i++)
                {
                    values[i] = Read(Fields[i], record, offset);
                    offset += Fields[i].FieldLength;
                }
                return values;
            }
            return null;
        }

        private object Read(DBFField field, byte[] record, int offset)
        {
            if (field.DataType == 'M' && field.FieldLength == 4)
            {
                var block = BitConverter.ToInt32(record, offset);
                return block == 0 ? null : ReadMemo(block);
            }
            var text = CharEncoding.GetString(record, offset, field.FieldLength).TrimEnd(' ', '\0');
            switch (field.DataType)
            {
                case 'C':
                    return text;
                case 'N':
                case 'F':
                    return text.Trim().Length == 0 ? null : (object)decimal.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
                case 'D':
                    return text.Trim().Length == 0 ? null : (object)DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture);
                case 'L':
                    return text.Trim().Length == 0 || text.Trim() == "?" ? null : (object)("YyTt".IndexOf(text.Trim()[0]) >= 0);
                case 'M':
                    return text.Trim().Length == 0 ? null : ReadMemo(int.Parse(text.Trim(), CultureInfo.InvariantCulture));
                default:
                    return text;
            }
        }

        /// <summary>
        /// FPT layout: the block size at bytes 6-7 of the header; a memo block starts with its type
        /// and length (both big-endian), then the text.
        /// </summary>
        private string ReadMemo(int block)
        {
            if (_memo == null)
            {
                _memo = File.OpenRead(DataMemoLoc);
                var header = new byte[8];
                _memo.ReadExactly(header, 0, 8);
                _memoBlockSize = (header[6] << 8) | header[7];
            }
            _memo.Position = (long)block * _memoBlockSize;
            var blockHeader = new byte[8];
            _memo.ReadExactly(blockHeader, 0, 8);
            var length = (blockHeader[4] << 24) | (blockHeader[5] << 16) | (blockHeader[6] << 8) | blockHeader[7];
            var data = new byte[length];
            _memo.ReadExactly(data, 0, length);
            return CharEncoding.GetString(data);
        }

        public void Dispose()
        {
            _reader.Dispose();
            if (_memo != null) _memo.Dispose();
        }
    }
}
