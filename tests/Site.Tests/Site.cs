/*
 * A test harness that reaches the running site over HTTP and its MySQL database directly. Each
 * instance owns an HttpClient whose handler shares one cookie container, so cookies from one
 * request, such as a session, go out on later ones. Database helpers open a new connection per
 * statement and bind arguments positionally. All calls block on .Result instead of awaiting. Png
 * builds a valid image from raw bytes for upload tests.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using MySqlConnector;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Site.Tests;

/// <summary>The running site (SITE_URL, SITE_ROOT) and its database, as the tests reach them.</summary>
public class Site
{
    public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/";
    /// <summary>
    /// A relative default is resolved against the process's current directory, not this file.
    /// </summary>
    public static readonly string Root = Environment.GetEnvironmentVariable("SITE_ROOT") ?? Path.GetFullPath("../../../../../web");
    const string ConnectionString = "Server=127.0.0.1;Database=erp;User ID=erp;Password=erp;CharSet=utf8mb4";

    public readonly CookieContainer Cookies = new();
    public readonly HttpClient Http;

    public Site()
    {
        // With redirects off, the test sees the redirect status and Location header instead of the
        // target page.
        Http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false }) { BaseAddress = new Uri(Url), Timeout = TimeSpan.FromMinutes(3) };
    }

    /// <summary>Runs one statement with @p0, @p1, ... taken from args; returns the rows affected.</summary>
    public static int Exec(string sql, params object[] args) => Run(sql, args, c => c.ExecuteNonQuery());

    /// <summary>First column of the first row, as a string (null when no row or NULL).</summary>
    public static string Scalar(string sql, params object[] args) => Run(sql, args, c =>
    {
        var v = c.ExecuteScalar();
        // Invariant culture keeps numbers and dates formatted the same on any machine, for example
        // 1.5 and never 1,5.
        return v == null || v is DBNull ? null : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
    });

    static T Run<T>(string sql, object[] args, Func<MySqlCommand, T> run)
    {
        using var conn = new MySqlConnection(ConnectionString);
        conn.Open();
        using var cmd = new MySqlCommand(sql, conn);
        // Names follow argument order: args[0] binds @p0, args[1] binds @p1.
        for (int i = 0; i < args.Length; i++)
            cmd.Parameters.AddWithValue("@p" + i, args[i]);
        return run(cmd);
    }

    /// <summary>Inserts one row; values of the anonymous object go in as parameters.</summary>
    public static void Insert(string table, object row)
    {
        var props = row.GetType().GetProperties();
        // Only values are parameters; table and column names are pasted inside backticks. Both
        // Selects walk props in the same order, so new { a = 1, b = "x" } gives (`a`,`b`) VALUES
        // (@p0,@p1).
        Exec("INSERT INTO `" + table + "` (" + string.Join(",", props.Select(p => "`" + p.Name + "`")) + ") VALUES ("
            + string.Join(",", props.Select((p, i) => "@p" + i)) + ")", props.Select(p => p.GetValue(row)).ToArray());
    }

    public string Get(string path)
    {
        // The body is returned whatever the status code.
        var res = Http.GetAsync(path).Result;
        return res.Content.ReadAsStringAsync().Result;
    }

    /// <summary>Posts a JSON body (as the handlers read it with GetPostModel) and parses the JSON answer.</summary>
    public JsonNode PostJson(string path, object body)
    {
        var content = new StringContent(System.Text.Json.JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
        return Parse(Http.PostAsync(path, content).Result);
    }

    /// <summary>Posts form fields, and a file when fileName is given, as a multipart form.</summary>
    public JsonNode PostForm(string path, object fields, string fileName = null, byte[] file = null)
    {
        var form = new MultipartFormDataContent();
        foreach (var p in fields.GetType().GetProperties())
            form.Add(new StringContent(Convert.ToString(p.GetValue(fields)) ?? ""), p.Name);
        if (file != null)
        {
            var part = new ByteArrayContent(file);
            part.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            form.Add(part, "file", fileName);
        }
        return Parse(Http.PostAsync(path, form).Result);
    }

    static JsonNode Parse(HttpResponseMessage res)
    {
        var text = res.Content.ReadAsStringAsync().Result;
        try { return JsonNode.Parse(text); }
        catch (System.Text.Json.JsonException) { throw new Exception("not JSON (" + (int)res.StatusCode + "): " + text); }
    }

    /// <summary>A real PNG image of the given size, one colour, as a scan would be uploaded.</summary>
    public static byte[] Png(int width = 40, int height = 60)
    {
        var raw = new MemoryStream();
        for (int y = 0; y < height; y++)
        {
            // Each PNG scanline starts with filter byte 0, then width RGB triples; 40x60 gives 60
            // rows of 121 bytes, 7260 in all.
            raw.WriteByte(0);
            for (int x = 0; x < width; x++) raw.Write(new byte[] { 200, 30, 30 });
        }
        var z = new MemoryStream();
        // leaveOpen keeps z readable after disposing the zlib stream, which is what flushes its
        // final block.
        using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true))
            zs.Write(raw.ToArray());
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        void Chunk(string type, byte[] data)
        {
            var t = Encoding.ASCII.GetBytes(type);
            png.Write(BigEndian((uint)data.Length));
            png.Write(t);
            png.Write(data);
            // The CRC covers type and data, not the length.
            png.Write(BigEndian(Crc(t.Concat(data))));
        }
        // Bit depth 8, colour type 2 (RGB), then compression, filter and interlace methods 0.
        Chunk("IHDR", BigEndian((uint)width).Concat(BigEndian((uint)height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
        Chunk("IDAT", z.ToArray());
        Chunk("IEND", new byte[0]);
        return png.ToArray();
    }

    static uint Crc(IEnumerable<byte> bytes)
    {
        uint c = 0xffffffff;
        foreach (var b in bytes)
        {
            c ^= b;
            // Bitwise CRC-32 with the reflected polynomial that PNG uses.
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1;
        }
        return ~c;
    }

    static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

    /// <summary>
    /// Eight hex characters of a new GUID keep names from clashing between runs.
    /// </summary>
    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

}
