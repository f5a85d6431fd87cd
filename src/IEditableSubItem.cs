/*
 * Extends ISubItemWriter, and so IDisposable, with an IsEditable check that returns a bool.
 */
using System;

internal interface IEditableSubItem : ISubItemWriter, IDisposable
{
	bool IsEditable();
}
