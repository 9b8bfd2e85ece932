/*
 * Checks that the connect timeout is read as "30" from the shipped config file and comes back
 * empty when the file is missing. Also checks that Setup creates the jar download folder and that
 * JarClear deletes the .jar files in it but leaves other files.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace WebToolStarter.Tests
{
    public class FolderAndConfigTests
    {
        [Fact]
        public void ConnectTimeout_ReadFromShippedConfig()
        {
            Assert.Equal("30", AppConfig.GetConnectTimeout("config.txt"));
            Assert.Equal(string.Empty, AppConfig.GetConnectTimeout("no-such-config.txt"));
        }

        [Fact]
        public void Setup_MakesJarFolderAndClearsOnlyJars()
        {
            var jfm = new JarFolderManager();
            var path = jfm.Setup();
            Assert.True(Directory.Exists(path));

            File.WriteAllText(Path.Combine(path, "old.jar"), "");
            File.WriteAllText(Path.Combine(path, "keep.txt"), "");
            jfm.JarClear();
            Assert.Equal(new[] { "keep.txt" }, Directory.GetFiles(path).Select(Path.GetFileName));
            // Removes the kept text file so the shared jar folder is left without extra files for
            // later tests.
            File.Delete(Path.Combine(path, "keep.txt"));
        }
    }
}
