/*
 * Formats each log line with local time, the title and a bracketed caller or module tag, and
 * buffers it under a lock. A flushed write appends everything buffered so far to the file, then
 * clears the buffer even when the write failed.
 */
using System;
using System.IO;
using System.Text;

namespace JALRANIX.BIT.Common.API.Logger
{
    /// <summary>
    /// Writes time-stamped lines to a log file. A line that can't be written is dropped, so logging
    /// never stops the tool.
    /// </summary>
    public class Logger : ILogger
    {
        /// <summary>
        /// Guards _pending so lines from concurrent callers neither interleave nor get cleared
        /// before they are written.
        /// </summary>
        private readonly object _lock = new object();
        private readonly StringBuilder _pending = new StringBuilder();
        private readonly string _title;

        public string FilePath { get; }

        public Logger(string folder, string fileName, string title)
        {
            if (folder == null) throw new ArgumentNullException(nameof(folder));
            if (fileName == null) throw new ArgumentNullException(nameof(fileName));
            _title = title ?? string.Empty;
            FilePath = Path.Combine(folder, fileName + ".log");
        }

        public void AddLine(string txt, bool flush = true, string callerMember = "")
        {
            Write($"[{callerMember}] {txt}", flush);
        }

        public void AddLine(string txt, string moduleCode, bool flush = true)
        {
            Write($"[{moduleCode}] {txt}", flush);
        }

        private void Write(string line, bool flush)
        {
            lock (_lock)
            {
                _pending.AppendLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {_title} {line}");
                // An unflushed line stays in the buffer and goes to the file with the next flushed
                // line.
                if (!flush) return;
                try
                {
                    // The folder is created on every flush, so a first write, or a write after the
                    // folder was deleted, still succeeds.
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.AppendAllText(FilePath, _pending.ToString());
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }

                // The buffer is cleared even after a caught failure, so lines that couldn't be
                // written are dropped, not retried.
                _pending.Clear();
            }
        }
    }
}
