/*
 * Single exception type the public update API raises, with unexpected failures kept as the inner
 * exception.
 */
using System;

namespace FlareNet.Core
{
	[Serializable]
	public sealed class FlareException : Exception
	{
		public FlareException()
		{ }

		public FlareException(string message) : base(message)
		{
		}

		public FlareException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
