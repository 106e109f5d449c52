/*
 * Holds two double values that start at zero, and each construction calls
 * ReaderProduct.FlushInitializer.
 */
using System.Runtime.Serialization.Formatters.Binary;

namespace WeldaRex.Common
{
    public class SchemaConnection
    {
        public double registryConnection = 0.0d;
        public double m_CodeConnection = 0.0d;

        public SchemaConnection() => ReaderProduct.FlushInitializer();
    }
}
