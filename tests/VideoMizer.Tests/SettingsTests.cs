/*
 * Loads the built program and drives AppHelper's registry methods by reflection, checking that a
 * value not yet stored gives the caller's default and that written ints and strings read back.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace VideoMizer.Tests
{
    /// <summary>
    /// AppHelper keeps the per-user settings under HKCU\Software\Ralbevel Media\VideoMizer, the
    /// names the built program's attributes give. Mono keeps that registry in files of its own.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreCreatedOnAFirstRunAndReadBack()
        {
            string exe = Directory.GetFiles(Path.Combine(DataFileTests.RepoRoot, "VideoMizer", "bin"), "VideoMizer.exe", SearchOption.AllDirectories).First();
            Type type = Assembly.LoadFrom(exe).GetType("Ralbevel.Common.AppHelper", true);
            // Removing the key first, with false so an absent key raises nothing, makes every run
            // a first run.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Ralbevel Media\VideoMizer", false);
            // Passing true lets a non-public constructor be used.
            object helper = Activator.CreateInstance(type, true);
            Func<string, object[], object> call = (name, args) => type.GetMethod(name).Invoke(helper, args);

            // With the key gone, the default 7 must come back.
            Assert.Equal(7, call("GetRegistyInt", new object[] { null, "Count", 7 }));
            call("SetRegistyInt", new object[] { null, "Count", 5 });
            Assert.Equal(5, call("GetRegistyInt", new object[] { null, "Count", 7 }));
            call("SetRegistyString", new object[] { null, "Name", "clip" });
            Assert.Equal("clip", call("GetRegistyString", new object[] { null, "Name", null }));
        }
    }
}
