/*
 * Uses reflection to return the name of the public field of InvocationField whose value, cast to
 * byte, equals the argument, or a fixed fallback string when none matches.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using LantaDex.Objects;
using LantaDex.Readers;
using LantaDex.Stubs;
using WeldaRex;
using WeldaRex.Common;
using WeldaRex.Filters;
using WeldaRex.Mappers;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;
using WeldaRex.Watchers;

namespace LantaDex.Listeners
{
public class InvocationField
{
public static String ListSerializer(byte keyhigh)
{
MemberInfo[] all_v = typeof(InvocationField).GetMembers();
foreach(MemberInfo mem in all_v)
	{
	if(mem.MemberType!=MemberTypes.Field)
		continue;
	// GetValue(null) reads static fields, and the unboxing cast requires each field to hold a
	// byte.
	Object v = typeof(InvocationField).GetField(mem.Name).GetValue(null);
	byte opcode = (byte)v;
	if(opcode == keyhigh)
		return mem.Name;
	}
return AnnotationAdvisorRule.AwakeSingleton(41468);
}
}
}
