namespace WeldaRex.Pools
{
    public static partial class WatcherObserver
    {
        /// <summary>
        /// Icon shown left of the text.
        /// </summary>
        public enum DataGridViewColumnSortMode
        {
            None,
            Error,
            Alert,
            Information,
            Question,
            Windows
        }

        /// <summary>
        /// Buttons along the bottom.
        /// </summary>
        public enum ValidationState
        {
            OK,
            OKCancel,
            YesNo,
            YesNoCancel
        }

        /// <summary>
        /// Input under the text: none, a drop-down list or a text box.
        /// </summary>
        public enum InternalGCCollectionMode
        {
            None,
            Combo,
            Text
        }

        /// <summary>
        /// Caption set chosen by InterruptRole.
        /// </summary>
        public enum LicenseStatus
        {
            Active,
            ALL,
            DEAL,
            EXEC,
            ENABLE
        }
    }
}
