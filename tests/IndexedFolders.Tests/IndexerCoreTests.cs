/*
 * Exercises IndexerCore's listing, adding and removing of indexed folders against the process-wide
 * catalog, plus GetLocalizedPath and IndexedFolderComparer. Scope rules written by one test remain
 * for the next, so each test uses its own folder names and checks only URLs under them.
 */
using System.IO;
using System.Linq;
using Microsoft.Search.Interop;
using Xunit;

namespace IndexedFolders.Tests
{
    /// <summary>
    /// The stand-in's catalog is shared by the whole process, so the tests that touch it stay in
    /// this class, whose tests do not run at once, and each uses folders of its own.
    /// </summary>
    public class IndexerCoreTests
    {
        [Fact]
        public void OpeningListsOnlyIncludedFileFolders()
        {
            // GetCatalog returns the one catalog kept for this name in a static dictionary, so
            // these rules persist for the rest of the process.
            CSearchCrawlScopeManager scope = new CSearchManagerClass().GetCatalog("SystemIndex").GetCrawlScopeManager();
            scope.AddUserScopeRule("file:///C:\\Opened\\In\\", 1, 1, 0);
            // Scope drops the trailing * so this exclusion covers C:\Opened\Out\, and the test
            // expects that folder not to be listed.
            scope.AddUserScopeRule("file:///C:\\Opened\\Out\\*", 0, 0, 0);
            // An included rule outside the file scheme, which the test also expects to be left out
            // of FolderItems.
            scope.AddUserScopeRule("mapi://{S-1-5-21}/", 1, 1, 0);

            IndexedFolder folder = Assert.Single(new IndexerCore().FolderItems, f => f.URL.StartsWith("file:///C:\\Opened\\") || f.URL.StartsWith("mapi:"));
            Assert.Equal("C:\\Opened\\In\\", folder.DisplayName);
            Assert.Equal("Local Disk (C:)", folder.Drive);
        }

        [Fact]
        public void AddListsANewFolderAndRefusesOneAlreadyInScope()
        {
            IndexerCore core = new IndexerCore();

            Assert.True(core.AddPath("C:\\Added"));
            Assert.Contains(core.FolderItems, f => f.URL == "file:///C:\\Added\\");
            Assert.False(core.AddPath("C:\\Added"));
            // A child of an added folder is refused as well, since it already lies beneath the
            // included scope.
            Assert.False(core.AddPath("C:\\Added\\Child"));
        }

        [Fact]
        public void RemoveTakesAFolderOffAndLetsItBeAddedAgain()
        {
            IndexerCore core = new IndexerCore();
            core.AddPath("C:\\Removed");
            IndexedFolder folder = core.FolderItems.Single(f => f.URL == "file:///C:\\Removed\\");

            core.RemovePath(folder.DisplayName);

            Assert.DoesNotContain(core.FolderItems, f => f.URL == folder.URL);
            Assert.True(core.AddPath(folder.DisplayName));
        }

        [Fact]
        public void GetLocalizedPathGivesAFolderItsFullPathAndLeavesAMissingPath()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string folder = Directory.CreateDirectory(Path.Combine(root, "Docs")).FullName;
            try
            {
                Assert.Equal(folder, IndexerCore.GetLocalizedPath(folder));
                // A path with no folder behind it is expected back exactly as passed.
                Assert.Equal(Path.Combine(root, "Missing"), IndexerCore.GetLocalizedPath(Path.Combine(root, "Missing")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ComparerMatchesFoldersByUrlValue()
        {
            IndexedFolderComparer comparer = new IndexedFolderComparer();
            IndexedFolder folder = new IndexedFolder("C:\\Docs\\", "file:///C:\\Docs\\");

            // Rebuilding the URL from its characters gives a separate string instance, so a match
            // here shows comparison by value, not by reference.
            Assert.True(comparer.Equals(folder, new IndexedFolder("C:\\Docs\\", new string("file:///C:\\Docs\\".ToCharArray()))));
            Assert.False(comparer.Equals(folder, new IndexedFolder("C:\\Docs\\", "file:///C:\\Other\\")));
        }
    }
}
