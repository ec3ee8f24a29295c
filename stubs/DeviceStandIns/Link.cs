// Stand-in device links: the byte stream a stand-in device answers on. Either a TCP listener on
// 127.0.0.1 (one client at a time) or a pseudo-terminal whose slave is linked to a path such as
// ./COM3, which Mono's SerialPort opens as a file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace DeviceStandIns
{
    /// <summary>A device: answers the requests read from one connection until it ends.</summary>
    interface IDevice
    {
        void Serve(Stream link);
    }

    static class Link
    {
        public static void ServeTcp(IDevice device, int port, Action<int> listening)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            listening(((IPEndPoint)listener.LocalEndpoint).Port);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.NoDelay = true;
                    try { device.Serve(client.GetStream()); }
                    catch (IOException) { }
                }
            }
        }

        public static void ServePty(IDevice device, string linkPath, Action<string> ready)
        {
            int master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new IOException("no pseudo-terminal");
            string slaveName = Marshal.PtrToStringAnsi(ptsname(master));
            // The stand-in holds the slave open itself, so the master does not see an end of
            // file each time the host closes the port; and it makes the line raw.
            int slave = open(slaveName, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            unlink(linkPath);
            if (symlink(slaveName, linkPath) != 0)
                throw new IOException("cannot link " + linkPath + " to " + slaveName);
            ready(slaveName);
            device.Serve(new FdStream(master));
        }

        /// <summary>Blocking reads and writes on a file descriptor.</summary>
        class FdStream : Stream
        {
            readonly int m_fd;
            public FdStream(int fd) { m_fd = fd; }
            /// <summary>
            /// Unlike the Stream contract, this Read never returns 0: when the descriptor gives no
            /// data, an end of file or an error, it sleeps 10 ms and tries again. A caller
            /// therefore waits until bytes arrive, so ReadExactly never sees an end of stream on a
            /// pseudo-terminal.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                byte[] tmp = new byte[count];
                while (true)
                {
                    int n = read(m_fd, tmp, (IntPtr)count).ToInt32();
                    if (n > 0)
                    {
                        Buffer.BlockCopy(tmp, 0, buffer, offset, n);
                        return n;
                    }
                    Thread.Sleep(10);
                }
            }
            public override void Write(byte[] buffer, int offset, int count)
            {
                int done = 0;
                while (done < count)
                {
                    byte[] rest = new byte[count - done];
                    Buffer.BlockCopy(buffer, offset + done, rest, 0, rest.Length);
                    int n = write(m_fd, rest, (IntPtr)rest.Length).ToInt32();
                    if (n < 0)
                        throw new IOException("pty write failed");
                    done += n;
                }
            }
            public override void Flush() { }
            public override bool CanRead { get { return true; } }
            public override bool CanWrite { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
        }

        const int O_RDWR = 2, O_NOCTTY = 0x100;
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] static extern int unlink(string path);
        [DllImport("libc")] static extern int symlink(string target, string path);
        [DllImport("libc")] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] static extern IntPtr write(int fd, byte[] buf, IntPtr count);

        /// <summary>Reads exactly count bytes.</summary>
        public static byte[] ReadExactly(Stream s, int count)
        {
            byte[] data = new byte[count];
            int done = 0;
            while (done < count)
            {
                int n = s.Read(data, done, count - done);
                if (n <= 0)
                    throw new EndOfStreamException();
                done += n;
            }
            return data;
        }

        public static int ReadByte(Stream s)
        {
            return ReadExactly(s, 1)[0];
        }
    }
}
