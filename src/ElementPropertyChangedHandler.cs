/*
 * Callback signature reporting a property change on an element in a collection, with its old
 * value.
 */
using System;

internal delegate void ElementPropertyChangedHandler(ComponentOwl.BetterThumbnailBrowser.BetterListViewElementCollectionBase collection, ElementPropertyType elementPropertyType, ComponentOwl.BetterThumbnailBrowser.BetterListViewElementBase element, object oldValue, EventArgs eventArgs);
