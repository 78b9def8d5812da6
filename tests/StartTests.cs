/*
 * Checks an unknown task, the INI reader and writer, and the disk code job, which reads the serial
 * of the file system mounted at a path through ManagementClass.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace PubOperate.Tests
{
    public class StartTests
    {
        [Fact]
        public void UnknownTaskPrintsMinusOne()
        {
            Assert.Equal("-1", Inputs.Run("Pdf_unknown", ""));
        }

        [Fact]
        public void IniKeysAreReplacedInPlaceAddedToTheirSectionAndReadAsDefaultWhenAbsent()
        {
            string ini = Inputs.Folder() + "p.ini";
            File.WriteAllLines(ini, new[] { "[progress]", "max=9", "", "[other]", "k=v" });
            InIHelper.WriteConfig(ini, "progress", "max", "3");
            InIHelper.WriteConfig(ini, "progress", "now", "2");
            InIHelper.WriteConfig(ini, "new", "a", "1");

            // max is replaced where it stood, now is added at the end of its section before the
            // blank line, and a new section goes at the end of the file.
            Assert.Equal(new[] { "[progress]", "max=3", "now=2", "", "[other]", "k=v", "[new]", "a=1" }, File.ReadAllLines(ini));
            Assert.Equal(3, InIHelper.ReadConfig<int>(ini, "progress", "max"));
            // A missing key reads as 0 and a missing section as an empty string.
            Assert.Equal(0, InIHelper.ReadConfig<int>(ini, "progress", "min"));
            Assert.Equal("", new IniFile(ini).ReadContentValue("absent", "k"));
        }

        [Fact]
        public void DiskCodeIsTheRootFileSystemIdInDecimal()
        {
            var stat = Process.Start(new ProcessStartInfo("stat", "-f -c %i /") { UseShellExecute = false, RedirectStandardOutput = true });
            string id = stat.StandardOutput.ReadToEnd().Trim();
            // stat may print more than 8 hex digits; the last 8 are the low 32 bits, which the job
            // prints in decimal.
            string low = id.Substring(Math.Max(0, id.Length - 8));

            Assert.Equal(Convert.ToInt32(low, 16).ToString(), Inputs.Run("Get_Disk_code", "/"));
            // A path that is not a mount point prints 0.
            Assert.Equal("0", Inputs.Run("Get_Disk_code", "/no/such/mount"));
        }
    }
}
