/*
 * Holds one shared string constant for an error message.
 */
namespace WeldaRex.enum_struct
{
	public class CommErrorMsg
	{

		public const string msg_not_FileSystemTable = "not_FileSystemTable";

	}
}
