using System;
using System.IO;
using System.Linq;
using LilyPad;
using Xunit;

namespace LilyPad.Tests
{
    public class FileSearchTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "lilypadsearch" + Guid.NewGuid().ToString("N"));
        readonly dirmaps shares = new dirmaps();

        public FileSearchTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "pub", "sub", "deep"));
            File.WriteAllText(Path.Combine(root, "pub", "Note1.txt"), "a");
            File.WriteAllText(Path.Combine(root, "pub", "other.bin"), "b");
            File.WriteAllText(Path.Combine(root, "pub", "sub", "note2.TXT"), "ccc");
            File.WriteAllText(Path.Combine(root, "pub", "sub", "deep", "NOTE3.txt"), "d");
            File.WriteAllText(Path.Combine(root, "secret.txt"), "e");
            DirMap share = new DirMap(Path.Combine(root, "pub"), "music");
            share.sid = 1;
            shares.Add(share);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        [Fact]
        public void SearchLocalFindsNamesToTheDepthWithRealSubdirAndVirtualPath()
        {
            fileinfos1 results = new fileinfos1();
            dirsearch2.dosearch("note", Path.Combine(root, "pub"), 2, 0, shares, results);
            Assert.Equal(new[] { "Note1.txt", "note2.TXT" }, results.Select(r => r.name).OrderBy(n => n));
            fileinfo hit = results.Single(r => r.name == "note2.TXT");
            Assert.Equal("/music/sub", hit.path);
            Assert.Equal(Path.Combine(root, "pub", "sub", "note2.TXT"), hit.subdir);
            Assert.Equal(3, hit.type);
            Assert.Equal(3, hit.size);

            results.Clear();
            dirsearch2.dosearch("note", Path.Combine(root, "pub"), 0, 0, shares, results);
            Assert.Equal("/music/sub/deep", results.Single(r => r.name == "NOTE3.txt").path);
        }

        [Fact]
        public void VirtualPathsResolveInsideTheirShareOnly()
        {
            Assert.Equal(Path.Combine(root, "pub", "sub", "note2.TXT"), dirsearch2.realpath("/music//sub/note2.TXT", shares, 1));
            Assert.Null(dirsearch2.realpath("/music/../secret.txt", shares, 1));
            Assert.Null(dirsearch2.realpath("/music/sub/note2.TXT", shares, 2));
        }
    }
}
