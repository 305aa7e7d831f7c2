using System;
using System.Collections.Generic;
using Microsoft.Search.Interop;
using System.Collections.ObjectModel;
using System.IO;

namespace IndexedFolders
{
    public class IndexerCore
    {
        private CSearchManager _SearchManager;
        private CSearchCatalogManager _CatalogManager;
        private CSearchCrawlScopeManager _CrawlScopeManager;
        private ObservableCollection<IndexedFolder> _Folders;
        private CSearchPersistentItemsChangedSink _ChangedSink;


        public IndexerCore()
        {
            _SearchManager = new CSearchManagerClass();
            _CatalogManager = _SearchManager.GetCatalog("SystemIndex");
            _CrawlScopeManager = _CatalogManager.GetCrawlScopeManager();
            _ChangedSink = _CatalogManager.GetPersistentItemsChangedSink();

            _Folders = new ObservableCollection<IndexedFolder>();
            UpdateCollection();
        }
        private void UpdateCollection()
        {
            _Folders.Clear();
            CEnumSearchScopeRules rules = _CrawlScopeManager.EnumerateScopeRules();
            CSearchScopeRule rule ;
            uint fetched = 0;
            // Rules are pulled one at a time; fetched drops to zero once the enumerator is
            // exhausted, which ends the loop.
            rules.Next(1, out rule, ref fetched);
            while (fetched > 0)
            {
                string url = rule.PatternOrURL;
                if (url.StartsWith("file://") && rule.IsIncluded == 1)
                {
                    string path = url.Replace("file://", "");
                    path = path.TrimStart('/');
                    path = GetLocalizedPath(path);
                    _Folders.Add(new IndexedFolder(path,url));
                }
               rules.Next(1, out rule, ref fetched);
             }
        }

        private string formatPath(string path)
        {
            return formatPath(path, false);
        }
        private string formatPath(string path, bool forExclusion)
        {
            string final = "file:///" + path;
            if (path[path.Length - 1] != '\\') // ensure it ends with separator if not there yet
            {
                final += "\\";
            }
            if (forExclusion)
            {
                final += "*";
            }
            return final;

        }
        public bool AddPath(string path)
        {
            path = formatPath(path);

            // A path already covered by the crawl scope is reported with false and nothing is
            // changed.
            if (_CrawlScopeManager.IncludedInCrawlScope(path) == 1)
            {
                return false;
            }
            else
            {
                _CrawlScopeManager.AddUserScopeRule(path, 1, 1, 0);
                _CrawlScopeManager.SaveAll();
                _SEARCH_ITEM_PERSISTENT_CHANGE persistentChange;
                persistentChange.Change = _SEARCH_KIND_OF_CHANGE.SEARCH_CHANGE_ADD;
                persistentChange.URL = path;
                persistentChange.OldURL = string.Empty;
                persistentChange.Priority = _SEARCH_NOTIFICATION_PRIORITY.SEARCH_HIGH_PRIORITY;
                int valueOut;
                _ChangedSink.OnItemsChanged(1, ref persistentChange, out valueOut);
            }
            _CatalogManager.ReindexMatchingURLs(path);
            Reindex();
            return true;
        }

        public void RemovePath(string path)
        {
            // The exclusion rule gets the trailing * from formatPath so it covers everything under
            // the folder, whereas the delete notification below carries the caller's plain path as
            // OldURL.
            string exclusionPath = formatPath(path, true);

            _SEARCH_ITEM_PERSISTENT_CHANGE persistentChange;
            persistentChange.Change = _SEARCH_KIND_OF_CHANGE.SEARCH_CHANGE_DELETE;
            persistentChange.URL = string.Empty;
            persistentChange.OldURL = path;
            persistentChange.Priority = _SEARCH_NOTIFICATION_PRIORITY.SEARCH_HIGH_PRIORITY;
            int valueOut;
            _ChangedSink.OnItemsChanged(1, ref persistentChange, out valueOut);
            
            // The 0 include flag makes this an exclusion rule; SaveAll persists it before the
            // reindex.
            _CrawlScopeManager.AddUserScopeRule(exclusionPath, 0, 0, 0);
            _CrawlScopeManager.SaveAll();
            Reindex();
            UpdateCollection();
        }

        public void Reindex()
        {
            _CatalogManager.Reindex();
            UpdateCollection();
            _CrawlScopeManager.SaveAll();
        }

        #region Test and experiments (unreferenced use them at your own risks of crashing...
        private void RemoveRoot(string path)
        {
            path = formatPath(path);
            _CrawlScopeManager.RemoveRoot(path);
            _CrawlScopeManager.SaveAll();
        }
        #endregion

        public ObservableCollection<IndexedFolder> FolderItems
        {
            get
            {
                return _Folders;
            }
        }

        

        /// <summary>
        /// Turns a file-system path into the names the shell shows. A file keeps its own name and
        /// has its directory localized. A directory is walked up to the root: each level below the
        /// root pushes its shell display name and the root pushes its plain name, then popping
        /// rebuilds the path root-first. A path that is neither a file nor a directory comes back
        /// unchanged.
        /// </summary>
        public static string GetLocalizedPath(string path)
        {
            string localized = path;
            if (File.Exists(path))
            {
                FileInfo fi = new FileInfo(path);
                localized = Path.Combine(GetLocalizedPath(fi.DirectoryName),fi.Name);                
            }
            else if (Directory.Exists(path))
            {
                Stack<string> reverseparts = new Stack<string>();
                for (DirectoryInfo parent = new DirectoryInfo(path); parent != null; parent = parent.Parent)
                {
                    Microsoft.WindowsAPICodePack.Shell.ShellFolder shellFolder = Microsoft.WindowsAPICodePack.Shell.ShellObject.FromParsingName(parent.FullName) as Microsoft.WindowsAPICodePack.Shell.ShellFolder;
                    // The root has no parent, so it keeps DirectoryInfo.Name (e.g. "C:\") rather
                    // than a shell label.
                    if (shellFolder != null && parent.Parent !=null)
                    {
                        reverseparts.Push(shellFolder.GetDisplayName(Microsoft.WindowsAPICodePack.Shell.DisplayNameType.Default));
                    }
                    else
                    {
                        reverseparts.Push(parent.Name);
                    }
                }
                localized = reverseparts.Pop();
                while (reverseparts.Count > 0)
                {
                    localized = Path.Combine(localized, reverseparts.Pop());
                }
            }
            return localized;
        }
    }
}
