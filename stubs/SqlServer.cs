// A stand-in for SQL Server: a TCP server on 127.0.0.1:1433 that speaks just enough TDS 7.4 for
// Mono's SqlClient (login, sp_executesql, transactions) and hands every statement to SQLite.
// Usage: mono SqlServer.exe Music.sql (the schema, run at start on a fresh database).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

class SqlServer
{
    static string file = Path.Combine(Path.GetTempPath(), "Music-stand-in.db");

    static void Main(string[] args)
    {
        File.Delete(file);
        using (var db = Open())
        {
            Batch(db, File.ReadAllText(args[0]), new Dictionary<string, object>(), new BinaryWriter(new MemoryStream()));
        }
        var listener = new TcpListener(IPAddress.Loopback, 1433);
        listener.Start();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)).Start();
        }
    }

    // Each client gets its own SQLite connection, with the database attached as dbo.
    static SqliteConnection Open()
    {
        var db = new SqliteConnection("Data Source=:memory:");
        db.Open();
        var attach = new SqliteCommand("ATTACH DATABASE @file AS dbo", db);
        attach.Parameters.AddWithValue("@file", file);
        attach.ExecuteNonQuery();
        return db;
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (var db = Open())
        {
            var net = client.GetStream();
            try
            {
                while (true)
                {
                    int type;
                    var r = new BinaryReader(new MemoryStream(Receive(net, out type)));
                    var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    if (type == 0x12)
                    {
                        // PRELOGIN: VERSION and ENCRYPTION = 2 (not supported), so no TLS.
                        w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 10, 50, 6, 0x40, 0, 0, 2 });
                    }
                    else if (type == 0x10)
                    {
                        // LOGIN7, any login: ENVCHANGE of the SQL collation, LOGINACK for TDS 7.4, DONE.
                        w.Write(new byte[] { 0xE3, 8, 0, 7, 5, 9, 4, 0xD0, 0, 0x34, 0 });
                        var name = "SQL Server stand-in";
                        w.Write((byte)0xAD);
                        w.Write((short)(10 + 2 * name.Length));
                        w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
                        Name(w, name);
                        w.Write(new byte[] { 10, 50, 6, 0x40 });
                        Done(w, 0xFD, 0, 0);
                    }
                    else
                    {
                        r.ReadBytes(r.ReadInt32() - 4);  // ALL_HEADERS
                        try
                        {
                            if (type == 3)
                                Rpc(db, r, w);
                            else
                                Transaction(db, r.ReadUInt16(), w);
                        }
                        catch (SqliteException e)
                        {
                            w.Write((byte)0xAA);
                            w.Write((short)(14 + 2 * e.Message.Length));
                            // Every SQLite error goes out as error number 50000, state 1, class 16
                            // with SQLite's own message, unlike SQL Server, which reports its own
                            // number for each kind of failure.
                            w.Write(50000);
                            w.Write(new byte[] { 1, 16 });
                            w.Write((short)e.Message.Length);
                            w.Write(e.Message.ToCharArray());
                            w.Write(new byte[] { 0, 0, 1, 0, 0, 0 });
                            Done(w, 0xFD, 2, 0);
                        }
                    }
                    Send(net, (MemoryStream)w.BaseStream);
                }
            }
            catch (IOException)
            {
            }
        }
    }

    static byte[] Receive(Stream net, out int type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            Read(net, header);
            var data = new byte[(header[2] << 8 | header[3]) - 8];
            Read(net, data);
            message.Write(data, 0, data.Length);
        } while ((header[1] & 1) == 0);
        type = header[0];
        return message.ToArray();
    }

    static void Read(Stream net, byte[] buffer)
    {
        for (int at = 0, n; at < buffer.Length; at += n)
        {
            if ((n = net.Read(buffer, at, buffer.Length - at)) == 0)
                throw new EndOfStreamException();
        }
    }

    // Answers go back in packets of at most 4096 bytes, the last one marked end of message.
    static void Send(Stream net, MemoryStream tokens)
    {
        var data = tokens.ToArray();
        for (int at = 0, n; ; at += n)
        {
            n = Math.Min(4088, data.Length - at);
            var last = at + n == data.Length;
            // The packet id is always 1 and the SPID 0, where SQL Server numbers its packets and
            // reports the session's SPID.
            net.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0 }, 0, 8);
            net.Write(data, at, n);
            if (last)
                return;
        }
    }

    // Transaction Manager request: 5 begins, 7 commits, 8 rolls back.
    static void Transaction(SqliteConnection db, int request, BinaryWriter w)
    {
        new SqliteCommand(new[] { "BEGIN", null, "COMMIT", "ROLLBACK" }[request - 5], db).ExecuteNonQuery();
        w.Write(new byte[] { 0xE3, 11, 0, (byte)(request == 5 ? 8 : request + 2) });
        if (request != 5)
            w.Write((byte)0);
        w.Write((byte)8);
        // The transaction descriptor is always 1, where SQL Server gives each transaction its own
        // descriptor.
        w.Write(1L);
        if (request == 5)
            w.Write((byte)0);
        Done(w, 0xFD, 0, 0);
    }

    // sp_executesql: the statement, its declarations, then @p0, @p1... as NVARCHAR or DATETIMN.
    static void Rpc(SqliteConnection db, BinaryReader r, BinaryWriter w)
    {
        // The procedure id is skipped, not checked, so any RPC runs as sp_executesql would, while
        // SQL Server calls the procedure it names.
        r.ReadBytes(6);  // 0xFFFF, procedure id 10, option flags
        string sql = null;
        var parameters = new Dictionary<string, object>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            var name = Encoding.Unicode.GetString(r.ReadBytes(2 * r.ReadByte()));
            r.ReadByte();  // status flags
            var value = Value(r);
            if (name != "")
                parameters[name] = value;
            else if (sql == null)
                sql = (string)value;
        }
        Batch(db, sql, parameters, w);
        Done(w, 0xFD, 0, 0);
    }

    static object Value(BinaryReader r)
    {
        if (r.ReadByte() == 0x6F)
        {
            r.ReadByte();
            if (r.ReadByte() == 0)
                return DBNull.Value;
            // Days since 1900-01-01, then 1/300 seconds; kept as text in one invariant format.
            var date = new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddTicks(r.ReadUInt32() * 100000L / 3);
            // DATETIMN parameters reach SQLite as this text, not as a date value, unlike SQL
            // Server, which keeps them typed as datetime.
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
        var max = r.ReadUInt16();
        r.ReadBytes(5);  // collation
        if (max < 0xFFFF)
        {
            var length = r.ReadUInt16();
            return length == 0xFFFF ? (object)DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(length));
        }
        if (r.ReadInt64() == -1)
            return DBNull.Value;
        var text = new MemoryStream();
        for (int n; (n = r.ReadInt32()) > 0; )
            text.Write(r.ReadBytes(n), 0, n);
        return Encoding.Unicode.GetString(text.ToArray());
    }

    // Runs the statements of a batch (a blank line between them) in T-SQL's words that SQLite lacks
    // put in its own; answers INT columns: COLMETADATA, ROW tokens and DONEINPROC a statement.
    static void Batch(SqliteConnection db, string sql, Dictionary<string, object> parameters, BinaryWriter w)
    {
        sql = Regex.Replace(sql.Replace("SCOPE_IDENTITY()", "last_insert_rowid()").Replace("INT NOT NULL IDENTITY", "INTEGER NOT NULL"),
            @"CONVERT\((\w+),\s*([^()]*(\(\))?)\)",
            m => m.Groups[1].Value.ToUpper() == "DATE" ? "strftime('%Y-%m-%d 00:00:00.000', " + m.Groups[2] + ")" : "CAST(" + m.Groups[2] + " AS " + m.Groups[1] + ")");
        foreach (var statement in Regex.Split(sql, @"\n\s*\n"))
        {
            var command = new SqliteCommand(statement, db);
            foreach (var parameter in parameters)
                command.Parameters.AddWithValue(parameter.Key, parameter.Value);
            using (var reader = command.ExecuteReader())
            {
                var rows = reader.RecordsAffected;
                if (reader.FieldCount > 0)
                {
                    w.Write((byte)0x81);
                    w.Write((short)reader.FieldCount);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        w.Write(new byte[] { 0, 0, 0, 0, 1, 0, 0x26, 4 });  // user type, nullable, INTN(4)
                        Name(w, reader.GetName(i));
                    }
                    for (rows = 0; reader.Read(); rows++)
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            if (reader.IsDBNull(i))
                            {
                                w.Write((byte)0);
                            }
                            else
                            {
                                w.Write((byte)4);
                                w.Write(Convert.ToInt32(reader.GetValue(i)));
                            }
                        }
                    }
                }
                Done(w, 0xFF, 0x10, rows);
            }
        }
    }

    static void Name(BinaryWriter w, string name)
    {
        w.Write((byte)name.Length);
        w.Write(name.ToCharArray());
    }

    static void Done(BinaryWriter w, byte token, short status, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write((short)0);
        w.Write(rows);
    }
}
