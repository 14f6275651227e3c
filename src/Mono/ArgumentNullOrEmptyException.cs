/*
 * An argument exception with a fixed message naming the null or empty parameter.
 */
using System;

namespace Mono {
	internal class ArgumentNullOrEmptyException : ArgumentException
	{
		public ArgumentNullOrEmptyException(string paramName)
			: base("Argument null or empty", paramName)
		{
		}
	}
}
