// Stand-in for Microsoft SQL Server: the TDS protocol (pre-login without encryption, login, SQL
// batches and sp_executesql calls) over TCP on 127.0.0.1, each query run on a SQLite file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    public class TdsServer : IDisposable
    {
        private const int PacketSize = 4096;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        private enum Kind { Int, BigInt, Decimal, Float, DateTime, NVarChar }

        private readonly string _databaseFile;
        private readonly TcpListener _listener;

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public TdsServer(string databaseFile, int port)
        {
            _databaseFile = databaseFile;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await _listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var db = new SqliteConnection("Data Source=" + _databaseFile))
            {
                db.Open();
                var translator = new SqlTranslator(db);
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        // Any login packet gets a success reply without its credentials being
                        // read, unlike SQL Server, which checks the login and rejects one that
                        // fails.
                        if (type == 0x12) Send(stream, PreLoginResponse());
                        else if (type == 0x10) Send(stream, LoginResponse());
                        else if (type == 0x01) Send(stream, Batch(translator, db, message));
                        else if (type == 0x03) Send(stream, Rpc(translator, db, message));
                        else if (type == 0x06) Send(stream, Done(0xFD, 0x20, 0));
                        else return;
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (!ReadFully(stream, header)) return null;
                type = header[0];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, body)) return null;
                message.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0) return false;
                read += n;
            }
            return true;
        }

        /// <summary>
        /// Sends a reply as tabular-result packets of at most PacketSize bytes.
        /// </summary>
        private static void Send(Stream stream, byte[] payload)
        {
            byte packetId = 1;
            var offset = 0;
            do
            {
                var length = Math.Min(PacketSize - 8, payload.Length - offset);
                var last = offset + length >= payload.Length;
                var total = length + 8;
                stream.Write(new byte[] { 0x04, (byte)(last ? 0x01 : 0x00), (byte)(total >> 8), (byte)total, 0, 0, packetId++, 0 }, 0, 8);
                stream.Write(payload, offset, length);
                offset += length;
            } while (offset < payload.Length);
            stream.Flush();
        }

        private static byte[] PreLoginResponse()
        {
            // VERSION 15.0.2000, ENCRYPTION not supported, INSTOPT, THREADID (empty), MARS off.
            var options = new[] { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            var result = new MemoryStream();
            var offset = options.Length * 5 + 1;
            for (var i = 0; i < options.Length; i++)
            {
                result.Write(new[] { (byte)i, (byte)(offset >> 8), (byte)offset, (byte)(options[i].Length >> 8), (byte)options[i].Length }, 0, 5);
                offset += options[i].Length;
            }
            result.WriteByte(0xFF);
            foreach (var option in options) result.Write(option, 0, option.Length);
            return result.ToArray();
        }

        private static byte[] LoginResponse()
        {
            var result = new MemoryStream();
            var w = new BinaryWriter(result);
            Token(w, 0xE3, b => { b.Write((byte)1); BVarChar(b, "master"); BVarChar(b, "master"); });
            Token(w, 0xE3, b => { b.Write((byte)7); b.Write((byte)Collation.Length); b.Write(Collation); b.Write((byte)0); });
            Token(w, 0xAD, b =>
            {
                b.Write((byte)1);
                b.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                BVarChar(b, "SqlServerStub");
                b.Write(new byte[] { 15, 0, 0, 0 });
            });
            // The packet size is always reported as 4096, whatever size the client asked for,
            // unlike SQL Server, which negotiates the size the client requests.
            Token(w, 0xE3, b => { b.Write((byte)4); BVarChar(b, PacketSize.ToString(CultureInfo.InvariantCulture)); BVarChar(b, PacketSize.ToString(CultureInfo.InvariantCulture)); });
            w.Write(Done(0xFD, 0, 0));
            return result.ToArray();
        }

        private static byte[] Batch(SqlTranslator translator, SqliteConnection db, byte[] message)
        {
            var headers = BitConverter.ToInt32(message, 0);
            var sql = Encoding.Unicode.GetString(message, headers, message.Length - headers);
            return Execute(translator, db, sql, new Dictionary<string, object>(), false);
        }

        /// <summary>
        /// sp_executesql: the statement, the parameter declarations, then the named parameters.
        /// </summary>
        private static byte[] Rpc(SqlTranslator translator, SqliteConnection db, byte[] message)
        {
            var r = new BinaryReader(new MemoryStream(message));
            r.ReadBytes(r.ReadInt32() - 4);
            var nameLength = r.ReadUInt16();
            // The procedure name or id is skipped unread, so every RPC request runs as
            // sp_executesql, unlike SQL Server, which calls the procedure it names.
            if (nameLength == 0xFFFF) r.ReadUInt16();
            else r.ReadBytes(nameLength * 2);
            r.ReadUInt16();
            var values = new List<KeyValuePair<string, object>>();
            try
            {
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    var name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                    r.ReadByte();
                    values.Add(new KeyValuePair<string, object>(name, ReadValue(r)));
                }
            }
            catch (NotSupportedException ex)
            {
                return Error(ex.Message, true);
            }
            var parameters = values.Skip(2).ToDictionary(v => v.Key, v => v.Value);
            return Execute(translator, db, (string)values[0].Value, parameters, true);
        }

        private static object ReadValue(BinaryReader r)
        {
            var type = r.ReadByte();
            switch (type)
            {
                case 0xE7:
                case 0xEF:
                    var maxLength = r.ReadUInt16();
                    r.ReadBytes(5);
                    if (maxLength == 0xFFFF) return ReadPlp(r);
                    var length = r.ReadUInt16();
                    return length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
                case 0x26:
                    r.ReadByte();
                    switch (r.ReadByte())
                    {
                        case 0: return null;
                        case 1: return (long)r.ReadByte();
                        case 2: return (long)r.ReadInt16();
                        case 4: return (long)r.ReadInt32();
                        default: return r.ReadInt64();
                    }
                case 0x6D:
                    r.ReadByte();
                    var size = r.ReadByte();
                    return size == 0 ? null : size == 4 ? r.ReadSingle() : (object)r.ReadDouble();
                case 0x6F:
                    r.ReadByte();
                    var dateSize = r.ReadByte();
                    if (dateSize == 0) return null;
                    var date = dateSize == 4
                        ? BaseDate.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16())
                        : BaseDate.AddDays(r.ReadInt32()).AddMilliseconds(Math.Round(r.ReadUInt32() / 0.3));
                    return date.ToString(SqlTranslator.CanonicalFormat, CultureInfo.InvariantCulture);
                default:
                    // Parameters of any type other than n/varchar, intn, floatn and datetimen make
                    // the whole call fail, unlike SQL Server, which accepts every TDS data type.
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported");
            }
        }

        private static string ReadPlp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue) return null;
            var data = new MemoryStream();
            for (var chunk = r.ReadUInt32(); chunk != 0; chunk = r.ReadUInt32())
                data.Write(r.ReadBytes((int)chunk), 0, (int)chunk);
            return Encoding.Unicode.GetString(data.ToArray());
        }

        private static byte[] Execute(SqlTranslator translator, SqliteConnection db, string sql, Dictionary<string, object> parameters, bool rpc)
        {
            var result = new MemoryStream();
            var w = new BinaryWriter(result);
            try
            {
                // The batch is cut at every semicolon, including one inside a string literal,
                // unlike SQL Server, which parses the batch as a whole.
                foreach (var statement in sql.Split(';').Select(translator.Translate).Where(s => !string.IsNullOrWhiteSpace(s)))
                {
                    using (var cmd = new SqliteCommand(statement, db))
                    {
                        foreach (var p in parameters)
                            if (statement.Contains(p.Key)) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                        using (var reader = cmd.ExecuteReader())
                        {
                            long count = reader.RecordsAffected < 0 ? 0 : reader.RecordsAffected;
                            if (reader.FieldCount > 0)
                                count = WriteResult(w, reader, translator);
                            w.Write(Done((byte)(rpc ? 0xFF : 0xFD), 0x11, count));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On a failure, results already written for earlier statements in the batch are
                // dropped and only the error is sent, unlike SQL Server, which sends those results
                // before the error.
                return Error(ex.Message, rpc);
            }
            if (rpc)
            {
                w.Write((byte)0x79);
                w.Write(0);
            }
            w.Write(Done((byte)(rpc ? 0xFE : 0xFD), 0, 0));
            return result.ToArray();
        }

        /// <summary>
        /// Column metadata from the SQLite declared types, then the rows.
        /// </summary>
        private static long WriteResult(BinaryWriter w, SqliteDataReader reader, SqlTranslator translator)
        {
            var rows = new List<object[]>();
            var declared = new string[reader.FieldCount];
            for (var i = 0; i < reader.FieldCount; i++)
            {
                try { declared[i] = reader.GetDataTypeName(i); }
                catch (InvalidOperationException) { declared[i] = ""; }
            }
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            var kinds = Enumerable.Range(0, reader.FieldCount).Select(i => KindOf(declared[i], rows.Select(r => r[i]).FirstOrDefault(v => v != DBNull.Value))).ToArray();
            w.Write((byte)0x81);
            w.Write((ushort)kinds.Length);
            for (var i = 0; i < kinds.Length; i++)
            {
                w.Write(0);
                w.Write((ushort)0x0001);
                switch (kinds[i])
                {
                    case Kind.Int: w.Write(new byte[] { 0x26, 4 }); break;
                    case Kind.BigInt: w.Write(new byte[] { 0x26, 8 }); break;
                    // Every decimal column is described as precision 38, scale 4, and values are
                    // rounded to four places, unlike SQL Server, which reports each column's
                    // declared precision and scale.
                    case Kind.Decimal: w.Write(new byte[] { 0x6A, 17, 38, 4 }); break;
                    case Kind.Float: w.Write(new byte[] { 0x6D, 8 }); break;
                    case Kind.DateTime: w.Write(new byte[] { 0x6F, 8 }); break;
                    default: w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); break;
                }
                BVarChar(w, reader.GetName(i));
            }
            foreach (var row in rows)
            {
                w.Write((byte)0xD1);
                for (var i = 0; i < kinds.Length; i++)
                    WriteValue(w, kinds[i], row[i] == DBNull.Value ? null : row[i], translator);
            }
            return rows.Count;
        }

        private static Kind KindOf(string declared, object sample)
        {
            var type = (declared ?? "").ToLowerInvariant();
            // Without a declared type, or an integer too large for int, the value's own type decides.
            if (type == "" || (type == "integer" && sample is long && ((long)sample > int.MaxValue || (long)sample < int.MinValue)))
                type = sample is long ? "bigint" : sample is double ? "float" : "nvarchar";
            if (type.Contains("bigint")) return Kind.BigInt;
            if (type.Contains("int")) return Kind.Int;
            if (type.Contains("decimal") || type.Contains("numeric") || type.Contains("money")) return Kind.Decimal;
            if (type.Contains("float") || type.Contains("real") || type.Contains("double")) return Kind.Float;
            if (type.Contains("date")) return Kind.DateTime;
            return Kind.NVarChar;
        }

        private static void WriteValue(BinaryWriter w, Kind kind, object value, SqlTranslator translator)
        {
            if (value == null)
            {
                if (kind == Kind.NVarChar) w.Write((ushort)0xFFFF);
                else w.Write((byte)0);
                return;
            }
            switch (kind)
            {
                case Kind.Int:
                    w.Write((byte)4);
                    w.Write(Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    break;
                case Kind.BigInt:
                    w.Write((byte)8);
                    w.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    break;
                case Kind.Float:
                    w.Write((byte)8);
                    w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                case Kind.Decimal:
                    var number = Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture), 4);
                    var bits = decimal.GetBits(decimal.Truncate(Math.Abs(number) * 10000m));
                    w.Write((byte)17);
                    w.Write((byte)(number < 0 ? 0 : 1));
                    w.Write(bits[0]);
                    w.Write(bits[1]);
                    w.Write(bits[2]);
                    w.Write(0);
                    break;
                case Kind.DateTime:
                    var date = translator.ParseDateTime(Convert.ToString(value, CultureInfo.InvariantCulture));
                    w.Write((byte)8);
                    w.Write((date.Date - BaseDate).Days);
                    w.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                default:
                    var text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    // Text values are cut to 8000 bytes, which is 4000 UTF-16 characters, unlike
                    // SQL Server, which sends longer nvarchar(max) values whole.
                    w.Write((ushort)Math.Min(text.Length, 8000));
                    w.Write(text, 0, Math.Min(text.Length, 8000));
                    break;
            }
        }

        private static byte[] Done(byte token, ushort status, long count)
        {
            var result = new MemoryStream();
            var w = new BinaryWriter(result);
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0xC1);
            w.Write(count);
            return result.ToArray();
        }

        private static byte[] Error(string message, bool rpc)
        {
            var result = new MemoryStream();
            var w = new BinaryWriter(result);
            Token(w, 0xAA, b =>
            {
                // Every failure is reported as error 50000 with severity 16 and the SQLite message
                // text, unlike SQL Server, which gives each kind of error its own number and
                // severity.
                b.Write(50000);
                b.Write((byte)1);
                b.Write((byte)16);
                b.Write((ushort)message.Length);
                b.Write(Encoding.Unicode.GetBytes(message));
                BVarChar(b, "SqlServerStub");
                BVarChar(b, "");
                b.Write(1);
            });
            w.Write(Done((byte)(rpc ? 0xFE : 0xFD), 0x02, 0));
            return result.ToArray();
        }

        private static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
        {
            var data = new MemoryStream();
            body(new BinaryWriter(data));
            w.Write(token);
            w.Write((ushort)data.Length);
            w.Write(data.ToArray());
        }

        private static void BVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
