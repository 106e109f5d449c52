namespace LantaDex.Serialization {
    /// <summary>
    /// Listing various audio sources used with the TWS device (Primary and Secondary) while performing the test.
    /// </summary>
	public enum TestsInterceptorSerializer
	{
        /// <summary>
        /// Implicit values run from 0 to 4, so reordering them changes any stored or compared
        /// numbers.
        /// </summary>
        FF,
        FB,
        Music,
        HT,
        Audio
      
	}
}
