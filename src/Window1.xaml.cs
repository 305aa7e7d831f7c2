/*
 * Runs the dialog that lists the folders in the Windows Search crawl scope, with Add, Remove, Done
 * and Cancel actions. On start it may take an owner window handle from the first command-line
 * argument, builds an IndexerCore, binds the list view to its folder collection and keeps a
 * snapshot of that list. Add opens the native folder picker and accepts only paths on fixed
 * drives. Remove asks for confirmation first. Cancel diffs the live list against the snapshot to
 * undo changes. Done and Cancel both reindex and shut the application down.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using FENROZA.Localization.Foundation.Private;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Diagnostics;
using System.IO;

namespace IndexedFolders
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window, System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// Finds running processes named like this assembly minus its extension; _processes[0]
        /// provides the owner handle for the message boxes, so at least one match is assumed.
        /// </summary>
        private System.Diagnostics.Process[] _processes = System.Diagnostics.Process.GetProcessesByName(AppDomain.CurrentDomain.FriendlyName.Substring(0, AppDomain.CurrentDomain.FriendlyName.LastIndexOf('.')));
        private IndexerCore _core;

        /// <summary>
        /// Snapshot of the folder list taken once at start; Cancel restores the crawl scope to
        /// match it.
        /// </summary>
        private ObservableCollection<IndexedFolder> _coreBackup;
        private WindowInteropHelper interop;

        public Window1()
        {
            string[] args = Environment.GetCommandLineArgs();
            if (args.Count() > 1)
            {
                // The first argument is read as a decimal window handle; a non-numeric value makes
                // Convert.ToInt32 throw, and 0 leaves the window unowned.
                int hWnd = Convert.ToInt32(args[1]);
                if (hWnd != 0)
                {
                    interop = new WindowInteropHelper(this);
                    interop.Owner = (IntPtr)hWnd;
                }
            }
            try
            {
                // A failure while loading the markup is written to the console and construction
                // goes on.
                InitializeComponent();
            }
            catch(Exception e) { Console.WriteLine(e.Message); }
            _TitleText.Text = String.Format(Dialog.txtMediaFolderTitle, Dialog.txtAppName);
            _core = new IndexerCore();
            // The ObservableCollection constructor copies the current items, so later rebuilds of
            // FolderItems leave this snapshot as it was.
            _coreBackup = new ObservableCollection<IndexedFolder>(_core.FolderItems);
            _LVFolders.ItemsSource = _core.FolderItems;  
        }

        private IntPtr _hwnd;
        /// <summary>
        /// Serves as an IWin32Window owner for WinForms message boxes; it calls no
        /// InitializeComponent and just stores the handle returned by Handle.
        /// </summary>
        public Window1(IntPtr handle)
        {
            _hwnd = handle;
        }
        public IntPtr Handle { get { return _hwnd; } }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Folders compare by URL, so the same rule found again after a rebuild counts as
            // present.
            IndexedFolderComparer comp = new IndexedFolderComparer();
            ObservableCollection<IndexedFolder> cur = _LVFolders.ItemsSource as ObservableCollection<IndexedFolder>;
            // RemovePath refreshes FolderItems, so cur can shrink during the loop; walking from the
            // end, a removal only moves items already visited, the loop ends after the starting
            // count of steps even where nothing shrinks, and the i < cur.Count check stops
            // out-of-range access.
            for (int i = cur.Count - 1; i >= 0; i--)
            {
                if (i<cur.Count && !_coreBackup.Contains(cur[i],comp))
                {
                    _core.RemovePath(cur[i].URL.Replace("file://", "").TrimStart('/'));
                }
            }
            cur = _coreBackup;
            // n is fixed at the snapshot size. A successful AddPath rebuilds FolderItems, and
            // Contains reads the fresh list on every step, so a folder is re-added only while it
            // is still missing.
            for (int i = 0, n = cur.Count; i < n; i++)
            {
                if (!_core.FolderItems.Contains(cur[i],comp)){
                    _core.AddPath(cur[i].URL.Replace("file://", "").TrimStart('/'));
                }
            }
            _core.Reindex();
            Application.Current.Shutdown();
        }

        private void _btnDone_Click(object sender, RoutedEventArgs e)
        {
            if (_core !=null)
                _core.Reindex();
            Application.Current.Shutdown();
        }

        private void _btnRemove_Click(object sender, RoutedEventArgs e)
        {
            IndexedFolder selected = _LVFolders.SelectedItem as IndexedFolder;
            if (selected != null)
            {
                string path = selected.DisplayName;
                // A folder whose display name is null or empty, as one built from an empty rule
                // path, cannot be removed here.
                if (path != null && path.Length > 0)
                {
                    if (System.Windows.Forms.MessageBox.Show(new Window1(_processes[0].MainWindowHandle), String.Format(Dialog.txtRemoveConfirm, path), Application.Current.MainWindow.Title, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        Cursor = Cursors.Wait;
                        // path is the shell's localized name, shown in the question; the rule
                        // takes the file-system path held in the URL.
                        _core.RemovePath(selected.URL.Replace("file://", "").TrimStart('/'));
                        Cursor = Cursors.Arrow;
                    }
                }
            }  
        }

        private void _btnAdd_Click(object sender, RoutedEventArgs e)
        {
            Cursor = Cursors.Wait;

            WindowInteropHelper h;
            h = new WindowInteropHelper(this);
            var bi = new BROWSEINFO();
            bi.hwndOwner = h.Handle;
            bi.lpszTitle = Dialog.txtSelectIndexFolderLabel;
            bi.ulFlags = BrowseFolderFlags.BIF_RETURNONLYFSDIRS  //This flag ensures you have "love & peace in the galaxy", in other words, no yucky ftp addresses, nonsense fake folders, also no printers..
                       | BrowseFolderFlags.BIF_DONTGOBELOWDOMAIN
                       | BrowseFolderFlags.BIF_STATUSTEXT
                       | BrowseFolderFlags.BIF_NONEWFOLDERBUTTON  //No you cant make a new folder, this dialog is rather for existing ones.
                       | BrowseFolderFlags.BIF_NEWDIALOGSTYLE;    //Gives the fancy dialog with resize capability and context menu goodies.
            // lParam carries the same handle; the shell hands it back as lpData in OnBrowseEvent,
            // which centers the picker on this window.
            bi.lParam = h.Handle;
            // The callback delegate is held in bi, which stays referenced for the whole
            // SHBrowseForFolder call.
            bi.lpfn = new Window1.BROWSEINFO.BrowseCallBackProc(OnBrowseEvent);

            IntPtr pidl = IntPtr.Zero;
            IntPtr path = IntPtr.Zero;

            try
            {
                // 260 characters is the Windows MAX_PATH length; the shell writes the chosen
                // item's display name into this buffer.
                bi.pszDisplayName = Marshal.AllocHGlobal(260 * Marshal.SystemDefaultCharSize);  // yuck.
                pidl = SHBrowseForFolder(bi);
                if (pidl != IntPtr.Zero)
                {
                    path = Marshal.AllocHGlobal(260 * Marshal.SystemDefaultCharSize);    // yuck.
                    // The returned item ID list is turned into a file-system path; with
                    // BIF_RETURNONLYFSDIRS the picker offers only folders that have one.
                    SHGetPathFromIDList(pidl, path);
                    string selectedPath = Marshal.PtrToStringAuto(path);

                    DriveType driveType = DriveType.Unknown;
                    if (!string.IsNullOrEmpty(selectedPath))
                    {
                        // Get the selected path and find drive infomation
                        foreach (var driveinfo in DriveInfo.GetDrives())
                        {
                            // E.g. "D:\Photos" has the root "D:\", which is matched against each
                            // drive's root name.
                            if (driveinfo.RootDirectory.Root.Name == Path.GetPathRoot(selectedPath))
                            {
                                driveType = driveinfo.DriveType;
                                break;
                            }
                        }
                    }

                    // Check if the drive is fixed
                    if (driveType != DriveType.Fixed)
                    {
                        // Removable, network, optical and unmatched paths all land here. Anything
                        // but a Fixed match is refused, including the Unknown left by an empty
                        // path.
                        System.Windows.Forms.MessageBox.Show(new Window1(_processes[0].MainWindowHandle), String.Format(Dialog.txtLocationCantBeSelected, Path.GetPathRoot(selectedPath)), Application.Current.MainWindow.Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk); 
                    }
                    else
                    {
                        // AddPath returns false when the folder is already in the crawl scope,
                        // which brings up the duplicate message instead.
                        if (!_core.AddPath(selectedPath))
                        {
                            System.Windows.Forms.MessageBox.Show(new Window1(_processes[0].MainWindowHandle), Dialog.txtDuplicateFolderIndex, Application.Current.MainWindow.Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk); 
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the picker, the path lookup or the indexer is shown as an
                // error box, and the dialog stays open.
                System.Windows.Forms.MessageBox.Show(new Window1(_processes[0].MainWindowHandle), ex.Message, Application.Current.MainWindow.Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                // The item ID list comes from the shell's COM allocator and is freed with
                // FreeCoTaskMem, while both character buffers came from AllocHGlobal.
                if (pidl != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(pidl);
                if (path != IntPtr.Zero)
                    Marshal.FreeHGlobal(path);
                if (bi != null)
                    Marshal.FreeHGlobal(bi.pszDisplayName);
            }
            // The cursor is reset after the finally block, so it is restored on both success and
            // error.
            Cursor = Cursors.Arrow;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHBrowseForFolder(Window1.BROWSEINFO bi);

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern bool SHGetPathFromIDList(IntPtr pidl, IntPtr pszPath);

        /// <summary>
        /// Only the initialization message is handled; hwnd is the picker and lpData is the owner
        /// handle put in lParam. E.g. an owner spanning x 100..900 and a picker 400 wide give x =
        /// 100 + 400 - 200 = 300, and y is worked out the same way.
        /// </summary>
        static int OnBrowseEvent(IntPtr hwnd, Window1.BrowserFolderMessage msg, IntPtr lpParam, IntPtr lpData)
        {
            // Called after the browse for folder has been initilized
            if (msg == BrowserFolderMessage.BFFM_INITIALIZED)
            {
                // Retrieve the rectangle coordinates for the calling window
                // and the browse for folder dialog
                RECT pRect, pRectCenter; 
                GetWindowRect(hwnd, out pRectCenter);
                GetWindowRect(lpData, out pRect);

                // Calculate the position of the parent to center the child window
                int x = pRect.left + ((pRect.right - pRect.left) / 2) - ((pRectCenter.right - pRectCenter.left) / 2);
                int y = pRect.top + ((pRect.bottom - pRect.top) / 2) - ((pRectCenter.bottom - pRectCenter.top) / 2);

                // Move the browse for folder dialog to the center of its calling window
                SetWindowPos(hwnd, IntPtr.Zero, x, y, 0, 0, SetWindowPosFlags.SWP_NOZORDER | SetWindowPosFlags.SWP_NOSIZE);
            }

            return 1;

        }

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);

        /// <summary>
        /// A class with sequential layout, so it is marshaled by reference with its fields in the
        /// order of the native BROWSEINFO structure. A zero pidlRoot starts browsing at the
        /// desktop.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class BROWSEINFO
        {
            public IntPtr hwndOwner;
            public IntPtr pidlRoot;
            public IntPtr pszDisplayName;
            public string lpszTitle;
            public BrowseFolderFlags ulFlags;
            public BrowseCallBackProc lpfn;
            public IntPtr lParam;
            public int iImage;

            public delegate int BrowseCallBackProc(IntPtr hwnd, BrowserFolderMessage msg, IntPtr lpParam, IntPtr lpData);
        }

        /// <summary>
        /// Values mirror the native BIF_ constants and are combined with | in _btnAdd_Click.
        /// </summary>
        public enum BrowseFolderFlags : int
        {
            BIF_DEFAULT = 0,
            BIF_BROWSEFORCOMPUTER = 4096,
            BIF_BROWSEFORPRINTER = 8192,
            BIF_BROWSEINCLUDEFILES = 16384,
            BIF_BROWSEINCLUDEURLS = 128,
            BIF_DONTGOBELOWDOMAIN = 2,
            BIF_EDITBOX = 16,
            BIF_NEWDIALOGSTYLE = 64,
            BIF_NONEWFOLDERBUTTON = 512,
            BIF_RETURNFSANCESTORS = 8,
            BIF_RETURNONLYFSDIRS = 1,
            BIF_SHAREABLE = 32768,
            BIF_STATUSTEXT = 4,
            BIF_UAHINT = 256,
            BIF_VALIDATE = 32,
            BIF_NOTRANSLATETARGETS = 1024,
        }

        public enum BrowserFolderMessage : uint
        {
            BFFM_INITIALIZED = 1,
        }

        /// <summary>
        /// Filled by GetWindowRect with the screen coordinates of a window's edges; the width is
        /// right - left.
        /// </summary>
        [Serializable]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Bit flags for SetWindowPos; OnBrowseEvent uses SWP_NOZORDER | SWP_NOSIZE so that only
        /// the position changes.
        /// </summary>
        public enum SetWindowPosFlags : uint
        {
            SWP_None = 0,
            SWP_NOSIZE = 1,
            SWP_NOMOVE = 2,
            SWP_NOZORDER = 4,
            SWP_NOREDRAW = 8,
            SWP_NOACTIVATE = 16,
            SWP_FRAMECHANGED = 32,
            SWP_SHOWWINDOW = 64,
            SWP_HIDEWINDOW = 128,
            SWP_NOCOPYBITS = 256,
            SWP_NOOWNERZORDER = 512,
            SWP_NOSENDCHANGING = 1024,
        }
    }
}
