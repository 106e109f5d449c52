/*
 * Single-method contract: StopAlgo takes no arguments and returns nothing.
 */
using System.Net.Sockets;

namespace LantaDex.Structs
{
    public interface PropertyParserStruct
    {
        void StopAlgo();
    }
}
