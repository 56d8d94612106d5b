/*
 * Internal mapping types: an enum of parse contexts, plus per-member metadata holding reflection
 * info, a field flag and the member type.
 */
using System;
using System.Reflection;

namespace LitJson
{
	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}

	internal struct PropertyMetadata
	{
		public MemberInfo Info;

		public bool IsField;

		public Type Type;
	}
}
