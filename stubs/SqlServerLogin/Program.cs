// Stand-in for SQL Server's login handshake only: it answers PRELOGIN, TLS and LOGIN7 so that
// LeadGen's start-up login check runs here, and checks the login against PostgreSQL, which holds
// LeadGen's data on this machine. It serves no other request.
// Usage: SqlServerLogin [port] [postgres host] [postgres port]; the last two default to PGHOST and
// PGPORT, then to this machine.
using System.Buffers.Binary;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Npgsql;

var port = args.Length > 0 ? int.Parse(args[0]) : 1433;
var pgHost = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("PGHOST") ?? "localhost";
var pgPort = args.Length > 2 ? int.Parse(args[2]) : int.TryParse(Environment.GetEnvironmentVariable("PGPORT"), out var p) ? p : 5432;

using var key = RSA.Create(2048);
var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SqlServerLogin listening on 127.0.0.1:{port}, checking logins against PostgreSQL at {pgHost}:{pgPort}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(async () =>
    {
        try { await ServeAsync(client); }
        catch (Exception e) when (e is IOException or AuthenticationException or SocketException) { }
        finally { client.Dispose(); }
    });
}

async Task ServeAsync(TcpClient client)
{
    var network = client.GetStream();
    // The client's PRELOGIN options are read but never examined, so this stub always sends the
    // same reply, unlike SQL Server, which answers according to the client's request and its own
    // settings.
    await ReadMessageAsync(network);
    // PRELOGIN response: VERSION (15.0.2000) and ENCRYPTION = required.
    await WritePacketAsync(network, 0x04, [0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x03]);

    var handshake = new TdsHandshakeStream(network);
    await using var tls = new SslStream(handshake);
    await tls.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
    {
        ServerCertificate = certificate,
        EnabledSslProtocols = SslProtocols.Tls12
    });
    handshake.Handshaking = false;

    var login = await ReadMessageAsync(tls);
    var user = ReadString(login, 40);
    // Each password byte is XORed with 0xA5 and its nibbles swapped back.
    var password = ReadString(login, 44, b => (byte)((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4));

    var reply = new MemoryStream();
    // A login succeeds exactly when PostgreSQL accepts the same user and password, not against any
    // SQL Server login.
    if (await CanLogInAsync(user, password))
    {
        var program = Encoding.Unicode.GetBytes("Microsoft SQL Server");
        var ack = new byte[1 + 4 + 1 + program.Length + 4];
        ack[0] = 1;
        BinaryPrimitives.WriteUInt32BigEndian(ack.AsSpan(1), 0x74000004);
        ack[5] = (byte)(program.Length / 2);
        program.CopyTo(ack, 6);
        new byte[] { 15, 0, 0x07, 0xD0 }.CopyTo(ack, 6 + program.Length);
        // On success this stub sends only LOGINACK and DONE, while SQL Server also sends ENVCHANGE
        // and INFO tokens, for example for the database and packet size.
        WriteToken(reply, 0xAD, ack);
        WriteDone(reply, 0);
    }
    else
    {
        var message = Encoding.Unicode.GetBytes($"Login failed for user '{user}'.");
        var error = new MemoryStream();
        error.Write(BitConverter.GetBytes(18456));
        error.Write([1, 14]);
        error.Write(BitConverter.GetBytes((ushort)(message.Length / 2)));
        error.Write(message);
        error.Write([0, 0, 0, 0, 0, 0]);
        WriteToken(reply, 0xAA, error.ToArray());
        WriteDone(reply, 0x02);
    }
    await WritePacketAsync(tls, 0x04, reply.ToArray());

    var buffer = new byte[4096];
    // Everything sent after login is read and dropped with no answer, where SQL Server would run
    // it; the connection lasts until the client closes it.
    while (await tls.ReadAsync(buffer) > 0) { }
}

async Task<bool> CanLogInAsync(string user, string password)
{
    var builder = new NpgsqlConnectionStringBuilder
    {
        Host = pgHost, Port = pgPort, Database = "postgres", Username = user, Password = password, Pooling = false
    };
    try
    {
        await using var connection = new NpgsqlConnection(builder.ConnectionString);
        await connection.OpenAsync();
        return true;
    }
    catch (NpgsqlException)
    {
        return false;
    }
}

/// <summary>Reads the TDS packets of one message and returns their joined payload.</summary>
static async Task<byte[]> ReadMessageAsync(Stream stream)
{
    var message = new MemoryStream();
    var header = new byte[8];
    do
    {
        await stream.ReadExactlyAsync(header);
        var payload = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
        await stream.ReadExactlyAsync(payload);
        message.Write(payload);
    } while ((header[1] & 0x01) == 0);
    return message.ToArray();
}

static async Task WritePacketAsync(Stream stream, byte type, byte[] payload)
{
    await stream.WriteAsync(TdsHandshakeStream.Header(type, payload.Length));
    await stream.WriteAsync(payload);
    await stream.FlushAsync();
}

/// <summary>Reads a LOGIN7 string whose offset and length (in UTF-16 characters) stand at the given position.</summary>
static string ReadString(byte[] login, int at, Func<byte, byte>? decode = null)
{
    var bytes = login.AsSpan(BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(at)),
        BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(at + 2)) * 2).ToArray();
    if (decode is not null)
        for (var i = 0; i < bytes.Length; i++) bytes[i] = decode(bytes[i]);
    return Encoding.Unicode.GetString(bytes);
}

static void WriteToken(MemoryStream reply, byte token, byte[] data)
{
    reply.WriteByte(token);
    reply.Write(BitConverter.GetBytes((ushort)data.Length));
    reply.Write(data);
}

static void WriteDone(MemoryStream reply, ushort status)
{
    reply.WriteByte(0xFD);
    reply.Write(BitConverter.GetBytes(status));
    reply.Write(new byte[10]);
}

/// <summary>
/// While the TLS handshake lasts, TDS carries each TLS record inside a PRELOGIN packet (type 0x12);
/// afterwards TLS runs straight on the socket.
/// </summary>
sealed class TdsHandshakeStream(Stream inner) : Stream
{
    private int _remaining;

    public bool Handshaking { get; set; } = true;

    public static byte[] Header(byte type, int payloadLength)
    {
        var header = new byte[8];
        header[0] = type;
        header[1] = 0x01;
        BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(2), (ushort)(payloadLength + 8));
        header[6] = 1;
        return header;
    }

    public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
    {
        if (!Handshaking)
            return await inner.ReadAsync(buffer, cancellationToken);
        if (_remaining == 0)
        {
            var header = new byte[8];
            await inner.ReadExactlyAsync(header, cancellationToken);
            _remaining = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8;
        }
        var read = await inner.ReadAsync(buffer[..Math.Min(buffer.Length, _remaining)], cancellationToken);
        _remaining -= read;
        return read;
    }

    public override async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default)
    {
        if (Handshaking)
            await inner.WriteAsync(Header(0x12, buffer.Length), cancellationToken);
        await inner.WriteAsync(buffer, cancellationToken);
    }

    public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) =>
        ReadAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();
    public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) =>
        WriteAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();
    public override int Read(byte[] buffer, int offset, int count) => ReadAsync(buffer, offset, count).GetAwaiter().GetResult();
    public override void Write(byte[] buffer, int offset, int count) => WriteAsync(buffer, offset, count).GetAwaiter().GetResult();
    public override void Flush() => inner.Flush();
    public override Task FlushAsync(CancellationToken cancellationToken) => inner.FlushAsync(cancellationToken);
    public override bool CanRead => true;
    public override bool CanWrite => true;
    public override bool CanSeek => false;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
}
