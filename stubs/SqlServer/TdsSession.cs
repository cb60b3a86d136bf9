// Part of the SQL Server stand-in: one client connection, from prelogin to its stored procedure
// calls, each run as the MariaDB procedure of the same name. shared/tds-notes.md has the layouts.
using System.Data;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

sealed class TdsSession
{
    private const byte PreLogin = 0x12, Login7 = 0x10, Rpc = 0x03, SqlBatch = 0x01, Attention = 0x06;
    private const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, MoneyN = 0x6E, DateTimeN = 0x6F, Guid = 0x24,
        DecimalN = 0x6A, NumericN = 0x6C, NVarChar = 0xE7, NChar = 0xEF, BigVarChar = 0xA7, BigChar = 0xAF, BigVarBinary = 0xA5;
    private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    private static readonly DateTime Epoch = new DateTime(1900, 1, 1);

    private readonly TcpClient client;
    private readonly NetworkStream stream;
    private readonly string mariaDb;
    private int packetSize = 4096;
    private MySqlConnection? connection;

    public TdsSession(TcpClient client, string mariaDb)
    {
        this.client = client;
        this.stream = client.GetStream();
        this.mariaDb = mariaDb;
    }

    public void Run()
    {
        try
        {
            for (var (type, message) = Receive(); message != null; (type, message) = Receive())
            {
                // A SQL batch is always answered with an error and its text is never run, while
                // SQL Server runs batches. Prelogin, login, procedure calls and attention are the
                // other packets answered here.
                if (type == PreLogin) Send(PreLoginReply());
                else if (type == Login7) Send(Login(message));
                else if (type == Rpc) Send(Call(message));
                else if (type == SqlBatch) Send(Error("The SQL Server stand-in runs stored procedure calls only.", "", 0xFD));
                else if (type == Attention) Send(Done(0xFD, 0x20, 0, 0));
            }
        }
        catch (IOException) { }
        finally
        {
            connection?.Dispose();
            client.Dispose();
        }
    }

    #region Packets
    private (byte, byte[]?) Receive()
    {
        MemoryStream message = new MemoryStream();
        byte type = 0;
        byte[] header = new byte[8];
        do
        {
            if (!ReadExactly(header)) return (0, null);
            type = header[0];
            byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadExactly(data)) return (0, null);
            message.Write(data);
        }
        while ((header[1] & 0x01) == 0);
        return (type, message.ToArray());
    }

    private bool ReadExactly(byte[] buffer)
    {
        try { stream.ReadExactly(buffer); return true; }
        catch (EndOfStreamException) { return false; }
    }

    private void Send(byte[] payload)
    {
        int chunk = packetSize - 8;
        byte packetId = 1;
        for (int offset = 0; offset == 0 || offset < payload.Length; offset += chunk)
        {
            int length = Math.Min(chunk, payload.Length - offset);
            bool last = offset + length >= payload.Length;
            byte[] packet = new byte[8 + length];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((8 + length) >> 8);
            packet[3] = (byte)(8 + length);
            packet[6] = packetId++;
            Array.Copy(payload, offset, packet, 8, length);
            stream.Write(packet);
        }
    }
    #endregion

    #region Login
    private static byte[] PreLoginReply()
    {
        // Option table (token, offset and length big-endian), 0xFF, then the data.
        byte[][] data = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        MemoryStream reply = new MemoryStream();
        int offset = data.Length * 5 + 1;
        for (int token = 0; token < data.Length; token++)
        {
            reply.Write(new[] { (byte)token, (byte)(offset >> 8), (byte)offset, (byte)(data[token].Length >> 8), (byte)data[token].Length });
            offset += data[token].Length;
        }
        reply.WriteByte(0xFF);
        foreach (byte[] value in data) reply.Write(value);
        return reply.ToArray();
    }

    private byte[] Login(byte[] message)
    {
        int requested = BitConverter.ToInt32(message, 8);
        if (requested >= 512 && requested <= 32767) packetSize = requested;
        // Only the packet size and the database name are read from the login message. The login
        // name and password are never checked, and the MariaDB connection string given to the
        // constructor opens the connection, whereas SQL Server refuses a login with wrong
        // credentials.
        int at = BitConverter.ToUInt16(message, 68), length = BitConverter.ToUInt16(message, 70);
        string database = Encoding.Unicode.GetString(message, at, length * 2);

        try
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(mariaDb) { Database = database, GuidFormat = MySqlGuidFormat.None };
            connection = new MySqlConnection(builder.ConnectionString);
            connection.Open();
        }
        catch (MySqlException e)
        {
            return Error("Login failed: " + e.Message, "", 0xFD);
        }

        TdsWriter reply = new TdsWriter();
        EnvChange(reply, 1, BVarChar(database), BVarChar("master"));
        EnvChange(reply, 7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
        EnvChange(reply, 4, BVarChar(packetSize.ToString()), BVarChar("4096"));
        byte[] program = BVarChar("SQL Server stand-in");
        reply.Byte(0xAD).UShort(1 + 4 + program.Length + 4).Byte(1).Bytes(0x74, 0x00, 0x00, 0x04).Bytes(program).Bytes(16, 0, 0, 0);
        reply.Bytes(Done(0xFD, 0, 0, 0));
        return reply.ToArray();
    }

    private static void EnvChange(TdsWriter reply, byte type, byte[] newValue, byte[] oldValue)
    {
        reply.Byte(0xE3).UShort(1 + newValue.Length + oldValue.Length).Byte(type).Bytes(newValue).Bytes(oldValue);
    }
    #endregion

    #region Stored procedure call
    private sealed class Parameter
    {
        public string Name = "";
        public bool Output;
        public byte[] TypeInfo = Array.Empty<byte>();
        public object? Value;
        public MySqlParameter? MariaDb;
    }

    private byte[] Call(byte[] message)
    {
        int pos = BitConverter.ToInt32(message, 0);
        int nameLength = BitConverter.ToUInt16(message, pos);
        pos += 2;
        // A call that gives its procedure by number instead of by name is refused with an error,
        // while SQL Server runs such calls.
        if (nameLength == 0xFFFF) return Error("The SQL Server stand-in runs stored procedure calls only.", "", 0xFE);
        string procedure = Encoding.Unicode.GetString(message, pos, nameLength * 2);
        pos += nameLength * 2 + 2;

        List<Parameter> parameters = new List<Parameter>();
        while (pos < message.Length)
        {
            Parameter parameter = new Parameter { Name = Encoding.Unicode.GetString(message, pos + 1, message[pos] * 2) };
            pos += 1 + message[pos] * 2;
            byte status = message[pos++];
            parameter.Output = (status & 0x01) != 0;
            int typeStart = pos;
            pos = SkipTypeInfo(message, pos);
            parameter.TypeInfo = message[typeStart..pos];
            parameter.Value = ReadValue(message, ref pos, parameter.TypeInfo);
            if ((status & 0x02) != 0) parameter.Value = null;
            parameters.Add(parameter);
        }

        try
        {
            return Run(procedure, parameters);
        }
        catch (Exception e) when (e is MySqlException || e is InvalidOperationException || e is ArgumentException)
        {
            return Error(e.Message, procedure, 0xFE);
        }
    }

    private byte[] Run(string procedure, List<Parameter> parameters)
    {
        TdsWriter reply = new TdsWriter();
        using MySqlCommand command = new MySqlCommand(procedure, connection) { CommandType = CommandType.StoredProcedure };
        foreach (Parameter parameter in parameters)
        {
            // The MariaDB procedures name their parameters with a p_ prefix, so that no parameter
            // shadows a column of the same name.
            parameter.MariaDb = command.Parameters.AddWithValue("@p_" + parameter.Name.TrimStart('@'), parameter.Value ?? DBNull.Value);
            parameter.MariaDb.Direction = parameter.Output ? ParameterDirection.InputOutput : ParameterDirection.Input;
        }

        int recordsAffected;
        using (MySqlDataReader reader = command.ExecuteReader())
        {
            do
            {
                if (reader.FieldCount > 0) ResultSet(reply, reader);
            }
            while (reader.NextResult());
            recordsAffected = reader.RecordsAffected;
        }

        for (int i = 0; i < parameters.Count; i++)
        {
            if (!parameters[i].Output) continue;
            byte[] name = BVarChar(parameters[i].Name);
            reply.Byte(0xAC).UShort(i).Bytes(name).Byte(0x01).Int(0).UShort(0).Bytes(parameters[i].TypeInfo);
            WriteValue(reply, parameters[i].TypeInfo, parameters[i].MariaDb!.Value);
        }
        // The return status is always sent as zero, whatever the procedure did, while SQL Server
        // sends the value the procedure returned.
        reply.Byte(0x79).Int(0);
        reply.Bytes(recordsAffected >= 0 ? Done(0xFE, 0x10, 0xE0, recordsAffected) : Done(0xFE, 0, 0xE0, 0));
        return reply.ToArray();
    }

    private static void ResultSet(TdsWriter reply, MySqlDataReader reader)
    {
        var schema = reader.GetColumnSchema();
        byte[][] types = new byte[reader.FieldCount][];
        reply.Byte(0x81).UShort(reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            // Column types come from the .NET type of each value. A decimal is always described
            // with precision 38 and any unlisted type as nvarchar, while SQL Server describes each
            // column by its declared type.
            types[i] = TypeInfoFor(reader.GetFieldType(i), schema[i].NumericScale ?? 0);
            reply.Int(0).UShort(0x0009).Bytes(types[i]).Bytes(BVarChar(reader.GetName(i)));
        }
        long rows = 0;
        while (reader.Read())
        {
            reply.Byte(0xD1);
            for (int i = 0; i < reader.FieldCount; i++) WriteValue(reply, types[i], reader.GetValue(i));
            rows++;
        }
        reply.Bytes(Done(0xFF, 0x11, 0xC1, rows));
    }

    private static byte[] TypeInfoFor(Type type, int scale)
    {
        if (type == typeof(int) || type == typeof(short) || type == typeof(sbyte) || type == typeof(byte) || type == typeof(ushort)) return new byte[] { IntN, 4 };
        if (type == typeof(long) || type == typeof(uint) || type == typeof(ulong)) return new byte[] { IntN, 8 };
        if (type == typeof(bool)) return new byte[] { BitN, 1 };
        if (type == typeof(float) || type == typeof(double)) return new byte[] { FltN, 8 };
        if (type == typeof(decimal)) return new byte[] { DecimalN, 17, 38, (byte)scale };
        if (type == typeof(DateTime)) return new byte[] { DateTimeN, 8 };
        if (type == typeof(byte[])) return new byte[] { BigVarBinary, 0x40, 0x1F };
        return new byte[] { NVarChar, 0x40, 0x1F }.Concat(Collation).ToArray();
    }
    #endregion

    #region Values
    private static bool IsPlp(byte[] typeInfo) => typeInfo.Length >= 3 && IsLong(typeInfo[0]) && typeInfo[1] == 0xFF && typeInfo[2] == 0xFF;
    private static bool IsLong(byte type) => type == NVarChar || type == NChar || type == BigVarChar || type == BigChar || type == BigVarBinary;

    private static int SkipTypeInfo(byte[] message, int pos)
    {
        byte type = message[pos];
        if (type == DecimalN || type == NumericN) return pos + 4;
        if (type == BigVarBinary) return pos + 3;
        if (IsLong(type)) return pos + 8;
        return pos + 2;
    }

    private static object? ReadValue(byte[] message, ref int pos, byte[] typeInfo)
    {
        byte type = typeInfo[0];
        if (IsLong(type))
        {
            byte[]? data;
            if (IsPlp(typeInfo))
            {
                ulong total = BitConverter.ToUInt64(message, pos);
                pos += 8;
                if (total == ulong.MaxValue) return null;
                MemoryStream chunks = new MemoryStream();
                for (int length = BitConverter.ToInt32(message, pos); length > 0; length = BitConverter.ToInt32(message, pos))
                {
                    chunks.Write(message, pos + 4, length);
                    pos += 4 + length;
                }
                pos += 4;
                data = chunks.ToArray();
            }
            else
            {
                int length = BitConverter.ToUInt16(message, pos);
                pos += 2;
                if (length == 0xFFFF) return null;
                data = message[pos..(pos + length)];
                pos += length;
            }
            if (type == BigVarBinary) return data;
            return type == NVarChar || type == NChar ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
        }

        int size = message[pos++];
        int at = pos;
        pos += size;
        if (size == 0) return null;
        switch (type)
        {
            case IntN:
                return size == 1 ? message[at] : size == 2 ? BitConverter.ToInt16(message, at) : size == 4 ? BitConverter.ToInt32(message, at) : BitConverter.ToInt64(message, at);
            case BitN:
                return message[at] != 0;
            case FltN:
                return size == 4 ? BitConverter.ToSingle(message, at) : BitConverter.ToDouble(message, at);
            case MoneyN:
                return (size == 4 ? BitConverter.ToInt32(message, at) : ((long)BitConverter.ToInt32(message, at) << 32) | BitConverter.ToUInt32(message, at + 4)) / 10000m;
            case DateTimeN:
                return size == 4
                    ? Epoch.AddDays(BitConverter.ToUInt16(message, at)).AddMinutes(BitConverter.ToUInt16(message, at + 2))
                    : Epoch.AddDays(BitConverter.ToInt32(message, at)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(message, at + 4) / 0.3));
            case Guid:
                return new System.Guid(message[at..(at + 16)]).ToString();
            case DecimalN:
            case NumericN:
                byte[] magnitude = new byte[16];
                Array.Copy(message, at + 1, magnitude, 0, size - 1);
                decimal value = new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), message[at] == 0, typeInfo[3]);
                return value;
        }
        // A parameter type not handled above ends the call here with an error to the client, while
        // SQL Server accepts types such as datetime2.
        throw new InvalidOperationException("The SQL Server stand-in can't read a parameter of type 0x" + type.ToString("X2") + ".");
    }

    private static void WriteValue(TdsWriter reply, byte[] typeInfo, object? value)
    {
        byte type = typeInfo[0];
        bool isNull = value == null || value is DBNull;
        if (IsLong(type))
        {
            byte[]? data = isNull ? null
                : type == BigVarBinary ? (byte[])value!
                : type == NVarChar || type == NChar ? Encoding.Unicode.GetBytes(Convert.ToString(value)!)
                : Encoding.Latin1.GetBytes(Convert.ToString(value)!);
            if (IsPlp(typeInfo))
            {
                if (data == null) { reply.Long(-1); return; }
                reply.Long(data.Length);
                if (data.Length > 0) reply.Int(data.Length).Bytes(data);
                reply.Int(0);
                return;
            }
            int max = typeInfo[1] | (typeInfo[2] << 8);
            if (data == null) { reply.UShort(0xFFFF); return; }
            if (data.Length > max) data = data[..max];
            reply.UShort(data.Length).Bytes(data);
            return;
        }
        if (isNull) { reply.Byte(0); return; }

        switch (type)
        {
            case IntN:
                long number = Convert.ToInt64(value);
                if (typeInfo[1] == 1) reply.Byte(1).Byte((byte)number);
                else if (typeInfo[1] == 2) reply.Byte(2).Bytes(BitConverter.GetBytes((short)number));
                else if (typeInfo[1] == 4) reply.Byte(4).Int((int)number);
                else reply.Byte(8).Long(number);
                return;
            case BitN:
                reply.Byte(1).Byte((byte)(Convert.ToBoolean(value) ? 1 : 0));
                return;
            case FltN:
                if (typeInfo[1] == 4) reply.Byte(4).Bytes(BitConverter.GetBytes(Convert.ToSingle(value)));
                else reply.Byte(8).Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                return;
            case MoneyN:
                long money = (long)Math.Round(Convert.ToDecimal(value) * 10000m);
                reply.Byte(8).Int((int)(money >> 32)).Int((int)money);
                return;
            case DateTimeN:
                DateTime date = Convert.ToDateTime(value);
                if (typeInfo[1] == 4) { reply.Byte(4).UShort((date.Date - Epoch).Days).UShort((int)date.TimeOfDay.TotalMinutes); return; }
                long ticks = (long)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3);
                reply.Byte(8).Int((date.Date - Epoch).Days).Int((int)ticks);
                return;
            case Guid:
                reply.Byte(16).Bytes(System.Guid.Parse(Convert.ToString(value)!).ToByteArray());
                return;
            case DecimalN:
            case NumericN:
                decimal scaled = Math.Round(Convert.ToDecimal(value), typeInfo[3]);
                int[] whole = decimal.GetBits(decimal.Truncate(Math.Abs(scaled) * (decimal)Math.Pow(10, typeInfo[3])));
                reply.Byte(17).Byte((byte)(scaled < 0 ? 0 : 1)).Int(whole[0]).Int(whole[1]).Int(whole[2]).Int(0);
                return;
        }
        throw new InvalidOperationException("The SQL Server stand-in can't send a value of type 0x" + type.ToString("X2") + ".");
    }
    #endregion

    #region Tokens
    private static byte[] BVarChar(string text)
    {
        return new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();
    }

    private static byte[] Done(byte token, int status, int command, long rows)
    {
        return new TdsWriter().Byte(token).UShort(status).UShort(command).Long(rows).ToArray();
    }

    private static byte[] Error(string text, string procedure, byte doneToken)
    {
        byte[] message = Encoding.Unicode.GetBytes(text), server = BVarChar("standin"), proc = BVarChar(procedure);
        TdsWriter reply = new TdsWriter();
        // Every error goes out as number 50000, severity 16 and state 1, while SQL Server sends
        // the number and severity of the error that occurred.
        reply.Byte(0xAA).UShort(4 + 1 + 1 + 2 + message.Length + server.Length + proc.Length + 4)
            .Int(50000).Byte(1).Byte(16).UShort(text.Length).Bytes(message).Bytes(server).Bytes(proc).Int(1);
        return reply.Bytes(Done(doneToken, 0x02, 0, 0)).ToArray();
    }

    private sealed class TdsWriter
    {
        private readonly MemoryStream buffer = new MemoryStream();
        public TdsWriter Byte(byte value) { buffer.WriteByte(value); return this; }
        public TdsWriter Bytes(params byte[] value) { buffer.Write(value); return this; }
        public TdsWriter UShort(int value) => Bytes(BitConverter.GetBytes((ushort)value));
        public TdsWriter Int(int value) => Bytes(BitConverter.GetBytes(value));
        public TdsWriter Long(long value) => Bytes(BitConverter.GetBytes(value));
        public byte[] ToArray() => buffer.ToArray();
    }
    #endregion
}
