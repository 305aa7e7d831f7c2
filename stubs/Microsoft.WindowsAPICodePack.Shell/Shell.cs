// Stand-in for the Windows API Code Pack shell (Microsoft.WindowsAPICodePack.Shell), which no
// registry serves and which needs the Windows shell. It gives a folder the name the file system
// shows for it, with only the members that IndexerCore calls.
using System;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum DisplayNameType
    {
        Default = 0,
    }

    public class ShellObject
    {
        private readonly string _parsingName;

        protected ShellObject(string parsingName)
        {
            _parsingName = parsingName;
        }

        /// <summary>
        /// Gives a ShellFolder for an existing folder; any other path has no shell object here.
        /// </summary>
        public static ShellObject FromParsingName(string parsingName)
        {
            if (!Directory.Exists(parsingName))
            {
                throw new ArgumentException("No folder at " + parsingName, "parsingName");
            }
            return new ShellFolder(parsingName);
        }

        public string GetDisplayName(DisplayNameType displayNameType)
        {
            return new DirectoryInfo(_parsingName).Name;
        }
    }

    public class ShellFolder : ShellObject
    {
        internal ShellFolder(string parsingName) : base(parsingName)
        {
        }
    }
}
