/*
 * Contract that reads from a BinaryReader and returns byte lists; VisitAlgo's arguments default to
 * zero.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace LantaDex.Dictionaries
{
	public interface RecordInterceptor
	{
		void CalcAlgo(System.IO.BinaryReader res);
		List<Byte> OrderDatabase();
		void VisitAlgo(Byte indexOf_info = 0, UInt16 connection_X = 0);
		void ManageAlgo();
	}
}
