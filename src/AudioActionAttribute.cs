/*
 * Declares an empty attribute class that may be applied only to properties.
 */
using System;
using Ixtarex.VSS;

namespace Ixtarex.VSS
{
	[AttributeUsage(AttributeTargets.Property)]
	public class AudioActionAttribute : Attribute
	{
		public AudioActionAttribute()
		{
		}
	}
}
