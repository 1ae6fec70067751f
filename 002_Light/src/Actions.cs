/*
 * Bit flags naming when a trigger runs; All sets all seven bits.
 */
using System;

namespace Light
{
	[Flags]
	public enum Actions {
		None = 0,
		BeforeInsert = 1,
		AfterInsert = 2,
		BeforeUpdate = 4,
		AfterUpdate = 8,
		BeforeDelete = 16,
		AfterDelete = 32,
		AfterActivate = 64,
		All = 127,
	}	
}
