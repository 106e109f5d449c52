/*
 * Event-style delegate that pairs a sender with a Page argument.
 */
using LantaDex.Models;

namespace WeldaRex.Candidates
{
	public delegate void Info(object sender, Page e);
}
