/*
 * Declares a callback signature that receives an element collection and its change info.
 */
using ComponentOwl.BetterThumbnailBrowser;

internal delegate void CollectionChangedHandler(BetterListViewElementCollectionBase collection, BetterListViewElementCollectionChangeInfo changeInfo);
