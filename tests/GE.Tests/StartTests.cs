/*
 * Starts the built game as a separate dotnet process and judges it by whether it exits and what it
 * writes to standard error. Started from the temp directory, it must still be running after four
 * seconds with no error output. Started from a copy of the build without its input config, it must
 * report the missing file and exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace GE.Tests
{
    /// <summary>
    /// The built program, started as a process the way a player starts it.
    /// </summary>
    public class StartTests
    {
        private static Process start(string program, string workingDirectory)
        {
            // The path is quoted so that a build directory containing spaces stays one argument.
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + program + "\"");
            info.WorkingDirectory = workingDirectory;
            info.RedirectStandardError = true;
            info.RedirectStandardOutput = true;
            return Process.Start(info);
        }

        [Fact]
        public void gameStartsFromAnyDirectoryAndKeepsRunning()
        {
            using (Process game = start(Path.Combine(AppContext.BaseDirectory, "GE.dll"), Path.GetTempPath()))
            {
                bool bExited = game.WaitForExit(4000);
                // The process is killed when still running, so reading standard error to its end
                // can return.
                if (!bExited)
                    game.Kill();
                string error = game.StandardError.ReadToEnd();
                Assert.False(bExited, error);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void missingInputConfigIsReportedAndEndsTheGame()
        {
            string copy = Path.Combine(Path.GetTempPath(), "ge-noconfig-" + Guid.NewGuid().ToString("N"));
            // The whole build output, subfolders included, is copied to a uniquely named temp
            // folder, so deleting the config leaves the real build untouched.
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, Path.GetRelativePath(AppContext.BaseDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            File.Delete(Path.Combine(copy, "Config", "input.xml"));
            try
            {
                using (Process game = start(Path.Combine(copy, "GE.dll"), copy))
                {
                    // Standard error is read to its end first; that read returns once the process
                    // closes the stream.
                    string error = game.StandardError.ReadToEnd();
                    Assert.True(game.WaitForExit(20000));
                    Assert.Contains("Control file not found.", error);
                }
            }
            finally
            {
                Directory.Delete(copy, true);
            }
        }
    }
}
