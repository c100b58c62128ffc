namespace FillLoaderEngine.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("FillLoaderEngine.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The private key file does not exist..
        /// </summary>
        internal static string DssController_PrivateKeyFileNotFound {
            get {
                return ResourceManager.GetString("DssController_PrivateKeyFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The public key file does not exist..
        /// </summary>
        internal static string DssController_PublicKeyFileNotFound {
            get {
                return ResourceManager.GetString("DssController_PublicKeyFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The source file does not exist..
        /// </summary>
        internal static string DssController_SignFileNotFound {
            get {
                return ResourceManager.GetString("DssController_SignFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The signing utility {0} does not exist..
        /// </summary>
        internal static string DssController_SigningUtilityNotFound {
            get {
                return ResourceManager.GetString("DssController_SigningUtilityNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timeout during signing..
        /// </summary>
        internal static string DssController_Timeout {
            get {
                return ResourceManager.GetString("DssController_Timeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The source file could not be signed..
        /// </summary>
        internal static string DssController_UnknownError {
            get {
                return ResourceManager.GetString("DssController_UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the private key used for signing.
        /// </summary>
        internal static string PrivateKeyContents {
            get {
                return ResourceManager.GetString("PrivateKeyContents", resourceCulture);
            }
        }
    }
}
