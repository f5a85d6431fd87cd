/// <summary>
/// Callback signature that takes an element collection and returns a bool.
/// </summary>
internal delegate bool CollectionValidator(ComponentOwl.BetterThumbnailBrowser.BetterListViewElementCollectionBase collection);
