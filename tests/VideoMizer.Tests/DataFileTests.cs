using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace VideoMizer.Tests
{
    /// <summary>
    /// The texts and profiles the program reads at run time. A node the code asks for but the
    /// shipped file lacks gives null, and the code's .Value then throws inside its job.
    /// </summary>
    public class DataFileTests
    {
        internal static readonly string RepoRoot = FindRepoRoot();
        private static readonly string DataDir = Path.Combine(RepoRoot, "VideoMizer", "src", "VideoMizer");

        private static string FindRepoRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "VideoMizer.slnx")))
                dir = dir.Parent;
            return dir.FullName;
        }

        private static XmlElement Load(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(DataDir, file));
            return doc.DocumentElement;
        }

        private static string Value(XmlNode node, string path)
        {
            XmlNode found = node.SelectSingleNode(path);
            Assert.True(found != null, path + " is missing");
            return found.Value;
        }

        // Splits a ';' list the way SyncVideoProfile does; each entry must parse as an integer.
        private static int AssertIntegerList(string list)
        {
            MatchCollection entries = Regex.Matches(list, @"(\w)([^;]*)");
            Assert.NotEmpty(entries);
            foreach (Match entry in entries)
                Convert.ToInt32(entry.Value, 10);
            return entries.Count;
        }

        private static IEnumerable<string> VideoProfileFiles()
        {
            return Directory.GetFiles(Path.Combine(DataDir, "Profiles", "Video"), "*.xml")
                .Select(f => Path.Combine("Profiles", "Video", Path.GetFileName(f)));
        }

        /// <summary>
        /// Video profiles and the three preview profiles ctrlSettings picks by name are read in
        /// full; In2Out profiles only for their name, default flag and extension.
        /// </summary>
        public static IEnumerable<object[]> Profiles()
        {
            IEnumerable<string> in2Out = Directory.GetFiles(Path.Combine(DataDir, "In2Out"), "*.xml")
                .Select(f => Path.Combine("In2Out", Path.GetFileName(f)));

            return VideoProfileFiles().Concat(new[] { "preview_1.xml", "preview_2.xml", "preview_3.xml" })
                .Select(f => new object[] { f, true })
                .Concat(in2Out.Select(f => new object[] { f, false }));
        }

        [Fact]
        public void EveryTextPathInTheSourcesResolvesInVideoMizerXml()
        {
            XmlElement root = Load("VideoMizer.xml");

            List<string> paths = Directory.GetFiles(Path.Combine(RepoRoot, "VideoMizer", "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "\"(/VideoMizer/[^\"]+)\"").Cast<Match>())
                .Select(m => m.Groups[1].Value)
                .Distinct()
                .ToList();

            Assert.NotEmpty(paths);
            Assert.DoesNotContain(paths, p => root.SelectSingleNode(p) == null);
        }

        [Theory]
        [MemberData(nameof(Profiles))]
        public void ProfileHoldsTheNodesTheProfileCodeReads(string file, bool bVideo)
        {
            XmlElement root = Load(file);

            Value(root, "@sName");
            Value(root, "@m_dwDefaultProfile");
            Value(root, "m_CmFile/sFileExt/@defValue");
            if (!bVideo)
                return;

            XmlNode video = root.SelectSingleNode("m_CmFile/m_CmVideo/vEncoders").FirstChild;
            Assert.IsType<XmlElement>(video);
            Convert.ToInt32(Value(video, "iBitrate/@minValue"), 10);
            Convert.ToInt32(Value(video, "iBitrate/@maxValue"), 10);
            Value(video, "iBitrate/@value");
            Value(video, "iResize_width/@value");
            Value(video, "iResize_height/@value");

            // SetXMLVideoProfile takes the width before the first space and the height after the
            // last one, so "640 x 480" gives 640 and 480.
            XmlNodeList sizes = root.SelectSingleNode("m_CmDevice/vDeviceScreenSizes").ChildNodes;
            Assert.NotEmpty(sizes);
            foreach (XmlNode size in sizes)
            {
                string sSize = Value(size, "@sName");
                Convert.ToInt32(sSize.Remove(sSize.IndexOf(" ")), 10);
                Convert.ToInt32(sSize.Remove(0, sSize.LastIndexOf(" ") + 1), 10);
            }

            AssertIntegerList(Value(root, "m_CmDevice/vDeviceFrameRate/@vlValues"));

            XmlNode audio = root.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders").FirstChild;
            Assert.IsType<XmlElement>(audio);
            // SyncVideoProfile offers at most three audio bitrates, and SetXMLVideoProfile writes
            // the index of the one chosen back as lUserChoice.
            int iBitrates = AssertIntegerList(Value(audio, "vBitrate/@vlValues"));
            Assert.InRange(iBitrates, 1, 3);
            Assert.InRange(Convert.ToInt32(Value(audio, "vBitrate/@lUserChoice"), 10), 0, iBitrates - 1);
            AssertIntegerList(Value(audio, "vSampletrate/@vlValues"));
            Value(audio, "vSampletrate/@lUserChoice");
            Value(audio, "eStereoMode/@dwUserChoice");

            Value(root, "m_CmFile/dFrameRate/@value");
            Value(root, "m_CmFile/eImageEnhanceMode/@dwUserChoice");
            Value(root, "m_CmFile/eResizeMode/@dwUserChoice");
            Value(root, "m_CmFile/bChangeFrameRate/@value");
            Value(root, "m_CmFile/llSplittingSize/@value");
            Value(root, "m_CmFile/llSplittingSize/@hrChangeable");
        }
    }
}
