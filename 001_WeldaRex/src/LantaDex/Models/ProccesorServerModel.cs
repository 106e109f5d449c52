/*
 * Event-style delegate that pairs a sender object with a Template argument.
 */
using System;

using LantaDex.Identifiers;

namespace LantaDex.Models
{
	public delegate void ProccesorServerModel(Object sender, Template e);
}
