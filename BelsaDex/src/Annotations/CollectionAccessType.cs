/*
 * Flags for collection access; UpdatedContent is 6, so it also carries the ModifyExistingContent
 * bit.
 */
using System;

namespace BelsaDex.Annotations
{
	[Flags]
	public enum CollectionAccessType
	{
		None = 0,
		Read = 1,
		ModifyExistingContent = 2,
		UpdatedContent = ModifyExistingContent | 4,
	}
}
