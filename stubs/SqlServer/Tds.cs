// Part of the SQL Server stand-in (not SQL Server): the TDS 7.4 packets and tokens that it reads
// from Mono's System.Data.SqlClient and writes back to it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServer
{
    internal static class Tds
    {
        #region Constants

        public const byte SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;
        private const byte Reply = 0x04;
        private const byte DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        private const ushort SelectCommand = 0xC1, ChangeCommand = 0xC5;
        /// <summary>
        /// Fixed at 4096 whatever packet size the client's LOGIN7 asks for, and echoed as both old
        /// and new value in the login's ENVCHANGE; SQL Server grants the requested size within its
        /// limits.
        /// </summary>
        private const int PacketSize = 4096;

        /// <summary>
        /// SQL_Latin1_General_CP1_CI_AS: LCID 1033, case-insensitive, sort id 52.
        /// </summary>
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private static readonly Type[] FixedTypes = { typeof(int), typeof(long), typeof(short), typeof(byte), typeof(bool), typeof(double), typeof(float), typeof(DateTime) };

        #endregion

        #region Packets

        /// <summary>
        /// Reads the packets of one message and returns their data, or null when the client has
        /// closed the connection.
        /// </summary>
        public static byte[] Receive(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header))
                    return null;
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(stream, data))
                    return null;
                message.Write(data, 0, data.Length);
            } while ((header[1] & 0x01) == 0);
            type = header[0];
            return message.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) <= 0)
                    return false;
            return true;
        }

        /// <summary>
        /// Writes a reply in packets of at most the negotiated packet size.
        /// </summary>
        public static void Send(Stream stream, byte[] message)
        {
            byte id = 1;
            for (int offset = 0, length; offset < message.Length; offset += length)
            {
                length = Math.Min(PacketSize - 8, message.Length - offset);
                byte[] packet = new byte[length + 8];
                packet[0] = Reply;
                packet[1] = (byte)(offset + length == message.Length ? 1 : 0);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                // Bytes 4 and 5 (the SPID) and byte 7 (the window) stay zero; SQL Server fills in
                // the session's SPID.
                packet[6] = id++;
                Buffer.BlockCopy(message, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
            }
        }

        #endregion

        #region Login

        /// <summary>
        /// VERSION, ENCRYPTION (not supported, so no TLS follows), INSTOPT and MARS (off).
        /// </summary>
        public static byte[] PreLoginResponse()
        {
            byte[][] options = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] tokens = { 0, 1, 2, 4 };
            MemoryStream response = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                response.Write(new byte[] { tokens[i], (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length }, 0, 5);
                offset += options[i].Length;
            }
            response.WriteByte(0xFF);
            foreach (byte[] option in options)
                response.Write(option, 0, option.Length);
            return response.ToArray();
        }

        /// <summary>
        /// Accepts any LOGIN7: LOGINACK, then ENVCHANGE for its database, the collation and the
        /// packet size.
        /// </summary>
        public static byte[] LoginResponse(byte[] login)
        {
            // Only the database name is read, and it is never checked against any catalog, so a
            // login to any name succeeds; SQL Server fails the login for an unknown database or
            // bad credentials.
            string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
            Writer response = new Writer();
            Writer token = new Writer();
            token.Write(new byte[] { 1, 0x74, 0, 0, 4 });
            token.BVarChar("SQL Server stand-in");
            token.Write(new byte[] { 11, 0, 0, 0 });
            response.Token(0xAD, token);

            token = new Writer();
            token.Write((byte)1);
            token.BVarChar(database);
            token.BVarChar(database);
            response.Token(0xE3, token);

            token = new Writer();
            // The same collation is sent for every database, where SQL Server sends the collation
            // of the database the login opens.
            token.Write(new byte[] { 7, (byte)Collation.Length });
            token.Write(Collation);
            token.Write((byte)0);
            response.Token(0xE3, token);

            token = new Writer();
            token.Write((byte)4);
            token.BVarChar(PacketSize.ToString());
            token.BVarChar(PacketSize.ToString());
            response.Token(0xE3, token);
            response.Done(DoneToken, 0, 0, 0);
            return response.ToArray();
        }

        public static byte[] AttentionResponse()
        {
            Writer response = new Writer();
            response.Done(DoneToken, DoneAttention, 0, 0);
            return response.ToArray();
        }

        #endregion

        #region Requests

        /// <summary>
        /// The text of a SQL batch, after its ALL_HEADERS.
        /// </summary>
        public static string ReadBatch(byte[] message)
        {
            int headers = BitConverter.ToInt32(message, 0);
            return Encoding.Unicode.GetString(message, headers, message.Length - headers);
        }

        /// <summary>
        /// Reads an RPC call of sp_executesql: returns its statement and fills in the parameters
        /// that follow its declaration list.
        /// </summary>
        public static string ReadExecuteSql(byte[] message, Dictionary<string, object> parameters)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message));
            reader.ReadBytes(reader.ReadInt32() - 4);
            ushort nameLength = reader.ReadUInt16();
            reader.ReadBytes(nameLength == 0xFFFF ? 2 : nameLength * 2);
            reader.ReadUInt16();
            string sql = null;
            for (int i = 0; reader.BaseStream.Position < reader.BaseStream.Length; i++)
            {
                string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                // The status byte is skipped, so a parameter marked for output is read like an
                // input one and no RETURNVALUE token ever answers it, unlike SQL Server.
                reader.ReadByte();
                object value = ReadValue(reader);
                if (i == 0)
                    sql = (string)value;
                else if (i > 1)
                    parameters[name] = value;
            }
            return sql;
        }

        /// <summary>
        /// Reads a parameter's TYPE_INFO and value.
        /// </summary>
        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F:
                    reader.ReadByte();
                    byte[] b = reader.ReadBytes(reader.ReadByte());
                    if (b.Length == 0)
                        return null;
                    if (type == 0x68)
                        return b[0] != 0;
                    if (type == 0x6F)
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(BitConverter.ToUInt32(b, 4) / 0.3);
                    if (type == 0x6D)
                        return b.Length == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                    return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b, 0) : b.Length == 4 ? (object)BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
                case 0x6A: case 0x6C:
                    reader.ReadBytes(2);
                    byte scale = reader.ReadByte();
                    int length = reader.ReadByte();
                    if (length == 0)
                        return null;
                    bool negative = reader.ReadByte() == 0;
                    byte[] digits = new byte[16];
                    reader.Read(digits, 0, length - 1);
                    return new decimal(BitConverter.ToInt32(digits, 0), BitConverter.ToInt32(digits, 4), BitConverter.ToInt32(digits, 8), negative, scale);
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    bool binary = type == 0xA5 || type == 0xAD;
                    ushort maxLength = reader.ReadUInt16();
                    if (!binary)
                        reader.ReadBytes(Collation.Length);
                    byte[] data = maxLength == 0xFFFF ? ReadPlp(reader) : ReadShort(reader);
                    if (data == null || binary)
                        return data;
                    return (type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetString(data);
                default:
                    // Types outside the cases above, such as uniqueidentifier, datetime2 or money,
                    // end the request here, whereas SQL Server accepts them as parameters.
                    throw new NotSupportedException("The stand-in does not read parameters of type 0x" + type.ToString("X2") + ".");
            }
        }

        private static byte[] ReadShort(BinaryReader reader)
        {
            ushort length = reader.ReadUInt16();
            return length == 0xFFFF ? null : reader.ReadBytes(length);
        }

        private static byte[] ReadPlp(BinaryReader reader)
        {
            if (reader.ReadUInt64() == ulong.MaxValue)
                return null;
            MemoryStream data = new MemoryStream();
            for (uint chunk; (chunk = reader.ReadUInt32()) != 0; )
                data.Write(reader.ReadBytes((int)chunk), 0, (int)chunk);
            return data.ToArray();
        }

        #endregion

        #region Responses

        /// <summary>
        /// A failure, which the client throws as a SqlException.
        /// </summary>
        public static byte[] Error(string message, bool rpc)
        {
            Writer response = new Writer();
            Writer token = new Writer();
            token.Write(50000);
            token.Write(new byte[] { 1, 16 });
            token.Write((ushort)message.Length);
            token.Write(Encoding.Unicode.GetBytes(message));
            token.BVarChar("SqlServer");
            token.BVarChar("");
            token.Write(1);
            response.Token(0xAA, token);
            response.Done(rpc ? DoneProcToken : DoneToken, DoneError, 0, 0);
            return response.ToArray();
        }

        /// <summary>
        /// The result sets and row counts of one request, answered to a SQL batch or to an RPC
        /// call as SQL Server does.
        /// </summary>
        public class Results
        {
            private Writer response = new Writer();
            private bool rpc;

            public Results(bool rpc)
            {
                this.rpc = rpc;
            }

            /// <summary>
            /// COLMETADATA, a ROW for each row and the DONE that counts them.
            /// </summary>
            public void Add(string[] names, Type[] types, List<object[]> rows)
            {
                byte[] scales = new byte[names.Length];
                response.Write((byte)0x81);
                response.Write((ushort)names.Length);
                for (int i = 0; i < names.Length; i++)
                {
                    foreach (object[] row in rows)
                        if (types[i] == typeof(decimal) && row[i] is decimal)
                            scales[i] = Math.Max(scales[i], (byte)(decimal.GetBits((decimal)row[i])[3] >> 16));
                    response.Write(0);
                    response.Write((ushort)1);
                    response.TypeInfo(types[i], scales[i]);
                    response.BVarChar(names[i]);
                }
                foreach (object[] row in rows)
                {
                    response.Write((byte)0xD1);
                    for (int i = 0; i < names.Length; i++)
                        response.Value(types[i], row[i], scales[i]);
                }
                response.Done(rpc ? DoneInProcToken : DoneToken, DoneMore | DoneCount, SelectCommand, rows.Count);
            }

            /// <summary>
            /// The rows that the statements changed, then the end of the request.
            /// </summary>
            public byte[] End(int recordsAffected)
            {
                if (recordsAffected >= 0)
                    response.Done(rpc ? DoneInProcToken : DoneToken, DoneMore | DoneCount, ChangeCommand, recordsAffected);
                if (rpc)
                {
                    response.Write((byte)0x79);
                    response.Write(0);
                }
                response.Done(rpc ? DoneProcToken : DoneToken, 0, 0, 0);
                return response.ToArray();
            }
        }

        /// <summary>
        /// Writes tokens in TDS's little-endian order.
        /// </summary>
        private class Writer : BinaryWriter
        {
            public Writer() : base(new MemoryStream()) { }

            public byte[] ToArray()
            {
                Flush();
                return ((MemoryStream)BaseStream).ToArray();
            }

            public void BVarChar(string text)
            {
                Write((byte)text.Length);
                Write(Encoding.Unicode.GetBytes(text));
            }

            public void Token(byte type, Writer token)
            {
                byte[] data = token.ToArray();
                Write(type);
                Write((ushort)data.Length);
                Write(data);
            }

            public void Done(byte type, ushort status, ushort command, long count)
            {
                Write(type);
                Write(status);
                Write(command);
                Write(count);
            }

            /// <summary>
            /// The TYPE_INFO of a column of SQLite's type: integers, bit, float, decimal and
            /// datetime as SQL Server's own, binary as varbinary(max), anything else as
            /// nvarchar(max).
            /// </summary>
            public void TypeInfo(Type type, byte scale)
            {
                if (type == typeof(decimal))
                    Write(new byte[] { 0x6A, 17, 38, scale });
                else if (type == typeof(byte[]))
                    Write(new byte[] { 0xA5, 0xFF, 0xFF });
                else if (Array.IndexOf(FixedTypes, type) < 0)
                {
                    Write(new byte[] { 0xE7, 0xFF, 0xFF });
                    Write(Collation);
                }
                else
                    Write(new byte[] { (byte)(type == typeof(bool) ? 0x68 : type == typeof(double) || type == typeof(float) ? 0x6D : type == typeof(DateTime) ? 0x6F : 0x26), (byte)Fixed(type, null).Length });
            }

            public void Value(Type type, object value, byte scale)
            {
                bool isNull = value == null || value is DBNull;
                if (type == typeof(decimal))
                {
                    if (isNull)
                    {
                        Write((byte)0);
                        return;
                    }
                    int[] bits = decimal.GetBits(Convert.ToDecimal(value) + new decimal(0, 0, 0, false, scale));
                    Write(new byte[] { 17, (byte)(bits[3] < 0 ? 0 : 1) });
                    Write(bits[0]);
                    Write(bits[1]);
                    Write(bits[2]);
                    Write(0);
                }
                else if (Array.IndexOf(FixedTypes, type) >= 0)
                {
                    byte[] data = isNull ? new byte[0] : Fixed(type, value);
                    Write((byte)data.Length);
                    Write(data);
                }
                else if (isNull)
                    Write(ulong.MaxValue);
                else
                {
                    byte[] data = value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    Write((ulong)data.Length);
                    if (data.Length > 0)
                    {
                        Write(data.Length);
                        Write(data);
                    }
                    Write(0);
                }
            }

            /// <summary>
            /// The bytes of a value of one of FixedTypes; a null value gives a sample of its length.
            /// </summary>
            private static byte[] Fixed(Type type, object value)
            {
                IConvertible v = (value ?? Activator.CreateInstance(type)) as IConvertible;
                CultureInfo c = CultureInfo.InvariantCulture;
                if (type == typeof(int)) return BitConverter.GetBytes(v.ToInt32(c));
                if (type == typeof(long)) return BitConverter.GetBytes(v.ToInt64(c));
                if (type == typeof(short)) return BitConverter.GetBytes(v.ToInt16(c));
                if (type == typeof(byte)) return new byte[] { v.ToByte(c) };
                if (type == typeof(bool)) return new byte[] { (byte)(v.ToBoolean(c) ? 1 : 0) };
                if (type == typeof(double)) return BitConverter.GetBytes(v.ToDouble(c));
                if (type == typeof(float)) return BitConverter.GetBytes(v.ToSingle(c));
                DateTime date = v.ToDateTime(c);
                byte[] data = new byte[8];
                BitConverter.GetBytes((date.Date - new DateTime(1900, 1, 1)).Days).CopyTo(data, 0);
                BitConverter.GetBytes((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3)).CopyTo(data, 4);
                return data;
            }
        }

        #endregion
    }
}
