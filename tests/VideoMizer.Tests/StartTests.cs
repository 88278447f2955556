/*
 * Reads App.xaml's StartupUri, turns it into the lowercased .baml name WPF looks up, then opens
 * the built exe's metadata to find the VideoMizer.g.resources manifest resource and checks that
 * its entries include that name. The resource bytes are located by hand from the CLI header's
 * resources directory.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Resources;
using System.Xml;
using Xunit;

namespace VideoMizer.Tests
{
    /// <summary>
    /// WPF opens the start window by resolving App.xaml's StartupUri against the application's
    /// root and loading the compiled page stored under that path, lowercased, as .baml.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartupUriNamesAWindowTheBuiltProgramHolds()
        {
            string root = DataFileTests.RepoRoot;
            XmlDocument app = new XmlDocument();
            app.Load(Path.Combine(root, "VideoMizer", "src", "VideoMizer", "App.xaml"));
            // For example, a StartupUri of "MainWindow.xaml" becomes "mainwindow.baml".
            string page = app.DocumentElement.GetAttribute("StartupUri").ToLowerInvariant().Replace(".xaml", ".baml");

            string exe = Directory.GetFiles(Path.Combine(root, "VideoMizer", "bin"), "VideoMizer.exe", SearchOption.AllDirectories).First();
            using (PEReader pe = new PEReader(File.OpenRead(exe)))
            {
                MetadataReader md = pe.GetMetadataReader();
                ManifestResource res = md.ManifestResources.Select(h => md.GetManifestResource(h))
                    .Single(r => md.GetString(r.Name) == "VideoMizer.g.resources");
                BlobReader blob = pe.GetSectionData(pe.PEHeaders.CorHeader.ResourcesDirectory.RelativeVirtualAddress).GetReader();
                // A manifest resource's Offset counts from the start of the resources directory,
                // so the reader jumps there.
                blob.Offset = (int)res.Offset;
                // Each embedded resource begins with a four-byte length followed by that many
                // bytes.
                byte[] data = blob.ReadBytes(blob.ReadInt32());
                using (ResourceReader reader = new ResourceReader(new MemoryStream(data)))
                    Assert.Contains(page, reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
            }
        }
    }
}
