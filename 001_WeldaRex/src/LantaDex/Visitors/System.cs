/*
 * The SYSTEM alias names the framework namespace, kept apart from this interface named System.
 */
using SYSTEM = System;

namespace LantaDex.Visitors
{
	public interface System
	{
		void ForgotDatabase(string config);
	}
}
