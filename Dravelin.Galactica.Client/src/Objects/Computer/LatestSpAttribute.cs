/*
 * Attribute that tags a field with one integer, read through Number, and allows at most one per
 * field.
 */
using System;

namespace Dravelin.Galactica.Client.Objects.Computer
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	class LatestSpAttribute : Attribute
	{
		private int number;

		public LatestSpAttribute(int number)
		{
			this.number = number;
		}

		public int Number
		{
			get { return number; }
		}
	}
}
