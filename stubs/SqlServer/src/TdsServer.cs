// Stand-in for Microsoft SQL Server (not the real server): speaks as much TDS ([MS-TDS]) as
// System.Data.SqlClient needs for SampleAccess, and runs the SQL it receives in SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    /// <summary>
    /// Listens on 127.0.0.1 and answers PRELOGIN, LOGIN7, SQL batches and sp_executesql calls from
    /// one in-memory SQLite database that every connection shares.
    /// </summary>
    public class TdsServer
    {
        /// <summary>
        /// SQL_Latin1_General_CP1_CI_AS: the client sends it back with every string parameter.
        /// </summary>
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        /// <summary>
        /// All connections share one in-memory SQLite database, so data lasts only while this
        /// process runs, unlike SQL Server, which keeps its databases on disk.
        /// </summary>
        readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        readonly TcpListener listener;

        /// <summary>
        /// Creates the database and runs the schema script in it.
        /// </summary>
        public TdsServer(int port, string schema)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            db.Open();
            using (SqliteCommand cmd = db.CreateCommand())
            {
                // Apart from the int identity(1,1) rewrite, the SQL runs as SQLite reads it, so
                // T-SQL that SQLite lacks fails here although SQL Server would accept it.
                cmd.CommandText = Rewrite(schema);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Starts listening; each connection is served on a thread of its own.
        /// </summary>
        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        byte type;
                        byte[] request = ReadMessage(stream, out type);
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply);
                        if (type == 0x12)
                        {
                            // PRELOGIN: VERSION, and ENCRYPTION 0x02 (not supported) so that no TLS starts.
                            w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 13, 0, 0, 0, 0, 0, 2 });
                        }
                        else if (type == 0x10)
                        {
                            // The LOGIN7 request is answered without reading it, so any user name
                            // and password are accepted, unlike SQL Server, which checks the login
                            // and the database.
                            LoginAck(w);
                        }
                        else
                        {
                            Request(type, request, w);
                        }
                        WriteMessage(stream, reply.ToArray());
                    }
                }
                catch (IOException)
                {
                    // The client closed the connection.
                }
            }
        }

        /// <summary>
        /// LOGINACK for TDS 7.4, the collation as ENVCHANGE type 7, and DONE.
        /// </summary>
        static void LoginAck(BinaryWriter w)
        {
            const string name = "SQL Server stand-in";
            w.Write((byte)0xAD);
            w.Write((ushort)(10 + 2 * name.Length));
            w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
            BVarChar(w, name);
            w.Write(new byte[] { 13, 0, 0, 0 });
            w.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
            w.Write(Collation);
            w.Write((byte)0);
            Done(w, 0, 0);
        }

        /// <summary>
        /// A SQL batch (0x01) or an RPC (0x03); whatever fails goes back as an ERROR token.
        /// </summary>
        void Request(byte type, byte[] request, BinaryWriter w)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(request), Encoding.Unicode);
            r.ReadBytes(r.ReadInt32() - 4);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            try
            {
                if (type == 0x01)
                {
                    Execute(Utf16(r.ReadBytes(request.Length)), parameters, w);
                    return;
                }
                int nameLength = r.ReadUInt16();
                if (nameLength != 0xFFFF)
                {
                    string procedure = Utf16(r.ReadBytes(nameLength * 2));
                    // Any RPC that names a procedure is refused with error 2812, unlike SQL
                    // Server, which would run a stored procedure that exists.
                    Error(w, 2812, "Could not find stored procedure '" + procedure + "'.");
                    return;
                }
                // ProcID 10 (sp_executesql) and the option flags; then @stmt, @params and the values.
                r.ReadBytes(4);
                string sql = null;
                for (int index = 0; r.BaseStream.Position < request.Length; index++)
                {
                    string name = Utf16(r.ReadBytes(r.ReadByte() * 2));
                    bool byDefault = (r.ReadByte() & 0x02) != 0;
                    object value = ReadValue(r);
                    if (index == 0)
                        sql = (string)value;
                    else if (index > 1 && !byDefault)
                        parameters[name] = value;
                }
                Execute(sql, parameters, w);
            }
            catch (Exception ex)
            {
                // Every failure is reported as error 50000 with the exception's message, unlike
                // SQL Server, which gives each kind of error its own number.
                Error(w, 50000, ex.Message);
            }
        }

        /// <summary>
        /// One RPC parameter value: INTN, BITN, NVARCHAR (PLP when max) or NTEXT.
        /// </summary>
        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            if (type == 0x26 || type == 0x68)
            {
                r.ReadByte();
                byte[] bytes = r.ReadBytes(r.ReadByte());
                if (bytes.Length == 0)
                    return DBNull.Value;
                long number = bytes.Length == 1 ? bytes[0] : bytes.Length == 2 ? BitConverter.ToInt16(bytes)
                    : bytes.Length == 4 ? BitConverter.ToInt32(bytes) : BitConverter.ToInt64(bytes);
                return type == 0x68 ? (object)(number != 0) : number;
            }
            if (type == 0x63)
            {
                r.ReadBytes(9);
                int length = r.ReadInt32();
                return length < 0 ? DBNull.Value : Utf16(r.ReadBytes(length));
            }
            if (type != 0xE7)
                throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
            int max = r.ReadUInt16();
            r.ReadBytes(5);
            if (max != 0xFFFF)
            {
                int length = r.ReadUInt16();
                return length == 0xFFFF ? DBNull.Value : Utf16(r.ReadBytes(length));
            }
            if (r.ReadUInt64() == ulong.MaxValue)
                return DBNull.Value;
            MemoryStream text = new MemoryStream();
            for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32())
                text.Write(r.ReadBytes(chunk));
            return Utf16(text.ToArray());
        }

        /// <summary>
        /// Runs the SQL in SQLite and writes its result sets, or DONE with the rows affected.
        /// </summary>
        void Execute(string sql, Dictionary<string, object> parameters, BinaryWriter w)
        {
            // The lock makes every statement from every connection run one at a time, unlike SQL
            // Server, which runs sessions at the same time.
            lock (db)
            {
                using (SqliteCommand cmd = db.CreateCommand())
                {
                    cmd.CommandText = Rewrite(sql);
                    foreach (KeyValuePair<string, object> parameter in parameters)
                        cmd.Parameters.AddWithValue(parameter.Key, parameter.Value);
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.FieldCount == 0)
                        {
                            bool counted = Regex.IsMatch(sql, @"^\s*(insert|update|delete)\b", RegexOptions.IgnoreCase);
                            // A rows-affected count is sent only for statements that begin with
                            // insert, update or delete, unlike SQL Server, which also sends one
                            // for other row-changing statements such as merge.
                            Done(w, counted ? 0x10 : 0, counted ? reader.RecordsAffected : 0);
                            return;
                        }
                        do
                        {
                            Result(reader, w);
                        }
                        while (reader.NextResult());
                    }
                }
            }
        }

        /// <summary>
        /// COLMETADATA, the ROWs and DONE; each column typed by its declared type, else by its values.
        /// </summary>
        static void Result(SqliteDataReader reader, BinaryWriter w)
        {
            int count = reader.FieldCount;
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[count];
                reader.GetValues(row);
                rows.Add(row);
            }
            char[] types = new char[count];
            w.Write((byte)0x81);
            w.Write((ushort)count);
            for (int i = 0; i < count; i++)
            {
                types[i] = ColumnType(reader.GetDataTypeName(i).ToLowerInvariant(), rows, i);
                w.Write(0);
                w.Write((ushort)1);
                switch (types[i])
                {
                    // Only int, bigint, bit and float keep a numeric type on the wire, and every
                    // other column, dates and decimals included, goes out as nvarchar(max), unlike
                    // SQL Server, which sends each column's declared type.
                    case 'i': w.Write(new byte[] { 0x26, 4 }); break;
                    case 'l': w.Write(new byte[] { 0x26, 8 }); break;
                    case 'b': w.Write(new byte[] { 0x68, 1 }); break;
                    case 'f': w.Write(new byte[] { 0x6D, 8 }); break;
                    default: w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); w.Write(Collation); break;
                }
                BVarChar(w, reader.GetName(i));
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < count; i++)
                    WriteValue(w, types[i], row[i]);
            }
            Done(w, 0, 0);
        }

        /// <summary>
        /// i int, l bigint, b bit, f float, s nvarchar(max).
        /// </summary>
        static char ColumnType(string declared, List<object[]> rows, int i)
        {
            if (declared.StartsWith("int"))
                return 'i';
            if (declared == "bit")
                return 'b';
            if (!declared.Contains("char") && !declared.Contains("text"))
            {
                foreach (object[] row in rows)
                {
                    if (row[i] is long)
                        return 'l';
                    if (row[i] is double)
                        return 'f';
                    if (!(row[i] is DBNull))
                        break;
                }
            }
            return 's';
        }

        static void WriteValue(BinaryWriter w, char type, object value)
        {
            if (type == 's')
            {
                if (value is DBNull)
                {
                    w.Write(ulong.MaxValue);
                    return;
                }
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                w.Write((ulong)text.Length);
                if (text.Length > 0)
                {
                    w.Write(text.Length);
                    w.Write(text);
                }
                w.Write(0);
                return;
            }
            if (value is DBNull)
            {
                w.Write((byte)0);
                return;
            }
            switch (type)
            {
                case 'i': w.Write((byte)4); w.Write(Convert.ToInt32(value)); break;
                case 'l': w.Write((byte)8); w.Write(Convert.ToInt64(value)); break;
                case 'b': w.Write((byte)1); w.Write(Convert.ToBoolean(value)); break;
                default: w.Write((byte)8); w.Write(Convert.ToDouble(value)); break;
            }
        }

        /// <summary>
        /// An ERROR token of class 16, so that the client throws SqlException, and DONE with DONE_ERROR.
        /// </summary>
        static void Error(BinaryWriter w, int number, string message)
        {
            w.Write((byte)0xAA);
            w.Write((ushort)(14 + 2 * message.Length));
            w.Write(number);
            w.Write(new byte[] { 1, 16 });
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            w.Write(new byte[] { 0, 0 });
            w.Write(1);
            Done(w, 0x02, 0);
        }

        static void Done(BinaryWriter w, int status, long rows)
        {
            w.Write((byte)0xFD);
            w.Write((ushort)status);
            w.Write((ushort)0);
            w.Write(rows);
        }

        static void BVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        static string Utf16(byte[] bytes)
        {
            return Encoding.Unicode.GetString(bytes);
        }

        /// <summary>
        /// The one rewrite: SQL Server's int identity(1,1) becomes SQLite's auto-numbered integer key.
        /// </summary>
        static string Rewrite(string sql)
        {
            return Regex.Replace(sql, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)", "integer", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// One message: packets up to the one whose status has bit 0x01 (end of message) set.
        /// </summary>
        static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                stream.ReadExactly(header);
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(body);
                message.Write(body);
            }
            while ((header[1] & 0x01) == 0);
            type = header[0];
            return message.ToArray();
        }

        /// <summary>
        /// Sends the reply as tabular-result packets (0x04) of at most 4096 bytes.
        /// </summary>
        static void WriteMessage(Stream stream, byte[] data)
        {
            int offset = 0;
            byte id = 1;
            do
            {
                // Packets are capped at 4096 bytes whatever packet size the client asked for at
                // login, unlike SQL Server, which uses the size agreed at login.
                int size = Math.Min(4088, data.Length - offset);
                byte[] packet = new byte[size + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + size == data.Length ? 1 : 0);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                packet[6] = id++;
                Array.Copy(data, offset, packet, 8, size);
                stream.Write(packet);
                offset += size;
            }
            while (offset < data.Length);
        }
    }
}
