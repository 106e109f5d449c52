/*
 * Holds an int and two floats, all zero by default, and calls ReaderProduct.FlushInitializer on
 * construction.
 */
namespace WeldaRex.Common
{
    public class TaskConnection
    {
        public int  m_TokenizerConnection   = 0;
        public float databaseConnection;
        public float m_AlgoConnection   = 0;

        public TaskConnection() => ReaderProduct.FlushInitializer();
    }
}
