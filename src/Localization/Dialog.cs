/*
 * Gives the dialog's texts as static string properties, each looked up by its own key through one
 * ResourceManager that is created on first use and then kept in a static field. Every get calls
 * GetString anew, so the text follows the current UI culture at the time of the call, and a key
 * missing from the found resources comes back as null.
 */
using System.Resources;

namespace FENROZA.Localization.Foundation.Private {
    /// <summary>
    /// The dialog's strings, read from Dialog.resx.
    /// </summary>
    internal class Dialog {
        private static ResourceManager resourceMan;

        private static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The lookup uses this literal base name in the class's own assembly, separate
                    // from the namespace declared above, so a renamed or moved resource file needs
                    // this string changed to match.
                    resourceMan = new ResourceManager("IndexedFolders.Localization.Dialog", typeof(Dialog).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string txtHardDrive {
            get {
                return ResourceManager.GetString("txtHardDrive");
            }
        }

        internal static string txtMediaFolderTitle {
            get {
                return ResourceManager.GetString("txtMediaFolderTitle");
            }
        }

        internal static string txtAppName {
            get {
                return ResourceManager.GetString("txtAppName");
            }
        }

        internal static string txtRemoveConfirm {
            get {
                return ResourceManager.GetString("txtRemoveConfirm");
            }
        }

        internal static string txtSelectIndexFolderLabel {
            get {
                return ResourceManager.GetString("txtSelectIndexFolderLabel");
            }
        }

        internal static string txtLocationCantBeSelected {
            get {
                return ResourceManager.GetString("txtLocationCantBeSelected");
            }
        }

        internal static string txtDuplicateFolderIndex {
            get {
                return ResourceManager.GetString("txtDuplicateFolderIndex");
            }
        }
    }
}
