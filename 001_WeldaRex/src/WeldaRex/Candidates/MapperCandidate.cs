/*
 * Event-style delegate whose argument is a BroadcasterWorkerFilter.
 */
using System;
using WeldaRex.Filter;

namespace WeldaRex.Candidates
{
	public delegate void MapperCandidate(Object sender, BroadcasterWorkerFilter e);
}
