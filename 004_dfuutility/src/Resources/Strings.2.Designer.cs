namespace dfu_utility.Resources
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("localization.Resources.Strings.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string IDS_APP_TITLE {
            get {
                return ResourceManager.GetString("IDS_APP_TITLE", resourceCulture);
            }
        }

        public static string IDS_BIN_ALTERED {
            get {
                return ResourceManager.GetString("IDS_BIN_ALTERED", resourceCulture);
            }
        }

        public static string IDS_CLOSE {
            get {
                return ResourceManager.GetString("IDS_CLOSE", resourceCulture);
            }
        }

        public static string IDS_CONTINUE {
            get {
                return ResourceManager.GetString("IDS_CONTINUE", resourceCulture);
            }
        }

        public static string IDS_DFU_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_DFU_MESSAGE", resourceCulture);
            }
        }

        public static string IDS_DFU_UPDATING {
            get {
                return ResourceManager.GetString("IDS_DFU_UPDATING", resourceCulture);
            }
        }

        public static string IDS_DFU_WAIT {
            get {
                return ResourceManager.GetString("IDS_DFU_WAIT", resourceCulture);
            }
        }

        public static string IDS_ERROR_TEXT {
            get {
                return ResourceManager.GetString("IDS_ERROR_TEXT", resourceCulture);
            }
        }

        public static string IDS_HEADSET_NOT_CONNECTED {
            get {
                return ResourceManager.GetString("IDS_HEADSET_NOT_CONNECTED", resourceCulture);
            }
        }

        public static string IDS_MULTI_DEVICES_FOUND {
            get {
                return ResourceManager.GetString("IDS_MULTI_DEVICES_FOUND", resourceCulture);
            }
        }

        public static string IDS_NO_DEVICE_FOUND {
            get {
                return ResourceManager.GetString("IDS_NO_DEVICE_FOUND", resourceCulture);
            }
        }

        public static string IDS_PRESS_START {
            get {
                return ResourceManager.GetString("IDS_PRESS_START", resourceCulture);
            }
        }

        public static string IDS_RELEASE_NOTES_1 {
            get {
                return ResourceManager.GetString("IDS_RELEASE_NOTES_1", resourceCulture);
            }
        }

        public static string IDS_RELEASE_NOTES_TITLE {
            get {
                return ResourceManager.GetString("IDS_RELEASE_NOTES_TITLE", resourceCulture);
            }
        }

        public static string IDS_START {
            get {
                return ResourceManager.GetString("IDS_START", resourceCulture);
            }
        }

        public static string IDS_SUCCESS_TEXT {
            get {
                return ResourceManager.GetString("IDS_SUCCESS_TEXT", resourceCulture);
            }
        }

        public static string IDS_TRY_AGAIN {
            get {
                return ResourceManager.GetString("IDS_TRY_AGAIN", resourceCulture);
            }
        }

        public static string IDS_UP_TO_DATE {
            get {
                return ResourceManager.GetString("IDS_UP_TO_DATE", resourceCulture);
            }
        }

        public static string IDS_DEVICE_NOT_READY {
            get {
                return ResourceManager.GetString("IDS_DEVICE_NOT_READY", resourceCulture);
            }
        }

        public static string IDS_FWU_NOTICE {
            get {
                return ResourceManager.GetString("IDS_FWU_NOTICE", resourceCulture);
            }
        }

        public static string IDS_PRODUCT_NAME__ARCTIS_1 {
            get {
                return ResourceManager.GetString("IDS_PRODUCT_NAME__ARCTIS_1", resourceCulture);
            }
        }

        public static string IDS_PRODUCT_NAME__ARCTIS_7V1 {
            get {
                return ResourceManager.GetString("IDS_PRODUCT_NAME__ARCTIS_7V1", resourceCulture);
            }
        }

        public static string IDS_PRODUCT_NAME__ARCTIS_7V2 {
            get {
                return ResourceManager.GetString("IDS_PRODUCT_NAME__ARCTIS_7V2", resourceCulture);
            }
        }

        public static string IDS_PRODUCT_NAME__ARCTIS_9 {
            get {
                return ResourceManager.GetString("IDS_PRODUCT_NAME__ARCTIS_9", resourceCulture);
            }
        }
    }
}
