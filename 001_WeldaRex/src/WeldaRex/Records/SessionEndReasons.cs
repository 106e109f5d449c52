namespace WeldaRex.Records
{
    /// <summary>
    /// The Reasons for the end of the connection session.
    /// </summary>
    public enum SessionEndReasons
    {
        /// <summary>
        /// Implicit values from 0 to 3; unknown is 4 and must stay last.
        /// </summary>
        PRU267,
        PRU279,
        PRU281,
        PRU327,

        unknown,
    }
}
