/*
 * Tests a console program by reflection: each test writes data/test.txt under the test output
 * directory, calls a non-public static method of ConsoleApp1.Program with the console captured,
 * and checks the printed lines and the files left behind. Run swaps Console.Out for a StringWriter
 * and puts the old writer back even if the call throws, and RunFunction1 zeroes a static field
 * before each call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ConsoleApp1.Tests
{
    // One class: the tests share data/test.txt and Program's static state, so they must not run in parallel.
    public class ProgramTests
    {
        /// <summary>
        /// Passing true makes a missing assembly or type throw when this class is first used,
        /// instead of leaving a null type.
        /// </summary>
        static readonly Type ProgramType = Type.GetType("ConsoleApp1.Program, ConsoleApp1", true);
        static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        static string[] Lines(int count) => Enumerable.Range(0, count).Select(i => "line " + i).ToArray();

        static void WriteInput(string[] lines)
        {
            Directory.CreateDirectory(DataDir);
            File.WriteAllLines(Path.Combine(DataDir, "test.txt"), lines);
        }

        /// <summary>
        /// Anything the invoked method throws reaches the test wrapped in a
        /// TargetInvocationException.
        /// </summary>
        static string[] Run(string function)
        {
            var output = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(output);
            try
            {
                ProgramType.GetMethod(function, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                Console.SetOut(previous);
            }
            // Empty entries are dropped, so blank printed lines are not counted in the asserts.
            return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        static string[] RunFunction1()
        {
            // The program never resets _currentLine, so each run in this process starts it at 0 again.
            ProgramType.GetField("_currentLine", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            return Run("Function1");
        }

        [Fact]
        public void Function1ReadsBatchesUntilTheLastLine()
        {
            // 150000 lines is one and a half times the 100000 named in each batch message, and the
            // test expects two batch lines and then a closing line.
            WriteInput(Lines(150000));
            var watch = Stopwatch.StartNew();
            var output = RunFunction1();
            watch.Stop();
            Assert.Equal(3, output.Length);
            Assert.Equal("0已读取完100000行", output[0]);
            Assert.Equal("1已读取完100000行", output[1]);
            Assert.StartsWith("2已读取到最后一行！", output[2]);
            // The printed time covers every batch, not only the last, empty pass.
            var seconds = double.Parse(output[2].Split(':')[1].Split(' ')[0]);
            // Halving the stopwatch time leaves slack, because the stopwatch also times the
            // reflection call and the console capture.
            Assert.True(seconds * 1000 >= watch.ElapsedMilliseconds / 2, output[2] + " of " + watch.ElapsedMilliseconds + " ms");
        }

        [Fact]
        public void Function1StopsAtOnceOnAnEmptyFile()
        {
            // An empty file gives only the closing line, numbered 0.
            WriteInput(new string[0]);
            var output = RunFunction1();
            Assert.Single(output);
            Assert.StartsWith("0已读取到最后一行！", output[0]);
        }

        [Fact]
        public void Function2CopiesTheFileThereAndBack()
        {
            // 1000 lines of 9 to 10 bytes: 9890 bytes, past 2048 and not a multiple of it.
            var lines = Lines(1000);
            WriteInput(lines);
            // The size depends on the newline that WriteAllLines writes, so the premise is checked
            // on the real file.
            Assert.NotEqual(0, new FileInfo(Path.Combine(DataDir, "test.txt")).Length % 2048);
            // Only the count of Function2's printed lines is checked, and both files must end up
            // holding the original lines.
            var output = Run("Function2");
            Assert.Equal(3, output.Length);
            Assert.Equal(lines, File.ReadAllLines(Path.Combine(DataDir, "testDes.txt")));
            Assert.Equal(lines, File.ReadAllLines(Path.Combine(DataDir, "test.txt")));
        }
    }
}
