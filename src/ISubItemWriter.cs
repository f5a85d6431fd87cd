/*
 * Disposable contract exposing Text and a SetText taking a target sub-item and a value string.
 */
using ComponentOwl.BetterThumbnailBrowser;
using System;

internal interface ISubItemWriter : IDisposable
{
	string Text
	{
		get;
	}

	void SetText(BetterListViewSubItem target, string valueStr);
}
