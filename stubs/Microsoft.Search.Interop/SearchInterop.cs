// Stand-in for the Windows Search COM interop assembly (Microsoft.Search.Interop), which no
// registry serves and which needs Windows. It keeps each catalog's crawl scope rules in memory
// for the life of the process, with only the members that IndexerCore calls. Crawling and
// indexing are the indexer service's own work and are not rebuilt.
using System;
using System.Collections.Generic;

namespace Microsoft.Search.Interop
{
    public enum _SEARCH_KIND_OF_CHANGE
    {
        SEARCH_CHANGE_ADD = 0,
        SEARCH_CHANGE_DELETE = 1,
    }

    public enum _SEARCH_NOTIFICATION_PRIORITY
    {
        SEARCH_HIGH_PRIORITY = 1,
    }

    public struct _SEARCH_ITEM_PERSISTENT_CHANGE
    {
        public _SEARCH_KIND_OF_CHANGE Change;
        public string URL;
        public string OldURL;
        public _SEARCH_NOTIFICATION_PRIORITY Priority;
    }

    public interface CSearchManager
    {
        CSearchCatalogManager GetCatalog(string pszCatalog);
    }

    /// <summary>
    /// Like the system's indexer, holds one catalog per name for the whole process.
    /// </summary>
    public class CSearchManagerClass : CSearchManager
    {
        private static readonly Dictionary<string, CSearchCatalogManager> _catalogs = new Dictionary<string, CSearchCatalogManager>();

        public CSearchCatalogManager GetCatalog(string pszCatalog)
        {
            CSearchCatalogManager catalog;
            if (!_catalogs.TryGetValue(pszCatalog, out catalog))
            {
                catalog = new CSearchCatalogManager();
                _catalogs[pszCatalog] = catalog;
            }
            return catalog;
        }
    }

    public class CSearchCatalogManager
    {
        private readonly CSearchCrawlScopeManager _crawlScopeManager = new CSearchCrawlScopeManager();
        private readonly CSearchPersistentItemsChangedSink _changedSink = new CSearchPersistentItemsChangedSink();

        public CSearchCrawlScopeManager GetCrawlScopeManager()
        {
            return _crawlScopeManager;
        }

        public CSearchPersistentItemsChangedSink GetPersistentItemsChangedSink()
        {
            return _changedSink;
        }

        /// <summary>
        /// Reindexing is the indexer service's work; the call is accepted.
        /// </summary>
        public void Reindex()
        {
        }

        public void ReindexMatchingURLs(string pszPattern)
        {
        }
    }

    public class CSearchPersistentItemsChangedSink
    {
        /// <summary>
        /// Notifications feed the indexer service's crawl; the call is accepted and succeeds.
        /// </summary>
        public void OnItemsChanged(uint dwNumberOfChanges, ref _SEARCH_ITEM_PERSISTENT_CHANGE DataChangeEntries, out int hrCompletionCodes)
        {
            hrCompletionCodes = 0;
        }
    }

    public class CSearchCrawlScopeManager
    {
        private readonly List<CSearchScopeRule> _rules = new List<CSearchScopeRule>();

        /// <summary>
        /// A rule's scope is its pattern less a trailing "*".
        /// </summary>
        private static string Scope(string pattern)
        {
            return pattern.EndsWith("*") ? pattern.Substring(0, pattern.Length - 1) : pattern;
        }

        private static bool IsAtOrBeneath(CSearchScopeRule rule, string scope)
        {
            return Scope(rule.PatternOrURL).StartsWith(scope, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Replaces the rule of the same scope, and with fOverrideChildren nonzero the rules beneath
        /// it too, by the new rule at the end of the list.
        /// </summary>
        public void AddUserScopeRule(string pszUrl, int fInclude, int fOverrideChildren, uint fFollowFlags)
        {
            string scope = Scope(pszUrl);
            _rules.RemoveAll(r => IsAtOrBeneath(r, scope) && (fOverrideChildren != 0 || Scope(r.PatternOrURL).Length == scope.Length));
            _rules.Add(new CSearchScopeRule(pszUrl, fInclude != 0 ? 1 : 0));
        }

        /// <summary>
        /// The rule with the longest scope that the url starts with decides; no such rule gives 0.
        /// </summary>
        public int IncludedInCrawlScope(string pszURL)
        {
            CSearchScopeRule best = null;
            foreach (CSearchScopeRule rule in _rules)
            {
                string scope = Scope(rule.PatternOrURL);
                if (pszURL.StartsWith(scope, StringComparison.OrdinalIgnoreCase) && (best == null || scope.Length > Scope(best.PatternOrURL).Length))
                {
                    best = rule;
                }
            }
            return best == null ? 0 : best.IsIncluded;
        }

        public CEnumSearchScopeRules EnumerateScopeRules()
        {
            return new CEnumSearchScopeRules(_rules.ToArray());
        }

        public void RemoveRoot(string pszURL)
        {
            string scope = Scope(pszURL);
            _rules.RemoveAll(r => IsAtOrBeneath(r, scope));
        }

        /// <summary>
        /// A rule holds from the moment it is added, so there is nothing left to write.
        /// </summary>
        public void SaveAll()
        {
        }
    }

    public class CEnumSearchScopeRules
    {
        private readonly CSearchScopeRule[] _rules;
        private int _next;

        public CEnumSearchScopeRules(CSearchScopeRule[] rules)
        {
            _rules = rules;
        }

        /// <summary>
        /// Gives the next rule and fetched 1, or null and fetched 0 once no rule is left.
        /// </summary>
        public void Next(uint celt, out CSearchScopeRule rgelt, ref uint pceltFetched)
        {
            rgelt = _next < _rules.Length ? _rules[_next++] : null;
            pceltFetched = rgelt == null ? 0u : 1u;
        }
    }

    public class CSearchScopeRule
    {
        private readonly string _patternOrURL;
        private readonly int _isIncluded;

        public CSearchScopeRule(string patternOrURL, int isIncluded)
        {
            _patternOrURL = patternOrURL;
            _isIncluded = isIncluded;
        }

        public string PatternOrURL
        {
            get
            {
                return _patternOrURL;
            }
        }

        public int IsIncluded
        {
            get
            {
                return _isIncluded;
            }
        }
    }
}
