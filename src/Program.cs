/*
 * Times three ways of handling a text file under the application's data folder, starting from the
 * lines of test.txt. Main runs Function1 first: it reads test.txt in 100000-line batches through
 * ReadMultiLines, which shares the _currentLine cursor. It then runs Function2, which copies
 * test.txt to testDes.txt and then twice copies testDes.txt back over test.txt. Each timed step
 * prints its elapsed seconds to the console.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ConsoleApp1
{
    class Program
    {
        /// <summary>
        /// Index of the next line ReadMultiLines returns; only ReadMultiLines changes it, and
        /// nothing resets it to 0.
        /// </summary>
        static  int _currentLine = 0;
        static string _filePath = AppDomain.CurrentDomain.BaseDirectory + "/data/test.txt";
        static string _filePathDes = AppDomain.CurrentDomain.BaseDirectory + "/data/testDes.txt";
        static System.Text.Encoding _encoding = System.Text.Encoding.UTF8;

        # region Reading multiple lines
        public static System.Collections.Generic.IEnumerable<string> ReadMultiLines (int limit = 100) {
            try {
                // File.ReadLines opens the file here but reads it lazily, so the Skip and Take run
                // only when the result is enumerated. Each call reads again from the first line.
                var retVal = System.IO.File.ReadLines(_filePath, _encoding).Skip(_currentLine).Take(limit);
                // The cursor moves on when the method is called, before any line is read. Past the
                // end of the file, Skip leaves nothing and the batch is empty.
                _currentLine += limit;


                return retVal;
            } catch (Exception) {
                throw;
            }
        }
        #endregion
        // 方案1： 每次读取10万行数据
        static void Function1()
        {
            var stopWatch = new Stopwatch();
            int index = 0;
            while (true)
            {
                // Start on a stopwatch that is already running keeps it running, so the final time
                // covers every batch.
                stopWatch.Start();
                var buffer = ReadMultiLines(100000);
                var bufferEnumerator = buffer.GetEnumerator();
                // Count enumerates the whole batch, and the MoveNext loop below enumerates it
                // again. Each pass reopens the file and skips from its first line.
                var txtCount = buffer.Count();
                // An empty batch means the cursor has passed the last line, which ends the loop.
                if (txtCount == 0) {
                    stopWatch.Stop();
                    Console.WriteLine(string.Format("{0}已读取到最后一行！运行花费的时间:{1:0.000} secs", index, stopWatch.ElapsedMilliseconds / 1000.0));
                    break;
                }
                while (bufferEnumerator.MoveNext())
                {
                    var currentLine = bufferEnumerator.Current;
                }
                Console.WriteLine(string.Format("{0}已读取完100000行", index));
                index++;
            }
        }
        // 方案2 结合FileStream
        static void Function2() {
            var stopWatch = new Stopwatch();
            #region StreamReader StreamWriter
            stopWatch.Restart();
            using (var writer = new StreamWriter(_filePathDes))
            {
                using (var reader = new StreamReader(_filePath))
                {
                    string line;
                    // ReadLine strips line terminators, and WriteLine adds Environment.NewLine, so
                    // each copied line ends with the platform's newline.
                    while ((line = reader.ReadLine()) != null)
                    {
                        writer.WriteLine(line);
                    }
                }
            }
            stopWatch.Stop();
            Console.WriteLine(string.Format("StreamReader StreamWriter 程序运行花费的时间:{0:0.000} secs", stopWatch.ElapsedMilliseconds / 1000.0));
            #endregion
            #region BufferedStream FileStream
            stopWatch.Restart();
            int bufferSize = 2048;
            byte[] buffer = new byte[bufferSize];
            int bytesRead = 0;
            // Reads testDes.txt, which the block above created. FileMode.Create truncates test.txt
            // before the copy.
            using (var source = new FileStream(_filePathDes, FileMode.Open))
            {
                using (var destination = new FileStream(_filePath, FileMode.Create))
                {
                    using (var bs = new BufferedStream(source))
                    {
                        while ((bytesRead = bs.Read(buffer, 0, bufferSize)) > 0)
                        {
                            // A 5000-byte file gives reads of 2048, 2048 and 904 bytes. The last
                            // read writes only its 904 valid bytes.
                            if (bytesRead == bufferSize)
                                destination.Write(buffer);
                            else
                                destination.Write(buffer, 0, bytesRead);
                        }
                    }
                }
            }
            stopWatch.Stop();
            Console.WriteLine(string.Format("BufferedStream FileStream 程序运行花费的时间:{0:0.000} secs", stopWatch.ElapsedMilliseconds / 1000.0));
            #endregion
            stopWatch.Restart();
            // Third copy, again from testDes.txt over test.txt, line by line through a
            // BufferedStream.
            using (var source = new FileStream(_filePathDes, FileMode.Open)) {
                using (var writer = new StreamWriter(_filePath)) {
                    using (var sourceBuffer = new BufferedStream(source))
                    {
                        using (var reader = new StreamReader(sourceBuffer))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                writer.WriteLine(line);
                            }
                        }

                    }
                }
            }
            stopWatch.Stop();
            Console.WriteLine(string.Format("StreamReader StreamWriter(结合BufferedStream) 程序运行花费的时间:{0:0.000} secs", stopWatch.ElapsedMilliseconds / 1000.0));
        }

        /// <summary>
        /// Function1 runs first so that it reads test.txt before Function2 rewrites it.
        /// </summary>
        static void Main(string[] args)
        {
            Console.WriteLine("开始执行方案1...");
            Function1();

            Console.WriteLine("开始执行方案2...");
            Function2();

            Console.ReadKey();
        }
    }
}
