/*
 * Declares a method annotation attribute that carries one name string.
 */
using System;

namespace JetBrains.Annotations
{
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ValueProviderAttribute : Attribute
	{
		public ValueProviderAttribute(string name)
		{
			Name = name;
		}

		[NotNull]
		public string Name { get; private set; }
	}
}
