/*
 * Wraps one crawl-scope folder for display. IndexedFolder keeps the rule's URL, a display name
 * with its first letter capitalised, and a drive label built from that letter.
 * IndexedFolderComparer treats two folders as equal when their URL strings match, so folder lists
 * can be compared with Contains.
 */
using System;
using System.Collections.Generic;
using FENROZA.Localization.Foundation.Private;

namespace IndexedFolders
{
    class IndexedFolderComparer : IEqualityComparer<IndexedFolder>
    {
        public bool Equals(IndexedFolder x, IndexedFolder y)
        {
            // Two URLs that are the same reference, including two null URLs, count as equal before
            // any string comparison.
            if (Object.ReferenceEquals(x.URL, y.URL)) return true;

            if (Object.ReferenceEquals(x, null) ||
                Object.ReferenceEquals(y, null))
                return false;

            return x.URL == y.URL ;
        }
        public int GetHashCode(IndexedFolder item)
        {
            if (Object.ReferenceEquals(item, null)) return 0;

            return item.URL == null ? 0 : item.URL.GetHashCode();
        }
    }
    public class IndexedFolder
    {
        private string _url;
        private string _displayname;
        private string _drive;
        public IndexedFolder(string displayname, string url)
        {
            if (displayname != null && displayname.Length > 0)
            {
                _displayname = displayname.Substring(0, 1).ToUpper() + displayname.Substring(1);
                // E.g. displayname "c:\Data" gives DisplayName "C:\Data" and Drive
                // "<Dialog.txtHardDrive> (C:)"; a null or empty name leaves both fields null.
                _drive = String.Format("{0} ({1}:)", Dialog.txtHardDrive, _displayname.Substring(0, 1).ToUpper());
            }
            if (url != null && url.Length > 0)
            {
                _url = url;
            }
        }
        public string Drive
        {
            get
            {
                return _drive;
            }
            set
            {
                _drive = value;
            }
        }

        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayname;
            }
            set
            {
                _displayname = value;
            }
        }
    }
}
