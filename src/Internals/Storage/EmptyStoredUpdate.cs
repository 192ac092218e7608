/*
 * Null-object stored update with version 0.0 and empty channel and path that never matches any
 * version.
 */
using System;

namespace FlareNet.Core.Internals.Storage
{
	internal class EmptyStoredUpdate : StoredUpdate
	{
		public EmptyStoredUpdate() : base(new Version(), "", "")
		{
		}

		public override bool IsVersionCompatible(Version version)
		{
			return false;
		}
	}
}
