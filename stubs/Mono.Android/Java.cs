// Stand-in for the Java.Lang, Java.IO, Java.Util and Java.Interop bindings of Xamarin's Mono.Android:
// the Java object base, the file API over the real disk, Runtime.Exec (no processes: empty output) and UUID.
using System;
using System.IO;
using System.Linq;

namespace Java.Lang
{
    /// <summary>Base of the bound Java types; boxes a value where Java hands one out (ValueAnimator.AnimatedValue).</summary>
    public class Object : IDisposable
    {
        internal object Value;

        public Object() { }

        internal Object(object value) { Value = value; }

        public void Dispose() { }

        public static explicit operator float(Object o) => Convert.ToSingle(o.Value);

        public static explicit operator int(Object o) => Convert.ToInt32(o.Value);
    }

    public class Runtime : Object
    {
        public static Runtime GetRuntime() => new Runtime();

        /// <summary>No other process can be started here: the process answers nothing.</summary>
        public Process Exec(string command) => new Process();
    }

    public class Process : Object
    {
        public Stream InputStream { get; } = new MemoryStream();
    }
}

namespace Java.IO
{
    public class IOException : System.Exception
    {
        public IOException(string message, System.Exception inner = null) : base(message, inner) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    /// <summary>A path on the real disk.</summary>
    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";

        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }

        public string AbsolutePath { get; }

        public string Name => System.IO.Path.GetFileName(AbsolutePath);

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

        public bool Delete()
        {
            try
            {
                if (Directory.Exists(AbsolutePath)) Directory.Delete(AbsolutePath);
                else if (System.IO.File.Exists(AbsolutePath)) System.IO.File.Delete(AbsolutePath);
                else return false;
                return true;
            }
            catch (System.IO.IOException) { return false; }
        }

        public bool CreateNewFile()
        {
            if (Exists()) return false;
            try { System.IO.File.Create(AbsolutePath).Dispose(); }
            catch (System.Exception e) { throw new IOException(e.Message, e); }
            return true;
        }

        public long Length() => System.IO.File.Exists(AbsolutePath) ? new FileInfo(AbsolutePath).Length : 0;

        /// <summary>Milliseconds since 1970, 0 when the file does not exist.</summary>
        public long LastModified() => Exists()
            ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(AbsolutePath)).ToUnixTimeMilliseconds() : 0;

        /// <summary>Null when this is not a readable directory.</summary>
        public File[] ListFiles() => Directory.Exists(AbsolutePath)
            ? Directory.EnumerateFileSystemEntries(AbsolutePath).Select(p => new File(p)).ToArray() : null;
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly FileStream _stream;

        /// <summary>Opens the file for writing from its start, emptying it.</summary>
        public FileOutputStream(File file)
        {
            try { _stream = new FileStream(file.AbsolutePath, FileMode.Create, FileAccess.Write); }
            catch (System.Exception e) { throw new FileNotFoundException(e.Message); }
        }

        public void Close() => _stream.Dispose();
    }

    public class InputStreamReader : Java.Lang.Object
    {
        private readonly StreamReader _reader;

        public InputStreamReader(Stream stream) { _reader = new StreamReader(stream); }

        /// <summary>Java's contract: the number of chars read, or -1 at the end of the stream.</summary>
        public int Read(char[] buffer, int offset, int length)
        {
            var read = _reader.Read(buffer, offset, length);
            return read == 0 && length > 0 ? -1 : read;
        }

        public void Close() => _reader.Dispose();
    }
}

namespace Java.Util
{
    public class UUID : Java.Lang.Object
    {
        private readonly Guid _guid;

        private UUID(Guid guid) { _guid = guid; }

        public static UUID FromString(string text) => new UUID(Guid.Parse(text));

        public override string ToString() => _guid.ToString();
    }
}

namespace Java.Interop
{
    /// <summary>Names the Java method that a C# method is exported as (for the WebView script bridge).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }

        public string Name { get; }
    }
}
