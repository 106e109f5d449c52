namespace WeldaRex
{
    public partial class DeviceObj
    {
        /// <summary>
        /// Bytes sent by the running writeFlashOTA2: the images finished plus the current image's
        /// loaded blocks. The AW facades turn it into their progress.
        /// </summary>
        public int LoadedCount
        {
            get { return _loadedCount + _loadMoreCount; }
        }
    }
}
