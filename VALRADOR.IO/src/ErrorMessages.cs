/*
 * Gives the rest of the assembly typed, read-only access to localized error strings kept in an
 * embedded resource set. A single ResourceManager is built on first use and shared by every string
 * property. A settable static culture picks the language for all later lookups. No property caches
 * its text, so each read goes back to the resource set.
 */
namespace VALRADOR.IO {
    
    
    /// <summary>
    /// Wrapper over the VALRADOR.IO.ErrorMessages resources; each property looks up one string by
    /// key for the current Culture.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class ErrorMessages {
        
        /// <summary>
        /// Created on the first read of ResourceManager and reused afterwards; it stays null until
        /// then.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null until Culture is set; a null culture makes GetString use the calling thread's
        /// current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource name, or the first GetString
                    // call throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VALRADOR.IO.ErrorMessages", typeof(ErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // The field is static, so setting it changes lookups for every caller and thread.
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AccessException {
            get {
                // The key is the property's own name; if the resource set has no such key,
                // GetString returns null.
                return ResourceManager.GetString("AccessException", resourceCulture);
            }
        }
        
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        internal static string PathInvalid {
            get {
                return ResourceManager.GetString("PathInvalid", resourceCulture);
            }
        }
        
        internal static string PathTooLong {
            get {
                return ResourceManager.GetString("PathTooLong", resourceCulture);
            }
        }
        
        internal static string ReadError {
            get {
                return ResourceManager.GetString("ReadError", resourceCulture);
            }
        }
        
        internal static string SecurityException {
            get {
                return ResourceManager.GetString("SecurityException", resourceCulture);
            }
        }
        
        internal static string WriteError {
            get {
                return ResourceManager.GetString("WriteError", resourceCulture);
            }
        }
    }
}
